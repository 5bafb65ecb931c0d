/*
 * Drives the town screen's main menu. Open and Close manage the menu and the popups it spawns.
 * ScreenIn and ScreenOut slide the brigade panel and scale the outing, walk and shop buttons on or
 * off screen, using paired iTween names so each direction can cut the other short. The shop badge
 * counts stored buildings above the counts recorded in the common save data, and it is refreshed
 * on screen moves, display updates and button changes. Button handlers ignore clicks in screenshot
 * mode, and TutorialProc reads the tutorial flags on every ScreenIn to show talks, point fingers
 * or lock the buttons.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Message;

public class TownMainMenu : UIController {
	[SerializeField]
	GameObject brigadeObject;		///部隊情報
	[SerializeField]
	GameObject turningOffUIObject;	///画面演出
	[SerializeField]
	GameObject odekakeObject;		///おでかけ
	[SerializeField]
	GameObject shopObject;			///お店
	[SerializeField]
	GameObject shopBatchObject;		///バッチ
	[SerializeField]
	UILabel shopBatchNumLabel;		///バッチ数字
	[SerializeField]
	GameObject walkObject;			///歩く
	[SerializeField]
	GameObject walkItemObject;		///歩きアイテム
	[SerializeField]
	GameObject viewItemObject;		///街を観る
	[SerializeField]
	ShopMenu shopMenu;				///ショップメニュー
	[SerializeField]
	private GameObject m_decideButton;

	/// <summary>
	/// Created by OnClickOdekake and destroyed either by its own callback or by Close; it is null
	/// while no travel list is open.
	/// </summary>
	TravelListMenu				travelListMenu		= null;
	[SerializeField]
	private UI_BrigadeStatus			m_BrigadeStatus		= null;
	/// <summary>
	/// Holds at most one tutorial talk: CreateSimpleTalk destroys the old talk before making a new
	/// one, and each talk's close callback clears this field.
	/// </summary>
	private UI_SimpleTalk m_SimpleTalk = null;


	/// <summary>
	/// 開く
	/// </summary>
	public void Open()
	{
		base.Open(null);
		// Close runs first to destroy any travel list, brigade status, talk or finger left from an
		// earlier session. Close also deactivates the object, so the object must be activated
		// after it.
		Close();
		this.gameObject.SetActive(true);
		ShowShopButton(true);
		// ロード時は課金ショップボタンだけを強制的に表示
		ShowWalkButton(true, true);
	}

	/// <summary>
	/// 閉じる
	/// </summary>
	public void Close()
	{
		// Only the popups are destroyed here; shopMenu survives, and only Destroy tears it down.
		this.gameObject.SetActive(false);
		if (null != travelListMenu)
		{
			Destroy(travelListMenu.gameObject);
		}
		travelListMenu = null;

		if(m_BrigadeStatus != null)
		{
			Destroy(m_BrigadeStatus.gameObject);
			m_BrigadeStatus = null;
		}

		DestroySimpleTalk();

		// UIが消されるときは指示も同時にされる
		DestroyFinger(true);

		Util.UnloadAtlasMaterial("Town Atlas");
	}
	
	/// <summary>
	/// リセットのとき用
	/// </summary>
	public new void Destroy()
	{
		// Unlike Close, this also destroys the shop menu.
		Close();
		shopMenu.Destroy();
	}

	/// <summary>
	/// 部隊情報演出
	/// 外から入ってくる
	/// </summary>
	/// <param name="time"></param>
	public void ScreenIn(float time = 1)
	{
		// The badge is refreshed first so its count is current as the buttons appear. TutorialProc
		// then runs at once, whatever the time, so every ScreenIn rechecks the tutorial state
		// while the tweens are only starting.
		UpdateShopBatch();

		// 即
		if (time == 0)
		{
			// A time of 0 snaps everything to the shown pose with no tween: the brigade panel goes
			// to the origin and the buttons go to full scale.
			brigadeObject.transform.localPosition = Vector3.zero;
			turningOffUIObject.transform.localScale = Vector3.one;
			odekakeObject.transform.localScale = Vector3.one;
			walkObject.transform.localScale = Vector3.one;
			shopObject.transform.localScale = Vector3.one;
		}
		// アニメーション
		else
		{
			// Tweens still running from ScreenOut are completed first so they cannot keep pulling
			// the objects out. turningOffUIObject uses the name 'scale' in both directions, so
			// this stop cancels either its in or its out tween.
			iTween.StopAndCompleteByName(brigadeObject.gameObject, "positionOutbrigadeObject");
			iTween.StopAndCompleteByName(turningOffUIObject.gameObject, "scale");
			iTween.StopAndCompleteByName(odekakeObject.gameObject, "scaleOutOdekakeObject");
			iTween.StopAndCompleteByName(walkObject.gameObject, "scaleOutWalkObject");
			iTween.StopAndCompleteByName(shopObject.gameObject, "scaleOutShopObject");

			// 画面外で固定
			brigadeObject.transform.localPosition = new Vector3(200, 0);
			// From this pose each button grows from scale 0 to 1, and the brigade panel slides
			// from x = 200 to the origin.
			turningOffUIObject.transform.localScale = Vector3.zero;
			odekakeObject.transform.localScale = Vector3.zero;
			walkObject.transform.localScale = Vector3.zero;
			shopObject.transform.localScale = Vector3.zero;

			StartCoroutine(ScreenIniTween(time));	// 次フレームで消されちゃ回避
		}

		// 両方演出後に発現させたい
		TutorialProc();
	}
	/// <summary>
	/// Runs at the end of the frame after ScreenIn sets the start pose. All five tweens share one
	/// time and easeOutExpo, so with time 1 the panel and every button arrive together after one
	/// second.
	/// </summary>
	private IEnumerator ScreenIniTween(float time)
	{
		yield return new WaitForEndOfFrame();

		iTween.MoveTo(brigadeObject.gameObject, iTween.Hash
		(
			"name", "positionInbrigadeObject",
			"position", Vector3.zero,
			"islocal", true,
			"time", time,
			"easetype", iTween.EaseType.easeOutExpo
		));
		iTween.ScaleTo(turningOffUIObject.gameObject, iTween.Hash
		(
			"name", "scale",
			"scale", Vector3.one,
			"islocal", true,
			"time", time,
			"easetype", iTween.EaseType.easeOutExpo
		));
		iTween.ScaleTo(odekakeObject.gameObject, iTween.Hash
		(
			"name", "scaleInOdekakeObject",
			"scale", Vector3.one,
			"islocal", true,
			"time", time,
			"easetype", iTween.EaseType.easeOutExpo
		));
		iTween.ScaleTo(walkObject.gameObject, iTween.Hash
		(
			"name", "scaleInWalkObject",
			"scale", Vector3.one,
			"islocal", true,
			"time", time,
			"easetype", iTween.EaseType.easeOutExpo
		));
		iTween.ScaleTo(shopObject.gameObject, iTween.Hash
		(
			"name", "scaleInShopObject",
			"scale", Vector3.one,
			"islocal", true,
			"time", time,
			"easetype", iTween.EaseType.easeOutExpo
		));
	}

	/// <summary>
	/// 部隊情報演出
	/// 外から出て行く
	/// </summary>
	public void ScreenOut(float time = 1)
	{
		// Mirrors ScreenIn but ends with the panel at x = 200 and the buttons at scale zero; it
		// never runs the tutorial check.
		UpdateShopBatch();

		// 即
		if (time == 0)
		{
			brigadeObject.transform.localPosition = new Vector3(200, 0);
			turningOffUIObject.transform.localScale = Vector3.zero;
			odekakeObject.transform.localScale = Vector3.zero;
			walkObject.transform.localScale = Vector3.zero;
			shopObject.transform.localScale = Vector3.zero;
		}
		// アニメーション
		else
		{
			// The in tweens are completed and then the shown pose is forced, so a ScreenOut that
			// interrupts a ScreenIn still starts from the full layout.
			iTween.StopAndCompleteByName(brigadeObject.gameObject, "positionInbrigadeObject");
			iTween.StopAndCompleteByName(turningOffUIObject.gameObject, "scale");
			iTween.StopAndCompleteByName(odekakeObject.gameObject, "scaleInOdekakeObject");
			iTween.StopAndCompleteByName(walkObject.gameObject, "scaleInWalkObject");
			iTween.StopAndCompleteByName(shopObject.gameObject, "scaleInShopObject");

			// 角で固定
			brigadeObject.transform.localPosition = Vector3.zero;
			turningOffUIObject.transform.localScale = Vector3.one;
			odekakeObject.transform.localScale = Vector3.one;
			walkObject.transform.localScale = Vector3.one;
			shopObject.transform.localScale = Vector3.one;

			StartCoroutine(ScreenOutiTween(time));
		}
	}
	/// <summary>
	/// These out tween names are the ones ScreenIn completes, so a later ScreenIn can cut them
	/// short.
	/// </summary>
	private IEnumerator ScreenOutiTween(float time)
	{
		yield return new WaitForEndOfFrame();

		iTween.MoveTo(brigadeObject.gameObject, iTween.Hash
		(
			"name", "positionOutbrigadeObject",
			"position", new Vector3(200, 0),
			"islocal", true,
			"time", time,
			"easetype", iTween.EaseType.easeOutExpo
		));
		iTween.ScaleTo(turningOffUIObject.gameObject, iTween.Hash
		(
			"name", "scale",
			"scale", Vector3.zero,
			"islocal", true,
			"time", time,
			"easetype", iTween.EaseType.easeOutExpo
		));
		iTween.ScaleTo(odekakeObject.gameObject, iTween.Hash
		(
			"name", "scaleOutOdekakeObject",
			"scale", Vector3.zero,
			"islocal", true,
			"time", time,
			"easetype", iTween.EaseType.easeOutExpo
		));
		iTween.ScaleTo(walkObject.gameObject, iTween.Hash
		(
			"name", "scaleOutWalkObject",
			"scale", Vector3.zero,
			"islocal", true,
			"time", time,
			"easetype", iTween.EaseType.easeOutExpo
		));
		iTween.ScaleTo(shopObject.gameObject, iTween.Hash
		(
			"name", "scaleOutShopObject",
			"scale", Vector3.zero,
			"islocal", true,
			"time", time,
			"easetype", iTween.EaseType.easeOutExpo
		));
	}

	/// <summary>
	/// 表示の更新
	/// </summary>
	public void UpdateDisplay()
	{
		// Refreshes only the badge and the shop menu; button visibility and positions stay as they
		// are.
		UpdateShopBatch();
		shopMenu.UpdateDisplay();
	}

	
	/// <summary>
	/// ボタンが押された処理
	/// </summary>
	/// <param name="buttonObj">Button object.</param>
	void OnBackScene( GameObject buttonObj ) {
		TownManager.I.ChangeScene(TownManager.NextScene.OutGame);
	}
	
	// ショップボタン
	void OnClickShop(GameObject buttonObj)
	{
		// A click in screenshot mode is ignored. When TownManager is not valid the check is
		// skipped and the click goes ahead.
		if (TownManager.IsValid()) {
			if (TownManager.I.isScreenShotMode) {
				return;
			}
		}
		// The menu slides out before the shop opens. The shop runs in tutorial mode while either
		// the build-start or the build-position tutorial is active.
		ScreenOut();
		shopMenu.SetTutorial(Singleton<GlobalDataManager>.I.m_Tutorial.IsTownBuildStartTutorial() || Singleton<GlobalDataManager>.I.m_Tutorial.IsTownBuildPositionTutorial());
		shopMenu.Open((result) =>
		{
			// A false result slides the menu back in, which also reruns TutorialProc; a true
			// result leaves the menu out.
			if (!result)
			{
				ScreenIn();
			}
			else
			{
				// This talk shows only when the shop step is done but the placement step is not.
				// Closing it marks placement as seen and points a finger at the decide button.
				if(Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial("town_build_start") &&
					!Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial("town_build_position"))
				{// 建物操作
					m_SimpleTalk = CreateSimpleTalk(UIManager.I.SystemGUIParent);
					UI_SimpleTalk.OpenInfo info = new UI_SimpleTalk.OpenInfo();
					UI_SimpleTalk.PageInfo page = new UI_SimpleTalk.PageInfo();
					page.m_Body = MessageManager.I.GetMessage(Common_msg.TUTO_TALK_TOWN_BUILD_4);
					page.SetCharacter(20600000);
					info.m_PageInfos.Add(page);
					m_SimpleTalk.Open(info, () =>
					{
						Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial("town_build_position");
						Destroy(m_SimpleTalk.gameObject);
						m_SimpleTalk = null;
						CreateFinger(m_decideButton, true, true, false, 60f, 0f, string.Empty);
					});
				}
			}
		});
	}

	/// <summary>
	/// ボタンを表示
	/// </summary>
	/// <param name="bShow">If set to <c>true</c> b show.</param>
	public void ShowShopButton(bool bShow)
	{
		// The outing button needs both bShow and a nonzero enableFriendCity. For example, bShow
		// true with enableFriendCity 0 shows the shop button but hides the outing button.
		odekakeObject.SetActive(bShow && ((0 == Singleton<GlobalDataManager>.I.m_Player.town.enableFriendCity) ? false : true));
		shopObject.SetActive(bShow);
		// turningOffUIObject is hidden on every call, whatever bShow is.
		turningOffUIObject.SetActive(false);
		UpdateShopBatch();
	}

	/// <summary>
	/// ショップバッチ表示更新
	/// </summary>
	private void UpdateShopBatch()
	{
		// 「NEW!」マークは完全リニューアルの為、バッチ表示に切り替える

		int numBatch = 0;

		// With no built buildings the badge stays at zero and nothing is recorded.
		if (0 < Singleton<GlobalDataManager>.I.m_Player.town.userCityBuildingArr.Count)
		{
			// On the first access, the current count of every built and stored building is saved
			// as the baseline. The badge therefore shows zero this time, and only later additions
			// raise it.
			if (Singleton<GlobalDataManager>.I.m_CommonSaveData.IsTownBuildingHaveNumAccessFirst())
			{
				// 旧施設にあって新施設に無いものはすべて新施設として扱い、建築数をセーブしておく
				foreach (TownModel.BuiltBuildingInfo buildingInfo in Singleton<GlobalDataManager>.I.m_Player.town.userCityBuildingArr)
				{
					// 施設リストに掲載されていない建物は無視
					BuildingModel.Param param = Singleton<GlobalDataManager>.I.townMaster.cityBuildingMasterArr.Find(o => o.bId == buildingInfo.bId);
					// Buildings absent from the master list are not recorded.
					if (param == null) {
						continue;
					}
					// 建築数をセーブ
					int count = TownManager.I.GetBuildingCount(buildingInfo.bId);
					Singleton<GlobalDataManager>.I.m_CommonSaveData.SetTownBuildingHaveNum(buildingInfo.bId, count);
				}
				// 所持品にある建物のバッジを表示しない
				foreach (TownModel.KeepInfo keepInfo in Singleton<GlobalDataManager>.I.m_Player.town.keepList)
				{
					// 施設リストに掲載されていない建物は無視
					BuildingModel.Param param = Singleton<GlobalDataManager>.I.townMaster.cityBuildingMasterArr.Find(o => o.bId == keepInfo.bId);
					if (param == null) {
						continue;
					}
					// 建築数をセーブ
					int count = TownManager.I.GetBuildingCount(keepInfo.bId);
					Singleton<GlobalDataManager>.I.m_CommonSaveData.SetTownBuildingHaveNum(keepInfo.bId, count);
				}
				// データ保存
				Singleton<GlobalDataManager>.I.m_CommonSaveData.SetTownBuildingHaveNumAccessed();
			}
			else
			{
				// 所持品をバッジで通知する
				foreach (TownModel.KeepInfo keep in Singleton<GlobalDataManager>.I.m_Player.town.keepList)
				{
					// Each storage entry adds the amount by which its stored count exceeds the
					// recorded count. Both counts exclude copies placed outside storage.
					BuildingModel.Param param = Singleton<GlobalDataManager>.I.townMaster.cityBuildingMasterArr.Find(o => o.bId == keep.bId);
					if (param == null) {
						continue;
					}
					// 街の外に置いている数
					int countOut = TownManager.I.GetBuildingCountOutsideStorage(param.bId);
					// 所持数
					int count = TownManager.I.GetBuildingCount(param.bId) - countOut;
					// Both counts are floored at zero. Example: total 5, 3 outside storage and
					// recorded 4 give stored 2 and recorded 1, adding 1 to the badge; with
					// recorded 2 instead, the recorded count becomes 0 and the badge gains 2.
					if (count < 0) {
						count = 0;
					}
					// 記録数
					int countRecord = Singleton<GlobalDataManager>.I.m_CommonSaveData.GetTownBuildingHaveNum(param.bId) - countOut;
					if (countRecord < 0) {
						countRecord = 0;
					}
					if(count > countRecord)
					{
						numBatch += count - countRecord;
					}
				}
			}
		}


		// The badge is hidden at zero, but its label is still set.
		shopBatchObject.SetActive(0 < numBatch);
		shopBatchNumLabel.text = numBatch.ToString();

	}


	/// <summary>
	/// ボタンを表示
	/// </summary>
	/// <param name="bShow">If set to <c>true</c> b show.</param>
	public void ShowWalkButton(bool bShow, bool bWalk)
	{
		// bWalk picks which icon the walk button shows: the walk item when true, the view item
		// when false. Hiding the button leaves both icons in their last state.
		if (bShow)
		{
			walkObject.SetActive(true);
			walkItemObject.SetActive(bWalk);
			viewItemObject.SetActive(!bWalk);
		}
		else
		{
			walkObject.SetActive(false);
		}
	}


	// 歩くボタン
	void OnClickWalk(GameObject buttonObj)
	{
		if (TownManager.IsValid()) {
			if (TownManager.I.isScreenShotMode) {
				return;
			}
		}
		// 歩く
		if (CharacterManager.I.myChara == null)
		{
			// A missing player character means the town is not in walking mode. The click then
			// starts walking and hides the shop and outing buttons; otherwise it ends walking and
			// shows them again.
			TownManager.I.SetupWalkingMode();
			ShowShopButton(false);
		}
		// 降りる
		else
		{
			TownManager.I.CleanupWalkingMode();
			ShowShopButton(true);
		}
	}

	// おでかけボタン
	void OnClickOdekake(GameObject buttonObj)
	{
		if (TownManager.IsValid()) {
			if (TownManager.I.isScreenShotMode) {
				return;
			}
		}
		// The building menu is hidden while the travel list is open.
		TownManager.I.BuildingMenu.gameObject.SetActive(false);
		travelListMenu = ((GameObject)Instantiate(Resources.Load("UI/Prefabs/Town/UI_TravelList"))).GetComponent<TravelListMenu>();
		// Setting the parent keeps the world transform, so the local position, rotation and scale
		// are reset to put the list at the panel's origin at normal size.
		travelListMenu.transform.parent = TownManager.I.TownPanel.transform;
		travelListMenu.transform.localPosition = Vector3.zero;
		travelListMenu.transform.localRotation = Quaternion.identity;
		travelListMenu.transform.localScale = Vector3.one;
		// On success the chosen friend info is stored on TownManager before the scene changes. The
		// list is destroyed whether or not a town was chosen.
		travelListMenu.Open((result, info) => {
			if (result)
			{
				// アニメーションする
				TownManager.I.OdekakeFriendInfo = info;
				TownManager.I.ChangeScene(TownManager.NextScene.Odekake);
			}
			Destroy(travelListMenu.gameObject);
			travelListMenu = null;
		});
	}
	
	/// <summary>
	/// 「戦績」ボタンクリック
	/// </summary>
	void OnButtonBrigade()
	{
		if (TownManager.IsValid()) {
			if (TownManager.I.isScreenShotMode) {
				return;
			}
		}
		// Any status panel already open is destroyed first, so only one exists at a time.
		if(null != m_BrigadeStatus)
		{
			Destroy(m_BrigadeStatus.gameObject);
			m_BrigadeStatus = null;
		}
		
		GameObject go = Instantiate(Resources.Load("UI/Prefabs/UI_BrigadeStatus")) as GameObject;
		
		// The panel becomes a sibling of this menu, not a child, so Close destroys it explicitly.
		// Closing the panel destroys it through the callback.
		go.transform.parent = this.transform.parent;
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = Vector3.one;
		
		m_BrigadeStatus = go.GetComponent<UI_BrigadeStatus>();
		m_BrigadeStatus.Open(Singleton<GlobalDataManager>.I.m_Player, () => {
			Destroy(m_BrigadeStatus.gameObject);
			m_BrigadeStatus = null;
		});
	}

	/// <summary>
	/// 「UIを消す」ボタンクリック.
	/// </summary>
	void OnClickUIOff()
	{
		if (TownManager.IsValid()) {
			if (TownManager.I.isScreenShotMode) {
				return;
			}
		}
		// Hiding the UI for a screenshot is refused while the building menu is active.
		if (TownManager.I.BuildingMenu.isActiveAndEnabled) {
			return;
		}
		TownManager.I.ScreenOutForScreenShot(0.5f);
	}

	/// <summary>
	/// 保存ボタンが押された処理
	/// </summary>
	/// <param name="buttonObj">Button object.</param>
	void OnClickSave(GameObject buttonObj)
	{
		TownManager.I.Save();
	}

	/// <summary>
	/// ロードボタンが押された処理
	/// </summary>
	/// <param name="buttonObj">Button object.</param>
	void OnClickLoad(GameObject buttonObj)
	{
		// Loading is done by switching to the save-data reset scene.
		TownManager.I.ChangeScene(TownManager.NextScene.ResetSaveData);
	}

	#region デバッグ用
	public void OnButton( GameObject buttonObj ) {
		string name = buttonObj.name;
		switch( name ) {
		// Only the button named 'Button Top Back' does anything; other names fall through.
		case "Button Top Back":		SceneManager.ChangeOutGame( OutGameManager.Scene.Area );	break;
		}
	}
	#endregion

	private UI_SimpleTalk CreateSimpleTalk(GameObject parent)
	{
		// Any existing talk is destroyed first. The new talk is both stored in m_SimpleTalk and
		// returned, so callers that assign it back change nothing.
		DestroySimpleTalk();
		GameObject instance = Instantiate(Resources.Load("UI/Prefabs/UI_SimpleTalk")) as GameObject;
		instance.transform.parent = parent.transform;
		instance.transform.localScale = Vector3.one;
		this.m_SimpleTalk = instance.GetComponent<UI_SimpleTalk>();
		return this.m_SimpleTalk;
	}

	private void DestroySimpleTalk()
	{
		if (this.m_SimpleTalk != null)
		{
			Destroy(this.m_SimpleTalk.gameObject);
			this.m_SimpleTalk = null;
		}
	}

	public void TutorialProc()
	{
		// With at most one building during the wait step, both build flags are cleared so the
		// build tutorial starts over.
		if (TownManager.I.Buildings.Count <= 1 && Singleton<GlobalDataManager>.I.m_Tutorial.IsTownBuildWaitTutorial())
		{// 再チュートリアル
			Singleton<GlobalDataManager>.I.m_CommonSaveData.read.UnsetTutorial("town_build_start");
			Singleton<GlobalDataManager>.I.m_CommonSaveData.read.UnsetTutorial("town_build_position");
		}

		if (Singleton<GlobalDataManager>.I.m_Tutorial.IsTownBuildStartTutorial()	|| Singleton<GlobalDataManager>.I.m_Tutorial.IsTownBuildPositionTutorial())
		{
			Action createDecideFinger = () =>
			{
				// If the start flag is unset and no building has been added, a two-page talk
				// plays. Its second page points a finger at the shop button when it starts, and
				// closing the talk sets the start flag. Otherwise the finger goes to the shop
				// button at once.
				if(!Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial("town_build_start")
					&& TownManager.I.Buildings.Count <= 1)
				{// 初期状態の建物があるかつ建築していないためお店選択
					m_SimpleTalk = CreateSimpleTalk(UIManager.I.SystemGUIParent);
					UI_SimpleTalk.OpenInfo info = new UI_SimpleTalk.OpenInfo();
					UI_SimpleTalk.PageInfo page = new UI_SimpleTalk.PageInfo();
					page.m_Body = MessageManager.I.GetMessage(Common_msg.TUTO_TALK_TOWN_BUILD_1);
					page.SetCharacter(20600000);
					info.m_PageInfos.Add(page);
					UI_SimpleTalk.PageInfo page2 = new UI_SimpleTalk.PageInfo();
					page2.m_Body = MessageManager.I.GetMessage(Common_msg.TUTO_TALK_TOWN_BUILD_2);
					page2.SetCharacter(20600000);
					page2.m_OnStart = () => {
						CreateFinger(shopObject, true, true);
					};
					info.m_PageInfos.Add(page2);
					m_SimpleTalk.Open(info, () =>
					{
						Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial("town_build_start");
						Destroy(m_SimpleTalk.gameObject);
						m_SimpleTalk = null;
					});
				}
				else {
					CreateFinger(shopObject, true, true);
				}
			};
			createDecideFinger();
		}
		else if(Singleton<GlobalDataManager>.I.m_Tutorial.IsTownBuildWaitTutorial())
		{// 決定を押したため操作不能
			// Every button under this menu is disabled and the finger is removed. Nothing in this
			// branch re-enables the buttons; ChangeStatusBuildButtons can.
			UIButton[] buttons = GameObjectHelper.GetComponentsInChildrenRecursively<UIButton>(this);
			foreach(UIButton button in buttons)
			{
				button.isEnabled = false;
			}
			DestroyFinger(false);
		}
		else if(Singleton<GlobalDataManager>.I.m_Tutorial.IsResetUserGoToWorldTutorial())
		{// ヒロイン会話までスクロールさせたため会話
			Action<Action> TalkRuneDriver = (oncomplete) =>
			{
				string talkEventName = "talk_runedriver";
				UIManager.I.CommonUI.OpenTalk(talkEventName, this.gameObject, () =>
				{
					Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetLocationTalk(talkEventName);
					oncomplete();
				});
			};

			// The tanuki talk plays only once. After it, the rune driver talk plays, its location
			// talk is recorded, and then the bottom menu opens. If the tanuki flag is already set,
			// this branch does nothing.
			if(!Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial("talk_machitsuku_tanuki"))
			{
				UIManager.I.CommonUI.OpenTalk("talk_machitsuku_tanuki", this.gameObject, () =>
				{
					Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial("talk_machitsuku_tanuki");
					TalkRuneDriver(() =>
					{
						OutGameManager.I.Menu.OpenBottomMenu();
					});
				});
			}
		}
	}

	public void ChangeStatusBuildButtons(bool state)
	{
		// Enables or disables every UIButton under this menu in one pass, then removes the finger.
		UIButton[] buttons = GameObjectHelper.GetComponentsInChildrenRecursively<UIButton>(this);
		foreach (UIButton button in buttons)
		{
			button.isEnabled = state;
		}
		DestroyFinger(true);
	}
}
