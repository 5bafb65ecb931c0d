/*
 * Hides both menus and the inn place, then runs owner.m_WeaponCreateExecAction, which must be set
 * before entering this state.
 */
using UnityEngine;

public partial class UI_Inn
{
	public class State_WeaponEnhanceExec : State_Base
	{
		public override void Open()
		{
			Singleton<OutGameManager>.I.Menu.CloseTopMenu();
			Singleton<OutGameManager>.I.Menu.CloseBottomMenu();

			owner.m_PlaceInn.SetActive(false);
			owner.m_PlaceWeapon.SetActive(true);

			owner.m_WeaponCreateExecAction();
		}
	}
}
