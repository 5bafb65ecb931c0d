/*
 * Runs a placed healing capsule through three states (idle, player inside, closed). The current
 * state is stored as an int on baseData, cast to RecoverCapsuleData, and every state reads and
 * writes it there. Start resumes idle or closed from that stored value. A local player entering
 * the trigger while idle switches to PlayerIn, which puts the character into
 * CharacterStateInCapsule. After recovery and fade-out, PlayerIn moves to Close, and its exit
 * calls FinishRecover to heal HP, then SP, and optionally land a sure-hit attack. Coop packets
 * replay PlayerIn, or only move the player into the capsule if this one is already used.
 */
using UnityEngine;
using System.Collections;

public class RecoverCapsule : PlacementObject {
	public enum StateID {
		Idle,		// 起動前
		PlayerIn,	// プレイヤー回復中
		Close,		// 回復後は動かず
	}
	
    /// <summary>
    /// Fallback heal amount for both HP and SP, used when the capsule data is missing or its
    /// configured value is zero or negative.
    /// </summary>
    private static readonly int RECOVER_DEFAULT_VAL = 999;
	
	/// <summary>
	/// Reads as Close whenever baseData is not RecoverCapsuleData, so a capsule without that data
	/// starts closed and can never be entered; in that case the setter does nothing.
	/// </summary>
	private StateID CurrentStateId {
		get {
			var _data = baseData as InGameManager.RecoverCapsuleData;
			if (_data == null)
				return StateID.Close;
			
			return (StateID)_data.stateId;
		}
		set {
			var _data = baseData as InGameManager.RecoverCapsuleData;
			if (_data == null)
				return;
			
			_data.stateId = (int)value;
		}
    }
    /// <summary>
    /// HP heal amount is taken from generateData.atk. For example, atk 250 gives 250, while atk 0
    /// or -5 gives 999.
    /// </summary>
    private int HpRecoverVal {
        get {
            InGameManager.RecoverCapsuleData _data = baseData as InGameManager.RecoverCapsuleData;
            if (((_data == null) || (_data.generateData == null)))
                return RECOVER_DEFAULT_VAL;
            
            if (_data.generateData.atk <= 0)
                return RECOVER_DEFAULT_VAL;
            
            return _data.generateData.atk;
        }
    }
	
    /// <summary>
    /// SP heal amount is taken from generateData.def, with the same 999 fallback for missing data
    /// or a non-positive value.
    /// </summary>
    private int SPRecoverVal {
        get {
            InGameManager.RecoverCapsuleData _data = this.baseData as InGameManager.RecoverCapsuleData;
            if (((_data == null) || (_data.generateData == null)))
                return RECOVER_DEFAULT_VAL;
            
            if (_data.generateData.def <= 0)
                return RECOVER_DEFAULT_VAL;
            
            return _data.generateData.def;
        }
    }
	
    /// <summary>
    /// Looks up generateData.atkId in AttackTable. It returns null if the data is missing or the id
    /// is absent, and FinishRecover then skips the hit on the player.
    /// </summary>
    private AttackTable.Data AttackData {
        get {
            InGameManager.RecoverCapsuleData _data = (object)baseData as InGameManager.RecoverCapsuleData;
            if (((_data == null) || (_data.generateData == null)))
                return null;
            
            int _id = _data.generateData.atkId;
            if (!AttackTable.Datas.ContainsKey(_id))
                return null;
            
            return AttackTable.Datas[_id];
        }
    }

    protected override void Awake() {
        base.Awake();
        DoesKillShadowClone = false;
        // The state context is created here so that Start can set the first state on it.
        StateContext = new RecoverCapsuleStateContext();
    }

    protected override void Start() {
        base.Start();

        StateID _stateId = this.CurrentStateId;
        // Any stored value other than Idle, including PlayerIn, resumes as Close, so a capsule
        // whose data says PlayerIn starts closed and no recovery runs.
        if(_stateId == StateID.Idle)
        {
            this.StateContext.SetState( new CapsuleStateIdle(this), true );
        }
        else
        {
            this.StateContext.SetState( new CapsuleStateClose(this), true );
        }

    }

