/*
 * A placement object that adds no behaviour to its base class.
 */
using UnityEngine;

public class SpringTrap : PlacementObject
{
	public SpringTrap()
	{
	}

	protected override void Start()
	{
		base.Start();
	}

	protected override void Update()
	{
		base.Update();
	}
}
