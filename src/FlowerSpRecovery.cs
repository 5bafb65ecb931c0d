/*
 * Runs a placed flower that starts as a bud and, on its first hit from another attacker, switches
 * to a blooming state that plays the bloom animation and drops SP items. The current state is
 * stored as an ID in the quest data (baseData), so Start re-enters whatever state was saved. Coop
 * packets install states directly without going through ChangeState. The drop amount comes from
 * the hitting player's maximum SP and a weight taken from the generate data.
 */
using UnityEngine;
using System.Collections.Generic;

public class FlowerSpRecovery : PlacementObject
{
    private const string ANIM_PARAM_BLOOMING = "Blooming";

    protected Animator animator;

    /// <summary>
    /// Maximum SP of the last Player that hit the flower; it stays 0 after a non-player hit, and
    /// the drop is then clamped to 1.
    /// </summary>
    private int MaxSp;

    /// <summary>
    /// IDs start at 3 and are stored as ints in the quest data. They are also returned by each
    /// state's GetID, and the coop handler casts them back.
    /// </summary>
    public enum StateID
    {
        BUDDING = 3,
        BLOOMING,

        Max
    }

    /// <summary>
    /// Without flower data the getter reports BUDDING and the setter does nothing, so the state is
    /// only kept when baseData is a FlowerSpRecoveryData.
    /// </summary>
    private StateID CurrentStateId
    {
        get
        {
            InGameManager.FlowerSpRecoveryData flowerData = flowerSpRecoveryData;
            return flowerData != null ? (StateID)flowerData.stateId : StateID.BUDDING;
        }
        set
        {
            InGameManager.FlowerSpRecoveryData flowerData = flowerSpRecoveryData;
            if (null == flowerData) return;
            flowerData.stateId = (int)value;
        }
    }

    private bool bloomed
    {
        get
        {
            InGameManager.FlowerSpRecoveryData flowerData = flowerSpRecoveryData;
            return flowerData != null ? flowerData.stateId == (int)StateID.BLOOMING : false;
        }
    }

    protected bool IsAlreadyRecovered()
    {
        return bloomed;
    }

    /// <summary>
    /// Weight in hundredths of a percent, so 200 means 2% of maximum SP. Missing data falls back to
    /// 200; otherwise the generate data's atk is used.
    /// </summary>
    private int spRecoveryWeight
    {
        get
        {
            InGameManager.FlowerSpRecoveryData flowerData = flowerSpRecoveryData;
            int returnValue = 200;
            if (null == flowerData) return returnValue;
            if (null == flowerData.generateData) return returnValue;
            return flowerData.generateData.atk;
        }
    }
    /// <summary>
    /// The generate data's def is reused as the target of the dropped items, with Friend as the
    /// fallback.
    /// </summary>
    private Refer.AttackTarget spTarget
    {
        get
        {
            InGameManager.FlowerSpRecoveryData flowerData = flowerSpRecoveryData;
            Refer.AttackTarget returnValue = Refer.AttackTarget.Friend;
            if (null == flowerData) return returnValue;
            if (null == flowerData.generateData) return returnValue;
            returnValue = (Refer.AttackTarget)flowerData.generateData.def;
            return returnValue;
        }
    }

	//----------------------------------------------------------------
	// Properties
	//----------------------------------------------------------------
    private InGameManager.FlowerSpRecoveryData flowerSpRecoveryData
    {
        get
        {
            return baseData as InGameManager.FlowerSpRecoveryData;
        }
    }

	//----------------------------------------------------------------
	// Unity Events
	//----------------------------------------------------------------
	protected override void Awake()
	{
		base.Awake();
		// The context must exist before Start calls ChangeState and before any hit or coop packet
		// arrives.
		StateContext = new FlowerSpRecoveryStateContext();
		animator = GetComponent<Animator>();
    }

    protected override void Start()
    {
        base.Start();
        ChangeState(CurrentStateId);
    }

    private void ChangeState(StateID stateId)
    {
        switch( stateId )
        {
        case StateID.BUDDING:
            {
                var	state	= new FlowerStateBud(this);
                // CurrentStateId is written only after SetState, so code run during the change
                // still sees the previous ID; DropSpItems relies on this to find bloomed false on
                // the first bloom.
                StateContext.SetState(state, true);
                CurrentStateId = stateId;
            }
            break;

        case StateID.BLOOMING:
            {
                var	state	= new FlowerStateBlooming(this);
                // MaxSp is copied before the state is set so Bloom receives the hitter's value
                // when the state is entered.
                state.MaxSp = MaxSp;
                StateContext.SetState(state, true);
                CurrentStateId = stateId;
            }
            break;
        }
    }

