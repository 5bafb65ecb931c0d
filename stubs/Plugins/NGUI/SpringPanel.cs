// Part of the NGUI stand-in: the spring a scroll view leaves on its panel to ease it to a place after a drag.
// The stand-in's scroll views settle at once, so none is added; screens only look for one to remove.
using UnityEngine;

public class SpringPanel : MonoBehaviour
{
}
