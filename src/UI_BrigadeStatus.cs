/*
 * Drives a three-tab status screen: the player's caps with active town building bonuses, bonuses
 * per weapon, and bonuses per tribe. Open must be called first. It takes the player model, builds
 * the tribe list and a bonus table indexed by tribe, spawns the bonus rows and tribe buttons, and
 * shows the summary tab. Tab buttons go through ToggleButton and TogglePanel. Weapon and tribe
 * buttons start a two-step iTween slide whose completion callback refreshes the labels. Tweens
 * named "move" on the weapon and tribe containers block further clicks while a slide runs.
 */
using System;
using System.Collections.Generic;
using Message;
using UnityEngine;


public class UI_BrigadeStatus : MonoBehaviour
{
	[SerializeField]
	private GameObject brigateStatusPanel;
	[SerializeField]
	private GameObject jobStatusPanel;
	[SerializeField]
	private GameObject charaTypeStatusPanel;
	[SerializeField]
	private UILabel deckMaxLabel;
	[SerializeField]
	private UILabel weaponMaxLabel;
	[SerializeField]
	private UILabel followMaxLabel;
	[SerializeField]
	private UILabel loveUpLabel;
	[SerializeField]
	private UILabel productionMoneyMaxLabel;
	[SerializeField]
	private UILabel productionSoulMaxLabel;
	[SerializeField]
	private GameObject m_PanelItemList;
	[SerializeField]
	private GameObject m_Separator;
	[SerializeField]
	private GameObject weaponAddParamObject;
	[SerializeField]
	private UILabel titleLabel;
	[SerializeField]
	private UILabel detailLabel;
	[SerializeField]
	private UILabel atkValueLabel;
	[SerializeField]
	private UILabel defValueLabel;
	[SerializeField]
	private UILabel hitValueLabel;
	[SerializeField]
	private UILabel hpValueLabel;
	[SerializeField]
	private UILabel spValueLabel;
	[SerializeField]
	private UISprite jobCursor;
	[SerializeField]
	private UISprite weaponIcon;
	[SerializeField]
	private GameObject charatypeAddParamObject;
	[SerializeField]
	private UILabel charatypeTitleLabel;
	[SerializeField]
	private UILabel charatypeDetailLabel;
	[SerializeField]
	private UILabel charatypeAtkValueLabel;
	[SerializeField]
	private UILabel charatypeDefValueLabel;
	[SerializeField]
	private UILabel charatypeHitValueLabel;
	[SerializeField]
	private UILabel charatypeHpValueLabel;
	[SerializeField]
	private UILabel charatypeSpValueLabel;
	[SerializeField]
	private UISprite typeCursor;
	[SerializeField]
	private UISprite m_SpriteFrame;
	[SerializeField]
	private GameObject navButtonDetail;
	[SerializeField]
	private GameObject navButtonWeapon;
	[SerializeField]
	private GameObject navButtonTribe;

	/// <summary>
	/// Stays null until Open; OnButtonClose checks for null before invoking it.
	/// </summary>
	private Action closeCallback;
	private PlayerModel.Param m_PlayerModel;
	private GameObject[] m_PanelObjects;
	private GameObject[] m_NavButtons;
	/// <summary>
	/// Weapon key such as "Sword" or "Spear". It is set before the slide starts, so a repeated
	/// click on the same weapon is ignored mid-animation.
	/// </summary>
	private string currentJob;
	/// <summary>
	/// Tribe id of the current selection, also used directly as an index into m_CharatypeAddParams.
	/// </summary>
	private int currentCharatypeId;
	private UI_CharatypeButton[] charatypeButtons;
	/// <summary>
	/// Slot i holds tribe type i's bonuses minus every active building bonus, floored at zero; Open
	/// rebuilds it on each call.
	/// </summary>
	[SerializeField]
	private UserStatusModel.AddParamTribe[] m_CharatypeAddParams;
	/// <summary>
	/// Tribes whose id is not 0, sorted ascending by id; this order sets button grid positions and
	/// the default selection.
	/// </summary>
	private List<TribeMasterModel.TribeParam> m_TribeMaster;
	private List<TownMasterModel.BuildingBonus> m_ActiveBuildingBonus;


