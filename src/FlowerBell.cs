/*
 * Drives a bell that rings when struck, using a small state machine. A hit enters the ringing
 * state, whose OnEnter starts the StartRinging coroutine. That coroutine plays the bell's sound,
 * runs the Animator's Ringing flag for the length of the ring animation and then returns the bell
 * to idle. The sound is chosen by GameObject name, and bells whose names are in breakableObjSet
 * also take damage from the hit. Ringing states from co-op packets go through the same state
 * context.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FlowerBell : BreakableObjectBase {
	private const string ANIM_PARAM_RINGING = "Ringing";
	private const float ANIM_TIME_RINGING = 2.042f;
	/// <summary>
	/// 花の生存鈴のステート識別用ID
	/// </summary>
	public enum StateID
	{
		/// <summary>
		/// Numbering starts at 3, so IDLE is 3 and RINGING is 4.
		/// </summary>
		IDLE = 3,// ぼけーっ
		RINGING,// ちりんちりん
        Max
	}


	#region ステート部分
	/// <summary>
	/// 鳴る前
	/// </summary>
	public class FlowerBellIdleState : PlacementObjectStateIdle
	{
        public FlowerBellIdleState(FlowerBell p) : base(p)
        {
            
        }

		public override int GetID()
		{
			return (int)StateID.IDLE;
		}

		public override void OnEnter(IState prev_state)
		{
            base.OnEnter(prev_state);
		}

		public override IState Update()
		{
			return base.Update ();
		}
	}

	/// <summary>
	/// 鳴っている
	/// </summary>
	public class FlowerBellRingingState : PlacementObjectStateIdle
	{

        public FlowerBellRingingState( FlowerBell p ):base(p)
        {
            
        }

		public override int GetID()
		{
			return (int)StateID.RINGING;
		}

		public override void OnEnter(IState prev_state)
		{
			base.OnEnter(prev_state);
            // Entering this state is what starts the ring, whether a local hit or a co-op packet
            // set it.
            FlowerBell _belll = owner as FlowerBell;
            _belll.Ring();
		}

		public override IState Update()
		{
			return base.Update ();
		}
	}

	#endregion
	private SoundManager.SE soundId = SoundManager.SE.spo_001;
	/// <summary>
	/// Maps a GameObject name to the name of a SoundManager.SE member. Each of the eight sounds is
	/// shared by one plain bell name and one breakable bell name.
	/// </summary>
	private readonly Dictionary<string, string> soundDic = new Dictionary<string, string> ()
	{
		{"obj_00120010", "spo_001"},
		{"obj_00120011", "spo_002"},
		{"obj_00120012", "spo_003"},
		{"obj_00120013", "spo_004"},
		{"obj_00120014", "spo_005"},
		{"obj_00120015", "spo_006"},
		{"obj_00120016", "spo_007"},
		{"obj_00120017", "spo_008"},
		{"obj_00120028", "spo_001"},
		{"obj_00120029", "spo_002"},
		{"obj_00120030", "spo_003"},
		{"obj_00120031", "spo_004"},
		{"obj_00120032", "spo_005"},
		{"obj_00120033", "spo_006"},
		{"obj_00120034", "spo_007"},
		{"obj_00120035", "spo_008"},
	};
	/// <summary>
	/// Names of bells that also take damage when hit. All other bells only ring.
	/// </summary>
	private HashSet<string> breakableObjSet = new HashSet<string>() {
		"obj_00120028",
		"obj_00120029",
		"obj_00120030",
		"obj_00120031",
		"obj_00120032",
		"obj_00120033",
		"obj_00120034",
		"obj_00120035"
	};
	private Animator animator;
	
	protected override void Awake()
	{
		base.Awake ();
		this.StateContext = new FlowerBellStateContext ();
		animator = GetComponent<Animator> ();
		SetupSoundId ();
	}

	private void SetupSoundId()
	{
		string objectName = gameObject.name;
		// An object whose name is not listed keeps spo_001. A listed text that names no SE member
		// makes Enum.Parse throw.
		if (soundDic.ContainsKey (objectName) == false) {
			return;
		}
		string seName = soundDic [objectName];
		this.soundId = (SoundManager.SE)System.Enum.Parse (typeof(SoundManager.SE), seName);
	}


	protected override void HitReaction(Collider collider)
	{

		//リングのステートセット
		FlowerBellRingingState next_state = new FlowerBellRingingState (this);
		StateContext.SetState (next_state);

		if (breakableObjSet.Contains (this.name)) {
            AttackCollision ac = collider.gameObject.GetComponent<AttackCollision>();
            if (ac.Attacker == this)
            {
                return;
            }
            DamageData data = CreateDamageData(this.gameObject, ac, false);
            Damage(data);
            OnDamageReaction(data);
		}
	}


	void Ring()
	{
		StartCoroutine ("StartRinging");
	}


	IEnumerator StartRinging()
	{
		Singleton<SoundManager>.I.Play (soundId);
		// Clearing the flag and waiting one frame before setting it again means the Animator sees
		// the flag false for a frame.
		StopRing ();
		yield return null;
		StartRing ();
		// After the 2.042 s ring the flag is cleared and the idle state is set again.
		yield return new WaitForSeconds (ANIM_TIME_RINGING);
		StopRing ();
		FlowerBellIdleState next_state = new FlowerBellIdleState (this);
		StateContext.SetState (next_state);
	}
	void StartRing ()
	{
		if (animator == null) {
			return;
		}
		animator.SetBool (ANIM_PARAM_RINGING, true);
	}
	bool IsRinging()
	{
		if (animator == null) {
			return false;
		}
		return animator.GetBool (ANIM_PARAM_RINGING);
	}
	void StopRing()
	{
		if (animator == null) {
			return;
		}
		animator.SetBool (ANIM_PARAM_RINGING, false);
	}

    public override void PlayBreakEffect()
    {
        
    }

    public override void PlayBreakSE()
    {
        
    }
    /// <summary>
    /// Returns true when it applied a bell-ringing packet. Every other packet type goes to the base
    /// handler.
    /// </summary>
    public override bool HandleCoopEvent(Coop_Model_Base model)
    {
        switch (model.packet_type)
        {
            case PACKET_TYPE.FLOWER_BELL_RINGING:
                {
                    var responce = model as Coop_Model_FlowerBellRinging;
                    IState next_state = responce.ToState();
                    StateContext.SetState(next_state, false);
                }
                break;
            default:
                return base.HandleCoopEvent(model);
        }
        return true;
    }
}
