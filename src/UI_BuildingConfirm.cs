using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// The building confirmation UI.
/// </summary>
public class UI_BuildingConfirm : UIController
{
	/// <summary>
	/// Root that the open animation scales and whose widgets are refreshed when the animation ends.
	/// </summary>
	[SerializeField]
	private GameObject dialogObject;

	/// <summary>
	/// Sets the base frame sprite.
	/// </summary>
	[SerializeField]
	private UISprite baseFrameSprite;

	/// <summary>
	/// Sets the close button.
	/// </summary>
	[SerializeField]
	private UIButton closeButton;

	/// <summary>
	/// Sets the confirm title UI.
	/// </summary>
	[SerializeField]
	private UI_BuildingConfirmTitle confirmTitle;

	/// <summary>
	/// Sets the confirm info UI.
	/// </summary>
	[SerializeField]
	private UI_BuildingConfirmInfo confirmInfo;

	/// <summary>
	/// Sets the confirm param UI.
	/// </summary>
	[SerializeField]
	private UI_BuildingConfirmParam confirmParam;

	/// <summary>
	/// Sets the resource frame sprite.
	/// </summary>
	[SerializeField]
	private UISprite resourceFrameSprite;

	/// <summary>
	/// Sets the confirm reosurce UI.
	/// </summary>
	[SerializeField]
	private UI_BuildingConfirmResource confirmResource;

	/// <summary>
	/// Sets the confirm item UI.
	/// </summary>
	[SerializeField]
	private UI_BuildingConfirmItem confirmItem;

	/// <summary>
	/// Sets the confirm button UI.
	/// </summary>
	[SerializeField]
	private UI_BuildingConfirmButton confirmButton;

	/// <summary>
	/// Sets the confirm cancel button game object.
	/// </summary>
	[SerializeField]
	private GameObject confirmCancelButtonObject;

	/// <summary>
	/// Sets the confirm enable button game object.
	/// </summary>
	[SerializeField]
	private GameObject confirmEnableButtonObject;

	/// <summary>
	/// Is upgrade or not.
	/// </summary>
	private bool isUpgrade = false;

	/// <summary>
	/// Building master data.
	/// </summary>
	private BuildingModel.Param buildingData;

	/// <summary>
	/// Building information data.
	/// </summary>
	private BuildingModel.BuildingInfo buildindInfo;

	/// <summary>
	/// Call back func build enable or not.
	/// </summary>
	private Action<bool> callbackDelegater;

	public UIPanel panel;

	/// <summary>
	/// Gets the building Id.
	/// </summary>
	/// <value>The building identifier.</value>
	public int BuildingId { get; private set; }

    /// <summary>
    /// Builds the key from the active buildable entry as "bId_bLevel_bNum", so 12, 3, 2 gives
    /// "12_3_2". Returns empty when either buildable entry is missing, when the lower entry's level
    /// exceeds the player's, or when this building's count already reaches bNum.
    /// </summary>
    public static string GetBuildingItemSaveName(int id)
    {
        TownMasterModel.Buildable buildableInfo = TownManager.I.GetActiveBuildableInfo(id);
        TownMasterModel.Buildable lowerBuildableInfo = TownManager.I.GetLowerBuildableInfo(id);
        if (buildableInfo == null || lowerBuildableInfo == null)
        {
            return string.Empty;
        }
        if (lowerBuildableInfo.level > GlobalDataManager.I.m_Player.status.level)
        {
            return string.Empty;
        }
        if (buildableInfo.bNum <= TownManager.I.GetBuildingCount(id))
        {
            return string.Empty;
        }

        return buildableInfo.bId + "_" + buildableInfo.bLevel + "_" + buildableInfo.bNum;
    }

    /// <summary>
    /// Open this instance.
    /// </summary>
    /// <param name="buildingId">Building identifier.</param>
    /// <param name="level">Level.</param>
    /// <param name="bUpgrade">If set to <c>true</c> b upgrade.</param>
    /// <param name="onComplete">On complete.</param>
    public void Open(int buildingId, int level, bool bUpgrade, Action<bool> onComplete)
	{
		gameObject.SetActive(true);
		// buildingId must be in the master list and level must be one of its levels; both lookups
		// are used unchecked.
		BuildingId = buildingId;
		this.callbackDelegater = onComplete;
		this.isUpgrade = bUpgrade;

		buildingData = GlobalDataManager.I.townMaster.cityBuildingMasterArr.Find((o) => o.bId == buildingId);
		buildindInfo = buildingData.cityBuildlingLevelMasterArr.Find((o)=>(o.bLevel == level)) ;
		this.SetupMenu(buildingData, buildindInfo, this.isUpgrade);

		// Starts at zero scale and grows to full size in 0.1 s with linear easing.
		dialogObject.transform.localScale = Vector3.zero;
		iTween.ScaleTo(dialogObject, iTween.Hash(	"scale", Vector3.one,
													"islocal", true,
													"time", 0.1f,
													"easetype", iTween.EaseType.linear,
													"oncomplete", new Action(()=> {
			// Once at full scale, each panel that draws one of the dialog's widgets is collected
			// once and rebuilt. Widgets with no draw call are skipped.
			List<UIPanel> panels = new List<UIPanel>();

			foreach(UIWidget widget in dialogObject.GetComponentsInChildren<UIWidget>())
			{
				if(widget.drawCall == null) continue;
				if(!panels.Contains(widget.drawCall.panel)) panels.Add(widget.drawCall.panel);
			}

			foreach(UIPanel panel in panels)
			{
				panel.Update();
				panel.SetDirty();
				panel.Refresh();
			}
		})));
	}