	/// <summary>
	/// Must run before any tab or button handler, because it fills m_PanelObjects, m_NavButtons and
	/// the tribe data those handlers read. Each call instantiates a fresh set of bonus rows and
	/// tribe buttons.
	/// </summary>
	public void Open(PlayerModel.Param playerModel, Action onClose)
	{
		closeCallback = onClose;
		m_PlayerModel = playerModel;
		m_TribeMaster = Singleton<GlobalDataManager>.I.m_TribeMaster.tribeArr.FindAll((TribeMasterModel.TribeParam e) => e.id != 0);
		// a.id - b.id gives ascending order, e.g. ids 3, 1, 2 sort to 1, 2, 3.
		m_TribeMaster.Sort((TribeMasterModel.TribeParam a, TribeMasterModel.TribeParam b) => a.id - b.id);
		m_ActiveBuildingBonus = GetActiveBuildingBonus();

		UserStatusModel.Param status = Singleton<GlobalDataManager>.I.m_Player.status;
		// One slot per tribe type from 0 through GetMaxTribeID, so tribe ids index it directly.
		// Every tribe id later shown must fall in this range, or SetCharaTypeDetailInfo throws.
		this.m_CharatypeAddParams = new UserStatusModel.AddParamTribe[status.GetMaxTribeID + 1];

		UserStatusModel.AddParamTribe[] charatypeAddParams = this.m_CharatypeAddParams;
		for (int i = 0; i < charatypeAddParams.Length; i++)
		{
			charatypeAddParams[i] = new UserStatusModel.AddParamTribe();
			charatypeAddParams[i].tribeType = i;
			// Copies the player's entry for this tribe type if one exists; tribes without an entry
			// keep the field values of a new AddParamTribe.
			UserStatusModel.AddParamTribe addParamTribe = this.m_PlayerModel.addParameter.addTribe.Find((UserStatusModel.AddParamTribe o) => o.tribeType == i);
			if (addParamTribe != null)
			{
				charatypeAddParams[i].hpUp = addParamTribe.hpUp;
				charatypeAddParams[i].spUp = addParamTribe.spUp;
				charatypeAddParams[i].atkUp = addParamTribe.atkUp;
				charatypeAddParams[i].defUp = addParamTribe.defUp;
				charatypeAddParams[i].hitUp = addParamTribe.hitUp;
				charatypeAddParams[i].agiUp = addParamTribe.agiUp;
			}
		}
		// Subtracts each active building bonus from every tribe slot in turn, clamping at zero
		// after each step. For example, hpUp 10 with bonuses of 3 then 8 becomes 7, then -1, which
		// is clamped to 0.
		if (m_ActiveBuildingBonus.Count > 0)
		{
			foreach (UserStatusModel.AddParamTribe item in charatypeAddParams)
			{
				foreach (TownMasterModel.BuildingBonus bonus in m_ActiveBuildingBonus)
				{
					item.hpUp = Mathf.Max(0f, item.hpUp - bonus.hpUp);
					item.spUp = Mathf.Max(0f, item.spUp - bonus.spUp);
					item.atkUp = Mathf.Max(0f, item.atkUp - bonus.atkUp);
					item.defUp = Mathf.Max(0f, item.defUp - bonus.defUp);
					item.hitUp = Mathf.Max(0f, item.hitUp - bonus.hitUp);
					item.agiUp = Mathf.Max(0f, item.agiUp - bonus.agiUp);
				}
			}
		}
		// These arrays must be filled before TogglePanel and ToggleButton run, since both loop
		// over them.
		m_PanelObjects = new GameObject[]
		{
			brigateStatusPanel,
			jobStatusPanel,
			charaTypeStatusPanel
		};
		m_NavButtons = new GameObject[]
		{
			navButtonDetail,
			navButtonWeapon,
			navButtonTribe
		};
		SetupTownDetailPanel(playerModel, m_ActiveBuildingBonus);
		// The initial weapon key must match a case in SetJobDetailInfo, or the weapon labels stay
		// unset.
		currentJob = "Sword";
		SetJobDetailInfo(currentJob);
		// Defaults to the lowest non-zero tribe id; throws if the master holds no tribe besides id
		// 0.
		currentCharatypeId = m_TribeMaster[0].id;
		SetCharaTypeDetailInfo(currentCharatypeId);
		SetupCharatypeButtons();
		// Shows the summary tab and disables its nav button so it cannot be selected again.
		TogglePanel(brigateStatusPanel);
		ToggleButton(navButtonDetail);
	}

