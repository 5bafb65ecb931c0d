/*
 * Adds up leader-skill bonuses into tables, then returns the combined bonus for one unit. Each
 * setup call adds a skill's values into arrays keyed by target type (and by element for the
 * element tables), and into per-tribe arrays for every tribe ID the skill lists. Nothing shown
 * ever clears these tables, so the own and friend skills stack on the same totals. Each getter
 * maps the unit's weapon to a target type and reads that entry. It then always adds the entry at
 * index 0, which applies regardless of weapon, and adds the tribe bonuses for the unit's tribe
 * IDs.
 */
using UnityEngine;
using System.Collections.Generic;

public class InGameLeaderSkill
{
	/// <summary>
	/// Per-tribe totals indexed by tribe ID; the constructor sizes them from the player's highest
	/// tribe ID, so they stay null until construction.
	/// </summary>
	float[] TribeHpUpRate;
	float[] TribeSpUpRate;
	float[] TribeDamageUpRate;
	float[] TribeDamageTakenDownRate;
	float[] TribeHitUpRate;
	float[] TribeHealUpRate;
	float[] TribeSpRate;
	float[] TribeSpeedUpRate;
	float[] TribeAttackSpeedUpRate;
	/// <summary>
	/// Indexed [element, tribe], the reverse of the per-target element tables below, which are
	/// [target, element].
	/// </summary>
	int[,] TribeElementUpRate;
	int[] TribeActionSkillUpRate;
	float[] TribeBadStatusAddUpRate;
	/// <summary>
	/// Per-target totals sized by the number of LeaderSkillTargetType names; casting a target type
	/// to int as the index only works while that enum's values run from 0 to count - 1.
	/// </summary>
	float[] HpUpRate = new float[System.Enum.GetNames(typeof(Refer.LeaderSkillTargetType)).Length];
	float[] SpUpRate = new float[System.Enum.GetNames(typeof(Refer.LeaderSkillTargetType)).Length];
	float[] DamageUpRate = new float[System.Enum.GetNames(typeof(Refer.LeaderSkillTargetType)).Length];
	float[] DamageTakenDownRate = new float[System.Enum.GetNames(typeof(Refer.LeaderSkillTargetType)).Length];
	float[] HitUpRate = new float[System.Enum.GetNames(typeof(Refer.LeaderSkillTargetType)).Length];
	float[] AgiUpRate = new float[System.Enum.GetNames(typeof(Refer.LeaderSkillTargetType)).Length];
	float[] HealUpRate = new float[System.Enum.GetNames(typeof(Refer.LeaderSkillTargetType)).Length];
	float[] SpHealUpRate = new float[System.Enum.GetNames(typeof(Refer.LeaderSkillTargetType)).Length];
	float[] SpRate = new float[System.Enum.GetNames(typeof(Refer.LeaderSkillTargetType)).Length];
	float[] SpeedUpRate = new float[System.Enum.GetNames(typeof(Refer.LeaderSkillTargetType)).Length];
	/// <summary>
	/// Held as an integer and divided by 10000 in GetActionSkillUpRate, unlike the float tables
	/// here, which are returned unscaled.
	/// </summary>
	int[] ActionSkillUpRate = new int[System.Enum.GetNames(typeof(Refer.LeaderSkillTargetType)).Length];
	float[] BadStatusAddUpRate = new float[System.Enum.GetNames(typeof(Refer.LeaderSkillTargetType)).Length];
	/// <summary>
	/// Element tables are indexed [target type, element]; the Rate tables are divided by 10000 when
	/// read and the Fixed tables are returned raw.
	/// </summary>
	int[,] ElementUpRate = new int[System.Enum.GetNames(typeof(Refer.LeaderSkillTargetType)).Length,System.Enum.GetNames(typeof(Refer.ElementType)).Length];
	int[,] ElementUpFixed = new int[System.Enum.GetNames(typeof(Refer.LeaderSkillTargetType)).Length,System.Enum.GetNames(typeof(Refer.ElementType)).Length];
	int[,] ElementNormalUpRate = new int[System.Enum.GetNames(typeof(Refer.LeaderSkillTargetType)).Length,System.Enum.GetNames(typeof(Refer.ElementType)).Length];
	int[,] ElementNormalUpFixed = new int[System.Enum.GetNames(typeof(Refer.LeaderSkillTargetType)).Length,System.Enum.GetNames(typeof(Refer.ElementType)).Length];
	int[,] ElementActionSkillUpRate = new int[System.Enum.GetNames(typeof(Refer.LeaderSkillTargetType)).Length,System.Enum.GetNames(typeof(Refer.ElementType)).Length];
	int[,] ElementActionSkillUpFixed = new int[System.Enum.GetNames(typeof(Refer.LeaderSkillTargetType)).Length,System.Enum.GetNames(typeof(Refer.ElementType)).Length];
	float[] AttackSpeedUpRate = new float[System.Enum.GetNames(typeof(Refer.LeaderSkillTargetType)).Length];
	
	
	/// <summary>
	/// Initializes a new instance of the <see cref="InGameLeaderSkill"/> class.
	/// </summary>
	public InGameLeaderSkill()
	{
        // BuildingEffectUpRate is not assigned here and starts at the float default of 0.
        this.SoulUpRate = 0f;
        this.GoldUpRate = 0f;

        // Reads global player state, so the player's status must be loaded before this object is
        // built; for example, a highest tribe ID of 5 gives length 6 and valid indices 0 to 5.
        int length = Singleton<GlobalDataManager>.I.m_Player.status.GetMaxTribeID + 1; // 0-indexed, so just add 1
        this.TribeHpUpRate = new float[length];
        this.TribeSpUpRate = new float[length];
        this.TribeDamageUpRate = new float[length];
        this.TribeDamageTakenDownRate = new float[length];
        this.TribeHitUpRate = new float[length];
        this.TribeHealUpRate = new float[length];
        this.TribeSpRate = new float[length];
        this.TribeSpeedUpRate = new float[length];
        this.TribeAttackSpeedUpRate = new float[length];
        // The element dimension comes first here, so the tribe range checks on this table use
        // GetLength(1), not Length.
        this.TribeElementUpRate = new int[System.Enum.GetNames(typeof(Refer.ElementType)).Length,length];
        this.TribeActionSkillUpRate = new int[length];
        this.TribeBadStatusAddUpRate = new float[length];
	}
	
	
	/// <summary>
	/// ソウルUP率.
	/// </summary>
	/// <value>The soul up rate.</value>
	public float SoulUpRate
	{
		get;
		private set;
	}
	
	
	/// <summary>
	/// ゴールドUP率.
	/// </summary>
	/// <value>The gold up rate.</value>
	public float GoldUpRate
	{
		get;
		private set;
	}
	
	
	/// <summary>
	/// 都市効果UP率.
	/// </summary>
	/// <value>The building effect up rate.</value>
	public float BuildingEffectUpRate
	{
		get;
		private set;
	}
	
	
	/// <summary>
	/// Sets up my leader skill.
	/// </summary>
	/// <param name="skill">Skill.</param>
	public void SetupMyLeaderSkill( LeaderSkill skill )
	{
		// Same path as SetupFriendLeaderSkill; both add into one shared set of totals, so calling
		// either more than once stacks the skill again.
		SetupLeaderSkill( skill );
	}
	
	
	/// <summary>
	/// Sets up friend leader skill.
	/// </summary>
	/// <param name="skill">Skill.</param>
	public void SetupFriendLeaderSkill( LeaderSkill skill )
	{
		SetupLeaderSkill( skill );
	}
	
	
	/// <summary>
	/// Sets up leader skill.
	/// </summary>
	/// <param name="skill">Skill.</param>
	private void SetupLeaderSkill( LeaderSkill skill )
	{
		// The skill's target type is used as the index unchecked, so a value outside the enum's
		// count throws IndexOutOfRangeException.
		HpUpRate[(int)skill.TargetType] += skill.HpUpRate;
		SpUpRate[(int)skill.TargetType] += skill.SpUpRate;
		DamageUpRate[(int)skill.TargetType] += skill.DamageUpRate;
		DamageTakenDownRate[(int)skill.TargetType] += skill.DamageTakenDownRate;
		HitUpRate[(int)skill.TargetType] += skill.HitUpRate;
		AgiUpRate[(int)skill.TargetType] += skill.AgiUpRate;
		HealUpRate[(int)skill.TargetType] += skill.HealUpRate;
		SpHealUpRate[(int)skill.TargetType] += skill.SpHealUpRate;
		SpRate[(int)skill.TargetType] += skill.SpRate;
		SpeedUpRate[(int)skill.TargetType] += skill.SpeedUpRate;
		// The skill's ElementType is also used unchecked as the second index of each element
		// table.
		ElementUpRate[(int)skill.TargetType,(int)skill.ElementType] += skill.ElementUpRate;
		ElementUpFixed[(int)skill.TargetType,(int)skill.ElementType] += skill.ElementUpFixed;
		ElementNormalUpRate[(int)skill.TargetType,(int)skill.ElementType] += skill.ElementNormalUpRate;
		ElementNormalUpFixed[(int)skill.TargetType,(int)skill.ElementType] += skill.ElementNormalUpFixed;
		ElementActionSkillUpRate[(int)skill.TargetType,(int)skill.ElementType] += skill.ElementActionSkillUpRate;
		ElementActionSkillUpFixed[(int)skill.TargetType,(int)skill.ElementType] += skill.ElementActionSkillUpFixed;
		AttackSpeedUpRate[(int)skill.TargetType] += skill.AttackSpeedUpRate;
		ActionSkillUpRate[(int)skill.TargetType] += skill.ActionSkillUpRate;
		BadStatusAddUpRate[(int)skill.TargetType] += skill.BadStatusAddUpRate;	
		
		// Tribe IDs outside the array are skipped without error, and an ID listed twice adds the
		// rate twice; for example, types [1, 1, 40] with rate 0.1 and length 10 add 0.2 to tribe 1
		// and ignore 40.
		foreach( int tribeType in skill.AttackSpeedUpTribeTypes )
		{
			if( 0 <= tribeType && tribeType < this.TribeAttackSpeedUpRate.Length )
			{
				this.TribeAttackSpeedUpRate[tribeType] += skill.AttackSpeedUpTribeRate;
			}
		}
		
		foreach( int tribeType in skill.HpUpTribeTypes )
		{
			if( 0 <= tribeType && tribeType < this.TribeHpUpRate.Length )
			{
				this.TribeHpUpRate[tribeType] += skill.HpUpTribeRate;
			}
		}
		
		foreach( int tribeType in skill.SpUpTribeTypes )
		{
			if( 0 <= tribeType && tribeType < this.TribeSpUpRate.Length )
			{
				this.TribeSpUpRate[tribeType] += skill.SpUpTribeRate;
			}
		}
		
		foreach( int tribeType in skill.DamageUpTribeTypes )
		{
			if( 0 <= tribeType && tribeType < this.TribeDamageUpRate.Length )
			{
				this.TribeDamageUpRate[tribeType] += skill.DamageUpTribeRate;
			}
		}
		
		foreach( int tribeType in skill.DamageTakenDownTribeTypes )
		{
			if( 0 <= tribeType && tribeType < this.TribeDamageTakenDownRate.Length )
			{
				this.TribeDamageTakenDownRate[tribeType] += skill.DamageTakenDownTribeRate;
			}
		}
		
		foreach( int tribeType in skill.HitUpTribeTypes )
		{
			if( 0 <= tribeType && tribeType < this.TribeHitUpRate.Length )
			{
				this.TribeHitUpRate[tribeType] += skill.HitUpTribeRate;
			}
		}
		
		foreach( int tribeType in skill.HealUpTribeTypes )
		{
			if( 0 <= tribeType && tribeType < this.TribeHealUpRate.Length )
			{
				this.TribeHealUpRate[tribeType] += skill.HealUpTribeRate;
			}
		}
		
		foreach( int tribeType in skill.ElementUpTribeTypes )
		{
			// The tribe is checked against the second dimension, and the row is the skill's
			// element; only the tribe index is range-checked.
			if( 0 <= tribeType && tribeType < this.TribeElementUpRate.GetLength(1) )
			{
				this.TribeElementUpRate[(int)skill.ElementType,tribeType] += skill.ElementUpTribeRate;
			}
		}
		
		foreach( int tribeType in skill.SpTribeTypes )
		{
			if( 0 <= tribeType && tribeType < this.TribeSpRate.Length )
			{
				this.TribeSpRate[tribeType] += skill.SpTribeRate;
			}
		}
		
		foreach( int tribeType in skill.SpeedUpTribeTypes )
		{
			if( 0 <= tribeType && tribeType < this.TribeSpeedUpRate.Length )
			{
				this.TribeSpeedUpRate[tribeType] += skill.SpeedUpTribeRate;
			}
		}
		
		foreach( int tribeType in skill.ActionSkillUpTribeTypes )
		{
			if( 0 <= tribeType && tribeType < this.TribeActionSkillUpRate.Length )
			{
				this.TribeActionSkillUpRate[tribeType] += skill.ActionSkillUpTribeRate;
			}
		}
		
		foreach( int tribeType in skill.BadStatusAddUpTribeTypes )
		{
			if( 0 <= tribeType && tribeType < this.TribeBadStatusAddUpRate.Length )
			{
				this.TribeBadStatusAddUpRate[tribeType] += skill.BadStatusAddUpTribeRate;
			}
		}
		
		// These totals have no target or tribe split; they simply sum across every skill set up on
		// this object.
		this.SoulUpRate += skill.SoulUpRate;
		this.GoldUpRate += skill.GoldUpRate;
		this.BuildingEffectUpRate += skill.BuildingEffectUpRate;
	}
	
	
	/// <summary>
	/// Gets up rate.
	/// </summary>
	/// <param name="type">Type.</param>
	public float GetHpUpRate(Refer.WeaponType type, List<int> tribeTypes )
	{
		// Sums the target-type entry, the index-0 entry and each valid tribe entry. For example,
		// target 0.1, index 0 0.05, and tribes [2, 99] with tribe 2 at 0.2 and 10 tribe slots give
		// 0.35, with 99 skipped. A null list throws when the foreach runs.
		float hpUpRate = 0f;

		hpUpRate = this.HpUpRate[(int)GetLeaderSKillTargetTypeByWeaponType(type)];
		hpUpRate += this.HpUpRate[(int)0];
		
		// A tribe that appears twice in the query list is counted twice.
		foreach( int tribeType in tribeTypes )
		{
			if( 0 <= tribeType && tribeType < this.TribeHpUpRate.Length )
			{
				hpUpRate += this.TribeHpUpRate[tribeType];
			}
		}
		
		return hpUpRate;
	}
	
	
	/// <summary>
	/// Gets up rate.
	/// </summary>
	/// <param name="type">Type.</param>
	public float GetSpUpRate(Refer.WeaponType type, List<int> tribeTypes )
	{
		float spUpRate = 0f;
		
		// Same shape as GetHpUpRate: target entry plus index 0 plus the valid tribe entries,
		// returned unscaled.
		spUpRate = this.SpUpRate[(int)GetLeaderSKillTargetTypeByWeaponType(type)];
		spUpRate += this.SpUpRate[(int)0];
		
		foreach( int tribeType in tribeTypes )
		{
			if( 0 <= tribeType && tribeType < this.TribeSpUpRate.Length )
			{
				spUpRate += this.TribeSpUpRate[tribeType];
			}
		}
		
		return spUpRate;
	}
	
	
	/// <summary>
	/// Gets up rate.
	/// </summary>
	/// <param name="type">Type.</param>
	public float GetDamageUpRate(Refer.WeaponType type, List<int> tribeTypes )
	{
		float damageUpRate = 0f;
		
		// Target entry plus index 0 plus the valid tribe entries, returned unscaled.
		damageUpRate = this.DamageUpRate[(int)GetLeaderSKillTargetTypeByWeaponType(type)];
		damageUpRate += this.DamageUpRate[(int)0];
		
		foreach( int tribeType in tribeTypes )
		{
			if( 0 <= tribeType && tribeType < this.TribeDamageUpRate.Length )
			{
				damageUpRate += this.TribeDamageUpRate[tribeType];
			}
		}
		
		return damageUpRate;
	}
	
	
	/// <summary>
	/// Gets up rate.
	/// </summary>
	/// <param name="type">Type.</param>
	public float GetDamageTakenDownRate(Refer.WeaponType type, List<int> tribeTypes )
	{
		float damageTakenDownRate = 0f;
		
		// Target entry plus index 0 plus the valid tribe entries, returned unscaled.
		damageTakenDownRate = this.DamageTakenDownRate[(int)GetLeaderSKillTargetTypeByWeaponType(type)];
		damageTakenDownRate += this.DamageTakenDownRate[(int)0];
		
		foreach( int tribeType in tribeTypes )
		{
			if( 0 <= tribeType && tribeType < this.TribeDamageTakenDownRate.Length )
			{
				damageTakenDownRate += this.TribeDamageTakenDownRate[tribeType];
			}
		}
		
		return damageTakenDownRate;
	}
	
	
	/// <summary>
	/// Gets up rate.
	/// </summary>
	/// <param name="type">Type.</param>
	public float GetHitUpRate(Refer.WeaponType type, List<int> tribeTypes )
	{
		float hitUpRate = 0f;
		
		// Target entry plus index 0 plus the valid tribe entries, returned unscaled.
		hitUpRate = this.HitUpRate[(int)GetLeaderSKillTargetTypeByWeaponType(type)];
		hitUpRate += this.HitUpRate[(int)0];
		
		foreach( int tribeType in tribeTypes )
		{
			if( 0 <= tribeType && tribeType < this.TribeHitUpRate.Length )
			{
				hitUpRate += this.TribeHitUpRate[tribeType];
			}
		}
		
		return hitUpRate;
	}
	
	
	/// <summary>
	/// Gets up rate.
	/// </summary>
	/// <param name="type">Type.</param>
	public float GetAgiUpRate(Refer.WeaponType type )
	{
		// Agility has no tribe table, so only the weapon's target entry and index 0 are summed.
		float agiUpRate = 0f;
		
		agiUpRate = this.AgiUpRate[(int)GetLeaderSKillTargetTypeByWeaponType(type)];
		agiUpRate += this.AgiUpRate[(int)0];
		
		return agiUpRate;
	}
	
	
	/// <summary>
	/// Gets up rate.
	/// </summary>
	/// <param name="type">Type.</param>
	public float GetHealUpRate(Refer.WeaponType type, List<int> tribeTypes )
	{
		float healUpRate = 0f;
		
		// Target entry plus index 0 plus the valid tribe entries, returned unscaled.
		healUpRate = this.HealUpRate[(int)GetLeaderSKillTargetTypeByWeaponType(type)];
		healUpRate += this.HealUpRate[(int)0];
		
		foreach( int tribeType in tribeTypes )
		{
			if( 0 <= tribeType && tribeType < this.TribeHealUpRate.Length )
			{
				healUpRate += this.TribeHealUpRate[tribeType];
			}
		}
		
		return healUpRate;
	}
	
	
	/// <summary>
	/// Gets up rate.
	/// </summary>
	/// <param name="type">Type.</param>
	public float GetSpHealUpRate(Refer.WeaponType type )
	{
		// SP heal has no tribe table, so only the target entry and index 0 are summed.
		float spHealUpRate = 0f;
		
		spHealUpRate = this.SpHealUpRate[(int)GetLeaderSKillTargetTypeByWeaponType(type)];
		spHealUpRate += this.SpHealUpRate[(int)0];
		
		return spHealUpRate;
	}
	
	
	/// <summary>
	/// Gets up rate.
	/// </summary>
	/// <param name="type">Type.</param>
	public float GetSpRate(Refer.WeaponType type, List<int> tribeTypes )
	{
		float spRate = 0;
		
		// Target entry plus index 0 plus the valid tribe entries, returned unscaled.
		spRate = this.SpRate[(int)GetLeaderSKillTargetTypeByWeaponType(type)];
		spRate += this.SpRate[(int)0];
		
		foreach( int tribeType in tribeTypes )
		{
			if( 0 <= tribeType && tribeType < this.TribeSpRate.Length )
			{
				spRate += this.TribeSpRate[tribeType];
			}
		}
		
		return spRate;
	}
	
	
	/// <summary>
	/// Gets up rate.
	/// </summary>
	/// <param name="type">Type.</param>
	public float GetSpeedUpRate(Refer.WeaponType type, List<int> tribeTypes )
	{
		float speedUpRate = 0f;
		
		// Target entry plus index 0 plus the valid tribe entries, returned unscaled.
		speedUpRate = this.SpeedUpRate[(int)GetLeaderSKillTargetTypeByWeaponType(type)];
		speedUpRate += this.SpeedUpRate[(int)0];
		
		foreach( int tribeType in tribeTypes )
		{
			if( 0 <= tribeType && tribeType < this.TribeSpeedUpRate.Length )
			{
				speedUpRate += this.TribeSpeedUpRate[tribeType];
			}
		}
		
		return speedUpRate;
	}
	
	
	/// <summary>
	/// Gets up rate.
	/// </summary>
	/// <param name="type">Type.</param>
	public float GetElementUpRate(Refer.WeaponType type, int elementType, List<int> tribeTypes )
	{
		// Integer parts are summed first and divided by 10000 at the end; for example, target
		// 1500, index 0 500 and a tribe 1000 give 3000 / 10000 = 0.3. elementType itself is not
		// range-checked.
		int elementUpRate = 0;
		
		elementUpRate = this.ElementUpRate[(int)GetLeaderSKillTargetTypeByWeaponType(type),elementType];
		elementUpRate += this.ElementUpRate[(int)0,elementType];
		
		foreach( int tribeType in tribeTypes )
		{
			if( 0 <= tribeType && tribeType < this.TribeElementUpRate.GetLength(1) )
			{
				// Reads the [element, tribe] table, matching the order used when it was filled in
				// SetupLeaderSkill.
				elementUpRate += this.TribeElementUpRate[elementType,tribeType];
			}
		}
		
		return elementUpRate / 10000f;
	}
	
	
	/// <summary>
	/// Gets up rate.
	/// </summary>
	/// <param name="type">Type.</param>
	public int GetElementUpFixed(Refer.WeaponType type, int elementType)
	{
		// Fixed element bonus has no tribe part and is returned as a raw integer, with no scaling.
		int elementUpFixed = 0;
		
		elementUpFixed = this.ElementUpFixed[(int)GetLeaderSKillTargetTypeByWeaponType(type),elementType];
		elementUpFixed += this.ElementUpFixed[(int)0,elementType];

		return elementUpFixed;
	}
	
	
	/// <summary>
	/// Gets up rate.
	/// </summary>
	/// <param name="type">Type.</param>
	public float GetElementNormalUpRate(Refer.WeaponType type, int elementType)
	{
		// Integer sum of the target entry and index 0, divided by 10000; for example, 250 + 250
		// gives 0.05.
		int elementNormalUpRate = 0;
		
		elementNormalUpRate = this.ElementNormalUpRate[(int)GetLeaderSKillTargetTypeByWeaponType(type),elementType];
		elementNormalUpRate += this.ElementNormalUpRate[(int)0,elementType];
		
		return elementNormalUpRate / 10000f;
	}
	
	
	/// <summary>
	/// Gets up rate.
	/// </summary>
	/// <param name="type">Type.</param>
	public int GetElementNormalUpFixed(Refer.WeaponType type, int elementType)
	{
		// Raw integer sum of the target entry and index 0, with no tribe part.
		int elementNormalUpFixed = 0;
		
		elementNormalUpFixed = this.ElementNormalUpFixed[(int)GetLeaderSKillTargetTypeByWeaponType(type),elementType];
		elementNormalUpFixed += this.ElementNormalUpFixed[(int)0,elementType];
		
		return elementNormalUpFixed;
	}
	
	
	/// <summary>
	/// Gets up rate.
	/// </summary>
	/// <param name="type">Type.</param>
	public float GetElementActionSkillUpRate(Refer.WeaponType type, int elementType)
	{
		// Integer sum of the target entry and index 0, divided by 10000, with no tribe part.
		int elementActionSkillUpRate = 0;
		
		elementActionSkillUpRate = this.ElementActionSkillUpRate[(int)GetLeaderSKillTargetTypeByWeaponType(type),elementType];
		elementActionSkillUpRate += this.ElementActionSkillUpRate[(int)0,elementType];
		
		return elementActionSkillUpRate / 10000f;
	}
	
	
	/// <summary>
	/// Gets up rate.
	/// </summary>
	/// <param name="type">Type.</param>
	public int GetElementActionSkillUpFixed(Refer.WeaponType type, int elementType)
	{
		// Raw integer sum of the target entry and index 0, with no tribe part.
		int elementActionSkillUpFixed = 0;
		
		elementActionSkillUpFixed = this.ElementActionSkillUpFixed[(int)GetLeaderSKillTargetTypeByWeaponType(type),elementType];
		elementActionSkillUpFixed += this.ElementActionSkillUpFixed[(int)0,elementType];
		
		return elementActionSkillUpFixed;
	}
	
	
	/// <summary>
	/// Gets up rate.
	/// </summary>
	/// <param name="type">Type.</param>
	public float GetAttackSpeedUpRate(Refer.WeaponType type, List<int> tribeTypes )
	{
		float attackSpeedUpRate = 0f;
		
		// Target entry plus index 0 plus the valid tribe entries, returned unscaled.
		attackSpeedUpRate = this.AttackSpeedUpRate[(int)GetLeaderSKillTargetTypeByWeaponType(type)];
		attackSpeedUpRate += this.AttackSpeedUpRate[(int)0];
		
		foreach( int tribeType in tribeTypes )
		{
			if( 0 <= tribeType && tribeType < this.TribeAttackSpeedUpRate.Length )
			{
				attackSpeedUpRate += this.TribeAttackSpeedUpRate[tribeType];
			}
		}
		
		return attackSpeedUpRate;
	}

	
	/// <summary>
	/// Gets up rate.
	/// </summary>
	/// <param name="type">Type.</param>
	public float GetActionSkillUpRate(Refer.WeaponType type, List<int> tribeTypes )
	{
		// Summed as integers and divided by 10000 only once at the end; for example, target 2000,
		// index 0 0 and a tribe 500 give 0.25.
		int actionSkillUpRate = 0;
		
		actionSkillUpRate = this.ActionSkillUpRate[(int)GetLeaderSKillTargetTypeByWeaponType(type)];
		actionSkillUpRate += this.ActionSkillUpRate[(int)0];
		
		foreach( int tribeType in tribeTypes )
		{
			if( 0 <= tribeType && tribeType < this.TribeActionSkillUpRate.Length )
			{
				actionSkillUpRate += this.TribeActionSkillUpRate[tribeType];
			}
		}
		
		return actionSkillUpRate / 10000f;
	}
	
	
	/// <summary>
	/// Gets up rate.
	/// </summary>
	/// <param name="type">Type.</param>
	public float GetBadStatusAddUpRate(Refer.WeaponType type, List<int> tribeTypes )
	{
		// Float sum of the target entry, index 0 and the valid tribe entries, returned without the
		// 10000 scaling.
		float actionSkillUpRate = 0;
		
		actionSkillUpRate = this.BadStatusAddUpRate[(int)GetLeaderSKillTargetTypeByWeaponType(type)];
		actionSkillUpRate += this.BadStatusAddUpRate[(int)0];
		
		foreach( int tribeType in tribeTypes )
		{
			if( 0 <= tribeType && tribeType < this.TribeBadStatusAddUpRate.Length )
			{
				actionSkillUpRate += this.TribeBadStatusAddUpRate[tribeType];
			}
		}
		
		return actionSkillUpRate;
	}


	
	/// <summary>
	/// Gets the type of the leader SK ill target.
	/// </summary>
	/// <returns>The leader SK ill target type.</returns>
	private Refer.LeaderSkillTargetType GetLeaderSKillTargetTypeByWeaponType(Refer.WeaponType weaponType)
	{
		// Maps each listed weapon to the target-type row the getters read; any weapon type not
		// listed falls through to Swordsman below.
		switch ( weaponType ) {
			case Refer.WeaponType.Sword: return Refer.LeaderSkillTargetType.Swordsman;
			case Refer.WeaponType.Glove: return Refer.LeaderSkillTargetType.Boxer;
			case Refer.WeaponType.Axe: return Refer.LeaderSkillTargetType.Axeman;
			case Refer.WeaponType.Spear: return Refer.LeaderSkillTargetType.Spearman;
			case Refer.WeaponType.Bow: return Refer.LeaderSkillTargetType.Archer;
			case Refer.WeaponType.Rod: return Refer.LeaderSkillTargetType.Sorcerer;
			case Refer.WeaponType.DoubleSword: return Refer.LeaderSkillTargetType.DoubleSwordsman;
			case Refer.WeaponType.RiderLance: return Refer.LeaderSkillTargetType.Rider;
		}
		
		return Refer.LeaderSkillTargetType.Swordsman;
	}
}