	/// <summary>
	/// Setup the UI.
	/// </summary>
	/// <param name="data">Data.</param>
	/// <param name="info">Info.</param>
	/// <param name="bUpgrade">If set to <c>true</c> b upgrade.</param>
	private void SetupMenu(BuildingModel.Param data, BuildingModel.BuildingInfo info, bool bUpgrade)
	{
		// Upper frame = title + info + param + 20, then a 10 gap, then resource frame = item +
		// resource + 60. Placing the upper top at half the total centres the stack. Example: parts
		// of 280 and 140 give frames of 300 and 200, a total of 510, an upper top of 255 and a
		// resource top of -55.
		int height = 0;
		int tmpHeight = 0;
		tmpHeight += this.confirmTitle.GetHeight(data, info);
		tmpHeight += this.confirmInfo.GetHeight(data, info);
		tmpHeight += this.confirmParam.GetHeight(data, info);
		tmpHeight += 20;
		
		this.baseFrameSprite.height = tmpHeight;
		height += tmpHeight + 10;

		int resourceHeight = 0;
		resourceHeight += this.confirmItem.GetHeight(data, info);
		resourceHeight += this.confirmResource.GetHeight(data, info);
		resourceHeight += 60;

		this.resourceFrameSprite.height = resourceHeight;
		height += resourceHeight;

		Vector3 pos;
		float top = height / 2.0f;
		pos = this.baseFrameSprite.transform.localPosition;
		pos.y = top;
		this.baseFrameSprite.transform.localPosition = pos;

		float top2 = this.baseFrameSprite.transform.localPosition.y - tmpHeight - 10;
		pos = this.resourceFrameSprite.transform.localPosition;
		pos.y = top2;
		this.resourceFrameSprite.transform.localPosition = pos;

		// Resource content starts 30 below its frame top. Each Setup moves top or top2 down by
		// ref, so the call order is the stacking order.
		top2 -= 30f;
		this.confirmTitle.Setup(ref top, data, info, bUpgrade);
		this.confirmInfo.Setup(ref top, data, info);
		this.confirmParam.Setup(ref top, data, info);

		this.confirmItem.Setup(ref top2, data, info);
		this.confirmResource.Setup(ref top2, data, info);
		this.confirmButton.Setup(ref top2, data, info, bUpgrade);

        // ここで表示するものを決める。
        if (bUpgrade)
        {
            // The close button appears only when upgrading.
            this.closeButton.gameObject.SetActive(true);
        }
        else
        {
            this.closeButton.gameObject.SetActive(false);
        }
	}

	/// <summary>
	/// Close with the specified decision.
	/// </summary>
	/// <param name="decision">Whether the building was decided.</param>
	private void Close(bool decision)
	{
		// Restores full scale before hiding; Open sets it back to zero when the dialog is shown
		// again.
		dialogObject.transform.localScale = Vector3.one;
		gameObject.SetActive(false);

		// Call the callback function.
		if(callbackDelegater != null)
		{
			callbackDelegater(decision);
		}
	}

	/// <summary>
	/// Raises the cancel button event.
	/// </summary>
	private void OnButtonCancel()
	{
		// False reports that nothing was decided.
		Close(false);
	}

	/// <summary>
	/// Raises the OK button event.
	/// </summary>
	private void OnButtonOK()
	{
		// A positive crystal cost asks first, naming the title and cost; No leaves the dialog
		// open. A cost of zero closes at once with true.
		if (0 < buildindInfo.crystal) {
			string textMessage = string.Format (Singleton<MessageManager>.I.GetMessage (Message.Common_msg.TOWN_CONSTRUCT_CRYSTAL_CONFIRM), this.confirmTitle.GetTitle(), buildindInfo.crystal);
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, textMessage, (r) => {
				if (Dialog.Result.Yes == r) { Close (true); }
			});
		} else {
			Close (true);
		}
	}

    /// <summary>
    /// get/set tutorial enable
    /// </summary>
    private bool IsTutorialEnable { get; set; }

    /// <summary>
    /// set tutorial status
    /// </summary>
    /// <param name="isTutorialEnable">tutorial on/off</param>
    public void SetTutorial(bool isTutorialEnable)
    {
        this.IsTutorialEnable = isTutorialEnable;

        if (this.IsTutorialEnable)
        {
            // Points the tutorial finger at the enabled confirm button; turning the tutorial off
            // removes the finger.
            this.CreateFinger(this.confirmEnableButtonObject, true, true);
        }
        else
        {
            this.DestroyFinger(true);
        }
    }
}