	/// <summary>
	/// Formats each cap as base plus bonus, e.g. maxCost 30 with costUp 5 gives "30(+5)". The love
	/// and production labels show only the bonus value.
	/// </summary>
	private void SetupTownDetailPanel(PlayerModel.Param playerModel, List<TownMasterModel.BuildingBonus> activeBuildingBonus)
	{
		deckMaxLabel.text = playerModel.status.maxCost + "(+" + playerModel.addParameter.costUp + ")";
		weaponMaxLabel.text = playerModel.status.maxWeapon + "(+" + playerModel.addParameter.weaponUp + ")";
		followMaxLabel.text = playerModel.status.maxFollow + "(+" + playerModel.addParameter.followUp + ")";
		loveUpLabel.text = playerModel.addParameter.loveUp.ToString();
		productionMoneyMaxLabel.text = playerModel.addParameter.addTotalMoneyMax.ToString();
		productionSoulMaxLabel.text = playerModel.addParameter.addTotalSoulMax.ToString();
		m_SpriteFrame.height = 910;
		if (activeBuildingBonus.Count > 0)
		{
			SetupBuildingBonusItemList(activeBuildingBonus);
		}
		else
		{
			// With no active bonuses, no rows are spawned and the separator is hidden.
			m_Separator.SetActive(false);
		}
	}

	/// <summary>
	/// Spawns one prefab row per bonus under m_PanelItemList. Rows step down by 120 units starting
	/// one step above the origin: i=0 sits at y=120, i=1 at 0, i=2 at -120.
	/// </summary>
	private void SetupBuildingBonusItemList(List<TownMasterModel.BuildingBonus> bonus)
	{
		for (int i = 0; i < bonus.Count; i++)
		{
			GameObject bonusItemObject = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_BuildingBonusItem")) as GameObject;
			bonusItemObject.transform.parent = m_PanelItemList.transform;
			// Scale and position are set after reparenting, so they apply in the list's local
			// space.
			bonusItemObject.transform.localScale = Vector3.one;
			bonusItemObject.transform.localPosition = Vector3.up * (i - 1) * -120f;
			UI_BuildingBonusItem bonusItem = bonusItemObject.GetComponent<UI_BuildingBonusItem>();
			bonusItem.Open(bonus[i]);
		}
	}

	/// <summary>
	/// Lays tribe buttons on a four-column grid inside the tribe panel, with x = column*155 - 235
	/// and y = -90*row - 75. So i=0 lands at (-235,-75), i=3 at (230,-75) and i=5 at (-80,-165).
	/// </summary>
	private void SetupCharatypeButtons()
	{
		for (int i = 0; i < m_TribeMaster.Count; i++)
		{
			GameObject charatypeButtonObject = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_CharatypeButton")) as GameObject;
			charatypeButtonObject.transform.parent = charaTypeStatusPanel.transform;
			charatypeButtonObject.transform.localScale = Vector3.one;
			charatypeButtonObject.transform.localPosition = new Vector3(i % 4 * 155 - 235, -90 * (i / 4) - 75);
			UI_CharatypeButton charatypeButton = charatypeButtonObject.GetComponent<UI_CharatypeButton>();
			// OnButtonCharaTypeDetail later matches the button text against short names to find
			// the tribe, so short names need to be distinct. The object name records the id.
			charatypeButton.Setup(m_TribeMaster[i].shortName, OnButtonCharaTypeDetail);
			charatypeButton.name = m_TribeMaster[i].id.ToString();
		}
	}

	/// <summary>
	/// Prefixes a sign and writes the magnitude: -5 gives "-5", 7 gives "+7", and 0 gives "0" with
	/// no sign.
	/// </summary>
	private void SetTextValue(UILabel label, int value)
	{
		string valueText = string.Empty;
		if (value < 0)
		{
			valueText = "-";
		}
		else if (value > 0)
		{
			valueText = "+";
		}
		valueText += Mathf.Abs(value);
		label.text = valueText;
	}

	/// <summary>
	/// Only runs the callback given to Open, if any; nothing here hides or destroys the screen.
	/// </summary>
	private void OnButtonClose()
	{
		if (closeCallback != null)
		{
			closeCallback();
		}
	}

