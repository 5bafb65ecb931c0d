/*
 * Shows a facility's info dialog for its current level. Open finds that level's row and fills the
 * title and description. It shows at most one status section: max-value bonuses, percentage
 * bonuses, or production. It sizes the frame by adding up element heights, places the storage
 * button, scales the dialog in, and then loads the facility image. While a building is set and
 * statusType is Production, Update refreshes the production progress every frame. Close hides the
 * dialog, calls the callback with false and clears the target. The storage button asks for
 * confirmation before sending the storage request.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// 施設情報
/// </summary>
public class BuildingInfoMenu : MonoBehaviour
{
	//---------------------------
#region SerializeField メンバ

	[SerializeField]
	private GameObject			dialogObject;
	[SerializeField]
	private UISprite			dialogFrameSprite;
	[SerializeField]
	private UISprite			titleSprite;
	[SerializeField]
	private UILabel				titleLabel;
	[SerializeField]
	private UISprite			detailSprite;
	[SerializeField]
	private UILabel				detailLabel;
	[SerializeField]
	private UITexture			buildingTexture;
	[SerializeField]
	private UIPanel 			statusPanel;

	// 最大値施設用
	[SerializeField]
	private MaxStatus			maxStatusObject;
	/// <summary>
	/// 武器強化施設の表示用
	/// </summary>
	[SerializeField]
	private WeaponStatus		weaponStatusObject;
	/// <summary>
	/// 生産施設の表示用
	/// </summary>
	[SerializeField]
	private ProductionStatus	productionStatusObject;

	/// <summary>
	/// 保管用ボタン(保管可能な場合だけ有効にする)
	/// </summary>
	[SerializeField]
	private UIButton storageButton;
	/// <summary>
	/// 保管用のサイズ調整用UI
	/// </summary>
	[SerializeField]
	private UISprite storageSprite;

#endregion


	/// <summary>
	/// Up to four rows, each an object and its value label; SetupMaxStatus shows and stacks them.
	/// </summary>
	[System.Serializable]
	public class MaxStatus
	{
		public GameObject BaseObject;
		public GameObject DeckObject;
		public UILabel DeckValueLabel;
		public GameObject FollowObject;
		public UILabel FollowValueLabel;
		public GameObject LoveObject;
		public UILabel LoveValueLabel;
		public GameObject WeaponObject;
		public UILabel WeaponValueLabel;
	}

	/// <summary>
	/// Three prebuilt layouts with one, two and three slots; SetupWeaponStatus shows exactly one of
	/// them.
	/// </summary>
	[System.Serializable]
	public class WeaponStatus
	{
		public GameObject BaseObject;
		public GameObject Param1;
		public ParamObject Param1_1;
		public GameObject Param2;
		public ParamObject Param2_1;
		public ParamObject Param2_2;
		public GameObject Param3;
		public ParamObject Param3_1;
		public ParamObject Param3_2;
		public ParamObject Param3_3;

		[System.Serializable]
		public class ParamObject
		{
			public UILabel NameLabel;
			public UILabel ValueLabel;
		}
	}

	/// <summary>
	/// The labels and slider are filled by UpdateProductionInfo.
	/// </summary>
	[System.Serializable]
	public class ProductionStatus
	{
		public GameObject BaseObject;

		public UILabel ProductionValue;
		public UISlider ProductionSlider;
		public UILabel ProductionSliderValue;
		public UISprite ProductionIcon;
	}


	/// <summary>
	/// Update only acts when the value is Production.
	/// </summary>
	private enum StatusType
	{
		None = 0,
		Max,		// 数値UPタイプ
		Weapon,		// 武器強化タイプ
		Production	// 生産タイプ
	}

	/// <summary>
	/// Rows appear in the order Open adds them: Deck, Follow, Weapon, Love.
	/// </summary>
	enum MaxStatusType{
		None = 0,
		Deck,
		Follow,
		Weapon,
		Love,
	}

	private StatusType statusType;
	private Building targetBuilding;
	private System.Action<bool> completeCallback;

	public void Open(Building target, System.Action<bool> onComplete )
	{
		targetBuilding = target;
		completeCallback = onComplete;

		BuildingModel.BuildingInfo info = target.Data.cityBuildlingLevelMasterArr.Find(o => o.bLevel == target.Level);

		// The frame height starts at 60. Each shown element adds its height plus a gap of 10, or
		// 17 for a multi-row max section. For example, a title of 40, a detail of 80 and a one-row
		// section of 100 give 60+50+90+110 = 310.
		int addHieght = 60;

		//タイトル作成
		titleLabel.text = target.Data.name;
		// Walls get no level suffix. A building under construction gets the constructing text
		// after its level.
		if (target.Data.category != (int)Building.BuildType.WALL)
		{
			if (!targetBuilding.isStartup)
			{
				titleLabel.text += "("+Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_LV) + target.Level.ToString()+")";
			}
			else
			{
				titleLabel.text += "("+Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_LV) + target.Level.ToString()+" "+Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_BUILD_CONSTRUCTING)+")";
			}
		}

		// 説明文作成
		detailLabel.text = target.Data.description;

		addHieght += 10 + titleSprite.height;
		addHieght += 10 + detailSprite.height;
		// All three sections are hidden first. If no bonus is positive, none is shown and no
		// height is added.
		maxStatusObject.BaseObject.SetActive(false);
		weaponStatusObject.BaseObject.SetActive(false);
		productionStatusObject.BaseObject.SetActive(false);

		// 生産施設のアイコンスプライトの設定
		if (productionStatusObject.ProductionIcon != null)
		{
			// Money takes icon index 1, and every other resource type takes index 0.
			if (target.Data.resourceType == (int) Refer.BuildingResourceType.Money)
			{
				productionStatusObject.ProductionIcon.spriteName = ProductionValueIcon.RESOURCE_ICON_NAME[1];
			}
			else
			{
				productionStatusObject.ProductionIcon.spriteName = ProductionValueIcon.RESOURCE_ICON_NAME[0];
			}
		}

		// 最大値
		List<MaxStatusType> statusTypeList = new List<MaxStatusType>();
		statusTypeList.Clear();
		if (0 < info.costUp) statusTypeList.Add (MaxStatusType.Deck);
		if (0 < info.followUp) statusTypeList.Add (MaxStatusType.Follow);
		if (0 < info.weaponUp) statusTypeList.Add (MaxStatusType.Weapon);
		if (0 < info.loveUp) statusTypeList.Add (MaxStatusType.Love);
		// Max-value bonuses come first. The percentage and production sections are only tried when
		// all four max bonuses are zero or less. Production needs both a positive rate and a
		// positive cap for the same resource.
		if (statusTypeList.Count <= 0)
		{
			// パラメータ
			// agiUp has no stat row, so it opens no section.
			if ((0 < info.atkUp) ||
				(0 < info.defUp) ||
				(0 < info.hitUp) ||
				(0 < info.hpUp)  ||
				(0 < info.spUp)  )
			{
				// 武器強化施設
				SetupWeaponStatus(info);
				addHieght += 10 + (int)statusPanel.height;
			}
			else if ((0 < info.addMoney && 0 < info.addMoneyMax) ||
					 (0 < info.addSoul && 0 < info.addSoulMax))
			{
				// 生産施設
				SetupProductionStatus(info);
				addHieght += 10 + (int)statusPanel.height;
			}
		}
		else
		{
			SetupMaxStatus(statusTypeList, info);
			if (1 < statusTypeList.Count)
			{
				addHieght += 17 + (int)statusPanel.height;
			}
			else
			{
				addHieght += 10 + (int)statusPanel.height;
			}
		}


		// 保管ボタンサイズ設定
		if( targetBuilding.Data.keep != 0 && !targetBuilding.isStartup)
		{
			storageButton.gameObject.SetActive(true);
			// The collider and the enabled flag are set together with visibility, so a hidden
			// button takes no clicks.
			storageButton.collider.enabled = storageButton.isEnabled = true;
			Vector3 localPos = storageButton.transform.localPosition;
			localPos.y = -(addHieght + 20);
			storageButton.transform.localPosition = localPos;
			addHieght += 10 + storageSprite.height;
		}
		else
		{
			storageButton.gameObject.SetActive(false);
			storageButton.collider.enabled = storageButton.isEnabled = false;
		}


		// 設定
		dialogFrameSprite.height = addHieght;
		Vector3 pos = dialogObject.transform.localPosition;
		// Integer division moves the dialog up by half the frame height, so 310 and 311 both give
		// 155.
		pos.y = addHieght / 2;
		dialogObject.transform.localPosition = pos;

		// 開放
		gameObject.SetActive(true);
		// The image stays hidden and empty until the asynchronous load delivers a texture.
		buildingTexture.gameObject.SetActive( false );
		buildingTexture.mainTexture = null;


		// The dialog grows linearly from zero to full size over 0.1 s. On completion, every child
		// UIPanel is refreshed, and each pass of the loop also starts a load of the level's image
		// at index 0.
		dialogObject.transform.localScale = Vector3.zero;
		iTween.ScaleTo(dialogObject, iTween.Hash(
			"scale", Vector3.one,
			"islocal", true,
			"time", 0.1f,
			"easetype", iTween.EaseType.linear,
			"oncomplete", (Action)(() =>
			{
				// ビルボードの表示を再描画する
				foreach (var panel in dialogObject.GetComponentsInChildren<UIPanel>()) {
					panel.Refresh();

					// 施設イメージのロード
					buildingTexture.mainTexture = null;
					StartCoroutine( Singleton<ResourceManager>.I.LoadAsync( info.GetImagePath(0), this, (AssetModel asset) => {
						// A failed load returns null and leaves the image hidden.
						if ( asset == null ) {
							return;
						}
						var t = asset.asset as Texture2D;

						// Unity's null check skips the assignment if the texture widget was
						// destroyed before the load finished.
						if ( buildingTexture != null ) {
							buildingTexture.mainTexture = t;
							buildingTexture.gameObject.SetActive( true );
						}
					}, true, false, true ) );
				}
			})
		) );
	}

	/// <summary>
	/// Every row is hidden and moved to the origin first. The chosen rows are then stacked: a
	/// single row sits at y 0, and two or more start at 25 and step down by 50. For example, three
	/// rows sit at 25, -25 and -75.
	/// </summary>
	void SetupMaxStatus(List<MaxStatusType> types, BuildingModel.BuildingInfo info)
	{
		statusType = StatusType.Max;
		maxStatusObject.BaseObject.SetActive(true);
		maxStatusObject.DeckObject.SetActive(false);
		maxStatusObject.FollowObject.SetActive(false);
		maxStatusObject.LoveObject.SetActive(false);
		maxStatusObject.WeaponObject.SetActive(false);
		maxStatusObject.DeckObject.transform.localPosition = Vector3.zero;
		maxStatusObject.FollowObject.transform.localPosition = Vector3.zero;
		maxStatusObject.LoveObject.transform.localPosition = Vector3.zero;
		maxStatusObject.WeaponObject.transform.localPosition = Vector3.zero;
		float posy = (types.Count == 1) ? 0 : 25.0f;

		for (int i = 0; i < types.Count; i++)
		{
			MaxStatusType type = types[i];

			// A finished building shows the player's current maximum followed by this level's
			// bonus. For example, maxCost 100 and costUp 20 show "100(+20)".
			if (!targetBuilding.isStartup)
			{
				switch (type)
				{
				case MaxStatusType.Deck:
					maxStatusObject.DeckObject.SetActive(true);
					maxStatusObject.DeckValueLabel.text = Singleton<GlobalDataManager>.I.m_Player.status.maxCost.ToString() + "(+" + info.costUp.ToString() + ")";
					Vector3 deckPos = maxStatusObject.DeckObject.transform.localPosition;
					deckPos.y = posy;
					maxStatusObject.DeckObject.transform.localPosition = deckPos;
					break;
				case MaxStatusType.Follow:
					maxStatusObject.FollowObject.SetActive(true);
					maxStatusObject.FollowValueLabel.text = Singleton<GlobalDataManager>.I.m_Player.status.maxFollow.ToString() + "(+" + info.followUp.ToString() + ")";
					Vector3 followPos = maxStatusObject.FollowObject.transform.localPosition;
					followPos.y = posy;
					maxStatusObject.FollowObject.transform.localPosition = followPos;
					break;
				case MaxStatusType.Weapon:
					maxStatusObject.WeaponObject.SetActive(true);
					maxStatusObject.WeaponValueLabel.text = Singleton<GlobalDataManager>.I.m_Player.status.maxWeapon.ToString() + "(+" + info.weaponUp.ToString() + ")";
					Vector3 weaponPos = maxStatusObject.WeaponObject.transform.localPosition;
					weaponPos.y = posy;
					maxStatusObject.WeaponObject.transform.localPosition = weaponPos;
					break;
				case MaxStatusType.Love:
					maxStatusObject.LoveObject.SetActive(true);
					maxStatusObject.LoveValueLabel.text = info.loveUp.ToString();
					Vector3 lovePos = maxStatusObject.LoveObject.transform.localPosition;
					lovePos.y = posy;
					maxStatusObject.LoveObject.transform.localPosition = lovePos;
					break;
				};
				posy -= 50.0f;
			}
			else
			{
				// Under construction, the previous level's bonus is subtracted from this level's,
				// and the difference is added to the current maximum. For example, 100 with costUp
				// 30 and a previous 20 shows "110(+30)". At level 1, or with no previous row, the
				// full bonus is added.
				BuildingModel.BuildingInfo lastInfo = null;
				if (targetBuilding.Level > 1)
				{
					lastInfo = targetBuilding.Data.cityBuildlingLevelMasterArr.Find(o => o.bLevel == (targetBuilding.Level-1));
				}
				switch (type)
				{
				case MaxStatusType.Deck:
					int deckUp = info.costUp;
					if (targetBuilding.Level > 1 && lastInfo != null)
					{
						deckUp -= lastInfo.costUp;
					}
					maxStatusObject.DeckObject.SetActive(true);
					maxStatusObject.DeckValueLabel.text = (Singleton<GlobalDataManager>.I.m_Player.status.maxCost + deckUp).ToString() + "(+" + info.costUp.ToString() + ")";
					Vector3 deckPos = maxStatusObject.DeckObject.transform.localPosition;
					deckPos.y = posy;
					maxStatusObject.DeckObject.transform.localPosition = deckPos;
					break;
				case MaxStatusType.Follow:
					int followUp = info.followUp;
					if (targetBuilding.Level > 1 && lastInfo != null)
					{
						followUp -= lastInfo.followUp;
					}
					maxStatusObject.FollowObject.SetActive(true);
					maxStatusObject.FollowValueLabel.text = (Singleton<GlobalDataManager>.I.m_Player.status.maxFollow + followUp).ToString() + "(+" + info.followUp.ToString() + ")";
					Vector3 followPos = maxStatusObject.FollowObject.transform.localPosition;
					followPos.y = posy;
					maxStatusObject.FollowObject.transform.localPosition = followPos;
					break;
				case MaxStatusType.Weapon:
					int weaponUp = info.weaponUp;
					if (targetBuilding.Level > 1 && lastInfo != null)
					{
						weaponUp -= lastInfo.weaponUp;
					}
					maxStatusObject.WeaponObject.SetActive(true);
					maxStatusObject.WeaponValueLabel.text = (Singleton<GlobalDataManager>.I.m_Player.status.maxWeapon + weaponUp).ToString() + "(+" + info.weaponUp.ToString() + ")";
					Vector3 weaponPos = maxStatusObject.WeaponObject.transform.localPosition;
					weaponPos.y = posy;
					maxStatusObject.WeaponObject.transform.localPosition = weaponPos;
					break;
				case MaxStatusType.Love:
					int loveUp = info.loveUp;
					if (targetBuilding.Level > 1 && lastInfo != null)
					{
						loveUp -= lastInfo.loveUp;
					}
					maxStatusObject.LoveObject.SetActive(true);
					// In both branches, the Love row shows only this level's loveUp.
					maxStatusObject.LoveValueLabel.text = info.loveUp.ToString();
					Vector3 lovePos = maxStatusObject.LoveObject.transform.localPosition;
					lovePos.y = posy;
					maxStatusObject.LoveObject.transform.localPosition = lovePos;
					break;
				};
				posy -= 50.0f;
			}
		}
	}

	/// <summary>
	/// Counts the positive attack, defense, hit, HP and SP bonuses to pick a layout: three or more
	/// use three slots, two use two slots, and zero or one use one. Slots are then filled in that
	/// fixed order as "+N%". For example, atk 5 and hp 10 give ATK +5% and then HP +10%.
	/// </summary>
	void SetupWeaponStatus(BuildingModel.BuildingInfo info)
	{
		weaponStatusObject.BaseObject.SetActive(true);

		int paramCount = 0;
		if (0 < info.atkUp) paramCount++;
		if (0 < info.defUp) paramCount++;
		if (0 < info.hitUp) paramCount++;
		if (0 < info.hpUp)  paramCount++;
		if (0 < info.spUp)  paramCount++;

		WeaponStatus.ParamObject[] paramArr = new WeaponStatus.ParamObject[3];
		if (3 <= paramCount)
		{
			weaponStatusObject.Param1.SetActive(false);
			weaponStatusObject.Param2.SetActive(false);
			weaponStatusObject.Param3.SetActive(true);
			paramArr[0] = weaponStatusObject.Param3_1;
			paramArr[1] = weaponStatusObject.Param3_2;
			paramArr[2] = weaponStatusObject.Param3_3;
		}
		else if (paramCount == 2) {
			weaponStatusObject.Param1.SetActive(false);
			weaponStatusObject.Param2.SetActive(true);
			weaponStatusObject.Param3.SetActive(false);
			paramArr[0] = weaponStatusObject.Param2_1;
			paramArr[1] = weaponStatusObject.Param2_2;
			paramArr[2] = null;
		}
		else 
		{
			weaponStatusObject.Param1.SetActive(true);
			weaponStatusObject.Param2.SetActive(false);
			weaponStatusObject.Param3.SetActive(false);
			paramArr[0] = weaponStatusObject.Param1_1;
			paramArr[1] = null;
			paramArr[2] = null;
		}

		int count = 0;
		// The length and null checks stop filling once the chosen layout has no free slot left, so
		// extra bonuses are not shown.
		if (0 < info.atkUp && paramArr.Length > count && paramArr[count] != null)
		{
			paramArr[count].NameLabel.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_ATK);
			paramArr[count].ValueLabel.text = "+" + info.atkUp.ToString()+"%";
			count++;
		}
		if (0 < info.defUp && paramArr.Length > count && paramArr[count] != null)
		{
			paramArr[count].NameLabel.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_DEF);
			paramArr[count].ValueLabel.text = "+" + info.defUp.ToString() + "%";
			count++;
		}
		if (0 < info.hitUp && paramArr.Length > count && paramArr[count] != null)
		{
			paramArr[count].NameLabel.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_CRITICAL);
			paramArr[count].ValueLabel.text = "+" + info.hitUp.ToString() + "%";
			count++;
		}
		if (0 < info.hpUp && paramArr.Length > count && paramArr[count] != null)
		{
			paramArr[count].NameLabel.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_HP);
			paramArr[count].ValueLabel.text = "+" + info.hpUp.ToString() + "%";
			count++;
		}
		if (0 < info.spUp && paramArr.Length > count && paramArr[count] != null)
		{
			paramArr[count].NameLabel.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_SP);
			paramArr[count].ValueLabel.text = "+" + info.spUp.ToString() + "%";
			count++;
		}
	}

	void SetupProductionStatus(BuildingModel.BuildingInfo info) 
	{ 
		// Setting Production lets Update keep refreshing the progress while the dialog is open.
		statusType = StatusType.Production;

		productionStatusObject.BaseObject.SetActive(true);
		UpdateProductionInfo();
	}

	public void Close() 
	{
		// The scale is set back to full size before hiding, and Open shrinks it to zero again next
		// time.
		dialogObject.transform.localScale = Vector3.one;
		gameObject.SetActive(false);

		if( completeCallback != null ) {
			completeCallback( false );
		}

		// Clearing the callback means a second Close does not call it again. Clearing the target
		// stops the Update refresh.
		targetBuilding = null;
		completeCallback = null;
	}
	
	private void Update() 
	{
		// Unity's object test is false after Close clears the target or after the building object
		// is destroyed.
		if (targetBuilding && statusType == StatusType.Production)
		{
			UpdateProductionInfo();
		}
	}

	/// <summary>
	/// The labels are left unchanged in any of these cases: the building reports no production, the
	/// resource type is None or unknown, no level row exists, or the rate or cap for that resource
	/// is zero or less. Otherwise the rate is shown with two decimals, so 1.5 shows "1.50". With 30
	/// of 120, the slider is set to 0.25 and the text to "30/120".
	/// </summary>
	private void UpdateProductionInfo()
	{
		int nowValue = 0;
		int maxValue = 0;
		if(!targetBuilding.GetProductionValue(out nowValue, out maxValue))
		{
			return;
		}

		if (targetBuilding.Data.resourceType == (int)Refer.BuildingResourceType.None)
		{
			return;
		}

		BuildingModel.BuildingInfo info = targetBuilding.Data.cityBuildlingLevelMasterArr.Find(o => o.bLevel == targetBuilding.Level);
		if (info == null) { return; }

		float productionValue = 0;
		switch ((Refer.BuildingResourceType)targetBuilding.Data.resourceType)
		{
		case Refer.BuildingResourceType.Money:
			if (0 >= info.addMoney) { return; }
			if (0 >= info.addMoneyMax) { return; }
			productionValue = info.addMoney;
			break;
			case Refer.BuildingResourceType.Soul:
			if (0 >= info.addSoul) { return; }
			if (0 >= info.addSoulMax) { return; }
			productionValue = info.addSoul;
			break;
		default:
			return;
		}

		productionStatusObject.ProductionValue.text = productionValue.ToString("F2");
		// A cap of zero or less would divide by zero, so the slider is emptied and the text
		// cleared instead.
		if (0 >= maxValue)
		{
			productionStatusObject.ProductionSlider.value = 0.0f;
			productionStatusObject.ProductionSliderValue.text = string.Empty;
		}
		else
		{
			productionStatusObject.ProductionSlider.value = (float)nowValue / (float)maxValue;
			productionStatusObject.ProductionSliderValue.text = nowValue.ToString() + "/" + maxValue.ToString();
		}
	}


	private void OnClickStorage()
	{
		// The title text, including any level suffix, is placed into the confirmation message.
		string message = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_STORAGE_CONFIRM), titleLabel.text);
		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo,
													message,
													(Dialog.Result r)=>{
				// Only Yes sends the storage request and closes the dialog; the dialog closes
				// right after the request without waiting for the server. Any other answer leaves
				// the dialog open.
				if( r == Dialog.Result.Yes ) {
					Singleton<TownManager>.I.RequestServerStorageBuilding(targetBuilding);
					Close();
				}
			},
			false );
	}

	private void OnClickClose()
	{
		Close();
	}
}
