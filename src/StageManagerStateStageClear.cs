/*
 * Runs the stage-clear sequence. Start freezes the battle: it removes enemies and objectives,
 * idles the players, hides most of the UI, and picks one character for the win pose. Solo play
 * goes straight to the pose. Co-op first runs a 10-second appeal time, ending with StopMatch, and
 * its callback sets isCoopDisconnectComplete. Update then turns the chosen character toward open
 * space, plays the win motion with a camera animation for its weapon type, and shows the
 * mission-complete logo. It then fades out and enters the result state. Simple clears and some
 * tower-attack endings skip the pose and go straight to the fade.
 */
using System.Collections.Generic;
using UnityEngine;

public class StageManagerStateStageClear : StageManagerStateBase
{
	/// <summary>
	/// compMissionVariety is an int that uses these values: 1 is Simple, 2 and 3 are the
	/// tower-attack finish endings, and 4 is tower-attack complete.
	/// </summary>
	private enum CompMissionVariety
	{
		NormalVictory,
		Simple,
		TowerAttackFinishNoPlayer,
		TowerAttackFinishNoTime,
		TowerAttackComplete,
		Max
	}

	/// <summary>
	/// The co-op appeal length in seconds, measured with DeltaTime3D.
	/// </summary>
	public const float APPEAL_TIME_LENGTH = 10f;

	private Step step;

	private float timer;

	private CameraAnimePlayer cameraAnimePlayer;

	public int[] destroyEnemyIds;

	private Character appearlChara;

	/// <summary>
	/// Starts true, so solo play never waits on it. Start sets it to false when it enters the co-op
	/// appeal, and only the StopMatch callback sets it back to true.
	/// </summary>
	private bool isCoopDisconnectComplete = true;

	private enum Step
	{
		Prepare,
		Appeal,
		In,
		WinMotion,
		CompleteLogo,
		FadeOut,
		Max
	}

	public bool IsEndWinMotion
	{
		get;
		set;
	}

	public bool IsSimple
	{
		get;
		set;
	}

	public int compMissionVariety
	{
		get;
		set;
	}

	public float questGameRestTime
	{
		get;
		set;
	}

	public int questGameClearFloor
	{
		get;
		set;
	}

	public StageManagerStateStageClear(StageManager sm)
		: base(sm)
	{
	}

	public override int GetID()
	{
		return 7;
	}