	/// <summary>
	/// Derives the weapon key from the pressed object's name, e.g. "Button Axe" becomes "Axe". The
	/// click is ignored for the current weapon or while a "move" tween runs on the weapon
	/// container.
	/// </summary>
	private void OnButtonJobDetail(GameObject obj)
	{
		string jobName = obj.name.Replace("Button ", string.Empty);
		if (!(jobName == currentJob) && !iTween.IsRunningByName(weaponAddParamObject, "move"))
		{
			jobCursor.transform.position = obj.transform.position;
			ChangeJobDetail(jobName);
		}
	}

	/// <summary>
	/// Maps a weapon key to its label setter; "Spear" uses the lance setter and "Bow" the arrow
	/// setter. An unknown key or null leaves the labels as they were but still becomes currentJob.
	/// </summary>
	private void SetJobDetailInfo(string job)
	{
		if (job != null)
		{
			switch (job)
			{
			case "Sword":
				SetJobDetailSword();
				break;
			case "Glove":
				SetJobDetailGlove();
				break;
			case "Axe":
				SetJobDetailAxe();
				break;
			case "Spear":
				SetJobDetailLance();
				break;
			case "Bow":
				SetJobDetailArrow();
				break;
			case "Rod":
				SetJobDetailRod();
				break;
			case "DoubleSword":
				SetJobDetailDoubleSword();
				break;
			case "RiderLance":
				SetJobDetailRiderLance();
				break;
			}
		}
		currentJob = job;
	}

	/// <summary>
	/// Finds the tribe whose short name equals the button text; with duplicate short names, the
	/// lowest id wins because the list is sorted. The click is ignored when no tribe matches, when
	/// it is already selected, or while the tribe container is sliding.
	/// </summary>
	private void OnButtonCharaTypeDetail(UI_CharatypeButton button)
	{
		TribeMasterModel.TribeParam tribeParam = m_TribeMaster.Find((TribeMasterModel.TribeParam o) => o.shortName == button.text);
		if (tribeParam != null && tribeParam.id != currentCharatypeId && !iTween.IsRunningByName(charatypeAddParamObject, "move"))
		{
			this.typeCursor.transform.position = button.transform.position;
			ChangeCharatypeDetail(tribeParam.id);
		}
	}

	/// <summary>
	/// An id not in m_TribeMaster changes nothing. Values come from the building-reduced table
	/// built in Open and always get a "+" prefix, so zero shows as "+0%".
	/// </summary>
	private void SetCharaTypeDetailInfo(int id)
	{
		TribeMasterModel.TribeParam tribeParam = m_TribeMaster.Find((TribeMasterModel.TribeParam o) => o.id == id);
		if (tribeParam != null)
		{
			UserStatusModel.AddParamTribe addParamTribe = m_CharatypeAddParams[id];
			if (addParamTribe != null)
			{
				charatypeTitleLabel.text = tribeParam.name;
				// The tribe name is passed as argument {0} to the localized detail text.
				charatypeDetailLabel.text = string.Format(Singleton<MessageManager>.I.GetMessage(Common_msg.TOWN_CHARACTER_TYPE_DETAIL), tribeParam.name);
				charatypeAtkValueLabel.text = "+" + addParamTribe.atkUp + "%";
				charatypeDefValueLabel.text = "+" + addParamTribe.defUp + "%";
				charatypeHitValueLabel.text = "+" + addParamTribe.hitUp + "%";
				charatypeHpValueLabel.text = "+" + addParamTribe.hpUp + "%";
				charatypeSpValueLabel.text = "+" + addParamTribe.spUp + "%";
			}
		}
	}

	/// <summary>
	/// Weapon setters read the player's bonuses directly, unlike tribe values, which have active
	/// building bonuses subtracted in Open. Each setter fills the title, description, icon sprite
	/// and five stat labels.
	/// </summary>
	private void SetJobDetailSword()
	{
		UserStatusModel.AddParameter swordpar = m_PlayerModel.addParameter;
		titleLabel.text = Singleton<MessageManager>.I.GetMessage(Common_msg.TOWN_SWORD);
		detailLabel.text = Singleton<MessageManager>.I.GetMessage(Common_msg.TOWN_SWORD_DETAIL);
		weaponIcon.spriteName = "elm_swd";
		atkValueLabel.text = "+" + swordpar.swordAtkUp + "%";
		defValueLabel.text = "+" + swordpar.swordDefUp + "%";
		hitValueLabel.text = "+" + swordpar.swordHitUp + "%";
		hpValueLabel.text = "+" + swordpar.swordHpUp + "%";
		spValueLabel.text = "+" + swordpar.swordSpUp + "%";
	}

