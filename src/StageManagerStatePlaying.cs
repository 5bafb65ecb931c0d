/*
 * Runs the main in-game loop. OnEnter records whether the previous state was Continue, so Start
 * calls owner.KeepTime only on a fresh entry and not after a continue. Start shows the virtual
 * stick again, turns the player's collider and the stage event listener back on, and shows the
 * quest's queued opening dialogs once. Each Update checks event triggers, adds 3D delta time to
 * playingTimer, and counts down the remaining time for time attack and tower attack quests.
 * SetWaitCharacter switches AI thinking and input off or on together; IsThinkingValid and
 * IsInputEnable report these flags.
 */
using System.Linq;
using UnityEngine;

public class StageManagerStatePlaying : StageManagerStateBase
{
	private bool isPrevContinue;
	private bool isAiThinking = true;
	private bool isInputEnable = true;

	public StageManagerStatePlaying( StageManager sm ) : base (sm){}

	public override int GetID()
	{
		return (int)StageManager.State.Playing;
	}

	public void SetWaitCharacter(bool isEnable)
	{
		// Passing true pauses both at once: AI thinking and input become false.
		isAiThinking = !isEnable;
		isInputEnable = !isEnable;
	}

	public bool IsThinkingValid()
	{
		return isAiThinking;
	}
	
	public override void OnEnter( IState prev_state ){
		base.OnEnter(prev_state);

		isPrevContinue = prev_state is StageManagerStateContinue;
	}

	public override void Start()
	{
		Singleton<InGameManager>.I.virtualStick.SetVirtualStickDisp(true);
		Singleton<InGameManager>.I.virtualStick.HideMoveCircleForced();

		if (isPrevContinue == false)
		{
			owner.KeepTime();
		}

		if(Singleton<CharacterManager>.I.myChara != null) {
			((Collider)Singleton<CharacterManager>.I.myChara.characterController).enabled = true;
		}

		if(owner.StageEventListener != null) {
			owner.StageEventListener.gameObject.SetActive(true);
		}

		// クエスト開始時の会話ダイアログ
		QuestGenerateModel.Param m = Singleton<InGameManager>.I.generate;
		if (m.startingDialogs.Any())
		{
			foreach (var d in m.startingDialogs)
			{
				Singleton<InGameManager>.I.ShowMessageDialog(d);
			}
			// The list is cleared after the dialogs are shown, so starting this state again after
			// a continue does not show them a second time.
			m.startingDialogs.Clear();
		}
	}

	// ステートを更新する
	public override IState Update()
	{
		// イベントが呼び出せるか
		owner.UpdateEventTrigger();

		Singleton<InGameManager>.I.playingTimer += Singleton<TimeManager>.I.DeltaTime3D;

		if(Singleton<InGameManager>.I.IsTimeAttack)
		{
			Singleton<InGameManager>.I.QuestGameRestTime -= Singleton<TimeManager>.I.DeltaTime3D;
			// The remaining time is clamped at 0 so the drawn value never goes negative.
			if(Singleton<InGameManager>.I.QuestGameRestTime <= 0f)
			{
				Singleton<InGameManager>.I.QuestGameRestTime = 0f;
			}
			// The second argument is the total limit: with 50 seconds played and 10 left, it draws
			// 50 against 60.
			Singleton<InGameManager>.I.DrawRemainingTime(Singleton<InGameManager>.I.playingTimer, Singleton<InGameManager>.I.playingTimer + Singleton<InGameManager>.I.QuestGameRestTime);
			if (Singleton<InGameManager>.I.QuestGameRestTime <= 0f)
			{
				// In coop only the room owner fails the mission; other clients return this and
				// keep waiting at 0.
				if (Singleton<CoopManager>.I.IsCoop)
				{
					if (Singleton<CoopManager>.I.IsRoomOwner())
					{
						Singleton<StageManager>.I.FailMission();
					}
					else
					{
						return this;
					}
				}
				else
				{
					Singleton<StageManager>.I.FailMission();
				}
			}
		}
		else if(Singleton<InGameManager>.I.IsTowerAttack)
		{
			if(Singleton<InGameManager>.I.HasTowerAttackTimeLimit)
			{
				Singleton<InGameManager>.I.QuestGameRestTime -= Singleton<TimeManager>.I.DeltaTime3D;
				if(Singleton<InGameManager>.I.QuestGameRestTime <= 0f)
				{
					Singleton<InGameManager>.I.QuestGameRestTime = 0f;
				}
				Singleton<InGameManager>.I.DrawRemainingTime(Singleton<InGameManager>.I.playingTimer, Singleton<InGameManager>.I.playingTimer + Singleton<InGameManager>.I.QuestGameRestTime);
			}
			else
			{
				// A tower attack with no time limit forces the remaining time to 0, so the drawn
				// total equals the time played.
				Singleton<InGameManager>.I.QuestGameRestTime = 0f;
				Singleton<InGameManager>.I.DrawRemainingTime(Singleton<InGameManager>.I.playingTimer, Singleton<InGameManager>.I.playingTimer + Singleton<InGameManager>.I.QuestGameRestTime);
			}
		}

		return this;
	}
	
	public override bool IsInputEnable()
	{
		return isInputEnable;
	}
}
