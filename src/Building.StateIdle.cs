/*
 * Idle building state: on entry it marks the building selected and refreshes the town info, then
 * passes select and unselect calls straight to the building.
 */
using UnityEngine;

/// <summary>
/// 施設：なにもしないだらだら中
/// </summary>
public class BuildingStateIdle : BuildingStateBase
{
	public BuildingStateIdle(Building b) : base(b)
	{
	}

	public override int GetID()
	{
		// The literal 0 equals BuildingStateBase.ID.Idle.
		return 0;
	}
	
	public override void Start()
	{
		owner.SetSelect(true);
		
		Singleton<TownManager>.I.RefreshTownInfo();
	}

	public override IState Update()
	{
		return this;
	}
	
	public override void OnSelect()
	{
		owner.SetSelect(true);
	}
	public override void OnUnselect ()
	{
		owner.SetSelect(false);
	}
}
