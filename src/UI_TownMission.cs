/*
 * Shows a tabbed, paged list of town missions (daily, quest, town) loaded from the server, and
 * lets the player claim rewards or jump to the screen a mission points at. Open picks a tab and
 * calls SetupMissionList, which resets the view and calls RequestTownMissionList; its response
 * stores the missions, page count, get-all flag, badge counts and player mission flags, and
 * UpdateView then rebuilds the rows. Each row calls back RequestGetTownMission to claim and
 * SceneJump to navigate. A claim response updates player status and badges, may show a rank-up
 * screen, then a result dialog, and after that RequestDeckAllList reloads stock data before the
 * list is redrawn from the claim response. stateId, m_PageNow, m_PageMaxImpl and m_Missions are
 * shared across these steps, and CommonUI.FrontalCollider is set true while a request is pending
 * and false once a response has been applied.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class UI_TownMission : MonoBehaviour {

	/// <summary>
	/// Its scale is reset to one on Close.
	/// </summary>
	[SerializeField] GameObject dialogObject;

	/// <summary>
	/// Badge counts are refreshed from the badgeStatus in both list and claim responses.
	/// </summary>
	[SerializeField] UIController.UIBadge m_BadgeDaily;
	[SerializeField] UIController.UIBadge m_BadgeQuest;
	[SerializeField] UIController.UIBadge m_BadgeTown;

	/// <summary>
	/// Per-tab objects: Root is toggled so only the active tab shows, MissionList is the parent for
	/// spawned rows, and Collider is stretched when the list is long.
	/// </summary>
	[System.Serializable]
	public class cTownMissionList {
		public GameObject Root;
		public UIPanel MissionList;
		public BoxCollider Collider;
	}

	[SerializeField] cTownMissionList m_ListTown;
	[SerializeField] cTownMissionList m_ListDaily;
	[SerializeField] cTownMissionList m_ListMission;


	[SerializeField] GameObject m_ObjectFooter;


	[SerializeField] UISprite titleSprite;
	[SerializeField] UILabel titleLabel;
	[SerializeField] UILabel countLabel;
	[SerializeField] UILabel m_LabelConnecting;	// 通信中
	[SerializeField] UILabel m_LabelNotFound;	// 現在ミッションはありません。

	[SerializeField] UILabel m_LabelPage;		// 現在のページ
	[SerializeField] UILabel m_LabelPageTotal;	// 総ページ数

	[SerializeField] UIButton TownButton;
	[SerializeField] UIButton DailyButton;
	[SerializeField] UIButton MissionButton;
	[SerializeField] UIButton m_ButtonPageP;
	[SerializeField] UIButton m_ButtonPageM;
	[SerializeField] UIButton m_ButtonGetAll;
	/// <summary>
	/// Vertical spacing between rows; row index 2 sits at y = -334 - 165 * 2 = -664.
	/// </summary>
	const float		LIST_SIZE		= 165.0F;

	/// <summary>
	/// Compared against the type passed to SceneJump by a list row.
	/// </summary>
	const int JUMP_NON				= 0;
	const int JUMP_TOWN				= 1;
	const int JUMP_GACHA_CHARA		= 2;
	const int JUMP_GACHA_WEAPON		= 3;
	const int JUMP_QUEST			= 4;
	const int JUMP_QUEST_HARD		= 5;
	const int JUMP_QUEST_EVENT		= 6;
	const int JUMP_COOP_2			= 7;
	const int JUMP_COOP_4			= 8;
	const int JUMP_INN				= 9;
	const int JUMP_GUILD			= 10;
	const int JUMP_QUEST_NIGHTMARE	= 11;

	/// <summary>
	/// These overlap the values above because they are matched only against target inside the
	/// JUMP_INN case.
	/// </summary>
	const int JUMP_INN_PARTY			= 1;
	const int JUMP_INN_PARTY_SOUL		= 2;
	const int JUMP_INN_SMITH			= 3;
	const int JUMP_INN_SMITH_ENHANCE	= 4;
	const int JUMP_INN_SMITH_UPGRADE	= 5;
	const int JUMP_INN_SMITH_CHANGE		= 6;

	/// <summary>
	/// Values start at 1 and are sent as the request type through (int)stateId, so Daily is 1,
	/// Mission 2 and Town 3.
	/// </summary>
	enum State
	{
		Daily = 1,
		Mission,
		Town,
	};


	/// <summary>
	/// Called with false on Close and then cleared.
	/// </summary>
	System.Action<bool> completeCallback;

	/// <summary>
	/// Replaced as a whole by each list or claim response; UpdateView builds one row per entry.
	/// </summary>
	List<TownMissionModel.Param> m_Missions = new List<TownMissionModel.Param>();
	List<UI_TownMissionListItem> m_MissionListItems = new List<UI_TownMissionListItem>();
	int m_MissionNum = 0;

	/// <summary>
	/// Raw page count from the server, which may be 0.
	/// </summary>
	int m_PageMaxImpl = 0;

	/// <summary>
	/// Never below 1, so an empty result still shows one page and the clamp range 0..m_PageMax-1
	/// stays valid; a server value of 0 gives 1, and any requested page clamps to 0.
	/// </summary>
	private int m_PageMax
	{
		get
		{
			return Mathf.Max(m_PageMaxImpl, 1);
		}
	}

	/// <summary>
	/// Zero-based; the page label shows it plus one.
	/// </summary>
	int m_PageNow = 0;

	/// <summary>
	/// Set from the server's isEnableGetAll being above 0; decides whether the Get All button is
	/// shown.
	/// </summary>
	bool m_isEnableGetAll = false;


	State stateId;

	/// <summary>
	/// Forces the Mission tab, places a pointer finger on the first row, and is cleared after the
	/// first successful claim.
	/// </summary>
	protected bool m_IsTutorial;

	/// <summary>
	/// Parent for new rows; a state outside the enum falls back to the town list.
	/// </summary>
	Transform getCurrentList
	{
		get
		{
			switch (this.stateId)
			{
			case State.Daily:	return m_ListDaily.MissionList.transform;
			case State.Mission:	return m_ListMission.MissionList.transform;
			case State.Town:	return m_ListTown.MissionList.transform;
			default:			return m_ListTown.MissionList.transform;
			}
		}
	}

	BoxCollider getCurrentCollider
	{
		get
		{
			switch (this.stateId)
			{
			case State.Daily:	return m_ListDaily.Collider;
			case State.Mission:	return m_ListMission.Collider;
			case State.Town:	return m_ListTown.Collider;
			default:			return m_ListMission.Collider;
			}
		}
	}


	Message.Common_msg messageId
	{
		get
		{
			switch (this.stateId)
			{
			case State.Daily:	return Message.Common_msg.TOWN_MISSION_TITLE_ACHIEVED;
			case State.Mission:	return Message.Common_msg.TOWN_MISSION_TITLE_ACHIEVED;
			case State.Town:	return Message.Common_msg.TOWN_MISSION_TITLE_NORMAL;
			default:			return Message.Common_msg.TOWN_MISSION_TITLE_NORMAL;
			}
		}
	}


	/// <summary>
	/// Stores the callback, clears the get-all flag and picks the tab; SetupMissionList then
	/// fetches page 0.
	/// </summary>
	public void Open(Building target, System.Action<bool> onComplete, bool isTutorial = false)
	{
		this.completeCallback = onComplete;
		this.m_isEnableGetAll = false;
		this.m_IsTutorial = isTutorial;
		// The tutorial always starts on the Mission tab; otherwise the tab with the most
		// achievements is chosen.
		this.stateId = isTutorial ? State.Mission : getDefaultStatus();
		gameObject.SetActive(true);
		SetupMissionList();
	}

	/// <summary>
	/// Picks the tab with the largest achievement count, with ties going to Daily, then Mission,
	/// then Town; for daily 2, quest 5, town 5 the result is Mission.
	/// </summary>
	State getDefaultStatus()
	{
		var dailyCount  = Singleton<GlobalDataManager>.I.m_Player.badgeStatus.achievementCount.daily;
		var questCount  = Singleton<GlobalDataManager>.I.m_Player.badgeStatus.achievementCount.quest;
		var townCount   = Singleton<GlobalDataManager>.I.m_Player.badgeStatus.achievementCount.town;

		if (dailyCount >= questCount && dailyCount >= townCount) {
			return State.Daily;
		} else if (questCount >= dailyCount && questCount >= townCount) {
			return State.Mission;
		} else if (townCount >= dailyCount && townCount >= questCount) {
			return State.Town;
		} else {
			return State.Daily;
		}
	}

	/// <summary>
	/// Resets the view for the current tab and requests page 0; called on Open, on each tab change
	/// and from the retry paths.
	/// </summary>
	private void SetupMissionList()
	{
		// Old rows are destroyed before the new tab's list is fetched so none linger under a
		// hidden panel.
		foreach (var item in m_MissionListItems)
		{
			Destroy(item.gameObject);
		}
		m_MissionListItems.Clear();
		m_ListTown.Root.SetActive(stateId == State.Town);
		m_ListDaily.Root.SetActive(stateId == State.Daily);
        m_ListMission.Root.SetActive(stateId == State.Mission);

		m_LabelConnecting.gameObject.SetActive(false);
		m_LabelNotFound.gameObject.SetActive(false);

		// RequestTownMissionList sets this back to true at once to block input while the request
		// runs.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

		m_ButtonGetAll.gameObject.SetActive(false);
		m_isEnableGetAll = false;

		TownButton.gameObject.SetActive(true);
		DailyButton.gameObject.SetActive(true);

		// The current tab's button has both collider and isEnabled off, so it cannot be pressed
		// again.
		TownButton.collider.enabled = TownButton.isEnabled = (stateId != State.Town);
		DailyButton.collider.enabled = DailyButton.isEnabled = (stateId != State.Daily);
		MissionButton.collider.enabled = MissionButton.isEnabled = (stateId != State.Mission);

		m_ObjectFooter.transform.localPosition = new Vector3(-2.0F, -1150.0F, 0.0F);

		// Switching tabs always starts at the first page.
		RequestTownMissionList(0);


	}

	/// <summary>
	/// Nulling the callback after the call means a second Close does not fire it again.
	/// </summary>
	public void Close() {

		dialogObject.transform.localScale = Vector3.one;

		gameObject.SetActive(false);

		if (completeCallback != null) {
			completeCallback(false);
		}
		completeCallback = null;
	}

	void Update() {
	}

	/// <summary>
	/// Rebuilds the rows from m_Missions. With bReposition true all three panels scroll back to the
	/// origin; with false their SpringPanel components are removed instead so leftover spring
	/// motion stops without a reset.
	/// </summary>
	void UpdateView(bool bReposition)
	{

		if( bReposition )
		{
			Util.ClearPanelScroll(m_ListTown.MissionList,	Vector3.zero);
			Util.ClearPanelScroll(m_ListDaily.MissionList,	Vector3.zero);
			Util.ClearPanelScroll(m_ListMission.MissionList, Vector3.zero);
		}
		else
		{
			//先にスプリングパネルの効果を削除しておく
			foreach (var springPanel in new List<SpringPanel>(m_ListTown.MissionList.GetComponents<SpringPanel>())) {
				Destroy(springPanel);
			}
			foreach (var springPanel in new List<SpringPanel>(m_ListDaily.MissionList.GetComponents<SpringPanel>())) {
				Destroy(springPanel);
			}
			foreach (var springPanel in new List<SpringPanel>(m_ListMission.MissionList.GetComponents<SpringPanel>())) {
				Destroy(springPanel);
			}
		}

		m_ListTown.Root.SetActive(stateId == State.Town);
		m_ListDaily.Root.SetActive(stateId == State.Daily);
		m_ListMission.Root.SetActive(stateId == State.Mission);

		foreach (var item in m_MissionListItems)
		{
			Destroy(item.gameObject);
		}
		m_MissionListItems.Clear();

		m_LabelConnecting.gameObject.SetActive(false);
		// The not-found label appears only when the list is empty.
		m_LabelNotFound.gameObject.SetActive(m_Missions.Count <= 0);

		// The index from Select sets each row's vertical position.
		foreach (var mission in m_Missions.Select((v, i) => new{ v, i }))
		{
			var ins = Instantiate(Resources.Load("UI/Prefabs/UI_TownMissionListItem")) as GameObject;
			ins.transform.parent = getCurrentList;
			ins.transform.localScale = Vector3.one;
			ins.transform.localPosition = Vector3.down * 334.0F + Vector3.down * LIST_SIZE * mission.i;

			var item = ins.GetComponent<UI_TownMissionListItem>();
			m_MissionListItems.Add(item);

			// Each row gets the claim and scene-jump callbacks of this class.
			item.Open(mission.v, RequestGetTownMission, SceneJump);
		}

		countLabel.text = string.Empty;

		// In the tutorial, a pointer finger is put on the first row once the quest count is at
		// least one.
		if (m_IsTutorial && Singleton<GlobalDataManager>.I.m_Player.badgeStatus.achievementCount.quest >= 1) {
			Singleton<OutGameManager>.I.Menu.UIFingerCreateFinger(m_MissionListItems[0].gameObject, true, true);
		}

		// With more than five rows the collider height becomes 1600; it is not set back to a
		// smaller height here.
		if (m_Missions.Count > 5) {
			getCurrentCollider.size = new Vector3(getCurrentCollider.size.x, 1600.0f, getCurrentCollider.size.z);
		}

		// 現在のページ
		m_LabelPage.text = string.Format("{0:#,0} ", m_PageNow + 1).Trim();
		// The total uses m_PageMax, so a server count of 0 still displays as 1.
		m_LabelPageTotal.text = string.Format("{0:#,0}", m_PageMax);
		// Next is enabled only below the last page; with m_PageMax 3 and m_PageNow 2 it is
		// disabled.
		m_ButtonPageP.collider.enabled = m_ButtonPageP.isEnabled = (m_PageNow < m_PageMax - 1);
		// Previous is enabled only above the first page.
		m_ButtonPageM.collider.enabled = m_ButtonPageM.isEnabled = (m_PageNow > 0);

		// 全て受領ボタン
		if (m_isEnableGetAll)
		{
			m_ButtonGetAll.gameObject.SetActive(true);

			// Get All is enabled only if at least one listed mission has IsCleared set.
			var enableGetAllItems = m_Missions.FindAll((TownMissionModel.Param m) => (m.IsCleared == true));
			bool isEnableGetAll = enableGetAllItems.Count > 0;
			m_ButtonGetAll.collider.enabled = m_ButtonGetAll.isEnabled = isEnableGetAll;
		}
		else
		{
			m_ButtonGetAll.gameObject.SetActive(false);
		}
	}

	void OnClickChange() {

	}

	/// <summary>
	/// Dispatches on the clicked GameObject's name; any name not listed closes the dialog.
	/// </summary>
	void OnButton(GameObject buttonObj) {
		switch (buttonObj.name)
		{
		case "Button Close":// 閉じる.
		{
			this.Close();
			break;
		}
		case "Button Page +":// ページ+
		{
			// Out-of-range pages are clamped in RequestTownMissionList.
			this.RequestTownMissionList(this.m_PageNow + 1);
			break;
		}
		case "Button Page -":// ページ-
		{
			this.RequestTownMissionList(this.m_PageNow - 1);
			break;
		}
		case "Button Town":// 街
		{
			// Tab buttons change stateId first so the reload requests that tab's type.
			this.stateId = State.Town;
			SetupMissionList();
			break;
		}
		case "Button Mission":// クエスト
		{
			this.stateId = State.Mission;
			SetupMissionList();
			break;
		}
		case "Button Daily":// デイリー
		{
			this.stateId = State.Daily;
			SetupMissionList();
			break;
		}
		case "Button Get All":// 全て受領
		{
			break;
		}
		default:
		{
			this.Close();
			break;
		}
		}
	}

	/// <summary>
	/// Clamps against m_PageMax from the previous response, since the new count arrives only in the
	/// callback; after a one-page result any request clamps to 0.
	/// </summary>
	void RequestTownMissionList(int page) {
		//コネクトウィンドウ表示＆屋台骨にコリジョンつける
        m_PageNow = Mathf.Clamp (page, 0, m_PageMax-1);
		m_LabelConnecting.gameObject.SetActive(true);
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

		TownMissionListSendParam param = new TownMissionListSendParam();
		param.page = m_PageNow;
		param.type = (int)stateId;

		Singleton<NetworkManager>.I.Request<TownMissionListSendParam, TownMissionListModel>(TownMissionListModel.URL, param,
			(TownMissionListModel ret) => {
				// On error, Yes restarts from page 0 through SetupMissionList and No moves to the
				// Fatal scene.
				if (ret.Error != App.Network.Error.None) {
					//コネクトウィンドウを閉じてエラーダイアログオープン
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, delegate(Dialog.Result sel) {
						if (sel == Dialog.Result.Yes) {
							SetupMissionList();
						} else {
							//BGMが途切れるのは仕方ないのでシーン遷移
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					});
					return;
				}

				// Page count and get-all flag are taken from this response before UpdateView reads
				// them.
				m_Missions = ret.result.townMissions;
                m_MissionNum     = ret.result.userTownMissionNum;
                m_PageMaxImpl    = ret.result.pageNumMax;
				m_isEnableGetAll = false;
				m_isEnableGetAll = (ret.result.isEnableGetAll>0) ? true : false;

                //バッジをアップデートする
                Singleton<GlobalDataManager>.I.m_Player.badgeStatus = ret.result.badgeStatus;
                m_BadgeDaily.SetNum (ret.result.badgeStatus.achievementCount.daily);
                m_BadgeQuest.SetNum (ret.result.badgeStatus.achievementCount.quest);
                m_BadgeTown.SetNum  (ret.result.badgeStatus.achievementCount.town);
                // The access token is written into player status before SaveTownMissionAccessToken
                // is called.
                Singleton<GlobalDataManager>.I.m_Player.status.hasTownMission = ret.result.hasTownMission;
                Singleton<GlobalDataManager>.I.m_Player.status.hasTownMissionNew = ret.result.hasTownMissionNew;
                Singleton<GlobalDataManager>.I.m_Player.status.hasTownMissionClear = ret.result.hasTownMissionClear;
                Singleton<GlobalDataManager>.I.m_Player.status.townMissionAccessToken = ret.result.townMissionAccessToken;
                Singleton<GlobalDataManager>.I.m_Player.status.townMissionClearExpire.date = ret.result.townMissionClearExpire.date;
                Singleton<GlobalDataManager>.I.m_Player.status.townMissionNewExpire.date = ret.result.townMissionNewExpire.date;
                Singleton<GlobalDataManager>.I.ClearTownMissionSave();
                Singleton<GlobalDataManager>.I.SaveTownMissionAccessToken();

				// Input is unblocked only after all data is applied, then rows are rebuilt with
				// scroll reset.
				Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
				UpdateView(true);
			});
	}

	/// <summary>
	/// Sum-type rewards pass the row's RewardItems so the result dialog lists them; other types
	/// pass null and get a plain message.
	/// </summary>
	void RequestGetTownMission(UI_TownMissionListItem item)
	{
		if (item.m_TownMission.RewardType == TownMissionModel.Param.TypeIndex.Sum) {
			RequestGetTownMission(item.m_TownMission, item.RewardItems);
		} else {
			RequestGetTownMission(item.m_TownMission, null);
		}
	}

	/// <summary>
	/// Wraps one mission in a list for the batch request.
	/// </summary>
	void RequestGetTownMission(TownMissionModel.Param townMission, List<GlobalDataManager.Item> items = null)
	{
		List<TownMissionModel.Param> townMissions = new List<TownMissionModel.Param>();
		townMissions.Add(townMission);
		RequestGetTownMission(townMissions, items);
	}

	/// <summary>
	/// Sends the mission ids with the current page and tab; the response carries the refreshed list
	/// for that page.
	/// </summary>
	void RequestGetTownMission(List<TownMissionModel.Param> townMissions, List<GlobalDataManager.Item> items) {
		TownMissionCompleteSendParam param = new TownMissionCompleteSendParam();

		foreach (var mission in townMissions.Select((v, i) => new{ v, i })) {
			param.ids.Add(mission.v.id);
		}
		param.page = m_PageNow;
		param.type = (int)stateId;
		//現在のプレイヤーレベルをあらかじめ取っておく
		int beforeLevel = Singleton<GlobalDataManager>.I.m_Player.status.level;
		// Input stays blocked until the success path redraws the list after the deck reload.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request<TownMissionCompleteSendParam, TownMissionCompleteModel>(TownMissionCompleteModel.URL, param, delegate(TownMissionCompleteModel ret) {
			// Success path: ends the tutorial pointer, replaces player status, saves, then
			// refreshes menu and badges.
			System.Action dialogCommon = () => {
				if (m_IsTutorial) {
					Singleton<OutGameManager>.I.Menu.UIFingerDestroyFinger();
					m_IsTutorial = false;
				}
				Singleton<GlobalDataManager>.I.m_Player.status = ret.result.userStatus;

				Singleton<GlobalDataManager>.I.ClearTownMissionSave();
				Singleton<GlobalDataManager>.I.SaveTownMissionAccessToken();

				Singleton<OutGameManager>.I.Menu.RefreshTopMenu();

				//バッジをアップデートする
				Singleton<GlobalDataManager>.I.m_Player.badgeStatus = ret.result.badgeStatus;
				//タウンミッションの全て受領機能により、ここのタイミングで上部バーを更新する
				Singleton<OutGameManager>.I.Menu.RefreshTopMenu();

				m_BadgeDaily.SetNum (ret.result.badgeStatus.achievementCount.daily);
				m_BadgeQuest.SetNum (ret.result.badgeStatus.achievementCount.quest);
				m_BadgeTown.SetNum (ret.result.badgeStatus.achievementCount.town);

				string   completeMessage = string.Empty;
				// A count of 0 or less shows the no-receive warning; 1 or more shows the received
				// message.
				int      completeCount   = ret.result.completeTownMissionNum;
				if (completeCount <= 0) {
					completeMessage = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_PRESENT_WARN_NORECEIVE);
				} else if (completeCount >= 1) {
					completeMessage = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_MISSION_RESULT_RECEIVE);
				}

				// The jingle plays with false so background music keeps running.
				Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Result_itemget, false/*BGMの途切れを回避する*/);

				// After the player dismisses the result, stock data is reloaded, then the list,
				// page, page count and get-all flag come from the claim response rather than a new
				// list request.
				System.Action<Dialog.Result> callback = delegate(Dialog.Result sel) {
					//ミッション内容を更新する
					RequestDeckAllList( () => {
						m_Missions       = ret.result.townMissions;
						m_MissionNum     = ret.result.userTownMissionNum;
						m_PageMaxImpl    = ret.result.pageNumMax;
						m_PageNow        = ret.result.page;
						m_isEnableGetAll = (ret.result.isEnableGetAll>0) ? true : false;
						
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
						UpdateView(true);
					});
				};

				// With items, the title follows Num of the first mission: 1 bronze, 2 silver, 3
				// gold; any other value leaves it empty.
				System.Action dialog = () => {
					if (items != null) {
						string titleMessage = string.Empty;
						
						switch (townMissions[0].Num) {
						case 1: titleMessage = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ACHIEVEMENT_CHEST_BRONZE); break;
						case 2: titleMessage = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ACHIEVEMENT_CHEST_SILVER); break;
						case 3: titleMessage = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ACHIEVEMENT_CHEST_GOLD); break;
						}

						Singleton<UIManager>.I.CommonUI.OpenItemsDialog(Dialog.Type.OK, titleMessage, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_MISSION_RESULT_RECEIVE), items, callback);
					} else {
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, completeMessage, callback, false);
					}
				};


				// If the level rose, for example from 9 to 10, the rank-up screen shows first and
				// its completion destroys it and opens the result dialog.
				int afterLevel = ret.result.userStatus.level;
				//ランクアップしている時はランクアップダイアログを挿入する
				if (beforeLevel < afterLevel) {
					var prefab = Instantiate(Resources.Load("UI/Prefabs/UI_OutGameRankUp")) as GameObject;
					UI_RankUp rankup = prefab.GetComponent<UI_RankUp>();
					rankup.transform.parent = this.transform;
					rankup.transform.localPosition = Vector3.zero;
					rankup.transform.localScale = Vector3.one;
					rankup.Open(string.Empty, new List<BuildingCompleteModel.OpenBuilding>(), true);
					rankup.m_OnComplete = () => {
						GameObject.Destroy(rankup.gameObject);
						dialog();
					};
				} else {
					dialog();
				}
			};

			// For any other error, Yes resends the same missions and items; input remains blocked
			// meanwhile.
			System.Action dialogRetry = delegate {
				//defaultの時はリトライ
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, delegate(Dialog.Result sel) {
					if (sel == Dialog.Result.Yes) {
						//リトライ
						RequestGetTownMission(townMissions, items);
					} else {
						//BGMが途切れるのは仕方ないのでシーン遷移
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
			};

			// When the server reports the mission was already received, Yes reloads stock data and
			// then refetches page 0.
			System.Action dialogReceived = () => {
				//ミッションの回収済の可能性があるので、
				//Ok -> ストック情報取得して、インベントリ情報を強制更新して一覧を再取得する
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, delegate(Dialog.Result sel) {
					if (sel == Dialog.Result.Yes) {
						RequestDeckAllList( () => {
							SetupMissionList();
						});
					} else {
						//BGMが途切れるのは仕方ないのでシーン遷移
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
			};

			// Only Error.None takes the success path.
			switch (ret.Error) {
			case App.Network.Error.None:
				dialogCommon();
				break;
			case App.Network.Error.ERR_TOWN_MISSION_COMPLETE_RECEIVED:
				dialogReceived();
				break;
			default:
				dialogRetry();
				break;
			}
		});
	}

	/// <summary>
	/// Removes the first entry matching each id; ids with no match are skipped.
	/// </summary>
	void RemoveTownMissions(List<string> ids) {
		foreach (var id in ids) {
			var astrology = m_Missions.Where(p => p.id == id);
			if (astrology.Count() <= 0) {
				continue;
			}
			m_Missions.Remove(astrology.First());
		}
	}

	/// <summary>
	/// Reloads stock cards, weapons, accessories, items and decks; onComplete runs only on success,
	/// and a retry reuses the same callback.
	/// </summary>
	void RequestDeckAllList(System.Action onComplete) {
		Singleton<NetworkManager>.I.Request<DeckAllListModel>(DeckAllListModel.URL, delegate(DeckAllListModel ret) {
			if (ret.Error != App.Network.Error.None) {
				//リトライダイアログ
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, delegate(Dialog.Result sel) {
					if (sel == Dialog.Result.Yes) {
						//リトライ
						RequestDeckAllList(onComplete);
					} else {
						//BGMが途切れるのは仕方ないのでシーン遷移
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
				return;
			}
			Singleton<GlobalDataManager>.I.m_Player.stockCards = ret.result.cards;
			Singleton<GlobalDataManager>.I.m_Player.stockWeapons = ret.result.weapons;
			Singleton<GlobalDataManager>.I.m_Player.stockAccessories = ret.result.accessories;
			Singleton<GlobalDataManager>.I.m_Player.stockItems = ret.result.items;
			Singleton<GlobalDataManager>.I.m_Player.decks = ret.result.decks;
            //デッキの数に依存する処理を合わせて呼んでおくと良い
            Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();
			// Runs after RefreshDecks so callers see the updated decks.
			onComplete();
		});
	}

	//シーン遷移先コール.
	void SceneJump(int type, int target) {

        // Maps the jump type to a scene, with target as a quest or coop argument or an inn
        // sub-screen; the dialog then closes unless a coop level check fails.
        bool is_close = true;
        string message;

		switch (type)
		{
		case JUMP_TOWN:		SceneManager.GoTown();			break;
		case JUMP_GACHA_CHARA:  SceneManager.GoGacha();			break;
		case JUMP_GACHA_WEAPON:  SceneManager.GoWeaponGacha();	break;
		// The first argument is 0, 1 or 2 for the normal, hard and nightmare quest cases.
		case JUMP_QUEST:		SceneManager.GoQuest(0, target);			break;
		case JUMP_QUEST_HARD:	SceneManager.GoQuest(1, target);			break;
		case JUMP_QUEST_NIGHTMARE:	SceneManager.GoQuest(2, target);		break;
		case JUMP_QUEST_EVENT:	SceneManager.GoEventQuest();	break;
		case JUMP_COOP_2:	{
            // Below level 1 a rank-lack message with 1 filled in is shown and the dialog stays
            // open.
            if (Singleton<GlobalDataManager>.I.m_Player.status.level < 1) {
                message = string.Format (Singleton<MessageManager>.I.GetMessage (Message.Common_msg.MENU_RANK_LACK), 1);
                UI_WaitStatusDialog.OpenWaitStatusDialog (message, 1f);
                is_close = false;
            } else {
                SceneManager.GoCoop2(target);
            }
			break;
        }
		case JUMP_COOP_4:	{
            if (Singleton<GlobalDataManager>.I.m_Player.status.level < 1) {
                message = string.Format (Singleton<MessageManager>.I.GetMessage (Message.Common_msg.MENU_RANK_LACK), 1);
                UI_WaitStatusDialog.OpenWaitStatusDialog (message, 1f);
                is_close = false;
            } else {
                SceneManager.GoCoop4(target);
            }
			break;
        }
		// An unknown inn target falls back to the main inn screen.
		case JUMP_INN:
			switch(target)
			{
			case JUMP_INN_PARTY:			SceneManager.GoInnParty();		  break;
			case JUMP_INN_PARTY_SOUL:		SceneManager.GoInnLeaderSoul();   break;
			case JUMP_INN_SMITH:			SceneManager.GoSmith();		  break;
			case JUMP_INN_SMITH_ENHANCE:	SceneManager.GoSmithEnhance();	  break;
			case JUMP_INN_SMITH_UPGRADE:	SceneManager.GoSmithUpgrade();	  break;
			case JUMP_INN_SMITH_CHANGE:		SceneManager.GoSmithChange();	  break;
			default:						SceneManager.GoInn();			  break;
			}
			break;
		case JUMP_GUILD:
			Singleton<OutGameManager>.I.Menu.OnButtonGuild (null);
			break;

		case JUMP_NON:
			break;
        }
        // Closing here also fires completeCallback with false.
        if (is_close) {
		    Close();
        }
	}
}