    protected override void Update()
    {
        base.Update();
    }
    
    //ヒット リアクション 当たり判定コンポーネントが渡される
    protected override void HitReaction(Collider collider)
    {
        base.HitReaction(collider);
        // Hits on an already blooming flower are ignored.
        if (StateContext.CurrentState is FlowerStateBlooming) return;
        AttackCollision ac = (collider as Collider).gameObject.GetComponent<AttackCollision>();
        HitReaction_Impl(ac);
    }
    //ヒット リアクション 当たり判定コンポーネント（AttackCollision）が渡される
    protected override void HitReaction(AttackCollision ac)
    {
        base.HitReaction(ac);
        if (StateContext.CurrentState is FlowerStateBlooming) return;
        HitReaction_Impl(ac);
    }

    private void HitReaction_Impl(AttackCollision ac)
    {
        // The flower's own attack collision never makes it bloom.
        if (ac.Attacker == this) return;

        Player player = ac.Attacker as Player;
        if (player != null)
            MaxSp = (int)player.MaxSp;

        IsAttackable = false;
        ChangeState(StateID.BLOOMING);
    }

    public void Budding()
    {
        if (null == animator) return;
        PlayAnimIdle();
    }

    protected virtual void PlayAnimIdle()
    {
        animator.SetBool(ANIM_PARAM_BLOOMING, false);
    }

    public void Bloom(int maxSp)
    {
        // Without an Animator no items drop either, because the drop happens inside
        // PlayAnimSpRecover.
        if (null == animator) return;
        PlayAnimSpRecover(maxSp);
    }

    protected virtual void PlayAnimSpRecover(int maxSp)
    {
        animator.SetBool(ANIM_PARAM_BLOOMING, true);
        DropSpItems(maxSp);
    }

    protected void DropSpItems(int maxSp)
    {
        IsTargetable = false;
        // bloomed is true only when the stored ID is already BLOOMING. A flower restored as
        // blooming therefore becomes untargetable but drops nothing again.
        if (bloomed) return;

        Character character = Singleton<CharacterManager>.I.myChara;
        Player myPlayer = character as Player;
        if (null == myPlayer) return;

        // Integer math, for example maxSp 1000 with weight 200 gives 1000 * 200 / 10000 = 20.
        // maxSp 40 gives 0, which is raised to 1.
        int value = maxSp * spRecoveryWeight / 10000;
        if (value <= 0) value = 1;

        List<Item> items = CreateSpDropItems(value, 5, spTarget);

        DropItems(items.ToArray());
    }

	public override bool HandleCoopEvent( Coop_Model_Base model )
	{
		// Received states are set with false, unlike ChangeState's true, and their ID is then
		// recorded in the quest data; other packet types go to the base handler.
		switch( model.packet_type )
		{
		case PACKET_TYPE.FLOWER_SP_RECOVERY_BUD:
			{
				var m = model as Coop_Model_FlowerSpRecoveryBud;
				var	state	= m.ToState();
				StateContext.SetState( state, false );
				CurrentStateId = (StateID)state.GetID();
			}
			break;

		case PACKET_TYPE.FLOWER_SP_RECOVERY_BLOOMING:
			{
				var m = model as Coop_Model_FlowerSpRecoveryBlooming;
				var	state	= m.ToState();
				StateContext.SetState( state, false );
				CurrentStateId = (StateID)state.GetID();
			}
			break;

		default:
			return base.HandleCoopEvent( model );
		}

		return true;
	}

    public class FlowerStateBud : PlacementObjectStateIdle
    {
        public FlowerStateBud( FlowerSpRecovery p ) : base(p) {}
        public override int GetID()
        {
            return (int)StateID.BUDDING;
        }

        public override void OnEnter(IState prev_state)
        {
            base.OnEnter(prev_state);
            var own = owner as FlowerSpRecovery;
            own.Budding();
        }

        public override IState Update()
	    {
            var next_state = base.Update();
	        return next_state;
        }
    }

    public class FlowerStateBlooming : PlacementObjectStateIdle
    {
        public int MaxSp;
        public FlowerStateBlooming( FlowerSpRecovery p ) : base(p) {}
        public override int GetID()
        {
            return (int)StateID.BLOOMING;
        }

        public override void OnEnter(IState prev_state)
        {
            base.OnEnter(prev_state);
            var own     = owner as FlowerSpRecovery;
            own.Bloom( MaxSp );
        }

        public override IState Update()
	    {
            var next_state = base.Update();
	        return next_state;
        }
    }
}
