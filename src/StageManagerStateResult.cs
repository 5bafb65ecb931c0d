/*
 * Ends a cleared quest. Start switches to the title BGM and sends the quest-complete request. On
 * success it stores the returned player data in GlobalDataManager, then opens either the explore
 * result UI (when explore rewards are present) or the standard UI_Result. Each UI fades in and
 * sets step to Main. Closing the UI starts a colour-out whose completion, OnCompleteFadeOut,
 * either retries the mission or clears the state. OnExit destroys the result UI, saves, and picks
 * the next out-game scene unless a retry is under way. The step field is only written here; Update
 * does nothing with it.
 */
using System;
using UnityEngine;

public class StageManagerStateResult : StageManagerStateBase
{
	private enum Step
	{
		Send,
		FadeIn,
		Main,
		FadeOut,
	}

	private Step step;
	private bool isExploreResult = false;
	private bool isRetry = false;
	private GameObject resultGameObject = null;


	public StageManagerStateResult(StageManager sm) : base (sm) {}
	public override int GetID()
	{
		return (int)StageManager.State.QuestClear;
	}


	public override void Start()
	{
		Singleton<SoundManager>.I.StopJingle();
		Singleton<SoundManager>.I.Play(SoundManager.BGM.Title, true);
		// Start is also called again from the error dialogs, so a retry restarts the BGM and
		// resends the whole request.
		this.RequestQuestComplete(
			ret => {
				// The result type depends on whether the response has explore rewards: when they
				// are non-null, the explore result UI is used and isRetry stays false.
				if(ret.result.retRewards.exploreRewards != null) {
					isExploreResult = true;
					OpenExploreResult(ret.result);
				} else {
					// The prefab is put under the UI root, and its scale and position are reset
					// after parenting so it sits at the parent's origin at scale 1.
					resultGameObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_Result"));
					resultGameObject.transform.parent = Singleton<UIManager>.I.UIParent.transform;
					resultGameObject.transform.localScale = Vector3.one;
					resultGameObject.transform.localPosition = Vector3.zero;
					UI_Result result = resultGameObject.GetComponent<UI_Result>();

					// The UI opens only after Setup finishes; opening it starts the fade-in, and
					// the close callback given to Open starts the fade-out.
					result.Setup(ret.result, () => {
						result.Open(bRetry => {
							isRetry = bRetry;
							if (isRetry)
							{
								// For each of the three sub missions, when the quest did not
								// already mark it cleared and the response has a clear id of 0 or
								// more, its status is set back to UNCLEARED before the retry.
								if (!Singleton<GlobalDataManager>.I.m_CurrentQuest.SubMissions[0].IsCleared &&
								    ret.result.retRewards.subMissionRewards.clearIds.idx1.id >= 0)
								{
									Singleton<GlobalDataManager>.I.m_CurrentQuest.sm1Status = (int) PortalModel.SubMissionStatusType.UNCLEARED;
								}
								if (!Singleton<GlobalDataManager>.I.m_CurrentQuest.SubMissions[1].IsCleared &&
								    ret.result.retRewards.subMissionRewards.clearIds.idx2.id >= 0)
								{
									Singleton<GlobalDataManager>.I.m_CurrentQuest.sm2Status = (int) PortalModel.SubMissionStatusType.UNCLEARED;
								}
								if (!Singleton<GlobalDataManager>.I.m_CurrentQuest.SubMissions[2].IsCleared &&
								    ret.result.retRewards.subMissionRewards.clearIds.idx3.id >= 0)
								{
									Singleton<GlobalDataManager>.I.m_CurrentQuest.sm3Status = (int) PortalModel.SubMissionStatusType.UNCLEARED;
								}
							}

							// The same fade-out runs whether or not a retry was chosen;
							// OnCompleteFadeOut reads isRetry to decide what comes next.
							step = Step.FadeOut;
							var info = new TransitionManager.TransitionInfo();
							info.isShowHint = true;
							info.onComplete = OnCompleteFadeOut;
							Singleton<TransitionManager>.I.ColorOut(info);
						}, false);

						step = Step.FadeIn;
						// The step becomes FadeIn now and Main once the fade-in completion
						// callback runs.
						Singleton<TransitionManager>.I.FadeIn(0, 1, null, () =>
						{
							step = Step.Main;
						});
					});
				}
				
			}
		);
	}

