/*
 * Runs a quest-skip window in which the player chooses how many tickets (held count of one stock
 * item, capped at 10) to spend, then sends a skip-complete request with a fresh quest token. On
 * success a coroutine fades the screen, plays a jingle and copies the returned status, items,
 * cards, weapons and decks into the player's global data before calling back and closing. The
 * ticket buttons are re-derived from the two counters after every change. Three tutorial flags are
 * advanced in a fixed order: StartTutorial points at the plus button, a plus click points at
 * start, and a start click removes the finger.
 */
using UnityEngine;
using System.Collections;
using System;

public class UI_QuestSkip : MonoBehaviour {

	private const int TICKET_ITEM_ID	= 9900110;
	private const int MAX_BET_NUM		= 10;

	[SerializeField]
	private UILabel	m_QuestTitleLabel;
	[SerializeField]
	private UILabel	m_HaveTicketLabel;
	[SerializeField]
	private UILabel	m_UseTicketLabel;
	[SerializeField]
	private UIButton	m_TicketPlusButton;
	[SerializeField]
	private UIButton	m_TicketMinusButton;
	[SerializeField]
	private UIButton	m_TicketMaxBetButton;
	[SerializeField]
	private UIButton	m_StartButton;
	[SerializeField]
	private	UI_QuestDropLIst	m_QuestDropLIst;

	/// <summary>
	/// Set by Open; RequestSkipQuestComplete reads its questId, so Open must run before the start
	/// button is usable.
	/// </summary>
	private QuestModel.Param			m_Quest;
	private int							m_TicketNum;
	private int							m_UseTicketNum;
	private Action<QuestSkipCompleteModel>		m_OnQuestComplete;

	//結果表示
	private GameObject m_ResultObject;

	private void Awake() {
	}

	void OnDestroy() {

	}
	public void Open( QuestModel.Param quest, string questCode, Action<QuestSkipCompleteModel> onQuestComplete = null  ) {
		m_Quest = quest;
		m_OnQuestComplete = onQuestComplete;

		// The held count is read once here and is not refreshed while the window stays open.
		m_TicketNum = Singleton<GlobalDataManager>.I.m_Player.GetStockItemNum(TICKET_ITEM_ID);
		m_UseTicketNum = 0;

		string str = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_QUEST);

		m_QuestTitleLabel.text = str + " " + questCode;
		m_HaveTicketLabel.text = "x" + m_TicketNum;
		m_UseTicketLabel.text = m_UseTicketNum + "/" + MAX_BET_NUM;
		UpdateTicketButtonView();

