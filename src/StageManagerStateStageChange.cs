/*
 * Moves play from one stage to the next. The caller sets StageId, EventId, MaxStageObjectsId,
 * Direction and QuestGameRestTime before the state is entered. OnEnter applies those values, locks
 * the local character, and decides the BGM and whether the next stage has a boss. Start collects
 * leftover drops. Update then runs a small step machine: a fade to black for boss stages, or an
 * immediate crossfade otherwise; then it idles every character, removes their bullets and finally
 * cleans up the stage. After that it hands over to StageManagerStateSetting, which loads the new
 * stage.
 */
using UnityEngine;

public class StageManagerStateStageChange : StageManagerStateBase
{
	private enum Step
	{
		Crossfade,
		Fading,
		PlayerIdle,
		Destroy,
		Max
	}

	private Step step;

	/// <summary>
	/// Set in OnEnter from the next stage's map. It decides whether Update does a full fade-out or
	/// a directional crossfade.
	/// </summary>
	private bool isNextBossStage;

	public int StageId
	{
		get;
		set;
	}

	public int EventId
	{
		get;
		set;
	}

	public int MaxStageObjectsId
	{
		get;
		set;
	}

	public Vector3 Direction
	{
		get;
		set;
	}

	public float QuestGameRestTime
	{
		get;
		set;
	}

	public StageManagerStateStageChange(StageManager sm)
		: base(sm)
	{
	}

	public override int GetID()
	{
		return 5;
	}

	public override void OnEnter(IState prev_state)
	{
		Singleton<InGameManager>.I.virtualStick.SetVirtualStickDisp(false);
		Singleton<InGameManager>.I.currentStageId = StageId;
		base.owner.StartEventId = EventId;
		// A co-op guest takes the object id ceiling from this state's MaxStageObjectsId, so its
		// stage object ids follow the values given here. A value of 0 or less leaves the ids
		// untouched.
		if (Singleton<CoopManager>.I.IsCoop && Singleton<StageManager>.IsValid() && !Singleton<CoopManager>.I.IsRoomOwner() && MaxStageObjectsId > 0)
		{
			Singleton<StageManager>.I.ForceFixStageObjectIds(MaxStageObjectsId);
		}
		if (Singleton<CharacterManager>.I.myChara != null)
		{
			Singleton<CharacterManager>.I.myChara.characterController.enabled = false;
			UserController userController = Singleton<CharacterManager>.I.myChara.controller as UserController;
			if (userController != null)
			{
				userController.NormalAttackIndex = 0;
			}
		}
		SoundManager.BGM result = SoundManager.BGM.None;
		// Hard mode reads DefaultBgmID2. Any failure, such as a name missing from the BGM enum or
		// a stage missing from the table, is swallowed and leaves the result as BGM.None.
		try
		{
			if (Singleton<InGameManager>.I.IsHardMode())
			{
				result = (SoundManager.BGM)(int)System.Enum.Parse(typeof(SoundManager.BGM), Singleton<InGameManager>.I.stages[StageId].map.DefaultBgmID2);
			}
			else
			{
				result = (SoundManager.BGM)(int)System.Enum.Parse(typeof(SoundManager.BGM), Singleton<InGameManager>.I.stages[StageId].map.DefaultBgmID);
			}
		}
		catch
		{
		}
		// BGM only stops, with a 0.5-second fade, when the next stage's track differs from the one
		// last played. Otherwise the same music carries on through the change.
		if (result != Singleton<SoundManager>.I.m_LastBgmIndex)
		{
			Singleton<SoundManager>.I.StopBGM(0.5f);
		}
		isNextBossStage = false;
		if (Singleton<InGameManager>.I.stages.ContainsKey(StageId))
		{
			InGameManager.Stage stage = Singleton<InGameManager>.I.stages[StageId];
			if (stage.map != null)
			{
				isNextBossStage = stage.map.IsBoss;
			}
		}
		if (Singleton<CoopManager>.I.IsCoop && !Singleton<CoopManager>.I.IsRoomOwner())
		{
			Singleton<InGameManager>.I.QuestGameRestTime = QuestGameRestTime;
		}
		if (Singleton<InGameManager>.I.IsTowerAttack)
		{
			Singleton<SoundManager>.I.Play(SoundManager.SE.tower_nextfloor, false, 0f);
		}
		Singleton<UIManager>.I.CommonUI.TutorialDialog.Close();
	}

	public override void Start()
	{
		foreach (DropItem dropItem in base.owner.dropItems)
		{
			dropItem.ItemGet();
		}
		base.owner.dropItems.Clear();
		Singleton<InGameManager>.I.virtualStick.SetVirtualStickDisp(false);
		base.owner.IsWhileStageChange = true;
		step = Step.Crossfade;
	}

	public override IState Update()
	{
		switch (step)
		{
		case Step.Crossfade:
			// For boss stages, the step waits in Fading until the 0.4-second fade-out calls
			// OnCompleteFadeOut.
			if (isNextBossStage)
			{
				Singleton<TransitionManager>.I.FadeOut(0f, 0.4f, null, OnCompleteFadeOut);
				step = Step.Fading;
			}
			else
			{
				Singleton<TransitionManager>.I.CaptureCrossFade();
				Singleton<TransitionManager>.I.EnableCrossFadePlane(Direction);
				// The crossfade captures the screen first, so the step can go on to PlayerIdle at
				// once without waiting a frame.
				OnCompleteFadeOut();
			}
			break;
		case Step.Fading:
			break;
		case Step.PlayerIdle:
			foreach (Character chara in Singleton<CharacterManager>.I.GetCharas())
			{
				if (!(chara == null))
				{
					// Gravity is turned off, presumably so characters do not fall while the old
					// stage is torn down.
					chara.IsGravity = false;
					foreach (GameObject bullet in chara.bullets)
					{
						if (!(bullet == null))
						{
							UnityEngine.Object.Destroy(bullet.gameObject);
						}
					}
					chara.bullets.Clear();
					if (!chara.IsDead())
					{
						chara.Idle(false);
					}
				}
			}
			Singleton<InGameManager>.I.ClearSubBullet();
			step = Step.Destroy;
			break;
		case Step.Destroy:
			// Returning a StageManagerStateSetting in place of this leads into loading the stage
			// chosen in OnEnter.
			base.owner.Cleanup(true);
			return new StageManagerStateSetting(base.owner);
		}
		return this;
	}

	private void OnCompleteFadeOut()
	{
		step = Step.PlayerIdle;
	}

	public override void OnExit(IState next_state)
	{
		// This clears the flag that Start set, so IsWhileStageChange is true exactly while this
		// state is active.
		base.owner.IsWhileStageChange = false;
	}
}
