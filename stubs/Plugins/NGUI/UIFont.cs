// Part of the NGUI stand-in: a bitmap font that labels print with.
using UnityEngine;

public class UIFont : MonoBehaviour
{
}