	// プレイヤーのトリガー内侵入を検知
    protected override void OnTriggerEnter(Collider collider) {
        // Each guard returns early. Entry needs an idle capsule, a stage state whose ID equals 3,
        // a collider on the Player layer with a Player component and an enabled controller, and a
        // player that is neither mirror nor puppet.
        if(this.CurrentStateId != StateID.Idle)
            return;
        
        if(Singleton<StageManager>.I.StateContext.CurrentState.GetID() != 3)
            return;
		
		// プレイヤーじゃなければパス
        if (LayerMask.NameToLayer("Player") != collider.gameObject.layer)
            return;
		
        Player _player = collider.gameObject.GetComponent<Player>();
        if (_player == null)
            return;
		
        if (_player.controller.enabled == false)
            return;
        
		// マルチ関連
        if (_player.IsMirror || _player.IsPuppet)
            return;
		
        this.OnPlayerEnterCapsule(_player);
    }
	
	// 入る判定、ステートを切り替えてキャラも回復ステートにする
	private void OnPlayerEnterCapsule(Character player) {
		// Entering PlayerIn calls its OnEnter, which both stores PlayerIn and switches the
		// character into CharacterStateInCapsule.
		var _next_state = new CapsuleStatePlayerIn( this, player );
        StateContext.SetState( _next_state, true );
    }
	
	/// <summary>
	/// Called only from PlayerIn.OnExit when the next state is Close. Puppets are set idle and
	/// receive nothing else. A Player gets SetNoDamage(1) before the heal coroutine starts and
	/// before the optional hit.
	/// </summary>
	private void FinishRecover(Character player) {
		player.Idle( false );
		
        if ( player.IsPuppet )
            return;
        
        if(player as Player != null)
            (player as Player).SetNoDamage(1);
		
		// HP、SP回復アクション開始
		player.StartCoroutine( Recover( player, this.HpRecoverVal, this.SPRecoverVal ) );
		
		if ( this.AttackData == null )
			return;
		
		// カプセルを殴れるようにアタック判定
		AttackCollision _attack = AttackCollision.CreateAttackBoxCollision( this, gameObject, AttackData );
		_attack.attack.IsSurehit = true;
		player.BeHurt( this.gameObject, _attack );
	}
	
	/// <summary>
	/// Runs as a coroutine on the player's component. HP is healed at once with the recover sound,
	/// and SP follows 0.2 seconds later.
	/// </summary>
	private IEnumerator Recover(Character player, int hpRecoverVal, int spRecoverVal) {
		HealData data = new HealData( hpRecoverVal, true, Refer.AttackTarget.Myself );
		SpHealData spData = new SpHealData( spRecoverVal, true, Refer.AttackTarget.Myself, player );
	    	
		player.Heal( data );
        Singleton<SoundManager>.I.Play( SoundManager.SE.recover, false, 0 );
		yield return new WaitForSeconds( 0.2f );
		player.SpHeal( spData );
	}
	
	public override bool HandleCoopEvent( Coop_Model_Base model )
	{
		switch(model.packet_type) {
		case PACKET_TYPE.RECOVER_CAPSULE:
			// カプセル起動ステートになったら追従したい
			var _recoverCapsuleModel = model as Coop_Model_RecoverCapsule;
			// The packet's ToState result is cast to CapsuleStatePlayerIn; its Player is used in
			// the used-capsule branch.
			var _capsuleState = _recoverCapsuleModel.ToState() as CapsuleStatePlayerIn;
			
			// このカプセルが起動前でなければ、プレイヤーだけカプセル内ステートにする
			if ( CurrentStateId != StateID.Idle )
			{
				Character _player = _capsuleState.Player;
				_player.StateContext.SetState(new CharacterStateInCapsule( _player, this ), true);
			}
			else
			{
				// An idle capsule adopts the remote PlayerIn state, whose OnEnter stores PlayerIn
				// and moves that player into the capsule; the second argument is false here,
				// unlike local entry.
				StateContext.SetState( _capsuleState, false );
			}
			break;
		
		default:
			return base.HandleCoopEvent( model );
		}
		
		// RECOVER_CAPSULE packets report handled, and every other packet type is passed to the
		// base class.
		return true;
	}

    protected override void OnDestroy() {
        base.OnDestroy();
        if (this.StateContext != null)
            this.StateContext.OnDestroy();
    }
	
	/// <summary>
	/// Shows the idle effect on the capsule transform from Start until the state is left.
	/// </summary>
	public class CapsuleStateIdle : StateBase<RecoverCapsule> {
		private EffectController idleEffect;
		