	private void SetJobDetailRod()
	{
		UserStatusModel.AddParameter addParameter = this.m_PlayerModel.addParameter;
		titleLabel.text = Singleton<MessageManager>.I.GetMessage(Common_msg.TOWN_ROD);
		detailLabel.text = Singleton<MessageManager>.I.GetMessage(Common_msg.TOWN_ROD_DETAIL);
		weaponIcon.spriteName = "elm_rod";
		atkValueLabel.text = "+" + addParameter.rodAtkUp + "%";
		defValueLabel.text = "+" + addParameter.rodDefUp + "%";
		hitValueLabel.text = "+" + addParameter.rodHitUp + "%";
		hpValueLabel.text = "+" + addParameter.rodHpUp + "%";
		spValueLabel.text = "+" + addParameter.rodSpUp + "%";
	}

	/// <summary>
	/// Used for the "Spear" key and reads the spear fields.
	/// </summary>
	private void SetJobDetailLance()
	{
		UserStatusModel.AddParameter addParameter = this.m_PlayerModel.addParameter;
		titleLabel.text = Singleton<MessageManager>.I.GetMessage(Common_msg.TOWN_LANCE);
		detailLabel.text = Singleton<MessageManager>.I.GetMessage(Common_msg.TOWN_LANCE_DETAIL);
		weaponIcon.spriteName = "elm_lnc";
		atkValueLabel.text = "+" + addParameter.spearAtkUp + "%";
		defValueLabel.text = "+" + addParameter.spearDefUp + "%";
		hitValueLabel.text = "+" + addParameter.spearHitUp + "%";
		hpValueLabel.text = "+" + addParameter.spearHpUp + "%";
		spValueLabel.text = "+" + addParameter.spearSpUp + "%";
	}

	private void SetJobDetailGlove()
	{
		UserStatusModel.AddParameter addParameter = this.m_PlayerModel.addParameter;
		titleLabel.text = Singleton<MessageManager>.I.GetMessage(Common_msg.TOWN_GLOVE);
		detailLabel.text = Singleton<MessageManager>.I.GetMessage(Common_msg.TOWN_GLOVE_DETAIL);
		weaponIcon.spriteName = "elm_glv";
		atkValueLabel.text = "+" + addParameter.gloveAtkUp + "%";
		defValueLabel.text = "+" + addParameter.gloveDefUp + "%";
		hitValueLabel.text = "+" + addParameter.gloveHitUp + "%";
		hpValueLabel.text = "+" + addParameter.gloveHpUp + "%";
		spValueLabel.text = "+" + addParameter.gloveSpUp + "%";
	}

	private void SetJobDetailAxe()
	{
		UserStatusModel.AddParameter addParameter = this.m_PlayerModel.addParameter;
		titleLabel.text = Singleton<MessageManager>.I.GetMessage(Common_msg.TOWN_AXE);
		detailLabel.text = Singleton<MessageManager>.I.GetMessage(Common_msg.TOWN_AXE_DETAIL);
		weaponIcon.spriteName = "elm_axe";
		atkValueLabel.text = "+" + addParameter.axeAtkUp + "%";
		defValueLabel.text = "+" + addParameter.axeDefUp + "%";
		hitValueLabel.text = "+" + addParameter.axeHitUp + "%";
		hpValueLabel.text = "+" + addParameter.axeHpUp + "%";
		spValueLabel.text = "+" + addParameter.axeSpUp + "%";
	}

	/// <summary>
	/// Used for the "Bow" key and reads the bow fields.
	/// </summary>
	private void SetJobDetailArrow()
	{
		UserStatusModel.AddParameter addParameter = this.m_PlayerModel.addParameter;
		titleLabel.text = Singleton<MessageManager>.I.GetMessage(Common_msg.TOWN_ARROW);
		detailLabel.text = Singleton<MessageManager>.I.GetMessage(Common_msg.TOWN_ARROW_DETAIL);
		weaponIcon.spriteName = "elm_bow";
		atkValueLabel.text = "+" + addParameter.bowAtkUp + "%";
		defValueLabel.text = "+" + addParameter.bowDefUp + "%";
		hitValueLabel.text = "+" + addParameter.bowHitUp + "%";
		hpValueLabel.text = "+" + addParameter.bowHpUp + "%";
		spValueLabel.text = "+" + addParameter.bowSpUp + "%";
	}

