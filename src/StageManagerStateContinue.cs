/*
 * Runs the continue prompt after the player falls. Start hides the virtual stick, and Update stays
 * in Wait until either a coop session is found or the slow effect has ended (time scale above 0).
 * In coop it only moves to Dialog and shows nothing. Otherwise CallRootDialog stops time and shows
 * the continue dialog for player 0. The dialog callback restores time, then either revives the
 * player and switches to the Playing state, or fails the quest. Update itself always returns this,
 * so every state change goes through SetState in the callback or through FailMission.
 */
using UnityEngine;
using Message;

public class StageManagerStateContinue : StageManagerStateBase
{
	#region TYPES
	private enum Step
	{
		Wait,
		Dialog,
		FadeOut,
	}
	#endregion

	#region FIELDS
	private Step step;
	#endregion

	#region PUBLIC_METHODS
	public StageManagerStateContinue(StageManager sm) : base (sm) {}

	public override void Start()
	{
		// バーチャルスティックを裏に回して隠す
		Singleton<InGameManager>.I.virtualStick.SetVirtualStickDisp(false);
	}

	/// コンティニューのご案内Dialogを表示
	private void CallRootDialog()
	{
		// Step changes before anything else, so Update stops calling this method from the next
		// frame on, even when the crusade check below fails the mission.
		step = Step.Dialog;

		// コンティニュープレイヤーのidは0固定
		int playerId = 0;

		// コンティニュー用アイテム消費数
		int continueCost = Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.continueCostList.one;

		var charaName = Singleton<MessageManager>.I.GetMessage(Common_msg.CONTINUE_TARGET);
		var msgQ      = string.Format(Singleton<MessageManager>.I.GetMessage(Common_msg.CONTINUE_QUESTION_SINGLE), charaName);
		var yes       = Singleton<MessageManager>.I.GetMessage(Common_msg.CONTINUE_CONFIRMATION);

		// Time stays stopped while the dialog is open; every exit path below resets it, both the
		// early crusade failure and the dialog callback.
		Singleton<TimeManager>.I.StopTimeScale();

		// クルセイドコンティニュー使用可能回数チェック
		if(Singleton<InGameManager>.I.IsCrusade)
		{
			int continueCount = Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.crusade.continueCount;
			// With continueCount 3 and crusadeContinueCount already 3, the mission fails without a
			// dialog; a continueCount of 0 or less means continues are not allowed at all.
			if(continueCount <= 0 || Singleton<InGameManager>.I.result.crusadeContinueCount >= continueCount)
			{
				Singleton<TimeManager>.I.ResetTimeScaleFromStop();
				Singleton<StageManager>.I.FailMission();
				return;
			}
			// The dialog shows the remaining continues: with 3 allowed and 1 used, it shows 2.
			msgQ = string.Format(Singleton<MessageManager>.I.GetMessage(Common_msg.CONTINUE_QUESTION_CRUSADE), charaName, continueCount - Singleton<InGameManager>.I.result.crusadeContinueCount);
			continueCost = Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.crusade.continueCost;
			// The counter goes up before the player answers, so a shown dialog uses one continue
			// whether the answer is yes or no.
			Singleton<InGameManager>.I.result.crusadeContinueCount++;
		}

		Singleton<InGameManager>.I.ShowContinueWithConfirmationDialog(
			playerId,
			msgQ,
			continueCost,
			charaName,
			yes,
			ret => {
				Singleton<TimeManager>.I.ResetTimeScaleFromStop();
				if(ret) {
					Singleton<CharacterManager>.I.myChara = Singleton<InGameManager>.I.players[playerId];
					Singleton<InGameManager>.I.AppearPlayer(playerId, null);
					owner.StateContext.SetState(new StageManagerStatePlaying(owner));
				}
				else {
					if(Singleton<InGameManager>.I.IsCrusade){
						// クルセイドの場合はコンティニューしないのでクエスト失敗
						Singleton<StageManager>.I.FailMission();
					}else{
						owner.StateContext.SetState(new StageManagerStateStageFail(owner));
					}
				}
			}
		);
	}

	public override IState Update()
	{
		switch(step)
		{
		case Step.Wait:
			// In coop the step moves to Dialog without showing a dialog, and the state then idles
			// there.
			if(Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop)
			{
				step = Step.Dialog;
			}
			else if(Singleton<TimeManager>.I.TimeScale > 0)  // スロー演出が終わった
			{
				CallRootDialog();
			}
			break;
		case Step.Dialog:
			break;
		case Step.FadeOut:
			break;
		}
		return this;
	}
	#endregion
}
