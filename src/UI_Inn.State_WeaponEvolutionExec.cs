/*
 * Runs the enhance exec Open, then hides the inn place once more.
 */
using UnityEngine;

public partial class UI_Inn
{
	public class State_WeaponEvolutionExec : State_WeaponEnhanceExec
	{
		public override void Open()
		{
			base.Open();

			owner.m_PlaceInn.SetActive(false);
		}
	}
}