		public CapsuleStateIdle(RecoverCapsule m) : base(m) { }
		
		public override int GetID() {
			return (int)StateID.Idle;
		}
		
		public override void OnEnter(IState prev_state) {
			owner.CurrentStateId = StateID.Idle;
		}
		
		public override void Start() {
			idleEffect = Singleton<EffectManager>.I.Create(EffectManager.Effect.RecoverCapsuleIdle, owner.myTransform);
		}
		
		public override void OnExit(IState next_state) {
			Singleton<EffectManager>.I.Destroy(this.idleEffect, true);
		}
	}
	
	/// <summary>
	/// Times a single recovery: 3.0 seconds of recovery, then 0.75 seconds of effect fade, then
	/// Close.
	/// </summary>
	public class CapsuleStatePlayerIn : StateBase<RecoverCapsule> {
		public const float RecoverTime = 3.0f;
		public const float FadeoutTime = 0.75f;
		
		private float defaultEmissionRate;
        private float recoverTimer = 0f;
        private EffectController recoverEffect;
		private Character player;
        private bool isEnding = false;
		
		public Character Player {
			get { return player; }
			private set { player = value; }
		}
		
		public CapsuleStatePlayerIn(RecoverCapsule m, Character p) : base(m) {
			this.player = p;
		}
		
		public override int GetID() {
			return (int)StateID.PlayerIn;
		}
		
		public override void OnEnter(IState prev_state) {
            owner.CurrentStateId = StateID.PlayerIn;
            this.Player.StateContext.SetState(new CharacterStateInCapsule(this.Player, owner), true);
		}
		
		public override void Start() {
			recoverEffect = Singleton<EffectManager>.I.Create(EffectManager.Effect.RecoverCapsule, owner.myTransform);
		    Singleton<SoundManager>.I.Play(SoundManager.SE.recover_capsule, false, 0);
		}
		
		/// <summary>
		/// Accumulates DeltaTime3D each frame. With 0.5-second steps, the fade starts once at 3.5
		/// seconds (the first value above 3.0), and Close is returned at 4.0 seconds (the first
		/// value above 3.75).
		/// </summary>
		public override IState Update() {
            this.recoverTimer += Singleton<TimeManager>.I.DeltaTime3D;
			
			// 終了処理が終われば、クローズに移行してカプセルが移動不能に
            if (this.isEnding == false && this.recoverTimer > RecoverTime)
            {
				FadeOutEffect( recoverEffect );
                isEnding = true;
            }
            if (this.recoverTimer > RecoverTime + FadeoutTime)
            {
				return new CapsuleStateClose(owner);
            }
			
			return this;
		}

        public override void OnExit(IState next_state) {
			// 子のエフェクトも削除されるので気をつける
			Singleton<EffectManager>.I.Destroy(recoverEffect, false);

            // Only a transition into Close heals the player. Any other next state writes Idle
            // back, so the capsule can be entered again.
            if(next_state as CapsuleStateClose != null)
				owner.FinishRecover( this.player );
            else
                owner.CurrentStateId = StateID.Idle;
				
			// The player is set idle on every exit path. On the Close path this repeats the Idle
			// call already made in FinishRecover.
			if ( Player != null )
				this.Player.Idle(false);
        }
		
		/// <summary>
		/// Setting each emission rate to zero stops new particles. Scaling x and z to 0 over
		/// FadeoutTime matches the 0.75-second window before Close destroys the effect.
		/// </summary>
		private void FadeOutEffect(EffectController effect) {
			foreach( var particle in effect.particles )
				particle.emissionRate = 0;
			
			iTween.ScaleTo( effect.gameObject, iTween.Hash(
				"x", 0, "z", 0, "easetype", iTween.EaseType.easeOutCubic, "time", FadeoutTime));
		}
	}
	
	/// <summary>
	/// Final state. It only records Close, and nothing in this file leaves it.
	/// </summary>
	public class CapsuleStateClose : StateBase<RecoverCapsule> {
		public CapsuleStateClose(RecoverCapsule m) : base(m) { }
	
		public override int GetID() {
			return (int)StateID.Close;
		}
		
		public override void OnEnter(IState prev_state) {
			owner.CurrentStateId = StateID.Close;
		}
	}
	
}
