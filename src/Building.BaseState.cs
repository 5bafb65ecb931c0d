/*
 * Base for building states, giving an ID list and empty OnSelect and OnUnselect hooks that
 * subclasses override.
 */
using UnityEngine;

public class BuildingStateBase : StateBase<Building>
{
	public enum ID
	{
		Idle = 0,
		Construction,
		ConstructionComplete,
	}

	public BuildingStateBase(Building b) : base(b)
	{
	}

	public virtual void OnSelect()
	{
	}
	public virtual void OnUnselect ()
	{
	}
}
