/*
 * Plays a stage talk with input disabled. Start resets the player's charge, hides the virtual
 * stick and opens the talk named by talkName. For KYLE_TALK, a tutorial step log is sent before
 * the talk opens and another after it ends, and each step waits for its server reply. When the
 * talk finishes, afterTalk turns the sleep timeout back on outside co-op and invokes
 * OnTalkComplete. Update keeps returning this, so leaving the state is up to that callback's
 * owner.
 */
using UnityEngine;
using System;

public class StageManagerStateTalking : StageManagerStateBase
{
	public StageManagerStateTalking(StageManager sm)
		: base(sm)
	{
	}

	//キャラクターの登場のトーク名
	public static string KYLE_TALK = "talk_quest_0001_stage_1_start";

	public override int GetID()
	{
		return 4;
	}

	public override void Start()
	{
		if (Singleton<CharacterManager>.I.myChara != null) {
			UserController c = Singleton<CharacterManager>.I.myChara.controller as UserController;
			c.ResetCharge();
		}

		Singleton<InGameManager>.I.virtualStick.SetVirtualStickDisp(false);

		// Only this talk name waits for a network reply before the talk opens; any other name
		// opens it at once.
		if (!string.IsNullOrEmpty(talkName) && talkName.Equals(KYLE_TALK))
		{
			TutorialStepLogSendParam sendTutoStep = new TutorialStepLogSendParam();
			sendTutoStep.step = 55;
			Singleton<NetworkManager>.I.Request<TutorialStepLogSendParam, TutorialStepLogModel>
			(
				TutorialStepLogModel.URL,
				sendTutoStep,
				new System.Action<TutorialStepLogModel>((TutorialStepLogModel ret) => {
						openTalk();
					}
				),
				string.Empty
			);
		}
		else
		{
			openTalk();
		}
	}

	private void openTalk()
	{
		Singleton<UIManager>.I.CommonUI.OpenTalk(
			talkName,
			owner.gameObject,
			() => {
				if (!string.IsNullOrEmpty(talkName) && talkName.Equals(KYLE_TALK))
				{
					// チュートリアルステップログ送信.
					TutorialStepLogSendParam sendTutoStep = new TutorialStepLogSendParam();
					sendTutoStep.step = 65;
					Singleton<NetworkManager>.I.Request<TutorialStepLogSendParam, TutorialStepLogModel>
					(
						TutorialStepLogModel.URL,
						sendTutoStep,
						new System.Action<TutorialStepLogModel>((TutorialStepLogModel ret) => {
								afterTalk();
							}
						),
						string.Empty
					);
				}
				else
				{
					afterTalk();
				}
			}
		);
	}

	private void afterTalk()
	{
		// The sleep timeout is turned back on only outside co-op.
		if (!Singleton<CoopManager>.I.IsCoop) {
			Singleton<GlobalDataManager>.I.SetSleepTimeOutEnable(true, 15f);
		}

		if (OnTalkComplete != null)
		{
			OnTalkComplete();
		}
	}

	public override IState Update()
	{
		return this;
	}

	public override void OnExit(IState prev_state)
	{
	}

	public bool IsEndTalking;
	public String talkName = string.Empty;
	public Action OnTalkComplete;

	public override bool IsInputEnable()
	{
		return false;
	}
}
