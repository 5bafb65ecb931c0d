/*
 * Belt conveyor whose speed is set to 5 after base Start.
 */
using UnityEngine;

public class HighSpeedBeltConveyor : BeltConveyor
{
	protected override void Start ()
	{
		base.Start ();
		speed = 5.0f;
	}
}
