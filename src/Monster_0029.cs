/*
 * Runs a monster with three modes set through OnPreModeChange: 10 is normal, 1 is charging
 * (entered when thunder damage lands while not charging), and 11 is funnel mode. Funnels are
 * bullets fired by LaunchFunnel and kept in the Funnels array by id. In funnel mode, Update polls
 * each funnel, sending idle ones moving and firing from ready ones through the FunnelBeam
 * coroutine, and it returns to normal mode once no funnel slot is filled. In co-op, each funnel
 * move, shot and deletion is broadcast as a Coop_Model_FunnelBulletAction with Type 0, 1 or 2.
 * HandleCoopEvent replays these locally with isSync false so they are not sent again. The fields
 * isCharging, isFunnelMode and actionCount are mirrored into the AI parameters of the same names.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using AISystem;
using UnityEngine;
using Message;

public class Monster_0029 : LowMonster
{
	/// <summary>
	/// ファンネルの同期パケットの種類.
	/// </summary>
	public enum ACTION_TYPE : byte
	{
		MOVE,
		BULLET,
		DELETE,
	}

	EnemyAIController aiController = null; // AIコントローラー
	AIRuntimeController aiRuntimeController = null; // AIランタイムコントローラー
	
	/// <summary>
	/// Id of the last mode applied by OnPreModeChange, starting at 0; Status effects are ignored
	/// while it is 11.
	/// </summary>
	int mode = 0;
	/// <summary>
	/// Effect played at the Root transform on entering charge mode; chargeEf holds it so it is
	/// started only once and destroyed on death.
	/// </summary>
	private int effectId = 1351;
	private EffectController chargeEf = null;

	private BoolParameter isChargingParameter = null;
	private BoolParameter isFunnelModeParameter = null;
	private bool isCharging = false;
	private bool isFunnelMode = false;
	
	private IntParameter actionCountParameter = null;
	private int actionCount = 0;
	/// <summary>
	/// Move time from the last LaunchFunnel call with an args array, reused by Update whenever a
	/// funnel goes back to idle.
	/// </summary>
	private float funnelMoveTime = 0.0f;
	
	private Transform shotTransform;

	/// <summary>
	/// One slot per funnel id; CheckFunnels counts the non-null slots to decide when funnel mode
	/// ends.
	/// </summary>
	private FunnelController[] Funnels = new FunnelController[3];
	/// <summary>
	/// Both tables are indexed by MonsterDiff, falling back to entry 0 when MonsterDiff is past the
	/// end.
	/// </summary>
	string[] FunnelActionName = new string[]{
			"act_10029102", "act_10029104", "act_10029105",
		  };

	int[] FunnelActionId = new int[]{
			10029002, 10029004, 10029005,
		  };

	protected override void Awake()
	{
		base.Awake();
	}
	
	protected override void Start()
	{
		base.Start();
		
		aiController = controller as EnemyAIController;
		if (null != aiController && null != aiController.aiRuntimeController)
		{
			aiRuntimeController = aiController.aiRuntimeController;

			// Each parameter is optional: a missing or differently typed one is left null and
			// every later write to it is skipped.
			isChargingParameter = aiRuntimeController.controller.GetParameter("IsCharging") as BoolParameter;			
			if( null != isChargingParameter ) {
				isChargingParameter.Value = isCharging;
			}
			
			isFunnelModeParameter = aiRuntimeController.controller.GetParameter("IsFunnelMode") as BoolParameter;			
			if( null != isFunnelModeParameter ) {
				isFunnelModeParameter.Value = false;
			}
			
			actionCountParameter = aiRuntimeController.controller.GetParameter("ActionCount") as IntParameter;
			if( null != actionCountParameter ) {
				actionCountParameter.Value = actionCount;
			}
		}
		
		shotTransform = SearchTransform("Root");
	}
	
	protected override void Update()
	{
		base.Update();
		
		// Late binding when no EnemyAIController was available at Start; once bound, the else
		// branch runs the per-frame funnel control.
		if ( null == aiController ) {
			aiController = controller as EnemyAIController;
			if ( null != aiController && null != aiController.aiRuntimeController && null == aiRuntimeController )
			{
				aiRuntimeController = aiController.aiRuntimeController;
				
				isChargingParameter = aiRuntimeController.controller.GetParameter("IsCharging") as BoolParameter;			
				if( null != isChargingParameter ) {
					isChargingParameter.Value = isCharging;
				}
				
				isFunnelModeParameter = aiRuntimeController.controller.GetParameter("IsFunnelMode") as BoolParameter;			
				if( null != isFunnelModeParameter ) {
					isFunnelModeParameter.Value = false;
				}
				
				actionCountParameter = aiRuntimeController.controller.GetParameter("ActionCount") as IntParameter;
				if( null != actionCountParameter ) {
					actionCountParameter.Value = actionCount;
				}
				
				Idle(false);
			}
		}
		else if( null != aiController && isFunnelMode == true )
		{
			int funnelCount = CheckFunnels();
			if( funnelCount == 0 ) {
				ModeChange( 10 );
			}
			else {
				for(int i = 0; i < Funnels.Length; i++) {
					if( null != Funnels[i] ) {
						// A funnel is moved when idle and fires when ready; ShootFunnel sets its
						// step to Shoot at once, so each ready state fires only one burst.
						if( Funnels[i].FunnelStep == FunnelController.Step.Idle ) {
							MoveFunnnel( i, funnelMoveTime );
						}
						else if( Funnels[i].FunnelStep == FunnelController.Step.ReadyToShoot ) {
							ShootFunnel( i, 0, 77, 20.0f, 4, 0.25f ); // ヒットタブIDと、弾の配置タイプ、弾のスピードを指定して発射
						}
					}				
				}
			}
		}
	}  

	/// <summary>
	/// Returns true for a funnel packet even when its Type is unknown; every other packet type goes
	/// to the base handler.
	/// </summary>
	public override bool HandleCoopEvent(Coop_Model_Base model)
	{
		Coop_Model_FunnelBulletAction recvModel;

		switch(model.packet_type) {
		case PACKET_TYPE.FUNNEL_BULLET_ACTION:
			recvModel = (Coop_Model_FunnelBulletAction)model;
			
			switch( recvModel.Type )
			{
			    case 0:
					MoveFunnnel( recvModel.No, recvModel.MoveTime, false );
					break;
			    case 1:
					ShootFunnel( recvModel.No, recvModel.HitId, recvModel.BulletType, recvModel.BulletSpeed, recvModel.bulletNum, recvModel.BulletShootSpan, false );
					break;
			    case 2:
					DeleteFunnnel( recvModel.No, false );
					break;
			}
		    break;				
		default:
			return base.HandleCoopEvent (model);
		}

		return true;
	}		

	//ファンネルを射出する
    public void MoveFunnnel(int no, float moveTime, bool isSync = true)
	{
		// Out-of-range or empty slots are ignored, both for local calls and for received packets.
		if( no < 0 || Funnels.Length <= no || null == Funnels[no] ) {
			return;
		}
		
		Funnels[no].SetFunnelProp( no, moveTime );
		
		if (CoopManager.I.IsCoop == true ) {
			if( isSync == true ) {
				Coop_Model_FunnelBulletAction CoopData = new Coop_Model_FunnelBulletAction();
				CoopData.Type = 0;
				CoopData.No = no;
				CoopData.MoveTime = moveTime;

				CoopData.dest_object_id = StageManager.I.GetStageObjectId(this);
				CoopManager.I.SendInGameEventPacketBroadcast<Coop_Model_FunnelBulletAction>( CoopData );
			}
		}
	}

    /// <summary>
    /// Starts the burst coroutine and marks the funnel as shooting; it broadcasts the same
    /// parameters only in co-op and only when isSync is set.
    /// </summary>
    public void ShootFunnel(int no, int hitId, int type, float speed, int bulletNum, float shootSpan, bool isSync = true )
	{
		if( no < 0 || Funnels.Length <= no || null == Funnels[no] ) {
			return;
		}
		
		StartCoroutine(FunnelBeam(hitId, type, speed, no, bulletNum, shootSpan) );
		Funnels[no].FunnelStep = FunnelController.Step.Shoot;
		
		// coopだったらコマンド送る
		if (CoopManager.I.IsCoop == true ) {
			if( isSync == true ) {
				Coop_Model_FunnelBulletAction CoopData = new Coop_Model_FunnelBulletAction();
				CoopData.Type = 1;
				CoopData.No = no;
				CoopData.HitId = hitId;
				CoopData.BulletType = type;
				CoopData.BulletSpeed = speed;
				CoopData.bulletNum = bulletNum;
				CoopData.BulletShootSpan = shootSpan;

				CoopData.dest_object_id = StageManager.I.GetStageObjectId(this);
				CoopManager.I.SendInGameEventPacketBroadcast<Coop_Model_FunnelBulletAction>( CoopData );
			}
		}
	}

	/// <summary>
	/// Runs the base death first, then destroys every funnel and the charge effect so none outlive
	/// the monster.
	/// </summary>
	public override void Death(int skillId, StageObject attacker)
	{
		base.Death( skillId, attacker );

		DeleteFunnel();

		if( null != chargeEf ) {
			EffectManager.I.Destroy(chargeEf, true);
			chargeEf = null;
		}
	}

    public override void Status( StatusData status)
    {
		if ( mode == 11 ) {
			return ;
		}

        base.Status( status );
    }

    public override int Damage( DamageData damage)
    {
		// Thunder while not charging requests charge mode, but the hit still deals its normal
		// damage.
		if ( damage.Element == Refer.ElementType.Thunder && isCharging == false ) {
			ModeChange( 1 );
		}

        return base.Damage(damage);
    }

	/// <summary>
	/// Ignored while a mode change is already playing, and no state is set when modeParam equals
	/// the current mode. Mode 10 uses its own motion, and mode 11 uses the difficulty's entry, so
	/// MonsterDiff 5 with three names falls back to index 0. Any other mode, such as 1, gets an
	/// empty motion name.
	/// </summary>
	public void ModeChange( int modeParam )
	{
		if (this.StateContext.CurrentState is MonsterStateModeChange) {
			return;
		}

		string motionName = string.Empty;
		if( modeParam == 10 ) {
			motionName = "act_10029006";
		}
		else if( modeParam == 11 ) {
			if( FunnelActionName.Length <= MonsterDiff ) {
				motionName = FunnelActionName[0];
			}
			else {
				motionName = FunnelActionName[MonsterDiff];
			}
		}
		
		if( mode != modeParam ) {
			MonsterStateModeChange State = new MonsterStateModeChange(this);
			State.Setup( modeParam, motionName, 0.0f );
			StateContext.SetState(State, true);
		}
	}
	
	/// <summary>
	/// Applies the mode chosen by ModeChange: charging and normal modes both destroy funnels and
	/// clear funnel mode, and charging also starts the charge effect. Every mode change resets
	/// actionCount to 0.
	/// </summary>
	public override void OnPreModeChange(int id)
	{
		mode = id;
		
		switch( id )
		{
		case 1: {
			
			// チャージモード
			DeleteFunnel();
			isFunnelMode = false;

			if( null != isFunnelModeParameter ) {
				isFunnelModeParameter.Value = isFunnelMode;
			}
			
			isCharging = true;
			if( null == chargeEf ) {
				chargeEf = PlayEffect( effectId, "Root", Vector3.zero ); 
			}
			
			if( null != isChargingParameter ) {
				isChargingParameter.Value = isCharging;
			}
		}
			break;
			
		case 10: {
			// 通常モード
			DeleteFunnel();
			isFunnelMode = false;

			if( null != isFunnelModeParameter ) {
				isFunnelModeParameter.Value = isFunnelMode;
			}
		}
			break;
			
		case 11: {
			// ファンネルモード
			isFunnelMode = true;

			if( null != isFunnelModeParameter ) {
				isFunnelModeParameter.Value = isFunnelMode;
			}
		}
			break;
		}
		
		actionCount = 0;
		if( null != actionCountParameter ) {
			actionCountParameter.Value = actionCount;
		}
	}

    /// <summary>
    /// args: [0] hit data index, [1] bullet type, [2] speed, [3] funnel id, [4] move time; the move
    /// time is also kept in funnelMoveTime for Update.
    /// </summary>
    protected BulletController LaunchFunnel( object[] args)
    {
        int hitId = (int)args[0];
        int type = (int)args[1];
        float speed = (float)args[2];
		int funnelId = (int)args[3];
		float moveTime = funnelMoveTime = (float)args[4];

		return LaunchFunnel( hitId, type, speed, funnelId, moveTime );
	}

    public BulletController LaunchFunnel(int hitId, int type, float speed, int funnelId, float moveTime)
    {
		// The attack data is loaded from the difficulty's action id only when no attack is
		// current.
		int actionId = FunnelActionId[0];
		if( FunnelActionId.Length > MonsterDiff ) {
			actionId = FunnelActionId[MonsterDiff];
		}
		
        if (currentAttack == null)
        {
            currentAttack = AttackTable.Datas[actionId];
        }
		
		// The skill id of the running action, or -1 when the current state is not an action, is
		// attached to the bullet's collision.
		int skillId = -1;
		if (this.StateContext != null && this.StateContext.CurrentState != null)
		{
		    CharacterStateAction actState = this.StateContext.CurrentState as CharacterStateAction;
		    if (actState != null)
			{
		        skillId = actState.SkillId;
		    }
		}
		
		// Funnels are launched from Root turned 270 degrees about the x axis.
		shotTransform.rotation = Quaternion.Euler( new Vector3( 270.0f, 0.0f, 0.0f ) );
		BulletController bc = Shoot( currentAttack.hitDatas[hitId], type, speed, shotTransform.position, shotTransform.rotation, AttackValue, Hit, shotTransform, false );
        bc.attackCollision.skillId = skillId;
		
		// With three slots, launching funnel id 2 or higher returns the monster to idle, ending
		// the launch sequence.
		if( Funnels.Length - 1 <= funnelId ) {
			Idle(false);
		}
		
		FunnelController fc = bc as FunnelController;
		fc.SetFunnelProp( funnelId, moveTime );
		fc.SetHitCallback( OnHitFunnel );
		// The funnel is stored only for ids inside the array; an out-of-range id still gets a
		// funnel, but Update never drives it.
		if( 0 <= funnelId && funnelId < Funnels.Length ) {
			Funnels[funnelId] = fc;
		}
		
		return bc;
    }
	
	/// <summary>
	/// Only the original or standalone instance deletes a funnel on hit; the deletion is then
	/// broadcast to the others.
	/// </summary>
	void OnHitFunnel( int id ) {
		if (IsOriginal == false && IsStandalone == false) {
			return;
		}


		DeleteFunnnel( id );
	}
	
	int CheckFunnels()
	{
		int count = 0;
		
		for(int i = 0; i < Funnels.Length; i++) {
			if( null != Funnels[i] ) {
				count++;
			}
		}
		
		return count;
	}	

    /// <summary>
    /// Waits one second, then fires bulletNum bullets from the funnel's own position and facing,
    /// one every shotSpan seconds. With 4 bullets and 0.25s they leave at 1.0s, 1.25s, 1.5s and
    /// 1.75s. The burst stops early once the funnel's slot is empty.
    /// </summary>
    public IEnumerator FunnelBeam(int hitId, int type, float speed, int funnelId, int bulletNum, float shotSpan )
    {

		yield return new WaitForSeconds(1.0f);

		int actionId = FunnelActionId[0];
		if( FunnelActionId.Length > MonsterDiff ) {
			actionId = FunnelActionId[MonsterDiff];
		}
		
		for(int i = 0; i < bulletNum; i++)
		{
	        if (currentAttack == null)
	        {
	            currentAttack = AttackTable.Datas[actionId];
	        }

			if( null == Funnels[funnelId] ) {
				yield break;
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

			BulletController bc = Shoot( currentAttack.hitDatas[hitId], type, speed, Funnels[funnelId].transform.position, Funnels[funnelId].transform.rotation, AttackValue, Hit, Funnels[funnelId].transform, false );
	        bc.attackCollision.skillId = skillId;
			
			yield return new WaitForSeconds(shotSpan);
		}

		yield break;
	}
	
	/// <summary>
	/// Destroys one funnel and, in co-op with isSync set, tells the others to do the same.
	/// </summary>
	protected void DeleteFunnnel( int id, bool isSync = true )
	{
		if( id < 0 || Funnels.Length <= id ) {
			return;
		}
		
		if( null != Funnels[id] ) {
			Funnels[id].DestroyMySelf();
		}
		
		// coopだったらコマンド送る
		if (CoopManager.I.IsCoop == true ) {
			if( isSync == true ) {
				Coop_Model_FunnelBulletAction CoopData = new Coop_Model_FunnelBulletAction();
				CoopData.Type = 2;
				CoopData.No = id;

				CoopData.dest_object_id = StageManager.I.GetStageObjectId(this);
				CoopManager.I.SendInGameEventPacketBroadcast<Coop_Model_FunnelBulletAction>( CoopData );
			}
		}
	}
	
	/// <summary>
	/// Destroys every funnel locally without broadcasting; used on death and when leaving funnel
	/// mode.
	/// </summary>
	protected void DeleteFunnel()
	{
        for (int i = 0; i < Funnels.Length; i++)
        {
			if( null != Funnels[i] ) {
				Funnels[i].DestroyMySelf();
			}
		}
	}

	// ------------------------------------------------
	// 通知ポイント
	// ------------------------------------------------
	public override void OnActionEnd(ActionSkillTable.Data skill)
	{
		// Only actions with skill data count toward ActionCount, which OnPreModeChange resets on
		// each mode change.
		base.OnActionEnd(skill);

		if( null != skill ) {
			actionCount++;
			if( null != actionCountParameter ) {
				actionCountParameter.Value = actionCount;
			}
		}
	}

	// ------------------------------------------------
	// アニメーション再生
	// ------------------------------------------------

    public override void PlayMotionIdle(){
		// In funnel mode each motion uses an id 30 higher: idle 0 becomes 30, damage 2 becomes 32,
		// stun 3 becomes 33, and death 4 becomes 34.
		currentAnimationName = GetMotionName( (isFunnelMode == false)?0:30 );
		Motion.CrossFade(animation, currentAnimationName, -1.0f );
	}

    public override void PlayMotionDamage(){
		currentAnimationName = GetMotionName( (isFunnelMode == false)?2:32 );
		animation.CrossFade(currentAnimationName);
	}

    public override void PlayMotionIdleStun(){
		currentAnimationName = GetMotionName( (isFunnelMode == false)?3:33 );
		Motion.CrossFade(animation, currentAnimationName, -1.0f );
    }

    public override void PlayMotionDie(){
		currentAnimationName = GetMotionName( (isFunnelMode == false)?4:34 );
		Motion.CrossFade(animation, currentAnimationName, -1.0f );
	}
}
