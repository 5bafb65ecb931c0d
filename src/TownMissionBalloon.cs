/*
 * Floats a mission balloon over a chosen building and fades it in or out. Show sets the target and
 * the fade direction. Each frame, LateUpdate moves the balloon above the building, picks the
 * clear, new or in-progress icon from the expiry dates and steps the alpha. OnButton opens the
 * town mission menu unless a building is being moved.
 */
using System;
using UnityEngine;

using Message;

public class TownMissionBalloon : MonoBehaviour
{
	[SerializeField]
	private GameObject inprogressIconObject;
	[SerializeField]
	private GameObject newIconObject;
	[SerializeField]
	private GameObject clearIconObject;

	Building targetBuilding;

	float alphaValue;
	bool bShow;
	bool bProcess;

	private enum IconMode
	{
		None,
		Default,
		New,
		Clear,

		MAX,
	}
	private IconMode iconMode;

	void LateUpdate()
	{
		if (null != targetBuilding && null != targetBuilding.ModelObject)
		{
			// The point 3 units above the model is projected to viewport coordinates by the 3D
			// camera, then mapped back to world space by the 2D camera, with z set to 0.
			var offset = targetBuilding.ModelObject.transform.position;
			offset.y += 3f;
			Vector3 viewportPos = CameraManager.I.root3D.camera.WorldToViewportPoint(offset);
			Vector3 current2DViewportPos = CameraManager.I.root2D.camera.ViewportToWorldPoint(viewportPos);
			Vector3 newPos = new Vector3();
			newPos.x = current2DViewportPos.x;
			newPos.y = current2DViewportPos.y;
			newPos.z = 0;
			this.transform.position = newPos;
		}

		var iconMode = IconMode.None;
		if (DateTime.Now < Singleton<GlobalDataManager>.I.GetTownMissionClearExpireDate())
		{
			clearIconObject.SetActive(true);
			inprogressIconObject.SetActive(false);
			newIconObject.SetActive(false);
			iconMode = IconMode.Clear;
		}
		else if (DateTime.Now < Singleton<GlobalDataManager>.I.GetTownMissionNewExpireDate())
		{
			newIconObject.SetActive(true);
			inprogressIconObject.SetActive(false);
			clearIconObject.SetActive(false);
			iconMode = IconMode.New;
		}
		else
		{
			inprogressIconObject.SetActive(true);
			newIconObject.SetActive(false);
			clearIconObject.SetActive(false);
			iconMode = IconMode.Default;
		}

		// A change of icon restarts the fade from alpha 0.
		if (iconMode != this.iconMode)
		{
			this.alphaValue = 0;
			bProcess = true;
			this.iconMode = iconMode;
		}

		if (!bProcess)
		{
			return;
		}

		UpdateSpriteAlpha();

		// Alpha moves 0.2 per frame, so a full fade takes about five or six frames. When a
		// fade-out reaches zero, the balloon deactivates and drops its target.
		if (bShow)
		{
			if (alphaValue >= 1)
			{
				bProcess = false;
			}
			else
			{
				alphaValue += 0.2f;
			}
		}
		else
		{
			if (gameObject.activeInHierarchy)
			{
				if (alphaValue <= 0)
				{
					gameObject.SetActive(false);
					targetBuilding = null;
					bProcess = false;
				}
				else
				{
					alphaValue -= 0.2f;
				}
			}
		}
	}

	void UpdateSpriteAlpha()
	{
		UISprite[] sprites = this.GetComponentsInChildren<UISprite>();
		foreach(UISprite sprite in sprites)
		{
			sprite.alpha = alphaValue;
		}
	}

	public void Show(bool show, Building target = null)
	{
		if(show == bShow)
		{
			return;
		}

		// The object is activated even when hiding so that LateUpdate can run the fade-out. A null
		// target keeps the previous building.
		this.gameObject.SetActive(true);

		if(null != target)
		{
			this.targetBuilding = target;
		}

		bProcess = true;
		bShow = show;

		if(show)
		{
			alphaValue = 0;
		}
		else
		{
			alphaValue = 1;
		}
	}

	
	/// <summary>
	/// ボタンが押された時の処理.
	/// </summary>
	void OnButton()
	{
		// NULL参照で落ちる
		if(null == targetBuilding)
		{
			return;
		}
		if(TownManager.IsValid() && TownManager.I.IsExploreTransition)
		{
			return;
		}

		// The mission menu opens only if no building is selected or the selected one is not
		// moving; closing the menu cancels the selection.
		Building targetAction = TownManager.I.GetTargetBuilding();
		bool isReserveSelect = false;
		//移動予約
		if (null == targetAction) {
			isReserveSelect = true;
		} else {
			if (targetAction.MoveStateMode == Building.MoveMode.None) {
				isReserveSelect = true;
			}
		}
		//移動中でなければミッションを開く
		if (isReserveSelect) {
			OutGameManager.I.Menu.OpenTownMission(null, () => {
				TownManager.I.CancelSelectBuilding(null);
			}, false, false);
		}
	}


	/// <summary>
	/// Returns the requested state, which can differ from what is visible while a fade runs.
	/// </summary>
	public bool IsShow() {
		return this.bShow;
	}



}
