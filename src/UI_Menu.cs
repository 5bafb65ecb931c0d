/*
 * Runs the menu layer of the out-of-game screens: a top bar, a bottom navigation bar, a pop-up
 * common menu, and the panels these open. Most panels follow one pattern. Any live instance is
 * destroyed, the prefab is loaded from Resources under this object, and its component is kept in a
 * field. The panel's close callback then destroys it, nulls the field and recounts the badges from
 * GlobalDataManager's player data. Bottom buttons are enabled from the tutorial state and the
 * current OutGameManager scene, and OnButton dispatches many clicks by the clicked object's name.
 * Slide animations share one iTween name per object, so a new slide stops the one still running.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Network = App.Network;

public class UI_Menu : UIController
{
	[SerializeField]
	private UI_TopMenu m_TopMenu;
	[SerializeField]
	private GameObject m_TopMenuStatus;
	[SerializeField]
	private GameObject m_TopMenuBoost;
	[SerializeField]
	private UIButton m_TopMenuItemButton;
	[SerializeField]
	private UIButton m_TopMenuMenuButton;
	[SerializeField]
	private GameObject m_ItemButton;
	[SerializeField]
	private GameObject m_GuildButton;
	[SerializeField]
	private UIButton m_GuildUIButton;
	[SerializeField]
	private GameObject m_AchievementButton;
	[SerializeField]
	private GameObject m_OptionButton;
	[SerializeField]
	private GameObject m_PresentButton;
	[SerializeField]
	private GameObject m_BottomMenu;
	/// <summary>
	/// Awake points each anchor at the system GUI camera, and both bottom-bar slides zero each
	/// anchor's local y before moving the bar.
	/// </summary>
	[SerializeField]
	private List<UIAnchor> m_BottomButtonAnchors;
	[SerializeField]
	private UIButton m_ButtonBottomQuest;
	[SerializeField]
	private UIButton m_ButtonBottomTown;
	[SerializeField]
	private UIButton m_ButtonBottomInn;
	[SerializeField]
	private UIButton m_ButtonBottomPortal;
	[SerializeField]
	private UIButton m_ButtonBottomGacha;
	[SerializeField]
	private UISprite m_SpriteBottomQuest;
	[SerializeField]
	private UISprite m_SpriteBottomTown;
	[SerializeField]
	private UISprite m_SpriteBottomInn;
	[SerializeField]
	private UISprite m_SpriteBottomPortal;
	[SerializeField]
	private UISprite m_SpriteBottomGacha;
	[SerializeField]
	private GameObject m_SpriteBottomQuestLabel;
	[SerializeField]
	private GameObject m_SpriteBottomTownLabel;
	[SerializeField]
	private GameObject m_SpriteBottomInnLabel;
	[SerializeField]
	private GameObject m_SpriteBottomPortalLabel;
	[SerializeField]
	private GameObject m_SpriteBottomGachaLabel;
	/// <summary>
	/// Shown or hidden by RefreshBottomMenu from GlobalDataManager.IsValidMutualFollow; the null
	/// check there lets this reference stay unassigned.
	/// </summary>
	[SerializeField]
	private UISprite m_RequestMutualFollowBadge;
	[SerializeField]
	private UISprite m_RequestInviteMultiplayBadge;
	/// <summary>
	/// OpenBottomMenu hides all five lights, then shows and pulses only the one for the current
	/// OutGameManager scene.
	/// </summary>
	[SerializeField]
	private UITexture m_SpriteBottomQuestSelectingLight;
	[SerializeField]
	private UITexture m_SpriteBottomTownSelectingLight;
	[SerializeField]
	private UITexture m_SpriteBottomInnSelectingLight;
	[SerializeField]
	private UITexture m_SpriteBottomPortalSelectingLight;
	[SerializeField]
	private UITexture m_SpriteBottomGachaSelectingLight;
	[SerializeField]
	private GameObject m_CommonMenu;
	[SerializeField]
	private UIButton m_CommonMenuButtonSerial;
	[SerializeField]
	private UIButton m_CommonMenuButtonFriend;
	[SerializeField]
	private UIButton m_CommonMenuButtonPresent;
	[SerializeField]
	private UIButton m_CommonMenuButtonProfile;
	[SerializeField]
	private UIButton m_CommonMenuButtonLanguage;
	[SerializeField]
	private UILabel m_CommonMenuServerTime;
	[SerializeField]
	private UIButton m_CommonMenuButtonOption;
	[SerializeField]
	private UIButton m_CommonMenuButtonMutualFollow;
	[SerializeField]
	private UI_InputSerial m_SerialInput;
	[SerializeField]
	private UI_Opinion m_OpinionInput;
	/// <summary>
	/// RefreshBadge sets these counts from the player's status, or to zero while the player's name
	/// is not yet modified.
	/// </summary>
	[SerializeField]
	private UIController.UIBadge m_BadgeFriend;
	[SerializeField]
	private UIController.UIBadge m_BadgePresent;
	[SerializeField]
	private UIController.UIBadge m_BadgeAchievemnt;
	[SerializeField]
	private UIController.UIBadge m_BadgeChat;
	/// <summary>
	/// These panels exist only while open and are null otherwise. CloseAll destroys them, while the
	/// unit detail is only hidden so it can be reused.
	/// </summary>
	private UI_UserStatus m_UserStatus;
	private UI_Option m_Option;
	private UI_ItemList m_ItemList;
	private UI_Present m_Present;
	private UI_TownMission m_TownMission;
	private UI_UnitDetail m_UnitDetail;
	private UI_WeaponSkillDetail m_WeaponSkillDetail;
	/// <summary>
	/// Created on the first non-empty CreateBoardNotify call under the top status object, then
	/// reused for later message lists.
	/// </summary>
	private UI_BoardNotify m_BoardNotify;
	private UI_MutualFollow m_MutualFollow;
	[SerializeField]
	private UI_AreaTalkReadReward m_AreaTalkReadReward;
	public GameObject GuildButton
	{
		get
		{
			return this.m_GuildButton;
		}
	}
	public GameObject ButtonButtomGacha
	{
		get
		{
			return this.m_ButtonBottomGacha.gameObject;
		}
	}
	public UI_UnitDetail UnitDetail
	{
		get
		{
			return this.m_UnitDetail;
		}
	}
	public UI_AreaTalkReadReward AreaTalkReadReward
	{
		get
		{
			return this.m_AreaTalkReadReward;
		}
	}
	public UI_Finger m_TutorialFinger
	{
		get;
		private set;
	}
	/// <summary>
	/// activeInHierarchy is false when an inactive parent hides the panel, so this reports what is
	/// actually on screen.
	/// </summary>
	public bool IsUnitDetailOpen
	{
		get
		{
			return this.m_UnitDetail != null && this.m_UnitDetail.gameObject.activeInHierarchy;
		}
	}
	public bool IsWeaponDetailOpen
	{
		get
		{
			return this.m_WeaponSkillDetail != null && this.m_WeaponSkillDetail.gameObject.activeInHierarchy;
		}
	}
	/// <summary>
	/// Order matters: anchors get the camera, the unit detail is built, and the platform icons are
	/// set before CloseAll hides and resets everything.
	/// </summary>
	private void Awake()
	{
		using (List<UIAnchor>.Enumerator enumerator = this.m_BottomButtonAnchors.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				UIAnchor anchor = enumerator.Current;
				anchor.uiCamera = Singleton<UIManager>.I.SystemGUICamera.camera;
			}
		}
		this.InitUnitDetail();
		this.SetupPlatform();
		this.CloseAll();
		// EnableFacebookReward and DisableFacebookReward use the icon without a null check, so it
		// must exist before RequestSnsInfo first runs; the check keeps an icon already present.
		if (this.facebookLoginRewardIcon == null)
		{
			GameObject iconObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_TownMissionIcon"));
			iconObject.transform.parent = this.facebookLoginRewardIconLocator;
			iconObject.transform.localPosition = Vector3.zero;
			this.facebookLoginRewardIcon = iconObject.GetComponent<UI_TownMissionIcon>();
		}
	}
	/// <summary>
	/// Rebuilds the server time label every frame from GlobalDataManager's current time.
	/// </summary>
	private void Update()
	{
		this.m_CommonMenuServerTime.text = this.CalculateTimeString();
	}
	/// <summary>
	/// The hour is shifted 16 hours forward modulo 24, then shown on a 12-hour clock. Example: Hour
	/// 3, Minute 5, Second 9 gives (3+16)%24 = 19, 19%12 = 7, and "PST 7:05:09 PM". Hour 20 gives
	/// 12, whose %12 is 0, so it prints "12" with PM. Hour 8 gives 0, so it prints "12" with AM.
	/// </summary>
	private string CalculateTimeString()
	{
		DateTime currentTime = Singleton<GlobalDataManager>.I.m_CurrentTime;
		int hour = (currentTime.Hour + 16) % 24;
		return new System.Text.StringBuilder().Append("PST").Append(" ").Append((hour % 12 != 0) ? (hour % 12).ToString() : "12").Append(":" + ((currentTime.Minute >= 10) ? string.Empty : "0")).Append(currentTime.Minute.ToString()).Append(":" + ((currentTime.Second >= 10) ? string.Empty : "0")).Append(currentTime.Second.ToString()).Append(" ").Append((hour >= 12) ? "PM" : "AM").ToString();
	}
	/// <summary>
	/// The pause flag is not checked, so the request badges refresh both when the app pauses and
	/// when it resumes.
	/// </summary>
	private void OnApplicationPause(bool pauseStatus)
	{
		this.RefreshBottomMenu();
	}
	/// <summary>
	/// Each call destroys the old panel and builds a new one, so isAccessoryOpen picks the prefab
	/// at call time. The new panel starts hidden.
	/// </summary>
	public void InitWeaponSkillDetail(bool isAccessoryOpen)
	{
		this.DestroyWeaponSkillDetail();
		this.CreateWeaponSkillDetail(isAccessoryOpen);
		if (this.m_WeaponSkillDetail != null)
		{
			this.m_WeaponSkillDetail.gameObject.SetActive(false);
		}
	}
	/// <summary>
	/// Rebuilds the panel so the prefab matches the player's IsEnableWeaponSkill at call time. The
	/// new panel starts hidden until OpenUnitDetail shows it.
	/// </summary>
	public void InitUnitDetail()
	{
		this.DestroyUnitDetail();
		this.CreateUnitDetail();
		if (this.m_UnitDetail != null)
		{
			this.m_UnitDetail.gameObject.SetActive(false);
		}
	}
	/// <summary>
	/// Example: with IsEnableWeaponSkill true, the "_v2" prefab loads. Position is set in world
	/// space to (0,0,-1) after parenting, while the scale is set locally.
	/// </summary>
	private void CreateUnitDetail()
	{
		string path = (!Singleton<GlobalDataManager>.I.m_Player.IsEnableWeaponSkill) ? "UI/Prefabs/UI_UnitDetail" : "UI/Prefabs/UI_UnitDetail_v2";
		GameObject unitDetailObject = UnityEngine.Object.Instantiate(Resources.Load(path)) as GameObject;
		unitDetailObject.transform.parent = base.transform;
		unitDetailObject.transform.localScale = Vector3.one;
		unitDetailObject.transform.position = Vector3.back;
		this.m_UnitDetail = unitDetailObject.GetComponent<UI_UnitDetail>();
	}
	private void DestroyUnitDetail()
	{
		if (this.m_UnitDetail != null)
		{
			UnityEngine.Object.Destroy(this.m_UnitDetail.gameObject);
			this.m_UnitDetail = null;
		}
	}
	/// <summary>
	/// If instantiation yields no GameObject, m_WeaponSkillDetail stays null, because
	/// DestroyWeaponSkillDetail cleared it first. This is why every caller null-checks it.
	/// </summary>
	private void CreateWeaponSkillDetail(bool isOpenAccessorySkill)
	{
		string prefabPath = "UI/Prefabs/UI_WeaponSkillDetail";
		if (isOpenAccessorySkill)
		{
			prefabPath = "UI/Prefabs/UI_WeaponSkillDetail_v2";
		}
		GameObject weaponSkillDetailObject = UnityEngine.Object.Instantiate(Resources.Load(prefabPath)) as GameObject;
		if (weaponSkillDetailObject != null)
		{
			weaponSkillDetailObject.transform.parent = base.transform;
			weaponSkillDetailObject.transform.localScale = Vector3.one;
			weaponSkillDetailObject.transform.position = Vector3.zero;
			this.m_WeaponSkillDetail = weaponSkillDetailObject.GetComponent<UI_WeaponSkillDetail>();
		}
	}
	private void DestroyWeaponSkillDetail()
	{
		if (this.m_WeaponSkillDetail != null)
		{
			UnityEngine.Object.Destroy(this.m_WeaponSkillDetail.gameObject);
			this.m_WeaponSkillDetail = null;
		}
	}
	[SerializeField]
	private UnityEngine.Transform facebookLoginRewardIconLocator;
	private UI_TownMissionIcon facebookLoginRewardIcon;
	[SerializeField]
	private UILabel facebookLoginLabel;
	[SerializeField]
	private UnityEngine.Vector3[] commonButtonPos;
	[SerializeField]
	private UIButton m_ButtonAchievement;
	[SerializeField]
	private UISprite m_SpriteIconAchievement_ios;
	[SerializeField]
	private UISprite m_SpriteIconAchievement_ggl;
	[SerializeField]
	private UIButton m_ButtonChat;
	public UIButton ButtonAchievement
	{
		get
		{
			return this.m_ButtonAchievement;
		}
	}
	/// <summary>
	/// With the iOS purchase type, the whole achievement button is hidden and the method returns
	/// before touching either icon. Otherwise the "ggl" icon is shown and the "ios" icon hidden,
	/// each only if assigned.
	/// </summary>
	private void SetupPlatform()
	{
		if (Native.GetPurchaseType() == Native.PURCHASE_TYPE.ios)
		{
			this.m_ButtonAchievement.gameObject.SetActive(false);
			return;
		}
		if (this.m_SpriteIconAchievement_ggl != null)
		{
			this.m_SpriteIconAchievement_ggl.gameObject.SetActive(true);
		}
		if (this.m_SpriteIconAchievement_ios != null)
		{
			this.m_SpriteIconAchievement_ios.gameObject.SetActive(false);
		}
	}
	/// <summary>
	/// Lays out the common-menu buttons from commonButtonPos. The mutual-follow button takes slot 0
	/// only when the name is modified and the friend-link app argument is present, and the other
	/// four shift down one slot. Example: with 5 positions, Friend moves to slot 1 and Serial to
	/// slot 4. Without that argument, four slots are used and mutual follow is hidden. If the array
	/// is shorter than needed, positions and mutual-follow visibility are left as they were.
	/// </summary>
	private void OpenCommonMenu()
	{
		this.m_CommonMenu.SetActive(true);
		// The serial button still receives a slot below even when codeDispFlag hides it.
		this.m_CommonMenuButtonSerial.gameObject.SetActive(Singleton<GlobalDataManager>.I.m_Player.info.codeDispFlag);
		if (Singleton<GlobalDataManager>.I.m_Player.info.IsModiedName && Singleton<GlobalDataManager>.I.m_AppArgKeys.ContainsKey(GlobalDataManager.APPARGKEY_FRIENDLINK))
		{
			if (5 <= this.commonButtonPos.Length)
			{
				this.m_CommonMenuButtonMutualFollow.gameObject.SetActive(true);
				this.m_CommonMenuButtonMutualFollow.transform.localPosition = this.commonButtonPos[0];
				this.m_CommonMenuButtonFriend.transform.localPosition = this.commonButtonPos[1];
				this.m_CommonMenuButtonProfile.transform.localPosition = this.commonButtonPos[2];
				this.m_CommonMenuButtonOption.transform.localPosition = this.commonButtonPos[3];
				this.m_CommonMenuButtonSerial.transform.localPosition = this.commonButtonPos[4];
			}
		}
		else if (4 <= this.commonButtonPos.Length)
		{
			this.m_CommonMenuButtonMutualFollow.gameObject.SetActive(false);
			this.m_CommonMenuButtonFriend.transform.localPosition = this.commonButtonPos[0];
			this.m_CommonMenuButtonProfile.transform.localPosition = this.commonButtonPos[1];
			this.m_CommonMenuButtonOption.transform.localPosition = this.commonButtonPos[2];
			this.m_CommonMenuButtonSerial.transform.localPosition = this.commonButtonPos[3];
		}
	}
	/// <summary>
	/// Returns the menu to its idle state. Buttons are re-enabled through UIManager, both bars and
	/// the common menu are hidden, and the serial input is closed. The serial and language buttons
	/// re-read their flags, and each tracked pop-up panel is destroyed and nulled. The unit detail
	/// is only deactivated, because OpenUnitDetail reuses it without rebuilding. The weapon skill
	/// detail, trade shop and board notify are not touched here.
	/// </summary>
	public void CloseAll()
	{
		Singleton<UIManager>.I.RestoreButtonsEnable();
		this.CloseTopMenu();
		this.CloseBottomMenu();
		this.m_CommonMenu.SetActive(false);
		this.m_SerialInput.Close();
		this.m_CommonMenuButtonSerial.gameObject.SetActive(Singleton<GlobalDataManager>.I.m_Player.info.codeDispFlag);
		this.m_CommonMenuButtonLanguage.gameObject.SetActive(Singleton<GlobalDataManager>.I.m_Player.info.languageFlag);
		if (this.m_UserStatus != null)
		{
			UnityEngine.Object.Destroy(this.m_UserStatus.gameObject);
			this.m_UserStatus = null;
		}
		if (this.m_Option != null)
		{
			UnityEngine.Object.Destroy(this.m_Option.gameObject);
			this.m_Option = null;
		}
		if (this.m_ItemList != null)
		{
			UnityEngine.Object.Destroy(this.m_ItemList.gameObject);
			this.m_ItemList = null;
		}
		if (this.m_Present != null)
		{
			UnityEngine.Object.Destroy(this.m_Present.gameObject);
			this.m_Present = null;
		}
		if (this.m_TownMission != null)
		{
			UnityEngine.Object.Destroy(this.m_TownMission.gameObject);
			this.m_TownMission = null;
		}
		if (this.m_UnitDetail != null)
		{
			this.m_UnitDetail.gameObject.SetActive(false);
		}
		if (null != this.m_MutualFollow)
		{
			UnityEngine.Object.Destroy(this.m_MutualFollow.gameObject);
			this.m_MutualFollow = null;
		}
	}
	/// <summary>
	/// Shown by actions that require a modified player name. The OK dialog's callback does nothing.
	/// </summary>
	private void OpenLockedMessage()
	{
		string message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.MENU_WARN_LOCKED);
		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message, delegate(Dialog.Result ret)
		{
		}, false);
	}
	/// <summary>
	/// SetupPlatform runs again so the achievement icons match the purchase type each time the top
	/// bar opens. The menu registers itself with NotifyBoardManager, and CloseTopMenu undoes that.
	/// </summary>
	public void OpenTopMenu()
	{
		this.SetupPlatform();
		this.m_TopMenu.Refresh();
		this.m_TopMenu.gameObject.SetActive(true);
		Singleton<NotifyBoardManager>.I.StartReceiveMessage(this);
	}
	public void CloseTopMenu()
	{
		this.m_TopMenu.gameObject.SetActive(false);
		Singleton<NotifyBoardManager>.I.StopReceiveMessage();
	}
	/// <summary>
	/// The Close and Active methods below act on single top-menu buttons, and each skips an
	/// unassigned reference.
	/// </summary>
	public void CloseItemMenu()
	{
		if (this.m_ItemButton != null)
		{
			this.m_ItemButton.SetActive(false);
		}
	}
	public void ActiveItemMenu()
	{
		if (this.m_ItemButton != null)
		{
			this.m_ItemButton.SetActive(true);
		}
	}
	public void CloseGuildMenu()
	{
		if (this.m_GuildButton != null)
		{
			this.m_GuildButton.SetActive(false);
		}
	}
	public void ActiveGuildMenu()
	{
		if (this.m_GuildButton != null)
		{
			this.m_GuildButton.SetActive(true);
		}
	}
	public void ClosePresentMenu()
	{
		if (this.m_PresentButton != null)
		{
			this.m_PresentButton.SetActive(false);
		}
	}
	public void ActivePresentMenu()
	{
		if (this.m_PresentButton != null)
		{
		}
	}
	public void CloseAchievementMenu()
	{
		if (this.m_AchievementButton != null)
		{
			this.m_AchievementButton.SetActive(false);
		}
	}
	public void ActiveAchievementMenu()
	{
		if (this.m_AchievementButton != null)
		{
			this.m_AchievementButton.SetActive(true);
		}
	}
	public void CloseMenu()
	{
		if (this.m_OptionButton != null)
		{
			this.m_OptionButton.SetActive(false);
		}
	}
	public void ActiveMenu()
	{
		if (this.m_OptionButton != null)
		{
			this.m_OptionButton.SetActive(true);
		}
	}
	public void CloseChat()
	{
		if (this.m_ButtonChat != null)
		{
			this.m_ButtonChat.gameObject.SetActive(false);
		}
	}
	public void ActiveChat()
	{
		if (this.m_ButtonChat != null)
		{
			this.m_ButtonChat.gameObject.SetActive(true);
		}
	}
	/// <summary>
	/// Uses activeSelf, so this is true even when a parent object is hidden, unlike
	/// IsUnitDetailOpen.
	/// </summary>
	public bool IsActiveTopMenu()
	{
		return this.m_TopMenu.gameObject.activeSelf;
	}
	public bool IsActiveBottomMenu()
	{
		return this.m_BottomMenu.gameObject.activeSelf;
	}
	/// <summary>
	/// Only ScreenInTopMenu and ScreenOutTopMenu update this. The partial slides for the item
	/// button or the status alone leave it unchanged.
	/// </summary>
	public bool isInScreenTopMenu
	{
		get;
		private set;
	}
	/// <summary>
	/// In-screen both parts sit at local zero, and off-screen the status is at (0,200) and the item
	/// button at (-400,0). A running "ScreenAnimation" tween is stopped first, so the new slide
	/// does not fight it. A time of 0 snaps in place. Any other time jumps to the off-screen start
	/// and eases in over that many seconds.
	/// </summary>
	public void ScreenInTopMenu(float time = 1f)
	{
		this.isInScreenTopMenu = true;
		iTween.StopByName(this.m_TopMenuStatus.gameObject, "ScreenAnimation");
		iTween.StopByName(this.m_TopMenuItemButton.gameObject, "ScreenAnimation");
		// Exact float comparison: any nonzero time, however small, takes the animated path.
		if (time == 0f)
		{
			this.m_TopMenuStatus.transform.localPosition = Vector3.zero;
			this.m_TopMenuItemButton.transform.localPosition = Vector3.zero;
		}
		else
		{
			this.m_TopMenuStatus.transform.localPosition = new Vector3(0f, 200f);
			this.m_TopMenuItemButton.transform.localPosition = new Vector3(-400f, 0f);
			iTween.MoveTo(this.m_TopMenuStatus.gameObject, iTween.Hash(new object[]
			{
				"name",
				"ScreenAnimation",
				"y",
				0f,
				"islocal",
				true,
				"time",
				time,
				"easetype",
				iTween.EaseType.easeOutQuad
			}));
			iTween.MoveTo(this.m_TopMenuItemButton.gameObject, iTween.Hash(new object[]
			{
				"name",
				"ScreenAnimation",
				"x",
				0f,
				"islocal",
				true,
				"time",
				time,
				"easetype",
				iTween.EaseType.easeOutQuad
			}));
		}
	}
	/// <summary>
	/// Mirror of ScreenInTopMenu. It snaps out for time 0, or starts from local zero and eases to
	/// (0,200) and (-400,0).
	/// </summary>
	public void ScreenOutTopMenu(float time = 1f)
	{
		this.isInScreenTopMenu = false;
		iTween.StopByName(this.m_TopMenuStatus.gameObject, "ScreenAnimation");
		iTween.StopByName(this.m_TopMenuItemButton.gameObject, "ScreenAnimation");
		if (time == 0f)
		{
			this.m_TopMenuStatus.transform.localPosition = new Vector3(0f, 200f);
			this.m_TopMenuItemButton.transform.localPosition = new Vector3(-400f, 0f);
		}
		else
		{
			this.m_TopMenuStatus.transform.localPosition = Vector3.zero;
			this.m_TopMenuItemButton.transform.localPosition = Vector3.zero;
			iTween.MoveTo(this.m_TopMenuStatus.gameObject, iTween.Hash(new object[]
			{
				"name",
				"ScreenAnimation",
				"y",
				200f,
				"islocal",
				true,
				"time",
				time,
				"easetype",
				iTween.EaseType.easeOutQuad
			}));
			iTween.MoveTo(this.m_TopMenuItemButton.gameObject, iTween.Hash(new object[]
			{
				"name",
				"ScreenAnimation",
				"x",
				-400f,
				"islocal",
				true,
				"time",
				time,
				"easetype",
				iTween.EaseType.easeOutQuad
			}));
		}
	}
	/// <summary>
	/// Moves only the item button, leaving the status and isInScreenTopMenu as they are.
	/// </summary>
	public void ScreenInItemAndMenu(float time = 1f)
	{
		iTween.StopByName(this.m_TopMenuItemButton.gameObject, "ScreenAnimation");
		if (time == 0f)
		{
			this.m_TopMenuItemButton.transform.localPosition = Vector3.zero;
		}
		else
		{
			this.m_TopMenuItemButton.transform.localPosition = new Vector3(-400f, 0f);
			iTween.MoveTo(this.m_TopMenuItemButton.gameObject, iTween.Hash(new object[]
			{
				"name",
				"ScreenAnimation",
				"x",
				0f,
				"islocal",
				true,
				"time",
				time,
				"easetype",
				iTween.EaseType.easeOutQuad
			}));
		}
	}
	/// <summary>
	/// Moves only the item button out to x = -400, snapping when time is 0.
	/// </summary>
	public void ScreenOutItemAndMenu(float time = 1f)
	{
		iTween.StopByName(this.m_TopMenuItemButton.gameObject, "ScreenAnimation");
		if (time == 0f)
		{
			this.m_TopMenuItemButton.transform.localPosition = new Vector3(-400f, 0f);
		}
		else
		{
			this.m_TopMenuItemButton.transform.localPosition = Vector3.zero;
			iTween.MoveTo(this.m_TopMenuItemButton.gameObject, iTween.Hash(new object[]
			{
				"name",
				"ScreenAnimation",
				"x",
				-400f,
				"islocal",
				true,
				"time",
				time,
				"easetype",
				iTween.EaseType.easeOutQuad
			}));
		}
	}
	/// <summary>
	/// Moves only the status part out to y = 200, snapping when time is 0.
	/// </summary>
	public void ScreenOutTopStatus(float time = 1f)
	{
		iTween.StopByName(this.m_TopMenuStatus.gameObject, "ScreenAnimation");
		if (time == 0f)
		{
			this.m_TopMenuStatus.transform.localPosition = new Vector3(0f, 200f);
		}
		else
		{
			this.m_TopMenuStatus.transform.localPosition = Vector3.zero;
			iTween.MoveTo(this.m_TopMenuStatus.gameObject, iTween.Hash(new object[]
			{
				"name",
				"ScreenAnimation",
				"y",
				200f,
				"islocal",
				true,
				"time",
				time,
				"easetype",
				iTween.EaseType.easeOutQuad
			}));
		}
	}
	public void RefreshTopMenu()
	{
		this.m_TopMenu.Refresh();
	}
	/// <summary>
	/// Builds the bottom bar's state from the tutorial and the current scene. It sets sprites,
	/// enables buttons, places tutorial fingers, lights the current scene's button, and finally
	/// refreshes the request badges.
	/// </summary>
	public void OpenBottomMenu()
	{
		this.m_BottomMenu.SetActive(true);
		if (Singleton<OutGameManager>.IsValid())
		{
			// Locked entries use the "_off" sprite. Example: with IsEnableInn false, the Inn
			// sprite becomes "btn_bottom_deck_off". This step is skipped while OutGameManager is
			// not valid.
			this.m_SpriteBottomQuest.spriteName = ((!Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableQuest()) ? "btn_bottom_quest_off" : "btn_bottom_quest");
			this.m_SpriteBottomTown.spriteName = ((!Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableTown()) ? "btn_bottom_town_off" : "btn_bottom_town");
			this.m_SpriteBottomInn.spriteName = ((!Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableInn()) ? "btn_bottom_deck_off" : "btn_bottom_deck");
			this.m_SpriteBottomPortal.spriteName = ((!Singleton<GlobalDataManager>.I.m_Tutorial.IsEnablePortal()) ? "btn_bottom_portal_off" : "btn_bottom_portal");
			this.m_SpriteBottomGacha.spriteName = ((!Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableGacha()) ? "btn_bottom_gacha_off" : "btn_bottom_gacha");
		}
		// A button is usable only when the tutorial allows it and its scene is not the current
		// one. Example: in the Area scene, Quest is disabled and its label hidden even though the
		// quest is unlocked.
		if (Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableQuest() && Singleton<OutGameManager>.I.GetCurrentScene() != OutGameManager.Scene.Area)
		{
			// The chained assignment gives isEnabled and the collider the same value, so the
			// button looks and responds to taps consistently.
			this.m_ButtonBottomQuest.collider.enabled = (this.m_ButtonBottomQuest.isEnabled = true);
			this.m_SpriteBottomQuestLabel.gameObject.SetActive(true);
		}
		else
		{
			this.m_ButtonBottomQuest.collider.enabled = (this.m_ButtonBottomQuest.isEnabled = false);
			this.m_SpriteBottomQuestLabel.gameObject.SetActive(false);
		}
		if (Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableTown() && Singleton<OutGameManager>.I.GetCurrentScene() != OutGameManager.Scene.Town)
		{
			this.m_ButtonBottomTown.collider.enabled = (this.m_ButtonBottomTown.isEnabled = true);
			this.m_SpriteBottomTownLabel.gameObject.SetActive(true);
		}
		else
		{
			this.m_ButtonBottomTown.collider.enabled = (this.m_ButtonBottomTown.isEnabled = false);
			this.m_SpriteBottomTownLabel.gameObject.SetActive(false);
		}
		if (Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableInn() && Singleton<OutGameManager>.I.GetCurrentScene() != OutGameManager.Scene.Inn)
		{
			this.m_ButtonBottomInn.collider.enabled = (this.m_ButtonBottomInn.isEnabled = true);
			this.m_SpriteBottomInnLabel.gameObject.SetActive(true);
		}
		else
		{
			this.m_ButtonBottomInn.collider.enabled = (this.m_ButtonBottomInn.isEnabled = false);
			this.m_SpriteBottomInnLabel.gameObject.SetActive(false);
		}
		if (Singleton<GlobalDataManager>.I.m_Tutorial.IsEnablePortal() && Singleton<OutGameManager>.I.GetCurrentScene() != OutGameManager.Scene.Portal)
		{
			this.m_ButtonBottomPortal.collider.enabled = (this.m_ButtonBottomPortal.isEnabled = true);
			this.m_SpriteBottomPortalLabel.gameObject.SetActive(true);
			// Below level 1 the Portal button stays clickable but has its color tween turned off.
			// StartUnlockMenuButtonEffect is what turns colorTweenEnable back on.
			if (Singleton<GlobalDataManager>.I.m_Player.status.level < 1)
			{
				this.m_ButtonBottomPortal.UpdateColor(false, true);
				this.m_ButtonBottomPortal.colorTweenEnable = false;
			}
		}
		else
		{
			this.m_ButtonBottomPortal.collider.enabled = (this.m_ButtonBottomPortal.isEnabled = false);
			this.m_SpriteBottomPortalLabel.gameObject.SetActive(false);
		}
		if (Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableGacha() && Singleton<OutGameManager>.I.GetCurrentScene() != OutGameManager.Scene.Gacha)
		{
			this.m_ButtonBottomGacha.collider.enabled = (this.m_ButtonBottomGacha.isEnabled = true);
			this.m_SpriteBottomGachaLabel.gameObject.SetActive(true);
		}
		else
		{
			this.m_ButtonBottomGacha.collider.enabled = (this.m_ButtonBottomGacha.isEnabled = false);
			this.m_SpriteBottomGachaLabel.gameObject.SetActive(false);
		}
		// The guild button depends only on the tutorial, not on the current scene.
		if (Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableGuild())
		{
			this.m_GuildUIButton.collider.enabled = (this.m_GuildUIButton.isEnabled = true);
		}
		else
		{
			this.m_GuildUIButton.collider.enabled = (this.m_GuildUIButton.isEnabled = false);
		}
		// Any earlier finger is removed before the tutorial checks below place a new one.
		this.DestroyFinger(true);
		// The quest finger is placed outside the Area scene during either the quest or the
		// go-to-world tutorial step.
		if (Singleton<GlobalDataManager>.I.m_Tutorial.IsQuestTutorial() || Singleton<GlobalDataManager>.I.m_Tutorial.IsGoToWorldTutorial())
		{
			if (Singleton<OutGameManager>.I.GetCurrentScene() != OutGameManager.Scene.Area)
			{
				this.CreateFinger(this.m_ButtonBottomQuest.gameObject, true, false, false, 0f, 0f, string.Empty);
			}
		}
		if (Singleton<GlobalDataManager>.I.m_Tutorial.IsInnTutorial() && Singleton<OutGameManager>.I.GetCurrentScene() != OutGameManager.Scene.Inn)
		{
			this.CreateFinger(this.m_ButtonBottomInn.gameObject, true, true, false, 0f, 0f, string.Empty);
		}
		if (Singleton<GlobalDataManager>.I.m_Tutorial.IsPortalTutorial() && Singleton<OutGameManager>.I.GetCurrentScene() != OutGameManager.Scene.Portal)
		{
			this.CreateFinger(this.m_ButtonBottomPortal.gameObject, true, true, false, 0f, 0f, string.Empty);
		}
		// The gacha finger also requires that the environment's isQuestClear is false.
		if (Singleton<GlobalDataManager>.I.m_Tutorial.IsGachaTutorial() && Singleton<OutGameManager>.I.GetCurrentScene() != OutGameManager.Scene.Gacha && !Singleton<GlobalDataManager>.I.m_Environment.isQuestClear)
		{
			this.CreateFinger(this.m_ButtonBottomGacha.gameObject, true, true, false, 0f, 0f, string.Empty);
		}
		this.m_SpriteBottomQuestSelectingLight.gameObject.SetActive(false);
		this.m_SpriteBottomTownSelectingLight.gameObject.SetActive(false);
		this.m_SpriteBottomInnSelectingLight.gameObject.SetActive(false);
		this.m_SpriteBottomPortalSelectingLight.gameObject.SetActive(false);
		this.m_SpriteBottomGachaSelectingLight.gameObject.SetActive(false);
		// Stays null when the current scene has no bottom button, so no light is shown or pulsed.
		TweenColor tweenColor = null;
		switch (Singleton<OutGameManager>.I.GetCurrentScene())
		{
		case OutGameManager.Scene.Area:
			this.m_SpriteBottomQuestSelectingLight.gameObject.SetActive(true);
			tweenColor = this.m_SpriteBottomQuestSelectingLight.gameObject.AddComponent<TweenColor>();
			break;
		case OutGameManager.Scene.Town:
			this.m_SpriteBottomTownSelectingLight.gameObject.SetActive(true);
			tweenColor = this.m_SpriteBottomTownSelectingLight.gameObject.AddComponent<TweenColor>();
			break;
		case OutGameManager.Scene.Inn:
			this.m_SpriteBottomInnSelectingLight.gameObject.SetActive(true);
			tweenColor = this.m_SpriteBottomInnSelectingLight.gameObject.AddComponent<TweenColor>();
			break;
		case OutGameManager.Scene.Portal:
			this.m_SpriteBottomPortalSelectingLight.gameObject.SetActive(true);
			tweenColor = this.m_SpriteBottomPortalSelectingLight.gameObject.AddComponent<TweenColor>();
			break;
		case OutGameManager.Scene.Gacha:
			this.m_SpriteBottomGachaSelectingLight.gameObject.SetActive(true);
			tweenColor = this.m_SpriteBottomGachaSelectingLight.gameObject.AddComponent<TweenColor>();
			break;
		}
		// Ping-pong between alpha 1 and alpha 0 with a one-second duration, so the light fades out
		// over a second and back in.
		if (tweenColor != null)
		{
			tweenColor.from = new Color(1f, 1f, 1f, 1f);
			tweenColor.to = new Color(1f, 1f, 1f, 0f);
			tweenColor.duration = 1f;
			tweenColor.style = UITweener.Style.PingPong;
		}
		this.RefreshBottomMenu();
	}
	/// <summary>
	/// Only the mutual-follow and multiplayer-invite badges are refreshed here, and each is skipped
	/// when unassigned.
	/// </summary>
	public void RefreshBottomMenu()
	{
		if (null != this.m_RequestMutualFollowBadge)
		{
			this.m_RequestMutualFollowBadge.gameObject.SetActive(Singleton<GlobalDataManager>.I.IsValidMutualFollow());
		}
		if (null != this.m_RequestInviteMultiplayBadge)
		{
			this.m_RequestInviteMultiplayBadge.gameObject.SetActive(Singleton<GlobalDataManager>.I.IsValidInviteToMulti());
		}
	}
	public void CloseBottomMenu()
	{
		this.m_BottomMenu.SetActive(false);
	}
	/// <summary>
	/// Each anchor's local y is reset to 0 before the bar moves. Off-screen the bar sits at y =
	/// -200. A time of 0 snaps it to zero; otherwise it jumps to -200 and eases up.
	/// </summary>
	public void ScreenInBottomMenu(float time = 1f)
	{
		iTween.StopByName(this.m_BottomMenu.gameObject, "ScreenAnimation");
		using (List<UIAnchor>.Enumerator enumerator = this.m_BottomButtonAnchors.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				UIAnchor anchor = enumerator.Current;
				Vector3 localPosition = anchor.gameObject.transform.localPosition;
				localPosition.y = 0f;
				anchor.gameObject.transform.localPosition = localPosition;
			}
		}
		if (time == 0f)
		{
			this.m_BottomMenu.transform.localPosition = Vector3.zero;
		}
		else
		{
			this.m_BottomMenu.transform.localPosition = new Vector3(0f, -200f);
			iTween.MoveTo(this.m_BottomMenu.gameObject, iTween.Hash(new object[]
			{
				"name",
				"ScreenAnimation",
				"y",
				0f,
				"islocal",
				true,
				"time",
				time,
				"easetype",
				iTween.EaseType.easeOutQuad
			}));
		}
	}
	/// <summary>
	/// Mirror of ScreenInBottomMenu: it snaps to y = -200 for time 0, or starts from zero and eases
	/// down.
	/// </summary>
	public void ScreenOutBottomMenu(float time = 1f)
	{
		iTween.StopByName(this.m_BottomMenu.gameObject, "ScreenAnimation");
		using (List<UIAnchor>.Enumerator enumerator = this.m_BottomButtonAnchors.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				UIAnchor anchor = enumerator.Current;
				Vector3 localPosition = anchor.gameObject.transform.localPosition;
				localPosition.y = 0f;
				anchor.gameObject.transform.localPosition = localPosition;
			}
		}
		if (time == 0f)
		{
			this.m_BottomMenu.transform.localPosition = new Vector3(0f, -200f);
		}
		else
		{
			this.m_BottomMenu.transform.localPosition = Vector3.zero;
			iTween.MoveTo(this.m_BottomMenu.gameObject, iTween.Hash(new object[]
			{
				"name",
				"ScreenAnimation",
				"y",
				-200f,
				"islocal",
				true,
				"time",
				time,
				"easetype",
				iTween.EaseType.easeOutQuad
			}));
		}
	}
	public void OpenBrigadeInfo(PlayerModel.Param player)
	{
	}
	/// <summary>
	/// Reuses the panel built by InitUnitDetail. The close callback hides it, runs onComplete, then
	/// recounts the badges, in that order.
	/// </summary>
	public void OpenUnitDetail(UnitModel.Param unit, Action onComplete = null)
	{
		this.m_UnitDetail.gameObject.SetActive(true);
		this.m_UnitDetail.Open(unit, Dialog.Type.OK, delegate(UI_UnitDetail i, bool d)
		{
			this.m_UnitDetail.gameObject.SetActive(false);
			if (onComplete != null)
			{
				onComplete();
			}
			this.RefreshBadge();
		});
	}
	/// <summary>
	/// The panel is rebuilt on every open, so isShowAccessory chooses the prefab. Closing only
	/// hides it, and the next open destroys that hidden instance. If the prefab fails to load,
	/// nothing opens and onComplete never runs.
	/// </summary>
	public void OpenWeaponSkillDetail(WeaponModel.Param weapon, UnitModel.Param unit, bool forceNoDetail = false, Action onComplete = null, bool isShowAccessory = false)
	{
		this.InitWeaponSkillDetail(isShowAccessory);
		if (this.m_WeaponSkillDetail != null)
		{
			this.m_WeaponSkillDetail.gameObject.SetActive(true);
			this.m_WeaponSkillDetail.Open(weapon, unit, forceNoDetail, delegate
			{
				this.CloseWeaponSkillDetail();
				if (onComplete != null)
				{
					onComplete();
				}
			}, isShowAccessory);
		}
	}
	/// <summary>
	/// Hides the panel without running the onComplete given to OpenWeaponSkillDetail.
	/// </summary>
	public void CloseWeaponSkillDetail()
	{
		if (this.m_WeaponSkillDetail != null)
		{
			this.m_WeaponSkillDetail.gameObject.SetActive(false);
		}
	}
	/// <summary>
	/// Routes through the panel's OnBackButton instead of hiding it directly. This does nothing
	/// when the panel is absent or not active in the hierarchy.
	/// </summary>
	public void CloseUnitDetail()
	{
		if (this.m_UnitDetail == null)
		{
			return;
		}
		if (this.m_UnitDetail.gameObject.activeInHierarchy)
		{
			this.m_UnitDetail.OnBackButton();
		}
	}
	public void OpenCardDetail(CardModel.Param card, Action onComplete = null)
	{
	}
	/// <summary>
	/// Replaces any open status panel with a fresh one. The close callback destroys it, clears the
	/// field and recounts the badges.
	/// </summary>
	public void OpenUserStatus(CardModel.Param leader, UserInfoModel.Param userInfo, UserStatusModel.Param userStatus)
	{
		if (this.m_UserStatus != null)
		{
			UnityEngine.Object.Destroy(this.m_UserStatus.gameObject);
		}
		GameObject userStatusObject = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_UserStatus")) as GameObject;
		userStatusObject.transform.parent = base.transform;
		userStatusObject.transform.localPosition = Vector3.zero;
		userStatusObject.transform.localScale = Vector3.one;
		this.m_UserStatus = userStatusObject.GetComponent<UI_UserStatus>();
		this.m_UserStatus.Open(leader, userInfo, userStatus, delegate
		{
			UnityEngine.Object.Destroy(this.m_UserStatus.gameObject);
			this.m_UserStatus = null;
			this.RefreshBadge();
		});
	}
	/// <summary>
	/// Lists the player's stockItems. m_OnClose is assigned after Open, and that handler destroys
	/// the panel and refreshes the badges.
	/// </summary>
	public void OpenItemList()
	{
		if (this.m_ItemList != null)
		{
			UnityEngine.Object.Destroy(this.m_ItemList.gameObject);
		}
		GameObject itemListObject = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_ItemList")) as GameObject;
		itemListObject.transform.parent = base.transform;
		itemListObject.transform.localPosition = Vector3.zero;
		itemListObject.transform.localScale = Vector3.one;
		this.m_ItemList = itemListObject.GetComponent<UI_ItemList>();
		this.m_ItemList.Open(Singleton<GlobalDataManager>.I.m_Player.stockItems);
		this.m_ItemList.m_OnClose = delegate
		{
			UnityEngine.Object.Destroy(this.m_ItemList.gameObject);
			this.m_ItemList = null;
			this.RefreshBadge();
		};
	}
	public void OpenOpinionPage()
	{
		this.m_OpinionInput.Open();
	}
	/// <summary>
	/// Replaces any open mission panel. The Open callback destroys the panel before doing anything
	/// else, and isTutorial is passed through to the panel.
	/// </summary>
	public void OpenTownMission(Building tapTarget = null, Action callback = null, bool isQuest = false, bool isTutorial = false)
	{
		if (this.m_TownMission != null)
		{
			UnityEngine.Object.Destroy(this.m_TownMission.gameObject);
		}
		GameObject townMissionObject = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_TownMission")) as GameObject;
		townMissionObject.transform.parent = base.transform;
		townMissionObject.transform.localPosition = Vector3.zero;
		townMissionObject.transform.localScale = Vector3.one;
		this.m_TownMission = townMissionObject.GetComponent<UI_TownMission>();
		this.m_TownMission.Open(tapTarget, delegate(bool result)
		{
			UnityEngine.Object.Destroy(this.m_TownMission.gameObject);
			this.m_TownMission = null;
			// isQuest skips the badge refresh and the building deselect, which only a loaded town has
			// (the area's button opens the missions without one). The callback runs in both cases,
			// after the panel is gone.
			if (!isQuest)
			{
				this.RefreshBadge();
				if (Singleton<TownManager>.IsValid())
				{
					Singleton<TownManager>.I.CancelSelectBuilding(null);
				}
			}
			if (callback != null)
			{
				callback();
			}
		}, isTutorial);
	}
	/// <summary>
	/// Only asks the live panel to close. The destroy and the clearing of m_TownMission happen in
	/// the callback given to Open.
	/// </summary>
	public void CloseTownMission()
	{
		if (this.m_TownMission != null)
		{
			this.m_TownMission.Close();
		}
	}
	/// <summary>
	/// An empty list returns early, leaving any existing notify untouched. The click handler is
	/// assigned, not added, so repeated calls never stack handlers.
	/// </summary>
	public void CreateBoardNotify(List<BoardMessageModel.Param> boardMessageList)
	{
		if (boardMessageList.Count == 0)
		{
			return;
		}
		if (this.m_BoardNotify == null)
		{
			GameObject boardNotifyObject = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_BoardNotify")) as GameObject;
			boardNotifyObject.transform.parent = this.m_TopMenuStatus.transform;
			boardNotifyObject.transform.localScale = Vector3.one;
			boardNotifyObject.transform.localPosition = Vector3.zero;
			this.m_BoardNotify = boardNotifyObject.GetComponent<UI_BoardNotify>();
		}
		this.m_BoardNotify.Open(boardMessageList);
		this.m_BoardNotify.m_OnClickListItem = new Action<BoardMessageModel.Param>(this.OnClickListItem);
	}
	/// <summary>
	/// Every message click opens the board on the Guild tab, whatever message was clicked.
	/// </summary>
	private void OnClickListItem(BoardMessageModel.Param boardMessageModel)
	{
		this.CreateBoard(UI_Board.TabType.Guild);
	}
	/// <summary>
	/// The board is parented to the system GUI camera, not to this menu, and no field keeps it, so
	/// CloseAll does not close it. If the prefab lacks UI_Board, the instantiated object is left in
	/// place.
	/// </summary>
	private void CreateBoard(UI_Board.TabType tabType)
	{
		GameObject boardObject = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_Board"), Vector3.zero, Quaternion.identity) as GameObject;
		boardObject.transform.parent = Singleton<UIManager>.I.SystemGUICamera.transform;
		boardObject.transform.localPosition = Vector3.zero;
		boardObject.transform.localScale = Vector3.one;
		UI_Board board = boardObject.GetComponent<UI_Board>();
		if (board == null)
		{
			return;
		}
		board.Open(this.m_TopMenu, tabType);
	}
	/// <summary>
	/// The GameObject is kept as well as the component, because the close callback destroys through
	/// tradeShopObj.
	/// </summary>
	private GameObject tradeShopObj;
	private UI_TradeShop tradeShop;
	/// <summary>
	/// Replaces any open trade shop. On close the shop is destroyed before onComplete runs.
	/// </summary>
	public void OpenTradeShop(int buildingId, Action onComplete)
	{
		if (this.tradeShopObj != null)
		{
			UnityEngine.Object.Destroy(this.tradeShopObj.gameObject);
			this.tradeShop = null;
		}
		this.tradeShopObj = (UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_TradeShop")) as GameObject);
		this.tradeShopObj.transform.parent = base.transform;
		this.tradeShopObj.transform.localPosition = Vector3.zero;
		this.tradeShopObj.transform.localScale = Vector3.one;
		this.tradeShop = this.tradeShopObj.GetComponent<UI_TradeShop>();
		this.tradeShop.Open(buildingId, delegate
		{
			UnityEngine.Object.Destroy(this.tradeShopObj.gameObject);
			this.tradeShop = null;
			if (onComplete != null)
			{
				onComplete();
			}
		});
	}
	/// <summary>
	/// Ignored until name input ends. Below level 1, it shows the rank-lack message formatted with
	/// 1 for one second. Otherwise it clears the finger and opens the guild screen under the system
	/// GUI camera.
	/// </summary>
	public void OnButtonGuild(GameObject buttonObj = null)
	{
		if (!Singleton<GlobalDataManager>.I.m_Tutorial.IsNameInputEnd())
		{
			return;
		}
		if (Singleton<GlobalDataManager>.I.m_Player.status.level < 1)
		{
			string rankLackMessage = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.MENU_RANK_LACK), 1);
			UI_WaitStatusDialog.OpenWaitStatusDialog(rankLackMessage, 1f);
			return;
		}
		this.DestroyFinger(true);
		GameObject guildObject = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_Guild")) as GameObject;
		guildObject.transform.parent = Singleton<UIManager>.I.SystemGUICamera.transform;
		guildObject.transform.localScale = Vector3.one;
		guildObject.transform.localPosition = Vector3.zero;
		UI_Guild guild = guildObject.GetComponent<UI_Guild>();
		// Runs m_GuildCloseCallBack once and clears it, so a callback set before opening fires on
		// only one close.
		guild.m_OnClose = delegate(bool isFinish)
		{
			if (this.m_GuildCloseCallBack != null)
			{
				this.m_GuildCloseCallBack();
				this.m_GuildCloseCallBack = null;
			}
		};
	}
	/// <summary>
	/// One-shot hook run and cleared when the guild screen closes.
	/// </summary>
	public Action m_GuildCloseCallBack;
	/// <summary>
	/// Does nothing without a valid SceneManager. The id chosen from the language list goes to
	/// UpdateUserLanguage.
	/// </summary>
	public void OnButtonLanguage()
	{
		if (!Singleton<SceneManager>.IsValid())
		{
			return;
		}
		Singleton<SceneManager>.I.GetLanguageList(delegate(int id)
		{
			Singleton<GlobalDataManager>.I.UpdateUserLanguage(id);
		});
	}
	/// <summary>
	/// The request ends one of three ways: a network error dialog, the stamp panel when the list is
	/// non-empty, or a "no data" dialog. The stamp panel destroys itself when closed.
	/// </summary>
	public void OnButtonLoginStamp()
	{
		Singleton<NetworkManager>.I.Request<LoginStampModel>(LoginStampModel.URL, delegate(LoginStampModel ret)
		{
			App.Network.Error error = ret.Error;
			if (error != Network.Error.None)
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, delegate(Dialog.Result r)
				{
				});
			}
			else if (ret.result != null && ret.result.loginStampList != null && ret.result.loginStampList.Count > 0)
			{
				GameObject stampObj = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_LoginStamp"));
				stampObj.transform.parent = base.gameObject.transform;
				stampObj.transform.localScale = Vector3.one;
				UI_LoginStamp loginStamp = stampObj.GetComponent<UI_LoginStamp>();
				loginStamp.Open(ret.result, UI_LoginStamp.Type.Login, delegate
				{
					UnityEngine.Object.Destroy(stampObj.gameObject);
				});
			}
			else
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.LOGIN_STAMP_NODATA), delegate(Dialog.Result r)
				{
				}, false);
			}
		}, string.Empty);
	}
	/// <summary>
	/// Sets the collider and isEnabled together, the same way OpenBottomMenu does.
	/// </summary>
	public void GuildButtonStatusChange(bool state)
	{
		this.m_GuildUIButton.collider.enabled = (this.m_GuildUIButton.isEnabled = state);
	}
	/// <summary>
	/// Ignored while the town is in screenshot mode.
	/// </summary>
	private void OnButtonPouch(GameObject buttonObj)
	{
		if (Singleton<TownManager>.IsValid() && Singleton<TownManager>.I.isScreenShotMode)
		{
			return;
		}
		this.OpenItemList();
		this.RefreshBadge();
	}
	/// <summary>
	/// Opens presents only after the name is modified. Otherwise it shows the locked message.
	/// </summary>
	private void OnButtonPresent(GameObject buttonObj)
	{
		if (Singleton<GlobalDataManager>.I.m_Player.info.IsModiedName)
		{
			if (this.m_Present != null)
			{
				UnityEngine.Object.Destroy(this.m_Present.gameObject);
			}
			GameObject presentObject = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_Present")) as GameObject;
			presentObject.transform.parent = base.transform;
			presentObject.transform.localPosition = Vector3.zero;
			presentObject.transform.localScale = Vector3.one;
			this.m_Present = presentObject.GetComponent<UI_Present>();
			this.m_Present.Open(delegate
			{
				UnityEngine.Object.Destroy(this.m_Present.gameObject);
				this.m_Present = null;
				this.RefreshBadge();
			});
		}
		else
		{
			this.OpenLockedMessage();
		}
	}
	/// <summary>
	/// Opens the player's own status, using the current deck's hand-leader card. The badges refresh
	/// now and again when the panel closes.
	/// </summary>
	private void OnButtonUserStatus(GameObject buttonObj)
	{
		if (Singleton<GlobalDataManager>.I.m_Player.info.IsModiedName)
		{
			this.OpenUserStatus(Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandLeaderUnit.Card, Singleton<GlobalDataManager>.I.m_Player.info, Singleton<GlobalDataManager>.I.m_Player.status);
			this.RefreshBadge();
		}
		else
		{
			this.OpenLockedMessage();
		}
	}
	/// <summary>
	/// Ignored until name input ends. Any open option panel is replaced, and Open receives false as
	/// its first argument.
	/// </summary>
	private void OnButtonOption(GameObject buttonObj)
	{
		if (!Singleton<GlobalDataManager>.I.m_Tutorial.IsNameInputEnd())
		{
			return;
		}
		if (this.m_Option != null)
		{
			UnityEngine.Object.Destroy(this.m_Option.gameObject);
		}
		GameObject optionObject = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_Option")) as GameObject;
		optionObject.transform.parent = base.transform;
		optionObject.transform.localPosition = Vector3.zero;
		optionObject.transform.localScale = Vector3.one;
		this.m_Option = optionObject.GetComponent<UI_Option>();
		this.m_Option.Open(false, delegate
		{
			UnityEngine.Object.Destroy(this.m_Option.gameObject);
			this.m_Option = null;
			this.RefreshBadge();
		});
	}
	/// <summary>
	/// Blocked during the tutorial. The purchase panel is parented to the system GUI camera and not
	/// tracked here.
	/// </summary>
	private void OnBuyJewel()
	{
		if (Singleton<GlobalDataManager>.I.m_Tutorial.IsTutorial())
		{
			return;
		}
		GameObject purchaseObject = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_Purchase")) as GameObject;
		purchaseObject.transform.parent = Singleton<UIManager>.I.SystemGUICamera.transform;
		purchaseObject.transform.localScale = Vector3.one;
		purchaseObject.transform.localPosition = Vector3.zero;
	}
	/// <summary>
	/// Blocked during the tutorial. Like the purchase panel, the refill panel is parented to the
	/// camera and not tracked.
	/// </summary>
	private void OnBuyRestBonus()
	{
		if (Singleton<GlobalDataManager>.I.m_Tutorial.IsTutorial())
		{
			return;
		}
		GameObject restBonusRefillObject = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_RestBonusRefill")) as GameObject;
		restBonusRefillObject.transform.parent = Singleton<UIManager>.I.SystemGUICamera.transform;
		restBonusRefillObject.transform.localScale = Vector3.one;
		restBonusRefillObject.transform.localPosition = Vector3.zero;
	}
	private void OnButtonMutualFollow(GameObject buttonObj)
	{
		this.OpenMutualFollow();
	}
	/// <summary>
	/// Replaces any open mutual-follow panel. The close callback destroys it, clears the field and
	/// refreshes the badges.
	/// </summary>
	public void OpenMutualFollow()
	{
		if (null != this.m_MutualFollow)
		{
			UnityEngine.Object.Destroy(this.m_MutualFollow.gameObject);
		}
		GameObject mutualFollowObject = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_MutualFollow")) as GameObject;
		mutualFollowObject.transform.parent = base.transform;
		mutualFollowObject.transform.localPosition = Vector3.zero;
		mutualFollowObject.transform.localScale = Vector3.one;
		this.m_MutualFollow = mutualFollowObject.GetComponent<UI_MutualFollow>();
		this.m_MutualFollow.Open(delegate
		{
			UnityEngine.Object.Destroy(this.m_MutualFollow.gameObject);
			this.m_MutualFollow = null;
			this.RefreshBadge();
		});
	}
	/// <summary>
	/// Counts come from the player's status and badge data. Until the name is modified, all four
	/// badges are forced to zero.
	/// </summary>
	private void RefreshBadge()
	{
		if (Singleton<GlobalDataManager>.I.m_Player.info.IsModiedName)
		{
			this.m_BadgeFriend.SetNum(Singleton<GlobalDataManager>.I.m_Player.status.noReadNum);
			this.m_BadgePresent.SetNum(Singleton<GlobalDataManager>.I.m_Player.status.presentNum);
			this.m_BadgeAchievemnt.SetNum(Singleton<GlobalDataManager>.I.m_Player.badgeStatus.achievementCount.getAllCount());
			this.m_BadgeChat.SetNum(Singleton<GlobalDataManager>.I.m_Player.badgeStatus.chatUnreadCount.getAllCount());
		}
		else
		{
			this.m_BadgeFriend.SetNum(0);
			this.m_BadgePresent.SetNum(0);
			this.m_BadgeAchievemnt.SetNum(0);
			this.m_BadgeChat.SetNum(0);
		}
	}
	/// <summary>
	/// Ignored until name input ends. Opens the mission panel through OutGameManager's menu with
	/// isQuest true, so the badge refresh is replaced by updating only the achievement badge.
	/// </summary>
	private void OnAchievement()
	{
		if (!Singleton<GlobalDataManager>.I.m_Tutorial.IsNameInputEnd())
		{
			return;
		}
		bool isFirstOpen = false;
		// Example: on the first open, "achievement_start" is not yet saved. It is set now and
		// isFirstOpen becomes true, which is passed as isTutorial; later opens pass false.
		if (!Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial("achievement_start"))
		{
			Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial("achievement_start");
			isFirstOpen = true;
		}
		this.DestroyFinger(true);
		Singleton<OutGameManager>.I.Menu.OpenTownMission(null, delegate
		{
			int achievementCount = Singleton<GlobalDataManager>.I.m_Player.badgeStatus.achievementCount.getAllCount();
			this.m_BadgeAchievemnt.SetNum(achievementCount);
		}, true, isFirstOpen);
	}
	/// <summary>
	/// Only when the button's open effect finishes is the message shown for two seconds. The button
	/// is then re-enabled with its color tween and its label shown again.
	/// </summary>
	private void StartUnlockMenuButtonEffect(UIButton button, GameObject label, string msg)
	{
		button.GetComponent<BottomMenuButtonEffect>().PlayOpen(delegate
		{
			UI_WaitStatusDialog.OpenWaitStatusDialog(msg, 2f);
			button.collider.enabled = (button.isEnabled = true);
			button.colorTweenEnable = true;
			label.gameObject.SetActive(true);
		});
	}
	/// <summary>
	/// Reveals the top-menu buttons and points a tutorial finger at the achievement button.
	/// </summary>
	public void createAchievement()
	{
		this.ActiveGuildMenu();
		this.ActivePresentMenu();
		this.ActiveMenu();
		this.ActiveAchievementMenu();
		this.ActiveChat();
		this.CreateFinger(this.ButtonAchievement.gameObject, true, true, true, 0f, 0f, string.Empty);
	}
	/// <summary>
	/// Public wrappers that expose the finger helpers and name their parameters.
	/// </summary>
	public void UIFingerCreateFinger(GameObject obj, bool disableOtherButtons = true, bool isCacheButtons = true, bool isStartCenter = false, float y = 0f, float z = 0f, string layer = "")
	{
		this.CreateFinger(obj, disableOtherButtons, isCacheButtons, isStartCenter, y, z, layer);
	}
	public void UIFingerDestroyFinger()
	{
		this.DestroyFinger(true);
	}
	/// <summary>
	/// Filled after a successful request. It is cleared after unlockAchievements so that the next
	/// request fetches fresh upload state.
	/// </summary>
	private AchievementListModel.Param m_AchievementListCache;
	/// <summary>
	/// On a cache hit, onComplete runs synchronously with no network call. Otherwise
	/// FrontalCollider stays on until the request finishes. On error, Yes retries recursively with
	/// the collider still on, and No drops it and moves to the Fatal scene.
	/// </summary>
	private void RequestAchievementStatusList(Action<AchievementListModel.Param> onComplete)
	{
		if (this.m_AchievementListCache != null)
		{
			onComplete(this.m_AchievementListCache);
			return;
		}
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request<AchievementListModel>(AchievementListModel.URL, delegate(AchievementListModel ret)
		{
			App.Network.Error error = ret.Error;
			if (error != Network.Error.None)
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, delegate(Dialog.Result sel)
				{
					if (sel == Dialog.Result.Yes)
					{
						this.RequestAchievementStatusList(onComplete);
					}
					else
					{
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
			}
			else
			{
				Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
				this.m_AchievementListCache = ret.result;
				onComplete(ret.result);
			}
		}, string.Empty);
	}
	/// <summary>
	/// Ignored until name input ends. Opens the board on the Global tab.
	/// </summary>
	private void OnButtonChat()
	{
		if (!Singleton<GlobalDataManager>.I.m_Tutorial.IsNameInputEnd())
		{
			return;
		}
		this.CreateBoard(UI_Board.TabType.Global);
	}
	/// <summary>
	/// Dispatches clicks by the button object's exact name, so renaming a button in a prefab
	/// silently stops its action. Clicks are ignored in town screenshot mode, and badges are
	/// refreshed before every handled click.
	/// </summary>
	private void OnButton(GameObject buttonObj)
	{
		if (Singleton<TownManager>.IsValid() && Singleton<TownManager>.I.isScreenShotMode)
		{
			return;
		}
		this.RefreshBadge();
		switch (buttonObj.name)
		{
		case "Button Menu":
			this.OpenCommonMenu();
			this.RequestSnsInfo();
			return;
		case "Button Pouch":
			this.OpenCommonMenu();
			return;
		case "Button Status":
			this.OnButtonUserStatus(buttonObj);
			return;
		case "Button (btn_bottom_quest)":
			SceneManager.ChangeOutGame(OutGameManager.Scene.Area);
			return;
		// The "simcity" button leads to the Town scene, gated by the same level check as the
		// Portal button.
		case "Button (btn_bottom_simcity)":
			if (Singleton<GlobalDataManager>.I.m_Player.status.level < 1)
			{
				string rankLackMessage = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.MENU_RANK_LACK), 1);
				UI_WaitStatusDialog.OpenWaitStatusDialog(rankLackMessage, 1f);
				return;
			}
			SceneManager.ChangeOutGame(OutGameManager.Scene.Town);
			return;
		case "Button (btn_bottom_deck)":
			SceneManager.ChangeOutGame(OutGameManager.Scene.Inn);
			return;
		case "Button (btn_bottom_portal)":
			if (Singleton<GlobalDataManager>.I.m_Player.status.level < 1)
			{
				string rankLackMessage = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.MENU_RANK_LACK), 1);
				UI_WaitStatusDialog.OpenWaitStatusDialog(rankLackMessage, 1f);
				return;
			}
			SceneManager.ChangeOutGame(OutGameManager.Scene.Portal);
			return;
		case "Button (btn_bottom_gacha)":
			SceneManager.ChangeOutGame(OutGameManager.Scene.Gacha);
			return;
		case "Button (Back) CommonMenu":
			this.m_CommonMenu.SetActive(false);
			return;
		case "Button (News) CommonMenu":
			Singleton<NotificationManager>.I.Open(GlobalDataManager.NotificationUrl_News, null);
			return;
		case "Button (Friend) CommonMenu":
			if (Singleton<GlobalDataManager>.I.m_Player.info.IsModiedName)
			{
				SceneManager.ChangeOutGame(OutGameManager.Scene.Friend);
				this.m_CommonMenu.SetActive(false);
			}
			else
			{
				this.OpenLockedMessage();
			}
			return;
		case "Button (Story) CommonMenu":
		{
			GameObject testObject = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_Test")) as GameObject;
			testObject.transform.parent = base.transform;
			testObject.transform.localScale = Vector3.one;
			testObject.transform.localPosition = Vector3.zero;
			return;
		}
		case "Button (Help) CommonMenu":
			Singleton<NotificationManager>.I.Open(GlobalDataManager.NotificationUrl_Help, null);
			return;
		case "Button (Serial) CommonMenu":
			if (Singleton<GlobalDataManager>.I.m_Player.info.IsModiedName)
			{
				this.m_SerialInput.Open(delegate
				{
				});
			}
			else
			{
				this.OpenLockedMessage();
			}
			return;
		// Once signed in, achievements not yet uploaded are pushed and the cache dropped.
		// Otherwise input is blocked and uploaded ones are synced; the one-shot sync handler
		// unblocks and, when the sync unlocks nothing, shows the achievement list. Without a Game
		// Center login, a dialog offers sign-in or just closes.
		case "Button (Achievement) CommonMenu":
		{
			Action onSuccuessSignedin = delegate
			{
				this.RequestAchievementStatusList(delegate(AchievementListModel.Param result)
				{
					if (result.notUploaded.Count > 0)
					{
						NetworkNative.unlockAchievements(result.notUploaded);
						this.m_AchievementListCache = null;
					}
					else
					{
						// The collider blocks input until the sync handler below runs and clears
						// both itself and the collider.
						Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
						Singleton<NativeReceiver>.I.m_OnAchievementSyncUnlock = delegate(List<string> unlocked)
						{
							Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
							Singleton<NativeReceiver>.I.m_OnAchievementSyncUnlock = null;
							if (unlocked != null && unlocked.Count > 0)
							{
							}
							else
							{
								NetworkNative.showAchievementsList();
							}
						};
						NetworkNative.syncUnlockedAchievements(result.uploaded);
					}
				});
			};
			if (GameCenterHelper.IsGameCenterLogin())
			{
				onSuccuessSignedin();
				return;
			}
			GameObject dialogObj = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_GoogleAchievementDialog")) as GameObject;
			dialogObj.transform.parent = base.transform;
			dialogObj.transform.localScale = Vector3.one;
			dialogObj.transform.localPosition = Vector3.zero;
			UI_GoogleAchievementDialog achievementDialog = dialogObj.GetComponent<UI_GoogleAchievementDialog>();
			achievementDialog.Open(delegate
			{
				bool callFlag = true;
				Action<bool> handler = null;
				// callFlag makes only the first sign-in event count, and the handler then removes
				// itself from the event.
				handler = delegate(bool connect)
				{
					if (!callFlag)
					{
						return;
					}
					callFlag = false;
					Singleton<NativeReceiver>.I.GooglePlaySignInEvent -= handler;
					if (connect)
					{
						onSuccuessSignedin();
					}
				};
				Singleton<NativeReceiver>.I.GooglePlaySignInEvent += handler;
				Native.goGooglePlayGamesSignInForce();
				UnityEngine.Object.Destroy(dialogObj);
			}, delegate
			{
				UnityEngine.Object.Destroy(dialogObj);
			});
			return;
		}
		// On Yes, titleSkipVersionName is cleared before changing to the Title scene; No leaves
		// everything as it is.
		case "Button (Title) CommonMenu":
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_CONFIRM_BACK_TO_TITLE), delegate(Dialog.Result sel)
			{
				if (sel == Dialog.Result.Yes)
				{
					Singleton<GlobalDataManager>.I.m_CommonSaveData.read.titleSkipVersionName = string.Empty;
					Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Title, true);
				}
			}, false);
			return;
		case "Button (FacebookLogin) CommonMenu":
			Native.LoginToFacebook(new Action<Native.FACEBOOK_LOGIN_RESULT>(this.OnFacebookNativeLoginCompleted));
			return;
		case "Button (Send) Serial":
			if (Singleton<GlobalDataManager>.I.m_Player.info.IsModiedName)
			{
				this.m_SerialInput.Open(delegate
				{
				});
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, string.Empty, null, false);
			}
			else
			{
				this.OpenLockedMessage();
			}
			return;
		// Opens the item list and refreshes the badges, as OnButtonPouch does.
		case "Button (Item) CommonMenu":
			this.OpenItemList();
			this.RefreshBadge();
			return;
		}
	}
	/// <summary>
	/// Prevents overlapping SNS info requests. The callback clears it first, even when the request
	/// fails.
	/// </summary>
	private bool isSnsInfoRequesting;
	/// <summary>
	/// Hides the reward before asking, so it shows only when the reply has a Facebook entry with at
	/// least one reward. Only the first reward is displayed.
	/// </summary>
	public void RequestSnsInfo()
	{
		if (this.isSnsInfoRequesting)
		{
			return;
		}
		this.DisableFacebookReward();
		this.isSnsInfoRequesting = true;
		Singleton<NetworkManager>.I.Request<UserSnsInfoModel>(UserSnsInfoModel.URL, delegate(UserSnsInfoModel userSnsInfo)
		{
			this.isSnsInfoRequesting = false;
			if (userSnsInfo.Error != Network.Error.None)
			{
				return;
			}
			foreach (UserSnsInfoModel.SnsInfo snsInfo in userSnsInfo.result.infoList)
			{
				if (snsInfo.rewards != null && snsInfo.rewards.Length > 0)
				{
					UserSnsInfoModel.SnsLoginReward reward = snsInfo.rewards[0];
					if (snsInfo.SnsType == UserSnsInfoModel.SNS_TYPE.FACEBOOK)
					{
						this.EnableFacebookReward(reward);
					}
				}
			}
		}, string.Empty);
	}
	/// <summary>
	/// Shows the reward icon and moves the label to x = 20 to make room. DisableFacebookReward puts
	/// it back at x = -20.
	/// </summary>
	private void EnableFacebookReward(IPresentItemInfo reward = null)
	{
		this.facebookLoginRewardIcon.gameObject.SetActive(true);
		this.facebookLoginRewardIcon.SetTownMission(reward);
		this.facebookLoginRewardIcon.SetLabelColor(Color.white);
		Vector3 localPosition = this.facebookLoginLabel.transform.localPosition;
		this.facebookLoginLabel.transform.localPosition = new Vector3(20f, localPosition.y, localPosition.z);
	}
	private void DisableFacebookReward()
	{
		this.facebookLoginRewardIcon.gameObject.SetActive(false);
		Vector3 localPosition = this.facebookLoginLabel.transform.localPosition;
		this.facebookLoginLabel.transform.localPosition = new Vector3(-20f, localPosition.y, localPosition.z);
	}
	/// <summary>
	/// Results other than LOGGED_IN are ignored. After a successful server login, the reward icon
	/// is hidden again.
	/// </summary>
	public void OnFacebookNativeLoginCompleted(Native.FACEBOOK_LOGIN_RESULT ret)
	{
		if (ret == Native.FACEBOOK_LOGIN_RESULT.LOGGED_IN)
		{
			Singleton<NetworkManager>.I.Request<UserFacebookLoginModel>(UserFacebookLoginModel.URL, delegate(UserFacebookLoginModel userFacebookLogin)
			{
				if (userFacebookLogin.Error == Network.Error.None)
				{
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, "Thank you for Login!", delegate(Dialog.Result sel)
					{
					}, false);
					this.DisableFacebookReward();
				}
				else
				{
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, "Failed Login. Please try again.", delegate(Dialog.Result sel)
					{
					}, false);
				}
			}, string.Empty);
		}
	}
}
