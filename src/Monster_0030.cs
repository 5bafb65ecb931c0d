/*
 * Runs a monster with three modes applied in OnPreModeChange: mode 1 starts charging after a
 * thunder hit, mode 11 enters funnel mode, and mode 10 leaves it by destroying the funnels.
 * LaunchFunnel fires each funnel as a bullet and keeps it in one of three slots. While in funnel
 * mode, Update sends idle funnels moving again, makes ready ones fire a timed volley through the
 * FunnelBeam coroutine, and requests mode 10 once every slot is empty. Charge, funnel-mode and
 * action-count state is mirrored into AI parameters. In coop play, local funnel moves, shots and
 * deletions are broadcast, and HandleCoopEvent replays received ones with syncing off so they are
 * not sent back.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

public class Monster_0030 : LowMonster
{
	/// モード.
	private int mode;
	// AIController
	private EnemyAIController aiController;

	/// <summary>
	/// Source of the named AI parameters below; bound in Start, or later in Update if no AI
	/// controller was available then.
	/// </summary>
	private AIRuntimeController aiRuntimeController;

	/// <summary>
	/// Charge effect started in mode 1; kept so Death can destroy it, and the null check means
	/// repeated mode 1 changes play it only once.
	/// </summary>
	private EffectController chargeEf;

	/// <summary>
	/// AI parameter named "IsCharging" that mirrors isCharging; every write checks it for null
	/// because the lookup may return nothing.
	/// </summary>
	private AISystem.BoolParameter isChargingParameter;

	private AISystem.BoolParameter isFunnelModeParameter;

	/// <summary>
	/// Set true on entering mode 1; while it is true, thunder damage no longer requests mode 1.
	/// </summary>
	private bool isCharging;

	/// <summary>
	/// True only after mode 11; it drives Update's funnel handling and the choice of motion
	/// indices.
	/// </summary>
	private bool isFunnelMode;

	private AISystem.IntParameter actionCountParameter;

	/// <summary>
	/// Finished actions since the last mode change.
	/// </summary>
	private int actionCount;

	/// <summary>
	/// Move time from the latest LaunchFunnel(object[]) call; Update reuses it to send idle funnels
	/// moving again.
	/// </summary>
	private float funnelMoveTime;

	/// <summary>
	/// The "Root" transform, used as the muzzle for funnel launches.
	/// </summary>
	private Transform shotTransform;

	/// <summary>
	/// Effect played at "Root" when charging begins.
	/// </summary>
	private int effectId = 1351;

	/// ファンネル数
	private FunnelController[] Funnels = new FunnelController[3];

	/// <summary>
	/// Mode 11 action names indexed by MonsterDiff, with the first entry used when MonsterDiff is
	/// past the end.
	/// </summary>
	private string[] FunnelActionName = new string[] { "act_10029102", "act_10029104", "act_10029105" };

	/// <summary>
	/// Attack table ids picked by MonsterDiff the same way; they supply hit data for funnel
	/// launches and funnel shots.
	/// </summary>
	private int[] FunnelActionId = new int[] { 10029002, 10029004, 10029005 };

	protected override void Awake()
	{
		base.Awake();
	}

	protected override void Start()
	{
		// After base setup, each AI parameter is looked up by name and seeded from the fields,
		// with funnel mode forced off.
		base.Start();
		this.aiController = this.controller as EnemyAIController;
		if (null != this.aiController && null != this.aiController.aiRuntimeController)
		{
			this.aiRuntimeController = this.aiController.aiRuntimeController;
			this.isChargingParameter = (AISystem.BoolParameter)this.aiRuntimeController.controller.GetParameter("IsCharging");
			if (null != this.isChargingParameter)
			{
				this.isChargingParameter.Value = this.isCharging;
			}
			this.isFunnelModeParameter = (AISystem.BoolParameter)this.aiRuntimeController.controller.GetParameter("IsFunnelMode");
			if (null != this.isFunnelModeParameter)
			{
				this.isFunnelModeParameter.Value = false;
			}
			this.actionCountParameter = (AISystem.IntParameter)this.aiRuntimeController.controller.GetParameter("ActionCount");
			if (null != this.actionCountParameter)
			{
				this.actionCountParameter.Value = this.actionCount;
			}
		}
		// Must be found before the first LaunchFunnel call, which shoots from this transform.
		this.shotTransform = this.SearchTransform("Root");
	}

	protected override void Update()
	{
		base.Update();
		// Binds the AI parameters here when Start found no AI controller; after a successful bind
		// the monster is returned to idle, and funnel handling starts from the next frame.
		if (null == this.aiController)
		{
			this.aiController = this.controller as EnemyAIController;
			if (null != this.aiController && null != this.aiController.aiRuntimeController && null == this.aiRuntimeController)
			{
				this.aiRuntimeController = this.aiController.aiRuntimeController;
				this.isChargingParameter = (AISystem.BoolParameter)this.aiRuntimeController.controller.GetParameter("IsCharging");
				if (null != this.isChargingParameter)
				{
					this.isChargingParameter.Value = this.isCharging;
				}
				this.isFunnelModeParameter = (AISystem.BoolParameter)this.aiRuntimeController.controller.GetParameter("IsFunnelMode");
				if (null != this.isFunnelModeParameter)
				{
					this.isFunnelModeParameter.Value = false;
				}
				this.actionCountParameter = (AISystem.IntParameter)this.aiRuntimeController.controller.GetParameter("ActionCount");
				if (null != this.actionCountParameter)
				{
					this.actionCountParameter.Value = this.actionCount;
				}
				this.Idle(false);
			}
		}
		else if (null != this.aiController)
		{
			if (this.isFunnelMode)
			{
				// An empty count means every funnel is gone, so mode 10 is requested; ModeChange
				// ignores this once the mode is already 10.
				if (this.CheckFunnels() == 0)
				{
					this.ModeChange(10);
				}
				else
				{
					for (int i = 0; i < this.Funnels.Length; i++)
					{
						if (null != this.Funnels[i])
						{
							// Idle funnels move again with the move time kept from the last
							// launch.
							if (this.Funnels[i].FunnelStep == FunnelController.Step.Idle)
							{
								this.MoveFunnnel(i, this.funnelMoveTime, true);
							}
							else if (this.Funnels[i].FunnelStep == FunnelController.Step.ReadyToShoot)
							{
								// Ready funnels fire 4 shots with hit index 0, bullet type 77 and
								// speed 20, spaced 0.25 s apart.
								this.ShootFunnel(i, 0, 77, 20f, 4, 0.25f, true);
							}
						}
					}
				}
			}
		}
	}
	/// <summary>
	/// The Type byte selects move (0), shoot (1) or delete (2), and each call passes isSync false
	/// so the action is not broadcast again. Every funnel packet is reported as handled, even with
	/// an unknown Type; other packets go to the base class.
	/// </summary>
	public override bool HandleCoopEvent(Coop_Model_Base model)
	{
		switch (model.packet_type)
		{
		case PACKET_TYPE.FUNNEL_BULLET_ACTION:
			Coop_Model_FunnelBulletAction coop_Model_FunnelBulletAction = (Coop_Model_FunnelBulletAction)model;
			switch (coop_Model_FunnelBulletAction.Type)
			{
			case 0:
				this.MoveFunnnel((int)coop_Model_FunnelBulletAction.No, coop_Model_FunnelBulletAction.MoveTime, false);
				break;
			case 1:
				this.ShootFunnel((int)coop_Model_FunnelBulletAction.No, coop_Model_FunnelBulletAction.HitId, coop_Model_FunnelBulletAction.BulletType, coop_Model_FunnelBulletAction.BulletSpeed, coop_Model_FunnelBulletAction.bulletNum, coop_Model_FunnelBulletAction.BulletShootSpan, false);
				break;
			case 2:
				this.DeleteFunnnel((int)coop_Model_FunnelBulletAction.No, false);
				break;
			}
			return true;
		}
		return base.HandleCoopEvent(model);
	}
    /// <summary>
    /// ファンネルを移動させるフラグを立てる
    /// </summary>
    /// <param name="no">ファンネル番号</param>
    /// <param name="moveTime">移動時間</param>
    /// <param name="isSync">同期を取るか</param>
    public void MoveFunnnel(int no, float moveTime, bool isSync = true)
    {
        // Out-of-range indexes and empty slots do nothing, so a packet that names a destroyed
        // funnel is ignored.
        if (no < 0 || this.Funnels.Length <= no || null == this.Funnels[no])
        {
            return;
        }

        this.Funnels[no].SetFunnelProp(no, moveTime);

        // Only a local call with isSync true in a coop game sends the move to peers.
        if (Singleton<CoopManager>.I.IsCoop)
        {
            if (isSync)
            {
                //集中処理の時送る
                var sendData = new Coop_Model_FunnelBulletAction();
                sendData.Type = (byte)Monster_0029.ACTION_TYPE.MOVE;
                sendData.No = (byte)no;
                sendData.MoveTime = moveTime;
                sendData.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);
                Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_FunnelBulletAction>(sendData);
            }
        }
    }
    /// <summary>
    /// ファンネルが攻撃のフラグを立てる
    /// </summary>
    /// <param name="no"></param>
    /// <param name="hitId"></param>
    /// <param name="type"></param>
    /// <param name="speed"></param>
    /// <param name="bulletNum"></param>
    /// <param name="shootSpan"></param>
    /// <param name="isSync"></param>
    public void ShootFunnel(int no, int hitId, int type, float speed, int bulletNum, float shootSpan, bool isSync = true)
    {
        // Uses the same slot guard as MoveFunnnel; the volley runs as a coroutine on this monster,
        // not on the funnel.
        if (no < 0 || this.Funnels.Length <= no || null == this.Funnels[no])
        {
            return;
        }

        StartCoroutine(this.FunnelBeam(hitId, type, speed, no, bulletNum, shootSpan));

        // Setting the step to Shoot keeps Update from starting another volley while the funnel
        // stays in that step.
        this.Funnels[no].FunnelStep = FunnelController.Step.Shoot;

        // Every volley parameter is sent so that peers fire the same shots.
        if (Singleton<CoopManager>.I.IsCoop)
        {
            if(isSync)
            {
                var sendData = new Coop_Model_FunnelBulletAction();
                sendData.Type = (byte)Monster_0029.ACTION_TYPE.BULLET;
                sendData.No = (byte)no;
                sendData.HitId = hitId;
                sendData.BulletType = type;
                sendData.BulletSpeed = speed;
                sendData.bulletNum = bulletNum;
                sendData.BulletShootSpan = shootSpan;
                sendData.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);
                Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_FunnelBulletAction>(sendData);
            }
        }
    }

    /// <summary>
    /// After base death handling, destroys every funnel and the charge effect so that neither
    /// outlives the monster.
    /// </summary>
    public override void Death(int skillId, StageObject attacker)
	{
		base.Death(skillId, attacker);
		this.DeleteFunnel();
		if (null != this.chargeEf)
		{
			Singleton<EffectManager>.I.Destroy(this.chargeEf, true);
			this.chargeEf = null;
		}
	}

	/// <summary>
	/// Status data is ignored entirely while in mode 11.
	/// </summary>
	public override void Status(StatusData status)
	{
		if (this.mode == 11)
		{
			return;
		}
		base.Status(status);
	}

	/// <summary>
	/// A thunder hit while not charging requests mode 1 before the base class applies the damage.
	/// </summary>
	public override int Damage(DamageData damage)
	{
		if (damage.Element == Refer.ElementType.Thunder && !this.isCharging)
		{
			this.ModeChange(1);
		}
		return base.Damage(damage);
	}

	/// <summary>
	/// Nothing happens while a mode change is already running or when modeParam equals the current
	/// mode. Mode 10 uses a fixed action name, mode 11 picks one by MonsterDiff, and other modes
	/// pass an empty name. For example, MonsterDiff 1 gives "act_10029104" and MonsterDiff 3 falls
	/// back to "act_10029102".
	/// </summary>
	public void ModeChange(int modeParam)
	{
		MonsterStateModeChange monsterStateModeChange = this.StateContext.CurrentState as MonsterStateModeChange;
		if (monsterStateModeChange != null)
		{
			return;
		}
		string empty = string.Empty;
		if (modeParam == 10)
		{
			empty = "act_10029006";
		}
		else if (modeParam == 11)
		{
			if (this.FunnelActionName.Length <= this.MonsterDiff)
			{
				empty = this.FunnelActionName[0];
			}
			else
			{
				empty = this.FunnelActionName[this.MonsterDiff];
			}
		}
		if (this.mode != modeParam)
		{
			monsterStateModeChange = new MonsterStateModeChange(this);
			monsterStateModeChange.Setup(modeParam, empty, 0f);
			this.StateContext.SetState(monsterStateModeChange, true);
		}
	}

	/// モードチェンジ前.
	public override void OnPreModeChange(int id)
	{
		// Mode 10 destroys the funnels and leaves funnel mode, 11 enters funnel mode, and 1 also
		// destroys the funnels and starts charging with its effect. Every id, including ones with
		// no case, records the mode and resets the action count to 0.
		this.mode = id;
		switch (id)
		{
		case 10:
			this.DeleteFunnel();
			this.isFunnelMode = false;
			if (null != this.isFunnelModeParameter)
			{
				this.isFunnelModeParameter.Value = this.isFunnelMode;
			}
			break;
		case 11:
			this.isFunnelMode = true;
			if (null != this.isFunnelModeParameter)
			{
				this.isFunnelModeParameter.Value = this.isFunnelMode;
			}
			break;
		default:
			if (id == 1)
			{
				this.DeleteFunnel();
				this.isFunnelMode = false;
				if (null != this.isFunnelModeParameter)
				{
					this.isFunnelModeParameter.Value = this.isFunnelMode;
				}
				this.isCharging = true;
				if (null == this.chargeEf)
				{
					this.chargeEf = this.PlayEffect(this.effectId, "Root", Vector3.zero);
				}
				if (null != this.isChargingParameter)
				{
					this.isChargingParameter.Value = this.isCharging;
				}
			}
			break;
		}
		this.actionCount = 0;
		if (null != this.actionCountParameter)
		{
			this.actionCountParameter.Value = this.actionCount;
		}
	}

	protected BulletController LaunchFunnel(object[] args)
	{
		// The five boxed arguments are read as hitId, type, speed, funnelId and moveTime, and each
		// unboxing cast requires exactly that type. moveTime is also stored in funnelMoveTime for
		// Update.
		return this.LaunchFunnel((int)args[0], (int)args[1], (float)args[2], (int)args[3], this.funnelMoveTime = (float)args[4]);
	}

	public BulletController LaunchFunnel(int hitId, int type, float speed, int funnelId, float moveTime)
	{
		// The MonsterDiff attack is loaded only when currentAttack is null; an attack that is
		// already set is kept, and its hit data is used.
		int id = this.FunnelActionId[0];
		if (this.FunnelActionId.Length > this.MonsterDiff)
		{
			id = this.FunnelActionId[this.MonsterDiff];
		}
		if (null == this.currentAttack)
		{
			this.currentAttack = AttackTable.Datas[id];
		}
		// The bullet carries the running action state's skill id, or -1 when the current state is
		// not an action.
		int skillId = -1;
		if (this.StateContext != null && this.StateContext.CurrentState != null)
		{
			CharacterStateAction characterStateAction = this.StateContext.CurrentState as CharacterStateAction;
			if (characterStateAction != null)
			{
				skillId = characterStateAction.SkillId;
			}
		}
		// The launch rotation is reset to 270 degrees about X before each shot, so every funnel
		// leaves with the same rotation.
		this.shotTransform.rotation = Quaternion.Euler(new Vector3(270f, 0f, 0f));
		BulletController bulletController = this.Shoot(this.currentAttack.hitDatas[hitId], type, speed, this.shotTransform.position, this.shotTransform.rotation, this.AttackValue, this.Hit, this.shotTransform, false);
		bulletController.attackCollision.skillId = skillId;
		// Launching slot 2, the last of the three, returns the monster to idle.
		if (2 <= funnelId)
		{
			this.Idle(false);
		}
		// The shot must be a FunnelController. It gets its slot and move time, and it reports hits
		// to OnHitFunnel. Only ids 0 to 2 are stored, so any other id leaves a funnel that is not
		// tracked.
		FunnelController funnelController = bulletController as FunnelController;
		funnelController.SetFunnelProp(funnelId, moveTime);
		funnelController.SetHitCallback(new System.Action<int>(this.OnHitFunnel));
		if (0 <= funnelId && funnelId < this.Funnels.Length)
		{
			this.Funnels[funnelId] = funnelController;
		}
		return bulletController;
	}

	/// <summary>
	/// Only the original or standalone instance deletes a hit funnel and broadcasts it; other peers
	/// wait for the delete packet.
	/// </summary>
	private void OnHitFunnel(int id)
    {
        if (!this.IsOriginal && !this.IsStandalone)
        {
            return;
        }

        this.DeleteFunnnel(id, true);
    }

    /// <summary>
    /// Counts slots whose reference compares unequal to null.
    /// </summary>
    private int CheckFunnels()
	{
		int funnelCount = 0;
		for (int i = 0; i < this.Funnels.Length; i++)
		{
			if (null != this.Funnels[i])
			{
				funnelCount++;
			}
		}
		return funnelCount;
	}

	/// <summary>
	/// One second after starting, shoots bulletNum bullets from the funnel's position and rotation,
	/// waiting shotSpan between shots. With Update's values of 4 shots and 0.25 s, shots leave at
	/// 1.0, 1.25, 1.5 and 1.75 s. The loop stops early when the slot empties or when hitId falls
	/// outside the attack's hit data.
	/// </summary>
	public IEnumerator FunnelBeam(int hitId, int type, float speed, int funnelId, int bulletNum, float shotSpan)
	{
		yield return new WaitForSeconds(1f);
		int actionId = this.FunnelActionId[0];
		if (this.FunnelActionId.Length > this.MonsterDiff)
		{
			actionId = this.FunnelActionId[this.MonsterDiff];
		}
		for (int i = 0; i < bulletNum; i++)
		{
			// Checked at each shot, so a currentAttack that was cleared during a wait is replaced
			// by the MonsterDiff attack.
			if (null == this.currentAttack)
			{
				this.currentAttack = AttackTable.Datas[actionId];
			}
			if (null == this.Funnels[funnelId])
			{
				break;
			}
			if (null == this.currentAttack || hitId < 0 || this.currentAttack.hitDatas.Count() <= hitId)
			{
				break;
			}
			int skillId = -1;
			if (this.StateContext != null && this.StateContext.CurrentState != null)
			{
				CharacterStateAction actState = this.StateContext.CurrentState as CharacterStateAction;
				if (actState != null)
				{
					skillId = actState.SkillId;
				}
			}
			BulletController bc = this.Shoot(this.currentAttack.hitDatas[hitId], type, speed, this.Funnels[funnelId].transform.position, this.Funnels[funnelId].transform.rotation, this.AttackValue, this.Hit, this.Funnels[funnelId].transform, false);
			bc.attackCollision.skillId = skillId;
			yield return new WaitForSeconds(shotSpan);
		}
		yield break;
	}

    /// <summary>
    /// ファンネル消滅
    /// </summary>
    /// <param name="id"></param>
    /// <param name="isSync">同期を取るか</param>
	protected void DeleteFunnnel(int id, bool isSync = true)
	{
        // Only the range is checked; an empty slot still sends the delete broadcast in coop.
        if (id < 0 || this.Funnels.Length <= id)
        {
            return;
        }

        if (null != this.Funnels[id])
        {
            // The slot is not cleared here, so CheckFunnels treats it as empty only once its
            // reference compares equal to null.
            this.Funnels[id].DestroyMySelf();
        }

        if (Singleton<CoopManager>.I.IsCoop)
        {
            if (isSync)
            {
                //集中処理の時送る
                var sendData = new Coop_Model_FunnelBulletAction();
                sendData.Type = (byte)Monster_0029.ACTION_TYPE.DELETE;
                sendData.No = (byte)id;
                sendData.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);
                Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_FunnelBulletAction>(sendData);
            }
        }
    }

    /// <summary>
    /// Destroys all funnels locally and sends no coop message; called from Death and from modes 10
    /// and 1.
    /// </summary>
    protected void DeleteFunnel()
	{
		for (int i = 0; i < this.Funnels.Length; i++)
		{
			if (null != this.Funnels[i])
			{
				this.Funnels[i].DestroyMySelf();
			}
		}
	}

	/// <summary>
	/// An action counts only when skill data is given; OnPreModeChange resets the count.
	/// </summary>
	public override void OnActionEnd(ActionSkillTable.Data skill)
	{
		base.OnActionEnd(skill);
		if (skill != null)
		{
			this.actionCount++;
			if (null != this.actionCountParameter)
			{
				this.actionCountParameter.Value = this.actionCount;
			}
		}
	}

	/// <summary>
	/// Funnel mode uses a motion index 30 higher, so idle index 0 becomes 30.
	/// </summary>
	public override void PlayMotionIdle()
	{
		this.currentAnimationName = this.GetMotionName((!this.isFunnelMode) ? 0 : 30);
		Motion.CrossFade(this.animation, this.currentAnimationName, -1f);
	}

	/// <summary>
	/// Uses index 2 or 32, played by a direct CrossFade on the animation instead of
	/// Motion.CrossFade.
	/// </summary>
	public override void PlayMotionDamage()
	{
		this.currentAnimationName = this.GetMotionName((!this.isFunnelMode) ? 2 : 32);
		this.animation.CrossFade(this.currentAnimationName);
	}

	/// <summary>
	/// Stun idle uses index 3 or 33.
	/// </summary>
	public override void PlayMotionIdleStun()
	{
		this.currentAnimationName = this.GetMotionName((!this.isFunnelMode) ? 3 : 33);
		Motion.CrossFade(this.animation, this.currentAnimationName, -1f);
	}
	/// <summary>
	/// Death uses index 4 or 34.
	/// </summary>
	public override void PlayMotionDie()
	{
		this.currentAnimationName = this.GetMotionName((!this.isFunnelMode) ? 4 : 34);
		Motion.CrossFade(this.animation, this.currentAnimationName, -1f);
	}
}