	private void RequestQuestComplete(Action<QuestCompleteModel> onComplete)
	{
		// The send parameters start from the in-game result; the fields below are added depending
		// on the mode.
		var clearParam = new QuestCompleteSendParam(Singleton<InGameManager>.I.result);

		clearParam.qt = Singleton<InGameManager>.I.generate.qt;
		// Coop sends the coop game type, and solo play sends -1. Crusade instead sends its card
		// HP, SP and user card id arrays and does not set gt here.
		if( Singleton<CoopManager>.I.IsCoop ){
			clearParam.gt = (int)Singleton<CoopManager>.I.gameType;
		}else if( Singleton<InGameManager>.I.IsCrusade ){
			clearParam.crusadeCardHps = Singleton<InGameManager>.I.crusadeCardHps;
			clearParam.crusadeCardSps = Singleton<InGameManager>.I.crusadeCardSps;
			clearParam.crusadeUserCardIds = Singleton<InGameManager>.I.crusadeUserCardIds;
		}else{
			clearParam.gt = -1;
		}

		// Any error code other than None goes to the default branch; only None updates the player
		// data and calls onComplete.
		Singleton<NetworkManager>.I.Request<QuestCompleteSendParam, QuestCompleteModel>(QuestCompleteModel.URL, clearParam, ret => {
			var e = ret.Error;
			switch (e)
			{
				// Error flow: choosing Yes calls Start again and resends. Choosing No asks for
				// confirmation; Yes there goes to the Fatal out-game scene, and No also calls
				// Start again.
				default:
				{
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, 
					res => {
						// リトライ
						if(res == Dialog.Result.Yes){
							Start();
						// やめる
						}else{
							Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CONTINUE_CONFIRMATION),
							 sel => {
								if(sel == Dialog.Result.Yes){
									SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
								}else{
									Start();
								}
							},false);
						}
					});
				}
				break;

				case App.Network.Error.None:
				{
					// The town mission expiry is updated only when the flag equals 1.
					if(ret.result.hasTownMissionClear == 1){
						Singleton<GlobalDataManager>.I.UpdateTownMissionClearExpire(ret.result.townMissionClearExpire.date);
					}
					Singleton<GlobalDataManager>.I.isExploreOpen = ret.result.isExploreOpen;
					Singleton<GlobalDataManager>.I.exploreTutorial = ret.result.exploreTutorial;
					Singleton<GlobalDataManager>.I.m_Player.status = ret.result.userStatus.after;
					Singleton<GlobalDataManager>.I.m_Player.stockItems = ret.result.items;
					Singleton<GlobalDataManager>.I.m_Player.stockCards = ret.result.cards;
					Singleton<GlobalDataManager>.I.m_Player.stockWeapons = ret.result.weapons;
					Singleton<GlobalDataManager>.I.m_Player.stockAccessories = ret.result.accessories;
					Singleton<GlobalDataManager>.I.m_Player.decks = ret.result.decks;
					Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();

					// The callback runs after the player status, stocks and decks are replaced and
					// the decks refreshed, so the result UI reads the updated data; achievements
					// are unlocked after it returns.
					onComplete.Invoke(ret);

					NetworkNative.unlockAchievements(ret.result.achievements);
				}
				break;

			}
			
		}, string.Empty);
	}

	/// <summary>
	/// Update always returns this; the state ends only through SetState in OnCompleteFadeOut or
	/// through RetryMission.
	/// </summary>
	public override IState Update()
	{
	    switch (step)
	    {
	        case Step.Send:
	            break;
	        case Step.FadeIn:
	            break;
	        case Step.Main:
	            break;
	        case Step.FadeOut:
	            break;
	    }

		return this;
	}

	/// <summary>
	/// Runs when the colour-out finishes. A retry hands control to RetryMission and skips the null
	/// state and fade-in; otherwise the state is cleared and the screen fades back in.
	/// </summary>
	public void OnCompleteFadeOut()
	{
		Singleton<SoundManager>.I.StopBGM(0.0f);
		if(isRetry) {
			Singleton<StageManager>.I.RetryMission();
			return;
		}

		owner.StateContext.SetState(null);
		Singleton<TransitionManager>.I.FadeIn(0, 1, null, null);
	}
	
	/// <summary>
	/// The result UI is destroyed and the game saved before the branches, so this happens on every
	/// exit, including a retry, which then returns at once.
	/// </summary>
	public override void OnExit(IState next) {
		if(null != resultGameObject) {
			GameObject.Destroy(resultGameObject);
			resultGameObject = null;
		}

		// セーブ
		SaveData.Save();

		if(isRetry) {
			return;
		}

		if(isExploreResult) {
			SceneManager.ChangeOutGame(OutGameManager.Scene.Explore);
			return;
		}

		// コープから脱退
		if(Singleton<CoopManager>.I.IsCoop)
		{
			// A coop player leaves the room first and changes scene in the LeaveRoom callback:
			// Single2p goes to Area, any other game type goes to Portal.
			Singleton<CoopManager>.I.LeaveRoom(()=>{
				// 町に戻る
				if(Singleton<CoopManager>.I.gameType == CoopManager.GameType.Single2p)
				{
					SceneManager.ChangeOutGame(OutGameManager.Scene.Area);
				}
				else
				{
					SceneManager.ChangeOutGame(OutGameManager.Scene.Portal);
				}
			});
			return;
		}

		SceneManager.ChangeOutGame(OutGameManager.Scene.Area);
	}

	/// <summary>
	/// The explore result has no retry path, so isRetry stays false and OnExit later sends the
	/// player to the Explore scene.
	/// </summary>
	private void OpenExploreResult(QuestCompleteModel.Param result) {
		GameObject explore = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/Explore/UI_ExploreResult"));
		explore.transform.parent = Singleton<UIManager>.I.UIParent.transform;
		explore.transform.localPosition = Vector3.zero;
		explore.transform.localScale = Vector3.one;
		UI_ExploreResult exploreResult = explore.GetComponent<UI_ExploreResult>();
		// Passed to Setup as the open callback: it shows the explore result and fades in, the same
		// way the standard result does.
		Action award_paying = () => {
			exploreResult.Open();
			step = Step.FadeIn;
			Singleton<TransitionManager>.I.FadeIn(0, 1, null, () =>
			{
				step = Step.Main;
			});
		};
		// Passed to Setup as the closing callback: it starts the same colour-out with hint that
		// ends in OnCompleteFadeOut.
		Action summon = () => {
			step = Step.FadeOut;
			var info = new TransitionManager.TransitionInfo();
			info.isShowHint = true;
			info.onComplete = OnCompleteFadeOut;
			Singleton<TransitionManager>.I.ColorOut(info);
		};

		exploreResult.Setup(result.retRewards.exploreRewards, result.userCards, award_paying, summon,result.retRewards.drops.getAccessories);
	}
}
