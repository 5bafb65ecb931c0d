/*
 * Implements the orchestra buff, which stacks a point total, a duration and five stat rates from
 * incoming hits, each clamped to maxima in the player info. Setup feeds the hit into the nested
 * Parameter, then picks one of five effect tiers from the point total. For a user-controlled owner
 * it also switches the background music once points pass 80. With partyFlag set, it hands a copy
 * to the owner's allies. The base timer advances only through UpdateAlways, and OnDestroy puts the
 * stage music back when the orchestra track is still current.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CharacterStatusOrchestraBuff : CharacterStatus
{
    /// <summary>
    /// Holds the accumulated buff values. Setup(owner) has to run before Time is assigned, because
    /// the Time setter reads the owner's buff time.
    /// </summary>
    [Serializable]
	public class Parameter
	{
		private Character owner;

		private float localTime;

		[SerializeField]
		private float time;

		[SerializeField]
		private float orchestraPoint;

		[SerializeField]
		private float atkUpRate;

		[SerializeField]
		private float defUpRate;

		[SerializeField]
		private float speedUpRate;

		[SerializeField]
		private float atkSpeedUpRate;

		[SerializeField]
		private float damageCutRate;
		
		public float Time
		{
			get
			{
				return this.time;
			}
			set
			{
                // The upper bound is the maximum orchestra time after the owner's GetBuffTime
                // scaling, so a longer value saturates at that bound.
                this.time = Mathf.Clamp(value, 0, this.owner.GetBuffTime(Singleton<GlobalDataManager>.I.m_Player.info.orchestraTimeMax));
			}
		}
		
		public float OrchestraPoint
		{
			get
			{
				return this.orchestraPoint;
			}
			set
			{
				this.orchestraPoint = Mathf.Clamp(value, 0, Singleton<GlobalDataManager>.I.m_Player.info.orchestraPointMax);
			}
		}

		public float AtkUpRate
		{
			get
			{
				return this.atkUpRate;
			}
			set
			{
				// The attack, defence, speed and attack-speed rates all clamp to [0,
				// orchestraUpRateMax], while damage cut uses orchestraCutRateMax. Because of this,
				// the += steps in AddParameter saturate rather than grow without limit.
				this.atkUpRate = Mathf.Clamp(value, 0, Singleton<GlobalDataManager>.I.m_Player.info.orchestraUpRateMax);
			}
		}
		
		public float DefUpRate
		{
			get
			{
				return this.defUpRate;
			}
			set
			{
				this.defUpRate = Mathf.Clamp(value, 0, Singleton<GlobalDataManager>.I.m_Player.info.orchestraUpRateMax);
			}
		}
		
		public float SpeedUpRate
		{
			get
			{
				return this.speedUpRate;
			}
			set
			{
				this.speedUpRate = Mathf.Clamp(value, 0, Singleton<GlobalDataManager>.I.m_Player.info.orchestraUpRateMax);
			}
		}
		
		public float AtkSpeedUpRate
		{
			get
			{
				return this.atkSpeedUpRate;
			}
			set
			{
				this.atkSpeedUpRate = Mathf.Clamp(value, 0, Singleton<GlobalDataManager>.I.m_Player.info.orchestraUpRateMax);
			}
		}
		
		public float DamageCutRate
		{
			get
			{
				return this.damageCutRate;
			}
			set
			{
				this.damageCutRate = Mathf.Clamp(value, 0, Singleton<GlobalDataManager>.I.m_Player.info.orchestraCutRateMax);
			}
		}
		
		public void Setup(Character owner)
		{
			this.owner = owner;
		}

		/// <summary>
		/// The duration is replaced, not summed with the old one, by restTime + Num0, and it goes
		/// through GetBuffTime only when Num0 is nonzero. Example: restTime 5 and Num0 10 give 15,
		/// which is then scaled and clamped.
		/// </summary>
		public void AddParameter(AttackTable.HitData hit, float restTime)
		{
			this.localTime = hit.Num0;
			float buffTime = restTime + this.localTime;
			if (this.localTime != 0f)
			{
				buffTime = this.owner.GetBuffTime(buffTime);
			}
			this.Time = buffTime;
			
			// Points grow by Num1 times (1 + boost). Example: Num1 10 with a boost of 0.5 adds 15.
			this.OrchestraPoint += hit.Num1 * (1 + this.owner.OrchestraBuffBoostRate);
			
			// Num2 is a percentage. Num2 20 with no boost adds 0.2 to the rate chosen by the hit's
			// effect, and any other effect changes only the time and the points.
			float addRate = hit.Num2 * 0.01f * (1f + this.owner.OrchestraBuffBoostRate);
			Refer.Status effect = (Refer.Status)hit.effect;
			switch (effect)
			{
			case Refer.Status.OrchestraAtkBuff:
				this.AtkUpRate += addRate;
				break;
			case Refer.Status.OrchestraDefBuff:
				this.DefUpRate += addRate;
				break;
			case Refer.Status.OrchestraSpeedBuff:
				this.SpeedUpRate += addRate;
				break;
			case Refer.Status.OrchestraAtkSpeedBuff:
				this.AtkSpeedUpRate += addRate;
				break;
			case Refer.Status.OrchestraDamageCutBuff:
				this.DamageCutRate += addRate;
				break;
			}
		}
	}

    [SerializeField]
    private Parameter param = new Parameter();

    private const SoundManager.BGM ORCHESTRA_BGM = SoundManager.BGM.Music29;

    static readonly EffectManager.Effect[] ORCHESTRA_EFFECT_LIST =
    {
        EffectManager.Effect.OrchestraBuff1,
        EffectManager.Effect.OrchestraBuff2,
        EffectManager.Effect.OrchestraBuff3,
        EffectManager.Effect.OrchestraBuff4,
        EffectManager.Effect.OrchestraBuff5
    };
    
    private const int ORCHESTRA_EFFECT_SEGMENT = 20;

    private const int ORCHESTRA_BGM_SEGMENT = 80;

	public Parameter parameter
	{
		get
		{
			return this.param;
		}
		private set
		{
			this.param = value;
		}
	}

	public void Setup(Character owner, AttackTable.HitData hit, bool partyFlag)
	{
		this.parameter.Setup(owner);
		// The current remaining timer is passed in as restTime, so the new duration builds on
		// whatever time is left.
		this.parameter.AddParameter(hit, this.timer);
		int effectId = 0;
        if (0f < this.parameter.OrchestraPoint)
        {
            // Points 1–20 map to tier 0, 21–40 to tier 1, and so on, with 81 and above clamped to
            // tier 4. Example: 45 gives index 44, then 44/20 = 2, which selects OrchestraBuff3.
            // Zero points leave effectId at 0, so the current effect is destroyed.
            int index = ((int)this.parameter.OrchestraPoint) - 1;
            int tier = Mathf.Clamp(index / ORCHESTRA_EFFECT_SEGMENT, 0, ORCHESTRA_EFFECT_LIST.Length - 1);
            effectId = (int)ORCHESTRA_EFFECT_LIST[tier];
		}
		if (effectId <= 0)
		{
			this.DestoryEffect();
		}
		base.Setup(owner, hit, effectId);
		this.statusId = 64;
		// Only a user-controlled owner drives the music check.
		UserController userController = owner.GetComponent<UserController>();
		if (userController != null)
		{
			CheckBGM(owner);
		}
		// Copies handed to allies are requested with partyFlag false, so they do not spread
		// further.
		if (partyFlag)
		{
			this.SetupPartyMember(hit);
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		// This runs only while a mission is still running and the orchestra track is the last one
		// played; a user-controlled owner then restarts the stage BGM.
		if (Singleton<InGameManager>.IsValid() && !Singleton<InGameManager>.I.IsMissionFinished() && Singleton<StageManager>.IsValid() && Singleton<SoundManager>.IsValid() && Singleton<SoundManager>.I.IsPlayingBGM() && Singleton<SoundManager>.I.m_LastBgmIndex == ORCHESTRA_BGM)
		{
		    UserController userController = this.owner.GetComponent<UserController>();
			if (userController != null)
			{
				Singleton<StageManager>.I.PlayBGM(0f);
			}
		}
	}

	/// <summary>
	/// Does nothing while inactive, and keeps a live effect that already has the same id. Otherwise
	/// it replaces the effect with a new one parented at the owner's statusTransform, at zero local
	/// position and unit scale, independent of rotation.
	/// </summary>
	protected override void PlayEffect(int id)
	{
		if (!base.gameObject.activeInHierarchy)
		{
			return;
		}
		if (this.effect != null && !this.effect.IsDestroyed)
		{
			if (id == this.effect.Id)
			{
				return;
			}
			this.DestoryEffect();
		}
		Transform statusTransform = this.owner.statusTransform;
		this.effect = Singleton<EffectManager>.I.Create(id, statusTransform);
		if (this.effect != null)
		{
			this.effect.Parent = statusTransform;
			this.effect.LocalPosition = Vector3.zero;
			this.effect.LocalScale = Vector3.one;
			this.effect.isDependRotation = false;
		}
	}

	public override bool IsBad()
	{
		return false;
	}

	protected override float GetEffectTime()
	{
		return this.parameter.Time;
	}

	/// <summary>
	/// Left empty on purpose, so the timer advances only when UpdateAlways is called.
	/// </summary>
	protected override void Update()
	{
	}

	public void UpdateAlways()
	{
		base.Update();
	}
	
	/// <summary>
	/// Spreads the buff only for a non-enemy Player owner, skipping the owner and dead characters.
	/// Outside coop, every user player except the helper gets a copy, and nothing is shared when
	/// the owner is the helper. In 2p coop only the owner's side, party or buddy, gets copies, and
	/// other coop modes share nothing.
	/// </summary>
	private void SetupPartyMember(AttackTable.HitData hit)
	{
		if (this.owner == null)
		{
			return;
		}
		if (this.owner.IsEnemy())
		{
			return;
		}
		Player ownerPlayer = this.owner as Player;
		if (ownerPlayer == null)
		{
			return;
		}
		Action<Character> action = delegate(Character character)
		{
			if (character == this.owner)
			{
				return;
			}
			if (character.IsDead())
			{
				return;
			}
			CharacterStatusOrchestraBuff status = character.SetupOrchestraBuff(hit, false);
			character.SetStatusList(status);
		};
		if (!Singleton<CoopManager>.IsValid() || !Singleton<CoopManager>.I.IsCoop)
		{
			if (this.owner == Singleton<CharacterManager>.I.helper)
			{
				return;
			}
			List<Character> userPlayers = Singleton<CharacterManager>.I.GetUserPlayers();
			foreach (Character userPlayer in userPlayers)
			{
				if (!(userPlayer == Singleton<CharacterManager>.I.helper))
				{
					action(userPlayer);
				}
			}
		}
		else if (Singleton<CoopManager>.I.IsCoop2p)
		{
			if (Singleton<InGameManager>.I.partyMembers.Exists((Player p) => p == ownerPlayer))
			{
				foreach (Player partyMember in Singleton<InGameManager>.I.partyMembers)
				{
					action(partyMember);
				}
			}
			else
			{
				foreach (Player buddyMember in Singleton<InGameManager>.I.buddyMembers)
				{
					action(buddyMember);
				}
			}
		}
	}

	/// <summary>
	/// Acts only during an unfinished mission while BGM is playing. Above 80 points it starts the
	/// orchestra track, or resumes it if it is already the last track played. At or below 80, for
	/// example exactly 80, it returns to the stage BGM if the orchestra track was current.
	/// </summary>
	public static void CheckBGM(Character character)
	{
		if (!Singleton<InGameManager>.IsValid())
		{
			return;
		}
		if (Singleton<InGameManager>.I.IsMissionFinished())
		{
			return;
		}
		if (!Singleton<StageManager>.IsValid())
		{
			return;
		}
		if (!Singleton<SoundManager>.IsValid())
		{
			return;
		}
		if (!Singleton<SoundManager>.I.IsPlayingBGM())
		{
			return;
		}
		CharacterStatusOrchestraBuff characterStatusOrchestraBuff = character.GetStatus(Refer.Status.OrchestraBuff) as CharacterStatusOrchestraBuff;
		if (characterStatusOrchestraBuff != null && 80f < characterStatusOrchestraBuff.parameter.OrchestraPoint)
		{
			if (Singleton<SoundManager>.I.m_LastBgmIndex != ORCHESTRA_BGM)
			{
				Singleton<SoundManager>.I.Play(ORCHESTRA_BGM, true, null, false);
			}
			else
			{
				Singleton<SoundManager>.I.ResumeBGM();
			}
		}
		else if (Singleton<SoundManager>.I.m_LastBgmIndex == ORCHESTRA_BGM)
		{
			Singleton<StageManager>.I.PlayBGM(0f);
		}
	}
}
