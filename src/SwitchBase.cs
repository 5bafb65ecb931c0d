using UnityEngine;
public class SwitchBase : PlacementObject
{
	public enum ColorType { None }
}
