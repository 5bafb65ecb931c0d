/*
 * Shows this placement object's hp bar, created hidden at quest setup, only while myChara's
 * FookTarget is this object, polling that each Update and destroying the bar with the object.
 */
using UnityEngine;
using System.Collections;

public class FookShotTarget : PlacementObject
{
	public override void SetupQuestData(InGameManager.PlacementObject data)
	{
		base.SetupQuestData(data);

		if (hpBar == null) {
			SetupHpBar ();
			hpBar.gameObject.SetActive (false);
		}
		SetupIcon (UI_Life.IconType.FookTarget);
	}

	protected override void Update ()
	{
		base.Update ();

		UpdateIcon ();
	}
	private void UpdateIcon()
	{
		if (Singleton<CharacterManager>.I.myChara == null) {
			return;
		}
		bool show = Singleton<CharacterManager>.I.myChara.FookTarget == this;
		SetActiveIcon (show);
	}

	public void SetActiveIcon( bool show )
	{
		// Returns early when visibility already matches, so steady frames start no coroutine.
		if (hpBar != null && hpBar.gameObject.activeInHierarchy == show) {
			return;
		}
		StartCoroutine (SetActiveIcon_Impl(show));
	}
	private IEnumerator SetActiveIcon_Impl( bool show )
	{
		// Applies the change only at end of frame.
		yield return new WaitForEndOfFrame ();
		if (hpBar != null) {
			hpBar.gameObject.SetActive (show);
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy ();
		if (hpBar != null)
		{
			Destroy (hpBar.gameObject);
		}
	}
}
