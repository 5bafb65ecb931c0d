/*
 * Retries a quest from inside the stage. On entry outside co-op, it stops the BGM, sends a retry
 * quest-generation request and destroys the stage's drop items. The reply decides what follows.
 * Success stores the new generated quest, and FailedQuest tears the stage down and reloads the
 * InGame scene. Errors open dialogs that resend the same form, go back to StageManagerStatePlaying
 * or leave for an out-game scene. isResult, fixed at construction, picks between the result-screen
 * flow and the mid-stage flow in these branches.
 */
using UnityEngine;
using System;
using App;

public class StageManagerStateStageRetry : StageManagerStateBase
{
	/// <summary>
	/// result becomes isResult: when true, failures leave for out-game scenes and the reload starts
	/// at once; when false, play can resume and the reload waits for a fade-out.
	/// </summary>
	public StageManagerStateStageRetry(StageManager sm, bool result)
		: base(sm)
	{
		isResult = result;
	}

	public override int GetID()
	{
		return 8;
	}

	public override void OnEnter(IState prev)
	{
		Singleton<InGameManager>.I.ClearMessageDialog();
		// In co-op nothing is requested and the drop items stay; Update keeps returning this, so
		// the state holds until something else sets a new one.
		if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop)
		{
			return;
		}
		Retry();
		// Drop items are destroyed once the request call returns, without waiting for its reply.
		foreach (DropItem drop in owner.dropItems)
		{
			UnityEngine.Object.Destroy(drop.gameObject);
		}
		owner.dropItems.Clear();
	}

	void Retry()
	{
		Singleton<SoundManager>.I.StopBGM(0f);
		RequestRetry();
	}

	public override IState Update()
	{
		return this;
	}

	public override void OnExit(IState next)
	{
	}

	private bool isResult;

	#region リトライ処理
	/// <summary>
	/// リトライリクエスト.
	/// </summary>
	private void RequestRetry()
	{
		// クエスト進行リクエスト.
		QuestGenerateModel.RequestSendForm sendParam = new QuestGenerateModel.RequestSendForm();
		// リトライ
		sendParam.retry = true;
		// トークン.
		sendParam.qt = QuestGenerateModel.CreateQuestToken();
		// クエストID.
		sendParam.qid = Singleton<GlobalDataManager>.I.m_CurrentQuest.questId;
		// バトルデッキID.
		sendParam.did = Singleton<GlobalDataManager>.I.m_Player.status.deckNo;
		// 難易度.
		sendParam.hard = Singleton<GlobalDataManager>.I.m_CommonSaveData.isLastQuestEvent ? 0 : Singleton<GlobalDataManager>.I.m_CommonSaveData.lastQuestDifficultyValue;
		// フレンドのヘルプ設定
		if (Singleton<GlobalDataManager>.I.m_HelperInfo != null) {
			// With no helper info, the friend, card and weapon ids are all sent as 0.
			sendParam.fid = Singleton<GlobalDataManager>.I.m_HelperInfo.userInfo.id;
			sendParam.fcid = Singleton<GlobalDataManager>.I.m_HelperInfo.Unit.Card.cId;
			sendParam.fwid = Singleton<GlobalDataManager>.I.m_HelperInfo.Unit.Weapon.wId;
		} else {
			sendParam.fid = 0;
			sendParam.fcid = 0;
			sendParam.fwid = 0;
		}
		// (前回の)ブーストタイプ.
		sendParam.bBoostType = Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.boostType;
		// ブーストロスト許容の初期値
		sendParam.acceptLostBoost = 0;
		// The reply handlers change and resend this same form object, so its token, quest and deck
		// ids stay those of this first call.
		RequestQuestGenerate(sendParam);
	}

	/// <summary>
	/// クエスト開始判定リクエスト.
	/// </summary>
	/// <param name="sendParam">送信パラメータ</param>
	private void RequestQuestGenerate(QuestGenerateModel.RequestSendForm sendParam)
	{
		// msg is shared by the branches of the reply handler, and each branch sets it before
		// opening its dialog.
		string msg = string.Empty;

		Singleton<NetworkManager>.I.Request<QuestGenerateModel.RequestSendForm, QuestGenerateModel>(
			QuestGenerateModel.addres,
			sendParam,
			(ret) =>
			{
				switch (ret.Error)
				{
					// From the result screen, an OK dialog resends only if its result is Yes.
					// Otherwise Yes resends with acceptLostBoost set to 1, and No shows the
					// virtual stick again and returns to StageManagerStatePlaying.
					case App.Network.Error.ERR_QUEST_RETRY_EXIST_LOST_BOOST_TYPE:
						// (前回の)ブーストを継続する指定で失敗した場合
						if (isResult) {
							// リザルト上で継続指定で失敗した場合はメッセージ変更して再リクエストさせない
							msg = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WARN_QUEST_RETRY_LOST_BOOST_CONFIRM);
							Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, msg,
								(Dialog.Result result) =>
								{
									if (result == Dialog.Result.Yes) {
										sendParam.acceptLostBoost = 1;
										RequestQuestGenerate(sendParam);
									};
								},
								false
							);
						}
						else {
							// ブーストロストOKの場合の再リクエスト
							msg = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WARN_QUEST_RETRY_LOST_BOOST_MSG);
							Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, msg,
								(Dialog.Result result) =>
								{
									if (result == Dialog.Result.Yes) {
										sendParam.acceptLostBoost = 1;
										RequestQuestGenerate(sendParam);
									} else {
										if (Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.virtualStick != null) {
											Singleton<InGameManager>.I.virtualStick.gameObject.SetActive(true);
										}
										owner.StateContext.SetState(new StageManagerStatePlaying(owner));
									}
								},
								false
							);
						}
						break;
					// The quest is closed: from the result screen the player goes to the Area
					// scene, otherwise play resumes with the virtual stick shown again.
					case App.Network.Error.ERR_QUEST_NOT_OPEN:
						msg = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERROR_QUEST_RETRY_QUEST_END);
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, msg,
							(Dialog.Result sel) =>
							{
								if (isResult) {
									SceneManager.ChangeOutGame(OutGameManager.Scene.Area);
								} else {
									if (Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.virtualStick != null) {
										Singleton<InGameManager>.I.virtualStick.gameObject.SetActive(true);
									}
									owner.StateContext.SetState(new StageManagerStatePlaying(owner));
								}
							},
							false
						);
						break;
					// Cost, weapon and accessory overruns and restriction violations all end in
					// the Inn scene after an OK dialog.
					case App.Network.Error.ERR_QUEST_COST_OVER:
						// リトライでコストオーバーが発生したら、母屋へ遷移 ※PMのご指示
						msg = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_QUEST_COST_OVER);
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, msg,
							(Dialog.Result sel) =>
							{
								SceneManager.ChangeOutGame(OutGameManager.Scene.Inn);
							},
							false
						);
						break;
					case App.Network.Error.ERR_QUEST_WEAPON_OVER:
						// リトライで武器のディフィカルティオーバーが発生したら、母屋へ遷移 ※PMのご指示
						msg = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_QUEST_WEAPON_OVER);
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, msg,
							(Dialog.Result sel) =>
							{
								SceneManager.ChangeOutGame(OutGameManager.Scene.Inn);
							},
							false
						);
						break;
					case App.Network.Error.ERR_QUEST_ACCESSORY_OVER:
						msg = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_QUEST_ACCESSORY_OVER);
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, msg,
							(Dialog.Result sel) =>
							{
								SceneManager.ChangeOutGame(OutGameManager.Scene.Inn);
							},
							false
						);
						break;
					case App.Network.Error.ERR_QUEST_RESTRICT_VIOLATE:
						QuestModel.Param param = Singleton<GlobalDataManager>.I.m_CurrentQuest;
						// The restriction text goes into the formatted message only when it is
						// present; otherwise the generic message is used.
						if (param.restrict != null && !string.IsNullOrEmpty(param.restrict.text))
						{
							msg = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_QUEST_RESTRICT_VIOLATE_TEXT), param.restrict.text);
						}
						else
						{
							msg = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_QUEST_RESTRICT_VIOLATE);
						}
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, msg,
								(Dialog.Result sel) =>
								{
									SceneManager.ChangeOutGame(OutGameManager.Scene.Inn);
								},
								false
							);
						break;
					// The current generated quest is replaced before FailedQuest reloads, so the
					// new stage starts from this reply.
					case App.Network.Error.None:
						Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest = ret.result;
						FailedQuest();
						break;
					// Any other error lets the player resend the same form, or give up and go to
					// the Fatal scene.
					default:
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error,
								(Dialog.Result sel) =>
								{
									if (sel == Dialog.Result.Yes)
									{
										RequestQuestGenerate(sendParam);
									}
									else
									{
										SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
									}
								});
						break;
				}
			},
			string.Empty);
	}

	/// <summary>
	/// 失敗した時の操作.
	/// </summary>
	protected void FailedQuest()
	{

		// The in-game key is saved and cleared and the in-game UI is hidden before either teardown
		// path starts.
		Singleton<GlobalDataManager>.I.SaveAndClearInGameKey();
		Singleton<InGameManager>.I.InGameUI.gameObject.SetActive(false);
		
		// Both branches run the same teardown and reload. The result path runs it at once, while
		// the other path passes it to TransitionManager.FadeOut as a callback. Characters are
		// cleaned up before their manager's resources are unloaded, and asset removal is checked
		// after the caches are cleared, before the InGame scene is loaded.
		if (isResult) {
			Singleton<StageManager>.I.Cleanup(true);

			if (Singleton<CharacterManager>.IsValid()) {
				Singleton<CharacterManager>.I.CleanupAllCharacter();
				Singleton<ResourceManager>.I.Unload(Singleton<CharacterManager>.I);
			}

			if (Singleton<InGameManager>.IsValid()) {
				Singleton<ResourceManager>.I.Unload(Singleton<InGameManager>.I);
			}

			if (Singleton<SoundManager>.IsValid()) {
				Singleton<SoundManager>.I.ClearAudioCache();
				Singleton<SoundManager>.I.UnloadImmediate();
			}

			Singleton<EffectManager>.I.ClearEffectCache();

			Singleton<ResourceManager>.I.CheckRemoveAllAsset(false);
			Singleton<EffectManager>.I.CleanUpQuestEffects();
			// SceneManager.Sceneを編集する代わりに、ここでInGameへの遷移処理を行う.
			SceneManager.ChangeScene(SceneManager.Scene.InGame);
		}
		else {
			Singleton<TransitionManager>.I.FadeOut(
				0.0f,
				3.0f,
				null,
				() =>
				{
					Singleton<StageManager>.I.Cleanup(true);

					if (Singleton<CharacterManager>.IsValid()) {
						Singleton<CharacterManager>.I.CleanupAllCharacter();
						Singleton<ResourceManager>.I.Unload(Singleton<CharacterManager>.I);
					}

					if (Singleton<InGameManager>.IsValid()) {
						Singleton<ResourceManager>.I.Unload(Singleton<InGameManager>.I);
					}

					if (Singleton<SoundManager>.IsValid()) {
						Singleton<SoundManager>.I.ClearAudioCache();
						Singleton<SoundManager>.I.UnloadImmediate();
					}

					Singleton<EffectManager>.I.ClearEffectCache();

					Singleton<ResourceManager>.I.CheckRemoveAllAsset(false);
					Singleton<EffectManager>.I.CleanUpQuestEffects();
					// SceneManager.Sceneを編集する代わりに、ここでInGameへの遷移処理を行う.
					SceneManager.ChangeScene(SceneManager.Scene.InGame);
				}
			);
		}
	}
	#endregion
}