	public override void Start()
	{
		Singleton<InGameManager>.I.ClearMessageDialog();
		Singleton<GlobalDataManager>.I.SaveAndClearInGameKey();
		// A co-op guest takes the rest time and the cleared floor from this state's properties
		// before the time-attack and tower-attack results are decided below.
		if (Singleton<CoopManager>.I.IsCoop && !Singleton<CoopManager>.I.IsRoomOwner())
		{
			Singleton<InGameManager>.I.QuestGameRestTime = questGameRestTime;
			Singleton<InGameManager>.I.TowerAttackFloorLevelCleared = questGameClearFloor;
			if (!Singleton<CoopManager>.I.IsGTSingle2p)
			{
				SetInGameResult();
			}
		}
		Singleton<InGameManager>.I.DecisionTimeAttackRestTime();
		Singleton<InGameManager>.I.DecisionTowerAttack();
		// The playing time is stored in whole milliseconds, truncated; for example, a playingTimer
		// of 12.3456 seconds becomes 12345.
		Singleton<InGameManager>.I.result.PlayingTime = (int)(Singleton<InGameManager>.I.playingTimer * 1000f);
		bool isCoop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
		Singleton<InGameManager>.I.virtualStick.gameObject.SetActive(isCoop);
		Singleton<SoundManager>.I.StopBGM(0f);
		foreach (StageObject stageObject in Singleton<StageManager>.I.stageObjects)
		{
			if (!(null == stageObject))
			{
				stageObject.SetupIcon(UI_Life.IconType.None);
			}
		}
		// These loops iterate over a copy, so DestroyObject can change the stage manager's
		// collections without breaking the loop.
		List<StageObject> breakTargets = new List<StageObject>(Singleton<StageManager>.I.GetAliveBreakTargetObject());
		foreach (StageObject breakTarget in breakTargets)
		{
			if (!(null == breakTarget))
			{
				Singleton<StageManager>.I.DestroyObject(breakTarget);
			}
		}
		List<StageObject> defenceTargets = new List<StageObject>(Singleton<StageManager>.I.GetAliveDefenceTargetObject());
		foreach (StageObject defenceTarget in defenceTargets)
		{
			if (!(null == defenceTarget))
			{
				Singleton<StageManager>.I.DestroyObject(defenceTarget);
			}
		}
		foreach (Character chara in Singleton<CharacterManager>.I.GetPlayers())
		{
			Player player = chara as Player;
			if (null != player)
			{
				player.ClearPuppet();
				player.RemoveAllMentalUpsage();
				player.RemoveShieldLevelBuff();
			}
			// Controllers are only destroyed in solo play. Co-op players keep theirs so they can
			// still move during the appeal time; their controllers go away in the StopMatch
			// callback.
			if (!isCoop && chara.controller != null)
			{
				UnityEngine.Object.Destroy(chara.controller);
				chara.controller = null;
			}
			CharacterStatus[] statuses = chara.GetComponents<CharacterStatus>();
			foreach (CharacterStatus status in statuses)
			{
				UnityEngine.Object.Destroy(status);
			}
			if (!chara.IsDead())
			{
				chara.Idle(false);
			}
		}
		List<Character> enemies = Singleton<CharacterManager>.I.GetEnemies();
		if (enemies != null)
		{
			foreach (Character enemy in enemies)
			{
				UnityEngine.Object.Destroy(enemy.gameObject);
			}
		}
		Singleton<InGameManager>.I.InGameUI.pauseButton.SetActive(false);
		if (Singleton<GlobalDataManager>.I.m_Config.IsFriendIconLeft)
		{
			Singleton<InGameManager>.I.InGameUI.leftTopAnchor.gameObject.SetActive(false);
		}
		else
		{
			Singleton<InGameManager>.I.InGameUI.rightTopAnchor.gameObject.SetActive(false);
		}
		Singleton<InGameManager>.I.InGameUI.gameObject.SetActive(isCoop);
		if (Singleton<InGameManager>.I.InGameUI.PauseMenu != null)
		{
			if (Singleton<InGameManager>.I.InGameUI.PauseMenu.Option != null)
			{
				Singleton<InGameManager>.I.InGameUI.PauseMenu.Option.Close();
			}
			Singleton<InGameManager>.I.InGameUI.PauseMenu.OnClickClose();
		}
		Singleton<UIManager>.I.CommonUI.CloseDialog(Dialog.Result.No);
		// The character that will pose is normally the local player. For a quest with eventCode 1
		// that has a helper, the helper poses.
		appearlChara = Singleton<CharacterManager>.I.myChara;
		if (Singleton<GlobalDataManager>.I.m_CurrentQuest.eventCode == 1 && Singleton<CharacterManager>.I.helper != null)
		{
			appearlChara = Singleton<CharacterManager>.I.helper;
		}
		// Simple clears, clears with no character to pose, and variety 1 hide the non-posing
		// characters and fade out for 1 second. Update then idles in the FadeOut step until
		// OnCompleteFadeOut moves on to the result state.
		if (IsSimple || appearlChara == null || compMissionVariety == 1)
		{
			InvisibleOtherChara();
			Singleton<TransitionManager>.I.FadeOut(0f, 1f, null, OnCompleteFadeOut);
			step = Step.FadeOut;
		}
		else
		{
			// Varieties 2 and 3 show the Finish logo, 4 shows Victory with the tower sound, and
			// any other value plays the normal victory jingle.
			switch (compMissionVariety)
			{
			case 2:
			case 3:
				Singleton<SoundManager>.I.Play(SoundManager.SE.tower_finish, false, 0f);
				Singleton<InGameManager>.I.SetupLogo(InGameManager.LogoType.Finish);
				break;
			case 4:
				Singleton<SoundManager>.I.Play(SoundManager.SE.tower_complete, false, 0f);
				Singleton<InGameManager>.I.SetupLogo(InGameManager.LogoType.Victory);
				break;
			default:
				Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Victory, false);
				Singleton<InGameManager>.I.SetupLogo(InGameManager.LogoType.Victory);
				break;
			}
			if (isCoop)
			{
				Singleton<CoopManager>.I.CloseCoopDialogs();
				Singleton<CoopManager>.I.ShowAppealTimeMessage();
				Singleton<CoopManager>.I.GetLocalClientInfo().status = CoopManager.ClientStatus.CLEAR;
				// The In step waits on this flag, so the win pose cannot start before the co-op
				// match has been stopped.
				isCoopDisconnectComplete = false;
				step = Step.Appeal;
				// A co-op-specific clear track is used when one is named; otherwise a fallback BGM
				// plays during the appeal.
				if (Singleton<CoopManager>.IsValid() && !string.IsNullOrEmpty(Singleton<CoopManager>.I.bgmNameClear))
				{
					Singleton<SoundManager>.I.Play((SoundManager.BGM)System.Enum.Parse(typeof(SoundManager.BGM), Singleton<CoopManager>.I.bgmNameClear), true, (System.Action)null, false);
				}
				else
				{
					Singleton<SoundManager>.I.Play(SoundManager.BGM.Song, true, (System.Action)null, false);
				}
			}
			else
			{
				step = Step.In;
			}
		}
		IsEndWinMotion = false;
		foreach (DropItem dropItem in base.owner.dropItems)
		{
			dropItem.ItemGet();
		}
		base.owner.dropItems.Clear();
		timer = 0f;
	}

	/// <summary>
	/// Only a co-op guest that is not IsGTSingle2p calls this. A null or empty id list leaves the
	/// existing result untouched.
	/// </summary>
	private void SetInGameResult()
	{
		if (destroyEnemyIds != null && destroyEnemyIds.Length > 0)
		{
			Singleton<InGameManager>.I.result.destroyEnemyIds = Util.IntArrayToXorIntList(destroyEnemyIds);
		}
	}

	/// <summary>
	/// Hides the helper and the local character unless it is the one posing. Called before a direct
	/// fade and again when the win pose starts.
	/// </summary>
	private void InvisibleOtherChara()
	{
		if (Singleton<CharacterManager>.I.helper != null && Singleton<CharacterManager>.I.helper != appearlChara)
		{
			Singleton<CharacterManager>.I.helper.gameObject.SetActive(false);
		}
		if (Singleton<CharacterManager>.I.myChara != null && Singleton<CharacterManager>.I.myChara != appearlChara)
		{
			Singleton<CharacterManager>.I.myChara.gameObject.SetActive(false);
		}
	}

	public override IState Update()
	{
		switch (step)
		{
		case Step.Appeal:
			timer += Singleton<TimeManager>.I.DeltaTime3D;
			Singleton<InGameManager>.I.DrawRemainingTime(timer, APPEAL_TIME_LENGTH);
			// Once the victory logo has finished, break and defence targets are removed on every
			// frame of the appeal. This catches any target that shows up after Start already
			// cleared them.
			if (!Singleton<InGameManager>.I.IsPlayingLogo())
			{
				List<StageObject> stageObjects = new List<StageObject>(Singleton<StageManager>.I.stageObjects);
				foreach (StageObject stageObject in stageObjects)
				{
					PlacementObject placementObject = stageObject as PlacementObject;
					if (!(null == placementObject) && (placementObject.IsBreakTarget || placementObject.IsDefenceTarget))
					{
						Singleton<StageManager>.I.DestroyObject(placementObject);
					}
				}
			}
			// When the 10 seconds have passed, the step moves to In at once, but In still waits
			// for the StopMatch callback. That callback hides the co-op UI, strips friends'
			// controllers and idles them.
			if (APPEAL_TIME_LENGTH < timer)
			{
				Singleton<SoundManager>.I.StopBGM(0f);
				step = Step.In;
				Singleton<CoopManager>.I.StopMatch(delegate
				{
					Singleton<InGameManager>.I.virtualStick.gameObject.SetActive(false);
					Singleton<InGameManager>.I.InGameUI.gameObject.SetActive(false);
					foreach (Character friend in Singleton<CharacterManager>.I.GetFriends(null))
					{
						friend.SetActiveUIName(false);
						if (friend.controller != null)
						{
							UnityEngine.Object.Destroy(friend.controller);
							friend.controller = null;
						}
						if (!friend.IsDead())
						{
							friend.Idle(false);
						}
					}
					isCoopDisconnectComplete = true;
				});
			}
			break;
		case Step.In:
			// This needs both the logo to have finished and the co-op disconnect to be done; in
			// solo play the second condition is always true.
			if (!Singleton<InGameManager>.I.IsPlayingLogo() && isCoopDisconnectComplete)
			{
				List<StageObject> stageObjects2 = new List<StageObject>(Singleton<StageManager>.I.stageObjects);
				foreach (StageObject stageObject2 in stageObjects2)
				{
					PlacementObject placementObject2 = stageObject2 as PlacementObject;
					if (!(null == placementObject2) && (placementObject2.IsBreakTarget || placementObject2.IsDefenceTarget))
					{
						Singleton<StageManager>.I.DestroyObject(placementObject2);
					}
				}
				// The tower-attack finish endings (2 and 3) end here with a fade and no win pose.
				if (compMissionVariety == 2 || compMissionVariety == 3)
				{
					EndFade();
					break;
				}
				timer = 0f;
				step = Step.WinMotion;
				int rayCount = 16;
				float angleStep = 360f / (float)rayCount;
				float maxDistance = 0f;
				float angle = 0f;
				float bestAngle = 0f;
				for (int i = 0; i < rayCount; i++)
				{
					// The rays search out from the character's facing in alternating directions,
					// 22.5 × 2 = 45 degrees apart. For example, i = 2 gives +45, i = 3 gives −45
					// and i = 4 gives +90, and the pattern goes on out to ±315.
					angle = angleStep * 2f * (float)(i / 2) * (float)((i % 2 != 0) ? (-1) : 1);
					Vector3 origin = appearlChara.transform.position + Vector3.up * 0.5f;
					Vector3 direction = Quaternion.Euler(0f, angle, 0f) * (appearlChara.transform.rotation * Vector3.forward);
					Ray ray = new Ray(origin, direction);
					RaycastHit hitInfo = default(RaycastHit);
					int layerMask = 1 << LayerMask.NameToLayer("Stage");
					layerMask |= 1 << (LayerMask.NameToLayer("StageObject") & 0x1F);
					layerMask |= 1 << (LayerMask.NameToLayer("BreakableStageObject") & 0x1F);
					float rayLength = 100f;
					// A ray that hits stage geometry within 100 units counts by its hit distance,
					// and the longest one is kept. The first ray that hits nothing is taken at
					// once and ends the search.
					if (Physics.Raycast(ray, out hitInfo, rayLength, layerMask))
					{
						if (maxDistance < hitInfo.distance)
						{
							maxDistance = hitInfo.distance;
							bestAngle = angle;
						}
					}
					else
					{
						maxDistance = rayLength;
						bestAngle = angle;
						break;
					}
				}
				Transform transform = appearlChara.transform;
				float pitch = 0f;
				Quaternion rotation = appearlChara.transform.rotation;
				Vector3 eulerAngles = rotation.eulerAngles;
				// The character turns by the best angle relative to its current yaw, with pitch
				// and roll set to zero. TargetRotate is set as well, so the character does not
				// rotate back.
				Quaternion targetRotation = Quaternion.Euler(pitch, eulerAngles.y + bestAngle, 0f);
				appearlChara.TargetRotate = targetRotation;
				transform.rotation = targetRotation;
				// A player who is dead with 0 HP is given 1 HP and idled so that the win motion
				// can play.
				if (appearlChara.IsDead() && appearlChara.Hp == 0)
				{
					appearlChara.Hp = 1;
					appearlChara.Idle(false);
				}
				appearlChara.PlayMotionWin();
				InvisibleOtherChara();
				// The weapon type is zero-padded to four digits; for example, type 3 loads
				// CameraAnime/anm_00030001_cam. If no such resource exists, no camera animation
				// plays.
				string path = "CameraAnime/anm_" + ((int)appearlChara.EquipWeapon.type).ToString("0000") + "0001_cam";
				UnityEngine.Object original = Resources.Load(path);
				if (original != null)
				{
					cameraAnimePlayer = Singleton<CameraManager>.I.root3D.gameObject.AddComponent<CameraAnimePlayer>();
					GameObject cameraAnimeObject = (GameObject)UnityEngine.Object.Instantiate(original);
					cameraAnimeObject.transform.parent = appearlChara.myTransform;
					// Auto-destroy is off, so this component lives until OnExit destroys it.
					cameraAnimePlayer.IsAutoDestroy = false;
					cameraAnimePlayer.Play(cameraAnimeObject);
				}
				Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Missioncomplete, false);
				DropItem[] dropItems = Singleton<StageManager>.I.gameObject.GetComponentsInChildren<DropItem>();
				foreach (DropItem dropItem in dropItems)
				{
					dropItem.gameObject.SetActive(false);
				}
				Singleton<InGameManager>.I.CleanupLogo();
			}
			break;
		case Step.WinMotion:
			// The pose lasts until IsEndWinMotion is set from outside or 4 seconds pass. A tap
			// during the pose skips straight to the fade.
			if (timer > 4f || IsEndWinMotion)
			{
				Singleton<InGameManager>.I.SetupLogo(InGameManager.LogoType.MissionComplete);
				appearlChara.PlayVoice(SoundManager.VoiceType.Win);
				step = Step.CompleteLogo;
			}
			else if (Input.GetMouseButtonDown(0))
			{
				EndFade();
			}
			timer += Singleton<TimeManager>.I.DeltaTime3D;
			break;
		case Step.CompleteLogo:
			timer += Singleton<TimeManager>.I.DeltaTime3D;
			// The timer is not reset after WinMotion, so 7 counts from the start of the pose. The
			// logo must also have finished, unless the player taps.
			if ((timer > 7f && !Singleton<InGameManager>.I.IsPlayingLogo()) || Input.GetMouseButtonDown(0))
			{
				Singleton<SoundManager>.I.Play(SoundManager.BGM.Title, true, (System.Action)null, false);
				EndFade();
			}
			break;
		case Step.FadeOut:
			break;
		}
		return this;
	}

	/// <summary>
	/// Hides the in-game UI, if present, and starts a 1-second fade. Setting step to FadeOut first
	/// makes Update do nothing while the fade runs.
	/// </summary>
	private void EndFade()
	{
		step = Step.FadeOut;
		UI_InGame componentInChildren = Singleton<UIManager>.I.gameObject.GetComponentInChildren<UI_InGame>();
		if (componentInChildren != null)
		{
			componentInChildren.gameObject.SetActive(false);
		}
		Singleton<TransitionManager>.I.FadeOut(0f, 1f, null, OnCompleteFadeOut);
	}

	/// <summary>
	/// Runs when the fade ends, from Start or EndFade. It saves crusade stats when needed, removes
	/// all characters, and enters the result state.
	/// </summary>
	public void OnCompleteFadeOut()
	{
		if (Singleton<InGameManager>.I.IsCrusade)
		{
			Singleton<InGameManager>.I.saveCrusadeStats();
		}
		Singleton<CharacterManager>.I.CleanupAllCharacter();
		base.owner.StateContext.SetState(new StageManagerStateResult(base.owner), true);
	}

	/// <summary>
	/// Destroys the camera animation component, which never removes itself, then clears the logo
	/// and the stage.
	/// </summary>
	public override void OnExit(IState next)
	{
		if (cameraAnimePlayer != null)
		{
			UnityEngine.Object.Destroy(cameraAnimePlayer);
		}
		Singleton<InGameManager>.I.CleanupLogo();
		Singleton<StageManager>.I.Cleanup(true);
	}

	/// <summary>
	/// Input stays enabled only in co-op, which lets players move during the appeal time.
	/// </summary>
	public override bool IsInputEnable()
	{
		bool isCoop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
		return isCoop;
	}
}