	/// <summary>
	/// Used for the "DoubleSword" key and reads the wsword fields.
	/// </summary>
	private void SetJobDetailDoubleSword()
	{
		UserStatusModel.AddParameter addParameter = this.m_PlayerModel.addParameter;
		titleLabel.text = Singleton<MessageManager>.I.GetMessage(Common_msg.TOWN_DOUBLESWORD);
		detailLabel.text = Singleton<MessageManager>.I.GetMessage(Common_msg.TOWN_DOUBLESWORD_DETAIL);
		weaponIcon.spriteName = "elm_wswd";
		atkValueLabel.text = "+" + addParameter.wswordAtkUp + "%";
		defValueLabel.text = "+" + addParameter.wswordDefUp + "%";
		hitValueLabel.text = "+" + addParameter.wswordHitUp + "%";
		hpValueLabel.text = "+" + addParameter.wswordHpUp + "%";
		spValueLabel.text = "+" + addParameter.wswordSpUp + "%";
	}

	/// <summary>
	/// Used for the "RiderLance" key; its title and detail come from the dragon rider messages.
	/// </summary>
	private void SetJobDetailRiderLance()
	{
		UserStatusModel.AddParameter addParameter = this.m_PlayerModel.addParameter;
		titleLabel.text = Singleton<MessageManager>.I.GetMessage(Common_msg.TOWN_DRAGONRIDER);
		detailLabel.text = Singleton<MessageManager>.I.GetMessage(Common_msg.TOWN_DRAGONRIDER_DETAIL);
		weaponIcon.spriteName = "elm_ride";
		atkValueLabel.text = "+" + addParameter.riderAtkUp + "%";
		defValueLabel.text = "+" + addParameter.riderDefUp + "%";
		hitValueLabel.text = "+" + addParameter.riderHitUp + "%";
		hpValueLabel.text = "+" + addParameter.riderHpUp + "%";
		spValueLabel.text = "+" + addParameter.riderSpUp + "%";
	}

	/// <summary>
	/// First half of the swap: slides the weapon container left to local x -600 over 0.25 s. iTween
	/// then calls OnCompleteChangeJob on this object with the new key. The tween name "move" is
	/// what OnButtonJobDetail checks to block clicks.
	/// </summary>
	private void ChangeJobDetail(string jobName)
	{
		currentJob = jobName;
		iTween.MoveTo(weaponAddParamObject, iTween.Hash(new object[]
		{
			"name",
			"move",
			"x",
			-600,
			"islocal",
			true,
			"easeType",
			"easeInQuart",
			"time",
			0.25f,
			"oncomplete",
			"OnCompleteChangeJob",
			"oncompleteparams",
			jobName,
			"oncompletetarget",
			base.gameObject
		}));
	}

	/// <summary>
	/// Snaps the container to x 600, refreshes the labels, then slides it back to 0, so the panel
	/// leaves to the left and re-enters from the right. TogglePanel also calls this directly to
	/// replay the entrance when the weapon tab opens.
	/// </summary>
	private void OnCompleteChangeJob(string job)
	{
		Vector3 localPosition = weaponAddParamObject.transform.localPosition;
		localPosition.x = 600f;
		weaponAddParamObject.transform.localPosition = localPosition;
		SetJobDetailInfo(job);
		iTween.MoveTo(weaponAddParamObject, iTween.Hash(new object[]
		{
			"name",
			"move",
			"x",
			0,
			"islocal",
			true,
			"easeType",
			"easeOutQuart",
			"time",
			0.25f
		}));
	}

	/// <summary>
	/// Same two-step slide as ChangeJobDetail, but for the tribe container. The id is stored before
	/// the tween, so clicking the same button mid-slide is ignored.
	/// </summary>
	private void ChangeCharatypeDetail(int id)
	{
		currentCharatypeId = id;
		iTween.MoveTo(charatypeAddParamObject, iTween.Hash(new object[]
		{
			"name",
			"move",
			"x",
			-600,
			"islocal",
			true,
			"easeType",
			"easeInQuart",
			"time",
			0.25f,
			"oncomplete",
			"OnCompleteChangeCharaType",
			"oncompleteparams",
			id,
			"oncompletetarget",
			base.gameObject
		}));
	}

