/*
 * Builds the helper picker, the location and gacha buttons of the area map, and runs the
 * login-time flows: daily bonus, login stamp, mutual follow, elite rewards and the news check. The
 * flows are chained through onComplete callbacks that fire once a dialog closes or a request
 * answers. Network failures open a Yes/No dialog: Yes repeats the same request, No switches to the
 * Fatal scene and the callback is never called. Shared state lives in the GlobalDataManager
 * singleton (m_HelperInfo, m_CurrentLocation, present count) and in fields such as m_DailyBonus,
 * m_DailyBonusUI, m_LoginStampUI and m_CurrentLocationNo.
 */
using App;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/**
 * エリアMAP画面.
 */
public partial class UI_Area : UIController
{
    /// <summary>ヘルパーのリストを作る.</summary>
    /// <param name="helpers">ヘルパーのリスト（NPCユニットではない）</param>
    private void CreateHelperInfoList(List<HelperInfo> helpers)
    {
		// The handler is removed while the list is rebuilt and added back at the end of the
		// method, so each run leaves it registered once; removing a delegate that is not
		// registered leaves the event unchanged.
		Singleton<OutGameManager>.I.OnHelperInfoUpdated
            -= CreateHelperInfoList;
        // Any earlier helper choice is cleared so it cannot carry over into the new list.
        Singleton<GlobalDataManager>.I.m_HelperInfo = null;
        m_FriendInfo.m_HelperInfos = helpers;
        // Only children that carry a UI_FriendListItem are destroyed. Their callbacks are nulled
        // first because Unity destroys objects at the end of the frame, and a click in between
        // could otherwise still fire a selection.
        foreach (Transform child in m_FriendInfo.m_FriendList.transform)
        {
            var item = child.GetComponent<UI_FriendListItem>();
            if (item != null)
            {
                item.m_OnButton = null;
                item.m_OnButtonBG = null;
                Destroy(child.gameObject);
            }
        }
        m_FriendInfo.m_FriendListItems.Clear();

        // 幕が切り替わる時にパーティ選択ウィンドウにあるユーザー選択リスト
        // （見習いとか幽霊とか出てくる奴）のリソースのうち、特に
        // PUI_FriendListItemResource.prefabを解放するのが目的なので、
        // ガベージコレクションを呼ぶ。
        GC.Collect();

        // おともだち選択のモード（ストーリー、イベント、コラボだと）NPCが表示される。
        List<HelperInfo> npcList = Singleton<GlobalDataManager>.I.
            m_CurrentQuest.npc;
        // When the quest defines NPCs, they replace the passed helpers in the view. The helpers
        // are still stored in m_FriendInfo.m_HelperInfos.
        List<HelperInfo> listToCreate = npcList.Count > 0 ? npcList :
            m_FriendInfo.m_HelperInfos;

        // The coop entry appears only when the quest shows coop and the player has a guildId above
        // zero. It is put first in a new list, and its only set field is coopType, copied from the
        // quest's multiFlag.
        if (Singleton<GlobalDataManager>.I.m_CurrentQuest.IsShowCoop &&
            Singleton<GlobalDataManager>.I.m_Player.status.guildId > 0)
        {
            var modList = new List<HelperInfo>();

            var helper = new HelperInfo();
            helper.coopType = Singleton<GlobalDataManager>.I.m_CurrentQuest.multiFlag;
            modList.Add(helper);
            modList.AddRange(listToCreate);
            listToCreate = modList;
        }

        // If no non-coop entry remains, a placeholder with nobodyState 1 is appended at the end.
        // When no coop entry was prepended, listToCreate is the same object as npcList or
        // m_FriendInfo.m_HelperInfos, so this Add appends to that list itself.
        var friendList = listToCreate.FindAll(e => !e.IsCoop);
        if (friendList.Count == 0)
        {
            var info = new HelperInfo();
            info.nobodyState = 1;
            listToCreate.Add(info);
        }

        // index counts the skipped entries so that the shown rows stay contiguous. The Y position
        // is 255 - 160 * (i - index): rows 0, 1 and 2 sit at 255, 95 and -65, and if row 1 is
        // skipped, row 2 moves up to 95.
        var index = 0;
        foreach (var viewInfo in
            listToCreate.Select((v, i) => new { v = v, i = i }))
        {
            var friendInfo = viewInfo.v;
            // The placeholder row is skipped unless the quest allows starting without a helper.
            if (friendInfo.IsNobody &&
                !Singleton<GlobalDataManager>.I.m_CurrentQuest.IsEnableNoHelper)
            {
                index += 1;
                continue;
            }
            var obj = Instantiate(Resources.Load(
                "UI/Prefabs/UI_FriendListItemQuest")) as GameObject;
            // Assigning transform.parent keeps the world transform, so scale and local position
            // are set again right after.
            obj.transform.parent = m_FriendInfo.m_FriendList.transform;
            obj.transform.localScale = Vector3.one;
            obj.transform.localPosition = Vector3.up * 255.0f + Vector3.down *
                160.0f * (viewInfo.i - index);

            var item = obj.GetComponent<UI_FriendListItem>();

            if (viewInfo.v.IsCoop)
            { // つうしん
                // For coopType 2, the row stays COOP only while IsGuildEnd() is true and
                // IsGuildQuestEnd() is false. Every other combination shows DISABLE_COOP.
                var disp = UI_FriendListItem.DispType.COOP;
                if (viewInfo.v.coopType == 2)
                {
                    if (!Singleton<GlobalDataManager>.I.m_Tutorial.IsGuildQuestEnd() &&
                        Singleton<GlobalDataManager>.I.m_Tutorial.IsGuildEnd() == true)
                    {
                        // ストーリー1章終了時点では歪みルームでのクエストスタートを無効に.
                    }
                    else
                    {
                        disp = UI_FriendListItem.DispType.DISABLE_COOP;
                    }
                }

                item.CreateItem(null, disp);
                // For coopType 2, the button always opens the deny dialog, whichever display type
                // was chosen above.
                if (viewInfo.v.coopType == 2)
                {
                    // 拠点が解放されるまで歪み発生ボタンを押させない.
                    item.m_OnButton = (UI_FriendListItem Item) =>
                    {
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK,
                            Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CAMP_COOP_DENY_BODY), null, false);
                    };
                }
                else
                {
					item.m_OnButton = (item_) => {
						
						Singleton<GlobalDataManager>.I.m_HelperInfo = item_.m_FriendInfo as HelperInfo;
						// Room creation is asynchronous. Only SUCCESS marks coop, fills the room's
						// questInfo from the current quest if it has none, and moves to the Coop
						// place. Any other result shows a failure dialog and the screen stays as
						// it is.
						m_isBackToMapFromCoopRoom = false;

						//	歪み発生.
						m_CoopInfo.CreateRoom((ret) => {
							if (ret == App.Network.Error.SUCCESS) {
								Singleton<CoopManager>.I.IsCoop = true;
								if (Singleton<CoopManager>.I.RoomInfo.questInfo == null) {
									Singleton<CoopManager>.I.RoomInfo.questInfo = Singleton<GlobalDataManager>.I.m_CurrentQuest;
								}

								ChangePlace(UI_Area.Place.Coop);
							} else {
								Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK,
									Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PORTAL_FAILED_CREATE_PARTY), null, false);
							}
						});
					};
                }
            }
            else if (!friendInfo.IsNobody)
            { // おともだち or NPC
                // NPCs replace the helpers whenever the quest lists any, so every non-coop row is
                // flagged as an NPC in that case.
                friendInfo.Unit.isNpc = npcList.Count > 0;
                var disp = UI_FriendListItem.DispType.SELECT;
                // Normal helpers use SELECT. NPC rows use SELECT_FOURSTAR when the quest allows
                // four-star voting, and SELECT_NPC otherwise.
                if (npcList.Count > 0)
                {
                    if (Singleton<GlobalDataManager>.I.m_CurrentQuest.
                        IsEnableToVoteFourStarProject())
                    {
                        disp = UI_FriendListItem.DispType.SELECT_FOURSTAR;
                    }
                    else
                    {
                        disp = UI_FriendListItem.DispType.SELECT_NPC;
                    }
                }
                item.CreateItem(friendInfo, disp);
				item.m_OnButton = (item_) => {

					var eventCode = Singleton<GlobalDataManager>.I.m_CurrentQuest.eventCode;
					// With eventCode 1, the card's voice is loaded by a coroutine on this
					// component and played once it arrives. The switch to Deck below does not wait
					// for the voice.
					if (eventCode == 1)
					{
						var voiceType = SoundManager.VoiceType.EventVoice;
						StartCoroutine(Singleton<SoundManager>.I.LoadAsyncVoice(friendInfo.card.cardId, voiceType, (asset) => 
						{
							Singleton<SoundManager>.I.PlayVoice(friendInfo.card.cardId, voiceType);
						}));
					}

					// The chosen helper is read from the clicked item's own m_FriendInfo, not from
					// the loop variable.
					Singleton<GlobalDataManager>.I.m_HelperInfo = item_.m_FriendInfo as HelperInfo;
					ChangePlace(UI_Area.Place.Deck);
				};
            }
            else if (Singleton<GlobalDataManager>.I.m_CurrentQuest.IsEnableNoHelper)
            {
                var disp = UI_FriendListItem.DispType.NOBODY;
                item.CreateItem(null, disp);
                // The no-helper row clears m_HelperInfo, so Deck opens with no helper.
                item.m_OnButton = (UI_FriendListItem item_) =>
                {
                    Singleton<GlobalDataManager>.I.m_HelperInfo = null;
                    ChangePlace(UI_Area.Place.Deck);
                };
            }
            // A tap on the row background acts the same as the button.
            item.m_OnButtonBG = item.m_OnButton;
            if (item.Icon != null)
            {
                item.Icon.m_OnClick = (UI_UnitListItem icon) =>
                {
                    item.OnShowDetail(icon);
                };
            }
            m_FriendInfo.m_FriendListItems.Add(item);
        }
        // From here on, every helper update rebuilds the list through this method.
        Singleton<OutGameManager>.I.OnHelperInfoUpdated += CreateHelperInfoList;
    }

	/************************************************************************************************************/

	/**
	 *  ローカルファイルからテクスチャー読み込み.
	 */
	void LoadLocationImageTexture(IHasLocationPrefabObject viewInfo,
		Texture preloadedEventBg, LocationModel.Param location,
		string texturePath = null)
	{
		// A given texturePath takes priority over the location's image path. The path is unused
		// when a preloaded texture is supplied.
		string path = texturePath == null ? location.GetImageAssetPath() : texturePath;
		// A preloaded texture is applied at once with no load. The reference to any location
		// prefab is dropped in both branches.
		if (preloadedEventBg != null)
		{
			viewInfo.LocationPrefabObject = null;
			viewInfo.TextureImage.mainTexture = preloadedEventBg;
		}
		else
		{
			Singleton<ResourceManager>.I.LoadAsyncRequest(path, this, (asset) => {
				// The load finishes later, so viewInfo and its image are checked again; Unity's !=
				// null is also false for a destroyed component.
				if (viewInfo != null && viewInfo.TextureImage != null)
				{
					viewInfo.LocationPrefabObject = null;
					// The "as" cast gives null if the asset is not a Texture2D.
					viewInfo.TextureImage.mainTexture = asset.asset as Texture2D;
				}
			}, true, false, true);
		}
	}

	void LoadLocationPrefab(IHasLocationPrefabObject viewInfo,
		LocationModel.Param location)
	{
		// The prefab is instantiated under OutGameManager. Its "BGCamera" child renders into
		// viewInfo.RenderTexture, which the image then shows through viewInfo.RenderShader.
		Singleton<ResourceManager>.I.LoadAsyncRequest(
			location.GetPrefabAssetPath(), this, delegate(AssetModel asset) {
			if (viewInfo != null)
			{
				viewInfo.LocationPrefabObject = Instantiate(
					asset.asset as GameObject) as GameObject;
				viewInfo.LocationPrefabObject.transform.parent =
					Singleton<OutGameManager>.I.transform;
				viewInfo.LocationPrefabObject.transform.localPosition = Vector3.zero;
				viewInfo.LocationPrefabObject.transform.localScale = Vector3.one;

				var bgCameraTransform = viewInfo.LocationPrefabObject.transform.FindChild("BGCamera");
				var bgCamera = (bgCameraTransform != null) ? bgCameraTransform.GetComponent<Camera>() : null;
				if (bgCamera != null)
				{
					// The viewport rect is read before targetTexture is assigned and written back
					// afterwards, so the camera keeps the prefab's rect.
					var cachedRect = bgCamera.rect;
					bgCamera.targetTexture = viewInfo.RenderTexture;
					bgCamera.rect = cachedRect;
				}

				// Without a BGCamera child, the image still gets the render texture and the
				// shader.
				viewInfo.TextureImage.mainTexture = viewInfo.RenderTexture;
				viewInfo.TextureImage.shader = viewInfo.RenderShader;
			}
		}, true, false, true);
	}

	void SetOverAll(bool bEnable)
	{
		m_OverAll.SetActive(bEnable);
	}

	/// <summary>クエストボタンのビューを作る.</summary>
	/// <param name="pos">エリアマップ上の位置</param>
	/// <param name="locationNo">エリアマップのロケーション番号</param>
	/// <param name="location">ロケーション定義データ</param>
	/// <param name="status">状態</param>
	/// <param name="isCompletedAndSubMissionComplete">エクストラクエスト必要なら表示.</param>
	private UI_AreaLocation CreateAreaLocation(Vector2 pos, int locationNo, 
		LocationModel.Param location, QuestModel.Param.Status status, bool isCompletedAndSubMissionComplete,
		bool isSecret, Texture2D tex, float iconScale = 1f, bool isEventIcon = false,
		LocationGachaModel.Param gacha = null)
	{
		GameObject locatorButton;
		// Event icons use their own prefab and are recorded in m_ChapterTitleInfo.m_EventIcon, so
		// each event icon created replaces the stored reference.
		if (isEventIcon)
		{
			locatorButton = Instantiate(Resources.Load(
				"UI/Prefabs/UI_AreaLocationEvent")) as GameObject;
			m_ChapterTitleInfo.m_EventIcon = locatorButton;
		}
		else
		{
			locatorButton = Instantiate(Resources.Load(
				"UI/Prefabs/UI_AreaLocation")) as GameObject;
		}
		locatorButton.transform.parent = m_MapInfo.m_3DRoot.transform;
		locatorButton.transform.localPosition = pos;
		locatorButton.transform.localScale = Vector3.one * iconScale;
		// The location number is appended to the instance name, for example
		// "UI_AreaLocation(Clone)5".
		locatorButton.name = locatorButton.name + locationNo;
		var viewInfo = locatorButton.GetComponent<UI_AreaLocation>();
		viewInfo.Open(location, status, isCompletedAndSubMissionComplete,
			isSecret,
			isEventIcon ? null : tex,
			m_MapInfo.m_3DCamera, iconScale, (item) =>
			{
				// A click on an event icon only requests the event quest list. A normal location
				// checks, in order, its lock, its availability and an optional gacha offer before
				// opening the location page.
				if (isEventIcon)
				{
					RequestEventQuestList();
				}
				else
				{
					/* ここから、ロケーション情報ページに行くまでの流れ */

					// 初回起動の時であっても、クエストページロケーションの
					// 出現条件を満たしていない場合がある。
					if (item.m_Location != null)
					{
						// ロック（別のバトルパス必要）.
						if (item.isLock)
						{
							var errorMessage = string.Format(
								Singleton<MessageManager>.I.GetMessage(
								Message.Common_msg.AREA_LOCATION_LOCK),
								item.m_Location.lockBpName);
							// Yes goes to the Portal scene. No only closes the dialog.
							Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo,
								errorMessage, (r) =>
								{
									switch (r)
									{
										case Dialog.Result.Yes:
											// 召喚の画面に移動します.
											Singleton<OutGameManager>.I.ChangeScene(
												OutGameManager.Scene.Portal,
												true);
											break;
										case Dialog.Result.No:
											break;
									}
								}, false);
							return;
						}

						if (!item.isAvailable)
						{
							// Hours, Minutes and Seconds are TimeSpan components, not totals. A
							// span of 1 day 2 h 5 min 9 s is formatted with 2, 5 and 9.
							var timeSpan = item.m_Location.RemainingTime;
							var msg = string.Format(Singleton<MessageManager>.I.
								GetMessage(Message.Common_msg.
								LOCATION_CHALLENGE_INTERVAL_DIALOG),
								item.m_Location.name,
								timeSpan.Hours,
								timeSpan.Minutes,
								timeSpan.Seconds);

							Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK,
								msg,
								(r)=>{}, false);

							return;
						}

						// The location is stored before any dialog opens, so it is already set if
						// the player goes to the gacha instead.
						Singleton<GlobalDataManager>.I.m_CurrentLocation = item.m_Location;
						bool hasGacha = gacha != null;

						// During the gacha-character tutorial, until the "goto_gacha_chara" step
						// is read, departure does nothing. Otherwise event mode is cleared, the
						// quests of the current area are loaded and the Location place opens.
						Action nextProc = () =>
						{
							// チュートリアル中はクエスト出発の操作ロックする.
							if (Singleton<GlobalDataManager>.I.m_Tutorial.IsGachaCharaExecTutorial() &&
								!Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial(
									"goto_gacha_chara"))
							{
								// 終わるタイミングで、出発可能タイミングに移行しますのでなにもしない.
							}
							else
							{
								Singleton<GlobalDataManager>.I.m_CommonSaveData.isEventMode = false;
								m_LocationInfo.m_Quests = Singleton<GlobalDataManager>.I.
									m_CurrentArea.questList.quests;
								ChangePlace(Place.Location);
							}
						};

						// Yes stores the auto-pull flags and the gacha id, then switches to the
						// Gacha scene. No continues with nextProc.
						if (hasGacha)
						{
							var gachaMessage = Singleton<MessageManager>.I.GetMessage(gacha.isCharacter() ?
							Message.Common_msg.FIND_EVENT_CAMPAIGN_GACHA_CHARACTER :
							Message.Common_msg.FIND_EVENT_CAMPAIGN_GACHA_WEAPON);
							Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo,
								gachaMessage, (r) =>
								{
									switch (r)
									{
										case Dialog.Result.Yes:
											Singleton<GlobalDataManager>.I.m_Environment.autoPullMapGacha =
												gacha.isCharacter();
											Singleton<GlobalDataManager>.I.m_Environment.autoPullMapWeaponGacha =
												gacha.isWeapon();
											Singleton<GlobalDataManager>.I.m_Environment.autoPullMapGachaNum =
												gacha.id;
											SceneManager.ChangeOutGame(
												OutGameManager.Scene.Gacha);
											break;
										case Dialog.Result.No:
											nextProc();
											break;
									}
								}, false);
						}
						else
						{
							nextProc();
						}

						// The walk starts right away and does not wait for the dialog. It uses
						// m_CurrentLocationNo before the update below, so the character walks from
						// the previous location to this one. Epic locations skip it.
						if (!item.m_Location.IsEpic())
						{
							// 次のロケーションに行くとき
						    WalkCharacter(m_CurrentLocationNo, locationNo);
						}
					}
				}
				// 現在地を設定
				m_AreaLocations[m_CurrentLocationNo].StopAnimation();
				m_CurrentLocationNo = locationNo;
				m_AreaLocations[m_CurrentLocationNo].PlayAnimation();
			}, m_MapInfo);

		// The button is enabled or disabled from the tutorial state at creation time.
		viewInfo.SetButtonEnable(Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableQuestGenerate());

		return viewInfo;
	}

	/**
	 * Gacha箇所を表示
	 */
	UI_AreaGachaLocation CreateAreaGachaLocation(LocationGachaModel.Param gachaParam, int locationNo, bool isUnlocked) {
		GameObject locatorButton = null;
		{
			locatorButton = Instantiate(Resources.Load("UI/Prefabs/UI_AreaGachaLocation")) as GameObject;
		}

		locatorButton.transform.parent = m_MapInfo.m_3DRoot.transform;
		// The Z position is zero because the Vector3 is built from two values.
		locatorButton.transform.localPosition = new Vector3(gachaParam.posX, gachaParam.posY);
		locatorButton.transform.localScale = Vector3.one;
		locatorButton.name = locatorButton.name + locationNo;
		var viewInfo = locatorButton.GetComponent<UI_AreaGachaLocation>();
		var GachaLocator = locatorButton.transform.FindChild("GachaLocator");
		// クリック判定コリジョンを削除.
		var collider = GachaLocator.GetComponent<Collider>();
		// An unlocked gacha spot gets its collider disabled and no click handler. A locked one
		// keeps the collider and, on click, shows the dialog for an unknown character or weapon
		// gacha with the location name.
		if (isUnlocked)
		{
			collider.enabled = false;
		}
		else
		{
			collider.enabled = true;
			viewInfo.Open(gachaParam, (item) => {
				var dialogMessage = string.Format(Singleton<MessageManager>.I.GetMessage(
					gachaParam.isCharacter()?
					Message.Common_msg.FIND_UNKNOWN_GACHA_CHARACTER:
					Message.Common_msg.FIND_UNKNOWN_GACHA_WEAPON),
					gachaParam.locationName);
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK,
					dialogMessage,
					null, false);
			});
		}

		return viewInfo;
	}

	/**
	 * デイリーボーナス取得
	 */
	IEnumerator RequestDailyBonus(Action<DailyBonusModel.Param> onComplete)
	{
		// チュートリアル中はダミーデータを返す.
		if (Singleton<GlobalDataManager>.I.m_Tutorial.IsTutorial() ||
			!Singleton<GlobalDataManager>.I.m_CommonSaveData.IsCheckLoginBonusClock())
		{
			var noBonus = new DailyBonusModel.Param();
			noBonus.loginBonus = null;
			onComplete(noBonus);
			yield break;
		}

		//クロックの時間を書き換える
		if(Singleton<GlobalDataManager>.I.m_Tutorial.IsNameInputEnd())
		{
			// The clock is updated before the request, and only once name input is done.
			Singleton<GlobalDataManager>.I.m_CommonSaveData.UpdateCheckLoginBonusClock();
		}

		DailyBonusModel ret = null;
		// The coroutine waits for the request; ret is filled by its callback.
		yield return StartCoroutine(Singleton<NetworkManager>.I.RequestCoroutine<DailyBonusModel>(DailyBonusModel.URL,
			(r) => { ret = r; }, string.Empty));

		if (ret.Error == App.Network.Error.SUCCESS)
		{
			if (onComplete != null)
			{
				onComplete(ret.result);
			}
			yield break;
		}

		// Yes runs the whole coroutine again, from the tutorial and clock checks. No switches to
		// the Fatal scene without calling onComplete.
		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (sel) =>
			{
				if (sel == Dialog.Result.Yes)
				{
					//やり直しますか
					StartCoroutine(RequestDailyBonus(onComplete));
				}
				else
				{
					//ゲームをやめる
					SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
				}
			});
	}

	/**
	 * デイリーボーナス表示
	 */
	void ShowDailyBobus(Action onComplete)
	{
		// With no bonus data, no login bonus or no bonus view, the flow goes straight on to
		// onComplete.
		if (m_DailyBonus == null || m_DailyBonus.loginBonus == null ||
			null == m_DailyBonusUI)
		{
			if (onComplete != null)
			{
				onComplete();
			}
			return;
		}

		// 次にビューを表示しないようにしておく
		Singleton<OutGameManager>.I.Menu.ScreenOutTopMenu(0);
		Singleton<OutGameManager>.I.Menu.ScreenOutBottomMenu(0);
		if (null != m_MapInfo.m_EventBanner)
		{
			m_MapInfo.m_EventBanner.SetEnable(false);
		}

		// 難易度変更ボタンを非表示にする.
		if (difficultButton != null)
		{
			difficultButton.gameObject.SetActive(false);
		}

		if (difficultBundleButton != null)
		{
			difficultBundleButton.gameObject.SetActive(false);
		}

		m_DailyBonusUI.gameObject.SetActive(true);
		// Order on close: notifications are shown, then the view is destroyed and the field
		// nulled, so a second call takes the early exit. Then the present count is copied from the
		// bonus, the top menu is refreshed and onComplete runs.
		m_DailyBonusUI.Open(m_DailyBonus, ()=>{
				ShowNotificationAfterDailyBonus(()=>{
					Destroy(m_DailyBonusUI.gameObject);
					m_DailyBonusUI = null;
					Singleton<GlobalDataManager>.I.m_Player.status.presentNum = m_DailyBonus.presentNum;
					Singleton<OutGameManager>.I.Menu.RefreshTopMenu();
					if (null != onComplete)
					{
						onComplete();
					}
				});
			});
	}

	/**
	 * ログインスタンプ表示
	 */
	void ShowLoginStamp(Action onComplete)
	{
		if (m_DailyBonus == null || m_DailyBonus.loginStamp == null)
		{
			onComplete();
			return;
		}
		// The stamp view is created on demand under the system GUI parent and reused while the
		// field holds it.
		if (null == m_LoginStampUI)
		{
			GameObject stampObj = Instantiate(Resources.Load("UI/Prefabs/UI_LoginStamp")) as GameObject;
			stampObj.transform.parent = Singleton<UIManager>.I.SystemGUIParent.transform;
			stampObj.transform.localScale = Vector3.one;
			stampObj.transform.localPosition = Vector3.zero;
			m_LoginStampUI = stampObj.GetComponent<UI_LoginStamp>();
		}

		m_LoginStampUI.gameObject.SetActive(true);
		m_LoginStampUI.Open(m_DailyBonus.loginStamp, UI_LoginStamp.Type.Login, () =>
		{
			if (m_DailyBonus.campaignBonus != null)
			{
				var msgBonus = string.Empty;
				// Each bonus name is followed by a newline. With comment "C" and bonuses A and B,
				// the message is "C\n\nA\nB\n".
				m_DailyBonus.campaignBonus.getCampaignBonus.ForEach((bonus)=>
					{
						msgBonus += string.Format("{0}\n", bonus.name);
					});
				var msgCampaign = string.Format("{0}\n\n{1}", m_DailyBonus.campaignBonus.campaignComment, msgBonus);
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, msgCampaign, (r) => 
					{
						// The jingle plays when the campaign dialog closes, just before the stamp
						// view closes.
						Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Result_itemget,
							false);
						CloseLoginStamp(onComplete);
					}, false);
			}
			else
			{
				CloseLoginStamp(onComplete);
			}
        });
	}

    /// <summary>相互フォロー要求があれば行う.</summary>
    /// <param name="onComplete">終わったら行う処理.</param>
    void MutualFollow(Action onComplete)
    {
        // 名前が登録されていないので何もしない.
        if (!Singleton<GlobalDataManager>.I.m_Player.info.IsModiedName)
        {
            if (onComplete != null)
            {
                onComplete();
            }
            return;
        }

        // 相互フォロー要求が無いので何もしない.
        if (!Singleton<GlobalDataManager>.I.m_AppArgKeys.ContainsKey(
            GlobalDataManager.APPARGKEY_FRIENDLINK))
        {
            if (onComplete != null)
            {
                onComplete();
            }
            return;
        }

        // The app argument holds a PlayerPrefs key; the follow code is stored under that key.
        var key = Singleton<GlobalDataManager>.I.m_AppArgKeys[
            GlobalDataManager.APPARGKEY_FRIENDLINK];
        var followCode = PlayerPrefs.GetString(key);

        // 念のため、コードが空の場合は何もしない.
        if (string.IsNullOrEmpty(followCode))
        {
            if (onComplete != null)
            {
                onComplete();
            }
            return;
        }
        // The stored code is deleted before the requests, so it is used once whether the follow
        // succeeds, is declined or fails.
        PlayerPrefs.DeleteKey(key);
        if (Singleton<OutGameManager>.IsValid())
        {
            Singleton<OutGameManager>.I.Menu.RefreshBottomMenu();
        }

        // A dry run comes first. The real follow is sent only when the player confirms the dialog
        // it opens.
        RequestInfoMutualFollow(followCode, (isRequest) =>
        {
            if (!isRequest)
            {
                if (onComplete != null)
                {
                    onComplete();
                }
            }
            else
            {
                RequestMutualFollow(followCode, () =>
                {
                    if (onComplete != null)
                    {
                        onComplete();
                    }
                });
            }
        });
    }

	/**
	 * ログインスタンプ終了
	 */
	void CloseLoginStamp(Action onComplete)
	{
		// The stamp view is destroyed and the field nulled, so ShowLoginStamp builds a new one
		// next time.
		Destroy(m_LoginStampUI.gameObject);
		m_LoginStampUI = null;
		if (m_DailyBonus != null) {
			Singleton<GlobalDataManager>.I.m_Player.status.presentNum = m_DailyBonus.presentNum;
			Singleton<OutGameManager>.I.Menu.RefreshTopMenu();
		}
		if (onComplete != null)
		{
			onComplete();
		}
	}

	/// <summary>/獲得した報酬を取得する.</summary>
	void GetEliteRewards(Action onComplete)
	{
		// When the request finishes, the present count is updated only if m_EliteRankingRewards is
		// set and its receiveReward is true. onComplete runs in either case.
		RequestEliteRewards(
			Singleton<GlobalDataManager>.I.m_Player.info.id,
			delegate()
		{
			// 報酬ポイントを付与
			if (m_EliteRankingRewards != null && m_EliteRankingRewards.receiveReward)
			{
				// メダル数を取得.
				Singleton<GlobalDataManager>.I.m_Player.status.presentNum = m_EliteRankingRewards.presentNum;
				Singleton<OutGameManager>.I.Menu.RefreshTopMenu();
			}
			if (onComplete != null)
			{
				onComplete();
			}
		});
	}

	/**
	 * 相互フォロー情報を取得する要求.
	 */
	void RequestInfoMutualFollow(string followCode, Action<bool> onComplete)
	{
		var param = new MutualFollowModel.Request();
		param.targetCode = followCode;
		// dryRun 1 only asks the server and performs no follow.
		param.dryRun = 1; // 問い合わせ.

		Singleton<NetworkManager>.I.Request(MutualFollowModel.Request.path, param,
			(MutualFollowModel ret) =>
        {
            switch (ret.Error)
            {
            // These follow-state errors show their message and then report false, which ends the
            // flow without a real request.
            case App.Network.Error.ERR_FRIEND_FOLLOW_ME:
            case App.Network.Error.ERR_FRIEND_MUTUAL_FOLLOW_MAX:
            case App.Network.Error.ERR_FRIEND_MUTUAL_FOLLOWER_MAX:
            case App.Network.Error.ERR_FRIEND_MUTUAL_FOLLOW_MAX_FOR_TARGET:
            case App.Network.Error.ERR_FRIEND_MUTUAL_FOLLOWER_MAX_FOR_TARGET:
            case App.Network.Error.ERR_FRIEND_FOLLOW_ALREADY:
            case App.Network.Error.ERR_FRIEND_MUTUAL_FOLLOW_LOCK:
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK,
                    ret.Error,
                    (sel) =>
                {
					if (onComplete != null) {
						onComplete(false);
					}
                });
                break;
            case App.Network.Error.SUCCESS:
                var msg = string.Format(Singleton<MessageManager>.I.GetMessage(
                    Message.Common_msg.MUTUALFOLLOW_CONFIRM),
                    ret.result.targetUserName);
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo,
                    msg,
                    (sel) =>
                {
					if (onComplete != null) {
						// true only when the player picks Yes in the confirmation that shows the
						// target's name.
						onComplete(Dialog.Result.Yes == sel);
					}
                }, false);
                break;
            case App.Network.Error.ERR_FRIEND_FOLLOW_MAX:
            case App.Network.Error.ERR_FRIEND_FOLLOWER_MAX:
            case App.Network.Error.ERR_FRIEND_MESSAGE_DETAIL_LIST_DB_ERROR:
            // The listed errors and any other error share the retry dialog. Yes repeats the same
            // dry run, No switches to the Fatal scene and onComplete is never called.
            default:
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (sel) =>
                {
                    if (sel == Dialog.Result.Yes)
                    {
                        RequestInfoMutualFollow(followCode, onComplete);
                    }
                    else
                    {
                        SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                    }
                });
                break;
            }
        }, string.Empty);
	}

    /// <summary>相互フォローを行う.</summary>
    /// <param name="followCode">フォロー申請をしたいプレイヤーのコード.</param>
    void RequestMutualFollow(string followCode, Action onComplete)
    {
        var param = new MutualFollowModel.Request();
        param.targetCode = followCode;
        // dryRun 0 performs the follow.
        param.dryRun = 0; // 通常実行

        Singleton<NetworkManager>.I.Request(MutualFollowModel.Request.path, param,
            (MutualFollowModel ret) =>
        {
            switch (ret.Error)
            {
            // Here this error completes without a dialog, unlike the dry run.
            // ERR_FRIEND_MUTUAL_FOLLOW_LOCK is not listed in this switch and falls to the retry
            // dialog.
            case App.Network.Error.ERR_FRIEND_FOLLOW_ME:
                if (onComplete != null)
                {
                    onComplete();
                }
                break;
            case App.Network.Error.ERR_FRIEND_MUTUAL_FOLLOW_MAX:
            case App.Network.Error.ERR_FRIEND_MUTUAL_FOLLOWER_MAX:
            case App.Network.Error.ERR_FRIEND_MUTUAL_FOLLOW_MAX_FOR_TARGET:
            case App.Network.Error.ERR_FRIEND_MUTUAL_FOLLOWER_MAX_FOR_TARGET:
            case App.Network.Error.ERR_FRIEND_FOLLOW_ALREADY:
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK,
                    ret.Error,
                    (sel) =>
                {
                    if (onComplete != null)
                    {
                        onComplete();
                    }
                });
                break;
            case App.Network.Error.SUCCESS:
                var msg = string.Format(Singleton<MessageManager>.I.GetMessage(
                    Message.Common_msg.MUTUALFOLLOW_COMPLETE),
                    ret.result.targetUserName);
                // On success the player sees the completion message with the target's name, and
                // onComplete runs when it closes.
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK,
                    msg,
                    (sel) =>
                {
                    if (onComplete != null)
                    {
                        onComplete();
                    }
                }, false);
                break;
            case App.Network.Error.ERR_FRIEND_FOLLOW_MAX:
            case App.Network.Error.ERR_FRIEND_FOLLOWER_MAX:
            case App.Network.Error.ERR_FRIEND_MESSAGE_DETAIL_LIST_DB_ERROR:
            default:
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (sel) =>
                {
                    if (sel == Dialog.Result.Yes)
                    {
                        RequestMutualFollow(followCode, onComplete);
                    }
                    else
                    {
                        SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                    }
                });
                break;
            }
        }, string.Empty);
    }

    /// <summary>お知らせを表示するかを判定する</summary>
    /// <returns>表示する：true、表示しない：false</returns>
    bool IsShowNotification()
    {
        // チュートリアルが終わってない場合は、何も行わない
        if(Singleton<GlobalDataManager>.I.m_Tutorial.IsTutorial())
        {
            return false;
        }

        // 名前入力が終わってない場合、何も行わない
        if (!Singleton<GlobalDataManager>.I.m_Tutorial.IsNameInputEnd())
        {
            return false;
        }

        //お知らせを読んでいる場合は、何も行わない
        if (Singleton<GlobalDataManager>.I.m_CommonSaveData.read.lastNewsId == m_NewsId)
        {
            return false;
        }

        return true;
    }
}
