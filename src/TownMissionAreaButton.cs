/*
 * Shows a pulsing badge on the town mission area button: a clear icon while the clear period
 * lasts, otherwise a new icon while the new period lasts, otherwise nothing. LateUpdate polls both
 * expiry dates every frame and starts the looping scale animation only when an icon turns on.
 */
using System;
using UnityEngine;

using Message;

public class TownMissionAreaButton : MonoBehaviour
{
	[SerializeField]
	private GameObject newIconObject;
	[SerializeField]
	private UISpriteAnimation newShineIconObject;
	[SerializeField]
	private GameObject clearIconObject;

	private float alphaValue;
	private bool bShow;
	private bool bProcess;
	
	void LateUpdate()
	{
		if (DateTime.Now < Singleton<GlobalDataManager>.I.GetTownMissionClearExpireDate())
		{
			// The animation starts only on the frame the icon becomes active, so it is not
			// restarted every frame.
			if (!clearIconObject.activeSelf)
			{
				clearIconObject.SetActive(true);
				var startScale = new Vector3(0.85f, 0.85f, 1f);
				var endScale = new Vector3(0.7f, 0.7f, 1f);
				NewAnimation(startScale, endScale, clearIconObject, null);
			}
			newIconObject.SetActive(false);
		}
		else if (DateTime.Now < Singleton<GlobalDataManager>.I.GetTownMissionNewExpireDate())
		{
			clearIconObject.SetActive(false);
			if (!this.newIconObject.activeSelf)
			{
				this.newIconObject.SetActive(true);
				var startScale = new Vector3(1.25f, 0.5f, 1f);
				NewAnimation(startScale, Vector3.one ,this.newIconObject, this.newShineIconObject);
			}
		}
		else
		{
			newIconObject.SetActive(false);
			clearIconObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// ボタンが押された時の処理.
	/// </summary>
	void OnButton()
	{
		OutGameManager.I.Menu.OpenTownMission(null, null, false, false);
	}

	/// <summary>
	/// 登場：文字のアニメーション
	/// </summary>
	public void NewAnimation( Vector3 startScale, Vector3 endScale, GameObject obj, UISpriteAnimation spriteAnimation)
	{
		// Stopping the named tween first keeps repeated calls from stacking loops. Each cycle pops
		// from startScale to endScale in 0.75 s, waits 2.75 s, snaps back in 0.01 s and calls
		// itself, so one cycle lasts about 3.5 s; the shine sprite restarts on each cycle.
		iTween.StopByName( obj, "NewAnimation");

		Action callback = delegate() {
			if(spriteAnimation != null){
				spriteAnimation.Reset();
			}
			Action oncompleteCallback = () => {
				NewAnimation( startScale , endScale , obj, spriteAnimation);
			};
			iTween.ScaleTo( obj, iTween.Hash
			(
				"name", "NewAnimation",
				"scale", startScale,
				"islocal", true,
				"time", 0.01f,
				"delay", 2.75f,
				"oncomplete", oncompleteCallback
			));
		};

		obj.transform.localScale = startScale;
		iTween.ScaleTo( obj, iTween.Hash
		(
			"name", "NewAnimation",
			"scale", endScale,
			"islocal", true,
			"time", 0.75f,
			"easetype", iTween.EaseType.easeOutElastic,
			"oncomplete", callback
		));
	}
}