	/// <summary>
	/// Mirrors OnCompleteChangeJob for the tribe container, refreshing from the table by tribe id.
	/// </summary>
	private void OnCompleteChangeCharaType(int id)
	{
		Vector3 localPosition = charatypeAddParamObject.transform.localPosition;
		localPosition.x = 600f;
		charatypeAddParamObject.transform.localPosition = localPosition;
		SetCharaTypeDetailInfo(id);
		iTween.MoveTo(charatypeAddParamObject, iTween.Hash(new object[]
		{
			"name",
			"move",
			"x",
			0,
			"islocal",
			true,
			"easeType",
			"easeOutQuart",
			"time",
			0.25f
		}));
	}

	/// <summary>
	/// Each tab handler does nothing when its panel is already active; otherwise it swaps the
	/// disabled nav button and the visible panel.
	/// </summary>
	private void OnButtonDetail()
	{
		if (!brigateStatusPanel.activeInHierarchy)
		{
			ToggleButton(navButtonDetail);
			TogglePanel(brigateStatusPanel);
		}
	}

	private void OnButtonJob()
	{
		if (!jobStatusPanel.activeInHierarchy)
		{
			ToggleButton(navButtonWeapon);
			TogglePanel(jobStatusPanel);
		}
	}

	private void OnButtonCharaType()
	{
		if (!charaTypeStatusPanel.activeInHierarchy)
		{
			ToggleButton(navButtonTribe);
			TogglePanel(charaTypeStatusPanel);
		}
	}

	/// <summary>
	/// Activates only the given panel among the three. Opening the weapon or tribe tab replays the
	/// slide-in with the current selection, which also rewrites its labels.
	/// </summary>
	private void TogglePanel(GameObject panelObject)
	{
		foreach (GameObject panel in m_PanelObjects)
		{
			panel.SetActive(panel == panelObject);
		}
		if (panelObject == jobStatusPanel)
		{
			OnCompleteChangeJob(currentJob);
		}
		else if (panelObject == charaTypeStatusPanel)
		{
			OnCompleteChangeCharaType(currentCharatypeId);
		}
	}

	private void ToggleButton(GameObject buttonObject)
	{
		foreach (GameObject navButton in m_NavButtons)
		{
			UIButton button = navButton.GetComponent<UIButton>();
			if (!(button == null))
			{
				if (navButton == buttonObject)
				{
					// The chained assignment gives the collider and the button the same state: the
					// current tab's button is disabled and the others enabled. Nav objects without
					// a UIButton are skipped.
					button.isEnabled = (button.collider.enabled = false);
				}
				else
				{
					button.isEnabled = (button.collider.enabled = true);
				}
			}
		}
	}

	/// <summary>
	/// A master bonus is active when, for every target, the user has at least value1 buildings with
	/// that id whose status is not 2; a bonus with no targets is always active. For example, a
	/// target of building 5 with value1 2 is met by three building-5 entries of which one has
	/// status 2.
	/// </summary>
	private List<TownMasterModel.BuildingBonus> GetActiveBuildingBonus()
	{
		TownManager townManager = Singleton<TownManager>.I;
		List<TownMasterModel.BuildingBonus> activeBonuses = new List<TownMasterModel.BuildingBonus>();
		List<TownModel.BuiltBuildingInfo> builtBuildings = townManager.Data.userCityBuildingArr.FindAll((TownModel.BuiltBuildingInfo o) => o.status != 2);
		foreach (TownMasterModel.BuildingBonus bonus in Singleton<GlobalDataManager>.I.townMaster.cityBuildingBonusMasterArr)
		{
			bool isActive = true;
			foreach (TownMasterModel.BuildingTarget target in bonus.targetBuildingIds)
			{
				if (builtBuildings.FindAll((TownModel.BuiltBuildingInfo o) => o.bId == target.buildingId).Count < target.value1)
				{
					isActive = false;
					break;
				}
			}
			if (isActive)
			{
				activeBonuses.Add(bonus);
			}
		}
		return activeBonuses;
	}
}
