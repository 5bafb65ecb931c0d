/*
 * Three nested helpers of the area screen drive its co-op room, number-search and crusade panels.
 * CoopInfo switches the owner's quest panels, reopens party editing while room refresh is paused,
 * and fills the quest labels and sub-mission crowns. The owner reads global quest data and a
 * client reads the room's quest data. SearchNumInfo slides a header, a number panel and a footer
 * in or out with iTween and calls one completion callback after all three tweens finish.
 * CrusadeInfo fills status labels, floor gauges and reward icons from the global crusade status
 * model, and animates its back button and location name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// ########################################
//   エリア  
// ########################################

public partial class UI_Area : UIController
{
	#region [NestedClass] CoopInfo
	// Co-op info
	public partial class CoopInfo
	{
		/// <summary>
		/// Stores the buttons' current local positions as their resting positions, while the
		/// location name gets a fixed position. If this runs while a button is moved away by a
		/// tween, the moved position is stored instead.
		/// </summary>
		public void SetupDefaultPos()
		{
			m_LocationNamePos = new Vector3(-10, 545);
			m_BtnBackPos = m_BtnBack.transform.localPosition;
			m_BtnOkPos = m_BtnOk.transform.localPosition;
		}

		// Quest detail
		public void ShowQuestDetail()
		{
			// Only the room owner switches panels; on a client both windows keep their current
			// state.
			if (Singleton<CoopManager>.I.IsRoomOwner()) {
				m_QuestInfoWindow.gameObject.SetActive(false);
				m_QuestInfoDetailWindow.gameObject.SetActive(true);
			}
		}

		// Quest info
		public void ShowQuestInfo()
		{
			if (Singleton<CoopManager>.I.IsRoomOwner()) {
				m_QuestInfoWindow.gameObject.SetActive(true);
				m_QuestInfoDetailWindow.gameObject.SetActive(false);
			}
		}

		#region [Method] ChangeParty
		// パーティー変更
		public void ChangeParty()
		{
			// 出撃できないミッションならメッセージを出して終わり
			if(IsQuestRestrict()) {
				// Returns before room refresh is stopped, so a restricted quest leaves the refresh
				// loop running.
				Singleton<UIManager>.I.CommonUI.OpenDialog(
					Dialog.Type.OK,
					Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WARN_QUEST_RESTRICT_BUTTON_DISABLE),
					null,
					false
				);
				return;
			}

			// ローカル変数化しないと、invokeの後になってしまう
			var Owner = this.Owner;

			// 一度止める
			this.StopRefreshRoomInfo();

			// The callback restarts the refresh stopped above and rebuilds every party slot by
			// index from CoopManager.SlotList. That list must be at least as long as
			// partySlotObjects, or the indexing throws.
			Owner.OpenUnitEditList(() => {

				// 人が居ればモーション切り替え
				// クエスト選択画面へ
				this.StartRefreshRoomInfo();

				// 表示を更新(とりあえず全員)
				for(int i = 0; i < this.partySlotObjects.Length; i++) {
					var slotObj = this.partySlotObjects[i];
					var slot = Singleton<CoopManager>.I.SlotList[i];
					var client = slot.clientInfo;
					slotObj.Setup(slotObj.StyleType, client);
					if(slot.lobbyPlayer != null) {
						slot.lobbyPlayer.PlayMotionIdle();
					}
				}
			});
		}
		#endregion

		#region [Method] SetupQuestDisp
		// ミッション情報
		public void SetQuestInfo(string questCode)
		{
			// クエスト名
			m_NormalSprite.SetActive(false);
			// All three difficulty sprites are hidden first so at most one shows. Event quests
			// skip the switch and show none.
			m_HardSprite.SetActive(false);
			m_NightMareSprite.SetActive(false);

			// Co-op 限定クエストの場合は難易度を表示しない
			if(!isEventQuests) {
				// A difficulty other than these three leaves every difficulty sprite hidden.
				switch(this.QuestDifficulty) {
					case AreaModel.Param.Difficulty.Normal:
						m_NormalSprite.SetActive(true);
						break;

					case AreaModel.Param.Difficulty.Hard:
						m_HardSprite.SetActive(true);
						break;

					case AreaModel.Param.Difficulty.Nightmare:
						m_NightMareSprite.SetActive(true);
						break;
				}
			}

			// ロビーのオーナーか
			if(Singleton<CoopManager>.I.IsRoomOwner()) {
				// The owner takes the quest from GlobalDataManager and prefixes the label with
				// "Quest ". The client branch uses RoomInfo.questInfo and shows the raw code.
				QuestModel.Param questData = Singleton<GlobalDataManager>.I.m_CurrentQuest;

				var subMissionList = questData.SubMissions;
				m_QuestLabel.text = "Quest " + questCode;
				m_QuestTitle.text = questData.name;
				m_QuestClearCondition.text = questData.clearRequirement;
				// A null restrict or empty restrict text hides the label. Otherwise the text is
				// formatted into the restriction message template.
				if(questData.restrict != null && !string.IsNullOrEmpty(questData.restrict.text)) {
					m_QuestRestrict.gameObject.SetActive(true);
					m_QuestRestrict.text = string.Format(
						Singleton<MessageManager>.I.GetMessage(Message.Common_msg.QUEST_RESTRICT_CONDITION),
						questData.restrict.text
					);
				} else {
					m_QuestRestrict.gameObject.SetActive(false);
				}

				// Each crown is paired with its index to look up the sub-mission at that position,
				// so subMissionList needs at least as many entries as each crown array. For
				// example, with three crowns and only sub-mission 1 cleared, crown 1 gets
				// "icn_bonus_s_on", its shine is shown, and crowns 0 and 2 get "icn_bonus_s_off".
				foreach(var x in m_Crown.Select( (v, i) => new {v, i})) {
					x.v.gameObject.SetActive(true);
					x.v.spriteName = (subMissionList[x.i].IsCleared) ? "icn_bonus_s_on" : "icn_bonus_s_off";
				}

				foreach(var x in m_CrownShine.Select( (v, i) => new {v, i})) {
					x.v.gameObject.SetActive(subMissionList[x.i].IsCleared);
				}

				foreach(var x in m_CrownDetail.Select( (v, i) => new {v, i})) {
					x.v.gameObject.SetActive(true);
					x.v.spriteName = (subMissionList[x.i].IsCleared) ? "icn_bonus_s_on" : "icn_bonus_s_off";
				}

				foreach(var x in m_CrownDetailShaines.Select( (v, i) => new {v, i})) {
					x.v.gameObject.SetActive(subMissionList[x.i].IsCleared);
				}

				foreach(var x in m_LabelSubMissions.Select( (v, i) => new {v, i})) {
					x.v.gameObject.SetActive(true);
					// Newlines are stripped so a multi-line sub-mission name shows as one line.
					x.v.text = subMissionList[x.i].name.Replace ("\n", string.Empty);
				}
			}
			// クライアント
			else {
				// クエスト情報
				QuestModel.Param questData = Singleton<CoopManager>.I.RoomInfo.questInfo;
				m_QuestLabel.text = questCode;
				m_QuestTitle.text = questData.name;
				m_QuestClearCondition.text = questData.clearRequirement;
				if(questData.restrict != null && !string.IsNullOrEmpty(questData.restrict.text)) {
					m_QuestRestrict.gameObject.SetActive(true);
					m_QuestRestrict.text = string.Format(
						Singleton<MessageManager>.I.GetMessage(Message.Common_msg.QUEST_RESTRICT_CONDITION),
						questData.restrict.text
					);
				} else {
					m_QuestRestrict.gameObject.SetActive(false);
				}

				// Clients see no crowns, shines or sub-mission labels; every one is hidden.
				foreach(var x in m_Crown) {
					x.gameObject.SetActive(false);
				}

				foreach(var x in m_CrownShine)
				{
					x.gameObject.SetActive(false);
				}

				foreach(var x in m_CrownDetail)
				{
					x.gameObject.SetActive(false);
				}

				foreach(var x in m_CrownDetailShaines)
				{
					x.gameObject.SetActive(false);
				}

				foreach(var x in m_LabelSubMissions) {
					x.gameObject.SetActive(false);
				}
			}
		}
		#endregion

		#region [Method] OnQuestRestricted
		public void SetQuestRestricted(int deckNo)
		{
		}
		#endregion

		#region [Method] OnGloablChatButton
		/// <summary>
		/// The button is disabled before the request is sent. The invite names the global board
		/// room, with roomType set to 1, and copies the lobby id, quest id, hard flag and game type
		/// from the current room's user lobby.
		/// </summary>
		public void OnGlobalChatButton()
		{
			globalchatButton.isEnabled = false;
			BoardCoopInviteSendParam param = new BoardCoopInviteSendParam();
			param.roomType = 1;
			param.roomId = Singleton<GlobalDataManager>.I.m_BoardParameter.globalRoomId;
			param.lobbyId = Singleton<CoopManager>.I.RoomInfo.userLobby.id;
			param.questId = Singleton<CoopManager>.I.RoomInfo.userLobby.questId;
			param.hard = Singleton<CoopManager>.I.RoomInfo.userLobby.hard;
			param.gt = (int)Singleton<CoopManager>.I.gameType;
			Singleton<NetworkManager>.I.Request<BoardCoopInviteSendParam, BoardCoopInviteModel>(
				BoardCoopInviteModel.URL, param,
				(model) => {
				},
				string.Empty
			);
		}
		#endregion

		#region [Method] OnConfirm
		void OnConfirm()
		{
			// An open unit detail is closed first, then the waiting message is shown.
			if(Singleton<OutGameManager>.I.Menu.IsUnitDetailOpen) {
				Singleton<OutGameManager>.I.Menu.CloseUnitDetail();
			}
			UI_WaitStatusDialog.ShowConfirmWaitingMessage();
		}
		#endregion
	}
	#endregion [NestedClass] CoopInfo

	// ########################################
	#region [NestedClass] SearchNumInfo
	[Serializable]
	public class SearchNumInfo
	{
		#region [Method] AnimateToBackWard
		/// <summary>
		/// Snaps the header left, the panel right and the footer down by their offsets, then tweens
		/// each back to 0 on that axis. The header and panel move on x and the footer on y, so the
		/// three parts slide in.
		/// </summary>
		public void AnimateToBackWard(Action onComplete)
		{
			m_HeaderInfo.transform.localPosition = Vector3.left * m_EaseHeaderOffset;
			m_NumPanel.transform.localPosition = Vector3.right * m_EasePanelOffset;
			m_FooterInfo.transform.localPosition = Vector3.down * m_EaseFooterOffset;

			// The three tweens share this counter. onComplete runs once, after the third tween
			// finishes, whatever the order they finish in.
			int remainTweenCount = 3;
			Action cfm = () => {
				--remainTweenCount;
				if(remainTweenCount == 0) {
					onComplete();
				}
			};

			iTween.MoveTo(m_HeaderInfo, iTween.Hash(
				"x", 0,
				"islocal", true,
				"time", m_EaseTimeHeaderIn,
				"easetype", m_EaseTypeHeaderIn,
				"oncomplete", cfm
			));

			iTween.MoveTo(m_NumPanel, iTween.Hash(
				"x", 0,
				"islocal", true,
				"time", m_EaseTimePanelIn,
				"easetype", m_EaseTypePanelIn,
				"oncomplete", cfm
			));

			iTween.MoveTo(m_FooterInfo, iTween.Hash(
				"y", 0,
				"islocal", true,
				"time", m_EaseTimeFooterIn,
				"easetype", m_EaseTypeFooterIn,
				"oncomplete", cfm
			));
		}
		#endregion

		#region [Method] AnimateToForward
		/// <summary>
		/// Tweens the parts out from wherever they are, with no snap first, to the positions that
		/// AnimateToBackWard starts from. For example, with m_EaseHeaderOffset set to 500 the
		/// header ends at x = -500.
		/// </summary>
		public void AnimateToForward(Action onComplete)
		{
			// Same shared countdown as in AnimateToBackWard: onComplete fires after all three
			// out-tweens have finished.
			int remainTweenCount = 3;
			Action cfm = () => {
				--remainTweenCount;
				if(remainTweenCount == 0) {
					onComplete();
				}
			};

			iTween.MoveTo(m_HeaderInfo, iTween.Hash(
				"x", -1.0f * m_EaseHeaderOffset,
				"islocal", true,
				"time", m_EaseTimeHeaderOut,
				"easetype", m_EaseTypeHeaderOut,
				"oncomplete", cfm
			));

			iTween.MoveTo(m_NumPanel, iTween.Hash(
				"x", m_EasePanelOffset,
				"islocal", true,
				"time", m_EaseTimePanelOut,
				"easetype", m_EaseTypePanelOut,
				"oncomplete", cfm
			));

			iTween.MoveTo(m_FooterInfo, iTween.Hash(
				"y", -1.0f * m_EaseFooterOffset,
				"islocal", true,
				"time", m_EaseTimeFooterOut,
				"easetype", m_EaseTypeFooterOut,
				"oncomplete", cfm
			));
		}
		#endregion

		#region [Method] OnJoin
		/// <summary>
		/// Closes the search menu and sets the co-op flag. OnBack does the same but clears the
		/// flag.
		/// </summary>
		public void OnJoin()
		{
			m_SearchNum.Close();
			Singleton<CoopManager>.I.IsCoop = true;
		}
		#endregion

		#region [Method] OnBack
		public void OnBack()
		{
			m_SearchNum.Close();
			Singleton<CoopManager>.I.IsCoop = false;
		}
		#endregion

		/// <summary>
		/// The Out ease types and times drive AnimateToForward. The In ease types and times drive
		/// AnimateToBackWard. The offsets are the distances both methods use.
		/// </summary>
		public UI_PortalSearchNumMenu m_SearchNum;
		public iTween.EaseType m_EaseTypeHeaderOut;
		public iTween.EaseType m_EaseTypePanelOut;
		public iTween.EaseType m_EaseTypeFooterOut;
		public iTween.EaseType m_EaseTypeHeaderIn;
		public iTween.EaseType m_EaseTypePanelIn;
		public iTween.EaseType m_EaseTypeFooterIn;
		public float m_EaseTimeHeaderOut;
		public float m_EaseTimePanelOut;
		public float m_EaseTimeFooterOut;
		public float m_EaseTimeHeaderIn;
		public float m_EaseTimePanelIn;
		public float m_EaseTimeFooterIn;
		public float m_EaseHeaderOffset;
		public float m_EasePanelOffset;
		public float m_EaseFooterOffset;

		public GameObject m_HeaderInfo;
		public GameObject m_NumPanel;
		public GameObject m_FooterInfo;
	}
	#endregion [NestedClass] SearchNumInfo

	// ########################################
	#region [NestedClass] CrusadeInfo
	[Serializable]
	public class CrusadeInfo : IHasLocationPrefabObject
	{
		#region [NestedClass] IHasLocationPrefabObject
		public GameObject LocationPrefabObject { get; set; }
		#endregion

		/// <summary>
		/// The back button starts m_EaseButtonDown below m_BtnBackPos, so SetupDefaultPos must have
		/// stored its resting position. The location name moves left relative to its current
		/// position and is then tweened to x 0. The button tween sets no easetype, so iTween's
		/// default applies.
		/// </summary>
		public void AnimateFromBackWard(Action onComplete)
		{
			m_BtnBack.transform.localPosition = m_BtnBackPos + Vector3.down * m_EaseButtonDown;
			m_LocationName.transform.localPosition += Vector3.left * m_EaseTitleLeft;

			// Two tweens share this counter, and onComplete runs after the second one ends.
			int remainTweenCount = 2;
			Action cfm = () => {
				--remainTweenCount;
				if(remainTweenCount == 0) {
					onComplete();
				}
			};

			iTween.MoveTo(m_LocationName, iTween.Hash(
				"x", 0,
				"islocal", true,
				"time", m_EaseTimeTitleIn,
				"easetype", m_EaseTypeTitleIn,
				"oncomplete", cfm
			));

			iTween.MoveTo(m_BtnBack.gameObject, iTween.Hash(
				"position", m_BtnBackPos,
				"islocal", true,
				"time", m_EaseTimeButtonIn,
				"oncomplete", cfm
			));
		}
		#region [Method] AnimateToBackward
		/// <summary>
		/// Completes at once with no animation, as does AnimateFromForward.
		/// </summary>
		public void AnimateToBackward(Action onComplete)
		{
			onComplete();
		}
		#endregion [Method] AnimateToBackward

		#region [Method] AnimateToForward
		public void AnimateToForward(Action onComplete)
		{
			// The duration is scaled by timescale; for example, an m_EaseTimeButtonOut of 0.5
			// gives a 0.2 second tween. onComplete is passed straight to iTween as the tween's
			// completion callback.
			iTween.MoveTo(m_BtnBack.gameObject, iTween.Hash(
				"position", m_BtnBackPos + Vector3.down * m_EaseButtonDown,
				"islocal", true,
				"time", m_EaseTimeButtonOut * timescale,
				"easetype", m_EaseTypeButtonOut,
				"oncomplete", onComplete
			));
		}
		#endregion

		public void AnimateFromForward(Action onComplete)
		{
			onComplete();
		}

		public void SetupDefaultPos()
		{
			m_BtnBackPos = m_BtnBack.transform.localPosition;
			m_WindowListPos = m_WindowList.transform.localPosition;
		}

		public void SetLocationName(string locationName)
		{
			m_LabelName.text = locationName;
		}

		#region [Method] GenerateQuestList
		/// <summary>
		/// Every value comes from the global crusade status model.
		/// </summary>
		public void SetInfo()
		{
			CrusadeStatusModel model = Singleton<GlobalDataManager>.I.m_CrusadeStatus;

			m_MaxFloor.text = model.userStatus.maxFloor.ToString();
			m_Floor.text = model.userStatus.floor.ToString();
			m_MaxPoint.text = model.userStatus.maxPoint.ToString();
			m_TotalPoint.text = model.userStatus.totalPoint.ToString();
			m_MonseterLevel.text = model.bossMonster.level.ToString();
			m_Point.text = model.userStatus.point.ToString();
			// A char plus a string gives a string, and "0.0" forces one decimal. For example, 0.5
			// shows as "x0.5" and 2 shows as "x2.0".
			m_NormalSPMultiplier.text = 'x'+model.spRegenRate.normal.ToString("0.0"); //0.5 -> x0.5, 2.0 -> x2.0
			m_HardSPMultiplier.text = 'x'+model.spRegenRate.hard.ToString("0.0");
			m_NMSPMultiplier.text = 'x'+model.spRegenRate.nightmare.ToString("0.0");
			m_BossName.text = model.bossMonster.name;

			// The gauge's x scale is hp / maxHp, capped at 1. For example, 750 of 1000 gives 0.75.
			// A maxHp of 0 with positive hp gives infinity in float division, which is capped to
			// 1. An hp of zero or less hides the HP root instead of scaling the gauge.
			if(model.bossMonster.hp > 0) {
				float rate = (float)model.bossMonster.hp / (float)model.bossMonster.maxHp;
				if(rate > 1.0f) {
					rate = 1.0f;
				}
				m_BossMonsterHPGuage.transform.localScale = new Vector3(rate, 1, 1);
			} else {
				m_BossMonsterHP.SetActive(false);
			}
		}

		public void SetReward()
		{
			// Each reward icon is instantiated once at 0.75 scale inside its container and kept in
			// a private field. Later calls reuse it.
			if (hardRewardIcon == null)
			{
				var icon = Instantiate(Resources.Load("UI/Prefabs/UI_TownMissionIcon")) as GameObject;
				icon.transform.parent = m_HardRewardIconContainer.transform;
				icon.transform.localScale = new Vector3(0.75f, 0.75f, 0.75f);
				icon.transform.localPosition = Vector3.zero;
				hardRewardIcon = icon.GetComponent<UI_TownMissionIcon>();
			}

			if (nightmareRewardIcon == null)
			{
				var icon = Instantiate(Resources.Load("UI/Prefabs/UI_TownMissionIcon")) as GameObject;
				icon.transform.parent = m_NMRewardIconContainer.transform;
				icon.transform.localScale = new Vector3(0.75f, 0.75f, 0.75f);
				icon.transform.localPosition = Vector3.zero;
				nightmareRewardIcon = icon.GetComponent<UI_TownMissionIcon>();
			}

			CrusadeStatusModel model = Singleton<GlobalDataManager>.I.m_CrusadeStatus;

			// Reward targets are one floor below the event floor values. For example,
			// eventFloors.hard = 31 matches a reward whose targetNum is 30.
			int hardFloor = model.eventFloors.hard - 1;
			int nightmareFloor = model.eventFloors.nightmare - 1;

			// Each matching reward overwrites the icon, so the last match in the list wins. A
			// match with an empty items list makes First() throw.
			foreach (CrusadeRewardItem reward in model.rewards.rewardFloorPresents)
			{
				if (reward.targetNum == hardFloor)
				{
					hardRewardIcon.gameObject.SetActive(true);
					hardRewardIcon.setIcon(reward.items.First(), true);
					hardRewardIcon.SetLabelColor(Color.white);
				}

				if (reward.targetNum == nightmareFloor)
				{
					nightmareRewardIcon.gameObject.SetActive(true);
					nightmareRewardIcon.setIcon(reward.items.First(), true);
					nightmareRewardIcon.SetLabelColor(Color.white);
				}
			}
		}

		public void SetProgress()
		{
			CrusadeStatusModel model = Singleton<GlobalDataManager>.I.m_CrusadeStatus;

			// The normal gauge fills as current / hardFloor, and the hard gauge as (current -
			// hardFloor) / (nightmareFloor - hardFloor). Both are clamped to 0..1. For example,
			// with event floors 31 and 61, hardFloor is 30 and nightmareFloor is 60. At floor 45
			// the normal gauge is 1, the hard gauge is 0.5 and the nightmare gauge is 0.
			int hardFloor = model.eventFloors.hard - 1;
			int nightmareFloor = model.eventFloors.nightmare - 1;
			int current = model.userStatus.floor;

			if (m_GaugeRoot != null)
			{
				m_GaugeRoot.SetActive(true);
				if (m_NormalFloorMax != null)
				{
					m_NormalFloorMax.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CRUSADE_FLOOR_NUMBER),hardFloor);
				}
				if (m_HardFloorMax != null)
				{
					m_HardFloorMax.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CRUSADE_FLOOR_NUMBER), nightmareFloor);
				}

				// A zero denominator skips that gauge and leaves its previous scale in place.
				if (m_NormalGuage != null && hardFloor != 0)
				{
					m_NormalGuage.transform.localScale = new Vector3(Mathf.Max(0,Mathf.Min(1, current/ (float)hardFloor)), 1, 1);
				}
				if (m_HardGuage != null && (nightmareFloor - hardFloor) != 0)
				{
					m_HardGuage.transform.localScale = new Vector3(Mathf.Max(0,Mathf.Min(1, (current - hardFloor) / (float)(nightmareFloor - hardFloor))), 1, 1);
				}
				// The nightmare gauge is either full or empty: full only once current passes
				// nightmareFloor.
				if (current > nightmareFloor)
				{
					m_NightmareGauge.transform.localScale = Vector3.one;
				}
				else
				{
					m_NightmareGauge.transform.localScale = Vector3.zero;
				}
			}
		}

		/// <summary>
		/// Instantiates a mission icon under parent at the given scale and moves it to the WCAT_UI
		/// layer. A nonzero boxRarity gives a summary icon that carries the whole reward list for
		/// its dialog. Otherwise the icon is filled only when there is exactly one reward. Every
		/// created object is added to RewardObjs, including ones left unfilled.
		/// </summary>
		public void GenerateIcon(int boxRarity, Transform parent, List<GlobalDataManager.Item> rewards, float scale = 1.0f)
		{
			var obj = Instantiate(Resources.Load("UI/Prefabs/UI_TownMissionIcon")) as GameObject;
			obj.transform.parent = parent;
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localScale = Vector3.one * scale;
			GameObjectHelper.SetLayerRecursively(obj.gameObject, LayerMask.NameToLayer("WCAT_UI"));
			UI_TownMissionIcon icon = obj.GetComponent<UI_TownMissionIcon>();

			if (boxRarity != 0)
			{
				icon.setSumIcon(boxRarity);
				icon.setDialogInfo(string.Empty, string.Empty, rewards, null);
			}
			else if (rewards.Count == 1)
			{
				icon.setIcon(rewards.First(), true);
			}

			RewardObjs.Add(obj);
		}
		#endregion

		#region [Method] TextureCamera
		// ########################################
		//                テクスチャカメラ
		// ########################################
		public UITexture TextureImage
		{
			// These read-only properties return the Inspector-set texture, render texture and
			// shader fields below.
			get
			{
				return m_TextureImage;
			}
		}
		public RenderTexture RenderTexture
		{
			get
			{
				return m_RenderTexture;
			}
		}
		public Shader RenderShader
		{
			get
			{
				return m_RenderShader;
			}
		}
		#endregion

		public List<UITexture> m_TextureAdvertiseBG = new List<UITexture>();
		public List<BoxCollider> m_ColliderAdvertiseBG = new List<BoxCollider>();
		public string NewsUrl = string.Empty;

		/// <summary>
		/// Multiplies only the back button's out-tween time in AnimateToForward.
		/// </summary>
		private float timescale = 0.4f;

		public iTween.EaseType m_EaseTypeImageOut;
		public iTween.EaseType m_EaseTypeBGOut;
		public iTween.EaseType m_EaseTypeListItemOut;
		public iTween.EaseType m_EaseTypeTitleOut;
		public iTween.EaseType m_EaseTypeButtonOut;

		public iTween.EaseType m_EaseTypeImageIn;
		public iTween.EaseType m_EaseTypeBGIn;
		public iTween.EaseType m_EaseTypeListItemIn;
		public iTween.EaseType m_EaseTypeTitleIn;
		public iTween.EaseType m_EaseTypeButtonIn;

		public float m_EaseTimeImageOut;
		public float m_EaseTimeBGOut;
		public float m_EaseTimeListItemOut;
		public float m_EaseTimeTitleOut;
		public float m_EaseTimeButtonOut;

		public float m_EaseTimeImageIn;
		public float m_EaseTimeBGIn;
		public float m_EaseTimeListItemIn;
		public float m_EaseTimeTitleIn;
		public float m_EaseTimeButtonIn;

		public float m_DelayTimeListItem;

		public float m_EaseTitleLeft;
		public float m_EaseListItemRight;
		public float m_EaseListItemLeft;
		public float m_EaseButtonDown;
		public float m_EaseBGDown;

		#region Inspector
		public GameObject m_LocationName;
		public GameObject m_WindowList;

		public GameObject m_BtnBack;

		public UISprite m_ColliderBG;
		public GameObject CommonBG;
		public int CommonBGHeight;

		/// <summary>
		/// Collects every icon object that GenerateIcon creates.
		/// </summary>
		public List<GameObject> RewardObjs = new List<GameObject>();
		public List<GameObject> floorRewards = new List<GameObject>();
		public List<GameObject> pointRewards = new List<GameObject>();

		/// <summary>
		/// Resting position stored by SetupDefaultPos. It is the target of the in-tween and the
		/// base for the button-down offset.
		/// </summary>
		public Vector3 m_BtnBackPos;
		public Vector3 m_BtnDetailPos;

		public Vector3 m_WindowListPos;
		public UIPanel m_QuestList;

		public int m_ShowParamIndex = 0;

		public UISprite m_SpriteNameBG;
		public UILabel m_LabelName;

		public UITexture m_TextureImage;
		public RenderTexture m_RenderTexture;
		public Shader m_RenderShader;
		public UIButton m_ResetButton;
		public GameObject m_BossMonsterRoot;
		public List<GameObject> m_BossMonsters;
		public GameObject m_BossMonsterHP;
		public UISprite m_BossMonsterHPGuage;

		public GameObject m_BackgroudRoot;
		public GameObject m_BackgroundObj;
		public Camera CameraCrusadeEquipPlayer;

		public UILabel m_MaxFloor;
		public UILabel m_Floor;
		public UILabel m_MaxPoint;
		public UILabel m_TotalPoint;
		public UILabel m_Point;
		public UILabel m_BossName;
		public UILabel m_MonseterLevel;
		public UILabel m_TargetPoint;
		public UILabel m_ResetLabel;
		public UILabel m_ResetTime;
		public UILabel m_EventEndTime;

		public GameObject m_GaugeRoot;
		public GameObject m_NightmareRoot;
		public UILabel m_NormalFloorMax;
		public UILabel m_HardFloorMax;
		public UILabel m_NightmareDesc;
		public UILabel m_NormalGPMultiplier;
		public UILabel m_HardGPMultiplier;
		public UILabel m_NMGPMultiplier;
		public UILabel m_NormalSPMultiplier;
		public UILabel m_HardSPMultiplier;
		public UILabel m_NMSPMultiplier;
		public UISprite m_NormalGuage;
		public UISprite m_HardGuage;
		public UISprite m_NightmareGauge;
		public UISprite m_PointGuage;

		public GameObject m_HardRewardIconContainer;
		/// <summary>
		/// Created lazily by SetReward and reused afterwards, like nightmareRewardIcon below.
		/// </summary>
		private UI_TownMissionIcon hardRewardIcon;
		public GameObject m_NMRewardIconContainer;
		private UI_TownMissionIcon nightmareRewardIcon;

		public UITexture m_CrusadeTexture;
		#endregion Inspector
	}
	#endregion [NestedClass] CrusadeInfo
}
