/*
 * Loads the current stage asynchronously and then moves the stage manager into its stage-in state.
 * In solo play, that move happens as soon as loading finishes. In co-op, loading only marks the
 * local player as ready, and Update polls until every player is ready. If the players are not all
 * ready within 90 seconds, the local client leaves the room and continues alone.
 */
using UnityEngine;

public class StageManagerStateSetting : StageManagerStateBase
{
	private const float COOP_SETTING_TIME_OUT = 90f;

	private float elapsedTimer;

	public StageManagerStateSetting(StageManager sm)
		: base(sm)
	{
	}

	public override int GetID()
	{
		return 1;
	}

	public override void Start()
	{
		if (Singleton<InGameManager>.IsValid())
		{
			Singleton<InGameManager>.I.virtualStick.SetVirtualStickDisp(false);
		}
		if (Singleton<StageManager>.IsValid())
		{
			Singleton<StageManager>.I.StopWarp();
		}
		base.owner.ClearKeepTime();
		int currentStageId = Singleton<InGameManager>.I.currentStageId;
		// A stage id with no entry in the stage table cannot be loaded, so the game goes to the
		// fatal out-game scene and no load request is made.
		if (!Singleton<InGameManager>.I.stages.ContainsKey(currentStageId))
		{
			SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
		}
		else
		{
			base.owner.CreateAsyncStageRequest(Singleton<InGameManager>.I.stages[currentStageId], OnCompleteSetting);
		}
	}

	public override IState Update()
	{
		IState result = base.Update();
		bool isCoop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
		if (isCoop)
		{
			// Update checks this every frame. OnCompleteSetting only reports readiness, so this is
			// the co-op path into the stage-in state.
			if (Singleton<CoopManager>.I.IsValidPlayersSettingCompleteStatus())
			{
				base.owner.StateContext.SetState(new StageManagerStateStageIn(base.owner), true);
			}
			else if (COOP_SETTING_TIME_OUT <= elapsedTimer)
			{
				// The leave packet is fed back to the local client as if it had been received,
				// using the lobby handler or the in-game handler to match the current phase.
				Singleton<CoopManager>.I.StopMatch(delegate
				{
					Coop_Model_RoomLeave packet = Singleton<CoopManager>.I.CreateLoopBackRoomLeavePacket(Singleton<CoopManager>.I.GetLocalAccessId());
					if (Singleton<CoopManager>.I.IsInLobby())
					{
						Singleton<CoopManager>.I.ProcessRoomRoomLeavePacket(packet);
					}
					else if (Singleton<CoopManager>.I.IsInGame())
					{
						Singleton<CoopManager>.I.ProcessInGameRoomLeavePacket(packet);
					}
					base.owner.StateContext.SetState(new StageManagerStateStageIn(base.owner), true);
				});
			}
		}
		// The timer is added after the checks and uses UI delta time, so the 90-second limit is
		// measured in UI time.
		elapsedTimer += Singleton<TimeManager>.I.DeltaTimeUI;
		return result;
	}

	private void OnCompleteSetting()
	{
		bool isCoop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
		if (isCoop)
		{
			// In co-op, finishing the load only records readiness; the state change waits for
			// Update to see that all players are ready.
			Singleton<CoopManager>.I.SetSettingCompleteStatus();
		}
		else
		{
			base.owner.StateContext.SetState(new StageManagerStateStageIn(base.owner), true);
		}
	}
}
