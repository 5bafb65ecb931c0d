/*
 * Reuses all of UI_ItemTab's behaviour and adds no members of its own.
 */
using UnityEngine;

public class UI_OtherItemTab : UI_ItemTab {
}