		//ドロップアイテム一覧を表示
		m_QuestDropLIst.Open(false);
	}

	public void StartTutorial() {
		if ( !Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial( "boost_tutorial_add" ) ) {
			Singleton<OutGameManager>.I.Menu.UIFingerCreateFinger( m_TicketPlusButton.gameObject, true, true, false, 0.0f, 0.0f, String.Empty );
			Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial( "boost_tutorial_add" );
		}
	}
	public void Close() {
		//削除
		Destroy(gameObject);
	}

	private void RequestSkipQuestComplete( string questToken, Action<QuestSkipCompleteModel> onComplete ) {
		//クエストサーバー通信に入っているかどうか
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

		QuestSkipCompleteSendParam sendParam = new QuestSkipCompleteSendParam();
		sendParam.qt = questToken;
		sendParam.qid = m_Quest.questId;
		// Event mode always sends difficulty 0; otherwise the last saved difficulty is sent.
		sendParam.hard = !Singleton<GlobalDataManager>.I.m_CommonSaveData.isEventMode ? Singleton<GlobalDataManager>.I.m_CommonSaveData.lastQuestDifficultyValue : 0;
		sendParam.ticketNum = m_UseTicketNum;

		// On an error, Yes retries with the same token. No asks whether to give up: Yes there goes
		// to the Fatal scene and No retries. The input blocker set above stays on through every
		// retry and is cleared only in CompleteQuestSkip.
		Singleton<NetworkManager>.I.Request<QuestSkipCompleteSendParam, QuestSkipCompleteModel>(QuestSkipCompleteModel.URL, sendParam, (QuestSkipCompleteModel ret) => {
			if (ret.Error != App.Network.Error.None) {
				Singleton<UIManager>.I.CommonUI.OpenDialog(
					Dialog.Type.YesNo,
					ret.Error,
					(Dialog.Result sel) => {
						if (sel == Dialog.Result.Yes) {
							RequestSkipQuestComplete(questToken, onComplete);
						} else {
							Singleton<UIManager>.I.CommonUI.OpenDialog(
								Dialog.Type.YesNo,
								Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CONTINUE_CONFIRMATION),
								(Dialog.Result s) => {
									if (s == Dialog.Result.Yes) {
										SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
									} else {
										RequestSkipQuestComplete(questToken, onComplete);
									}
								},
								false
							);
						}
					}
				);
				return;
			}
			StartCoroutine(CompleteQuestSkip(ret, onComplete));
		}
		);
	}
	/// <summary>
	/// The 0.5 s and 2.0 s waits keep input blocked while the colour-out and jingle play, so player
	/// data is overwritten only after 2.5 s.
	/// </summary>
	private IEnumerator CompleteQuestSkip( QuestSkipCompleteModel ret, Action<QuestSkipCompleteModel> onComplete ) {
		TransitionManager.TransitionInfo transInfo = new TransitionManager.TransitionInfo();
		Singleton<TransitionManager>.I.ColorOut(transInfo);
		yield return new WaitForSeconds(0.5f);
		Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Missionstart);
		yield return new WaitForSeconds(2.0f);

		//クエストサーバー通信してかどうか
		Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

		//プレイヤーのデータを更新
		Singleton<GlobalDataManager>.I.m_Player.status = ret.result.userStatus.after;
		Singleton<GlobalDataManager>.I.m_Player.stockItems = ret.result.items;
		Singleton<GlobalDataManager>.I.m_Player.stockCards = ret.result.cards;
		Singleton<GlobalDataManager>.I.m_Player.stockWeapons = ret.result.weapons;
		Singleton<GlobalDataManager>.I.m_Player.decks = ret.result.decks;

		// Runs after decks is replaced so that the refresh works on the server's deck data.
		Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();

		// From the start button this callback closes the window; Unity destroys the object only at
		// the end of the frame, so the achievement unlock below still runs.
		onComplete(ret);

		//ローカル側のAchievementを解除
		NetworkNative.unlockAchievements( ret.result.achievements );
	}

	private void RequestCheckStartupData( Action<bool> onComplete ) {
		StartCoroutine(Singleton<OutGameManager>.I.CheckVersionStartupDownloadBundles(this, (bool r) => { onComplete(r); }));
	}

	/// <summary>
	/// Enables everything and then turns buttons off by rule. With 3 held and 3 chosen, plus and
	/// max-bet are off and minus and start are on. With 15 held and 10 chosen, plus is off at the
	/// cap but max-bet stays on.
	/// </summary>
	private void UpdateTicketButtonView() {
		m_UseTicketLabel.text = m_UseTicketNum + "/" + MAX_BET_NUM;

		m_TicketPlusButton.isEnabled = true;
		m_TicketMinusButton.isEnabled = true;
		m_TicketMaxBetButton.isEnabled = true;
		m_StartButton.isEnabled = true;
		// Zero tickets turns off both minus and start, so a skip always spends at least one ticket
		// and the count cannot drop below zero.
		if ( m_UseTicketNum <= 0 ) {
			m_TicketMinusButton.isEnabled = false;
			m_StartButton.isEnabled = false;
		}

		if ( m_TicketNum <= m_UseTicketNum || MAX_BET_NUM <= m_UseTicketNum ) {
			m_TicketPlusButton.isEnabled = false;
		}

		if ( m_TicketNum <= m_UseTicketNum ) {
			m_TicketMaxBetButton.isEnabled = false;
		}
	}

	private void OnClickTicketPlusButton(GameObject buttonObj) {
		m_UseTicketNum++;

		UpdateTicketButtonView();
		// Second tutorial step; it runs only once the plus-button step has been recorded.
		if ( Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial( "boost_tutorial_add" ) && !Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial( "boost_tutorial_begin" ) ) {
			Singleton<OutGameManager>.I.Menu.UIFingerCreateFinger( m_StartButton.gameObject, true, true, false, 0.0f, 0.0f, String.Empty );
			Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial( "boost_tutorial_begin" );
		}
	}
	private void OnClickTicketMinusButton(GameObject buttonObj) {
		m_UseTicketNum--;

		UpdateTicketButtonView();
	}
	private void OnClickTicketMaxBetButton(GameObject buttonObj) {
		// Takes the smaller of held tickets and the cap: 4 held gives 4, 15 held gives 10.
		if (m_TicketNum <= MAX_BET_NUM) {
			m_UseTicketNum = m_TicketNum;
		}
		else {
			m_UseTicketNum = MAX_BET_NUM;
		}

		UpdateTicketButtonView();
	}
	private void OnClickStartButton(GameObject buttonObj) {
		// Last tutorial step; the finger created in OnClickTicketPlusButton is removed here.
		if ( Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial( "boost_tutorial_begin" ) && !Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial( "boost_tutorial_end" ) ) {
			Singleton<OutGameManager>.I.Menu.UIFingerDestroyFinger();
			Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial( "boost_tutorial_end" );
		}

		//クエスト発生時に取得したフレンド情報の削除
		Singleton<GlobalDataManager>.I.m_HelperInfo = null;
		// A new token is made for each press, but retries inside RequestSkipQuestComplete reuse
		// the one passed in.
		RequestSkipQuestComplete( QuestGenerateModel.CreateQuestToken(), (QuestSkipCompleteModel completeRet) =>
			{
				if (m_OnQuestComplete != null) {
					m_OnQuestComplete(completeRet);
				}
				Close();
			}
		);
	}

	private void OnClickCloseButton(GameObject buttonObj) {
		Close();
	}
}
