/*
 * Shared definitions of the game: the enums that game data, the server and the screens refer to
 * by number.
 */
namespace Refer
{
	/// <summary>
	/// The weapon kind; card and weapon ids carry it as a digit (1 to 8).
	/// </summary>
	public enum WeaponType
	{
		None = 0,
		Sword,
		Axe,
		Bow,
		Rod,
		Glove,
		Spear,
		DoubleSword,
		RiderLance,
	}

	/// <summary>
	/// A weapon's element as the weapon data gives it.
	/// </summary>
	public enum WeaponElement
	{
		None = 0,
		Fire,
		Water,
		Thunder,
		Dark,
		Light,
	}

	public enum WeaponAttribute
	{
		None = 0,
		Slash,
		Beat,
		Stab,
		Magic,
	}

	/// <summary>
	/// An attack's element, the same numbers as WeaponElement. None is also written NONE and Non.
	/// </summary>
	public enum ElementType
	{
		None = 0,
		NONE = 0,
		Non = 0,
		Fire,
		Water,
		Thunder,
		Dark,
		Light,
		Max,
	}

	public enum AbnormalState
	{
		None = 0,
		Flame,
		Slow,
		Shock,
		Dark,
		Sleep,
		Freeze,
		Poison,
		SpPoison,
		Confusion,
		ChocolateCovered,
		DevilFreeze,
	}

	public enum Element_BreakType
	{
		Burning = 0,
		Slow,
		Shock,
		Darkness,
		Sleep,
		Freeze,
		Poison,
		DevilFreeze,
		Petrification,
	}

	public enum StatusAilmentsInvalid
	{
		Burning = 0,
		SpeedLoss,
		ElectricShock,
		Paralysis,
		Dark,
		Freeze,
		Poison,
		SPReductionPoison,
		SkillInvalid,
		Conversion,
		Confusion,
		ChocolateCoveredInvalid,
	}

	public enum ElementAttackInvalid
	{
		None = 0,
		Fire,
		Water,
		Thunder,
	}

	/// <summary>
	/// Kinds of action skill; arrays are sized by the number of names.
	/// </summary>
	public enum ActionSkillCategory
	{
		NearAttack = 0,
		FarAttack,
		Heal,
		Reinforcement,
		OperationAttack,
		AlwaysHitAttack,
		NonAlert,
	}

	/// <summary>
	/// Whom a hit reaches, as the attack data gives it.
	/// </summary>
	public enum AttackTarget
	{
		Myself = 0,
		Friend,
		Enemy,
		FriendWithoutMyself,
		AllWithoutMyself,
		FriendAndReservesWithoutMyself,
	}

	/// <summary>
	/// Whether a skill's number is an amount or a rate.
	/// </summary>
	public enum ValueType
	{
		Value = 0,
		Rate,
	}

	public enum ParameterType
	{
		Unknown = 0,
		Hp,
		Sp,
		Atk,
		Def,
		Hit,
		Agi,
	}

	/// <summary>
	/// Which weapon's holders a leader skill raises, in WeaponType order after All.
	/// </summary>
	public enum LeaderSkillTargetType
	{
		All = 0,
		Swordsman,
		Axeman,
		Archer,
		Sorcerer,
		Boxer,
		Spearman,
		DoubleSwordsman,
		Rider,
	}

	/// <summary>
	/// A passive skill's category: its id divided by 100000.
	/// </summary>
	public enum PassiveSkillCategory
	{
		None = 0,
		HpUp,
		SpUp,
		AtkUp,
		DefUp,
		HitUp,
		MoveSpeedUp,
		AttackSpeedUp,
		SensorUp,
		ElementAtkUp,
		ElementWaterAtkUp,
		ElementThunderAtkUp,
		ElementLightAtkUp,
		ElementDarkAtkUp,
		ElementAtkMultiUp,
		ElementAttackInvalid,
		StatusAilmentsInvalid,
		MultiStatusAilmentsInvalid,
		StatusAilmentUp,
		StatusAilmentDown,
		StatusSkillUp,
		HpRegeneration,
		ConditionalRegen,
		HpAbsorption,
		SpOff,
		SpLeak,
		SpDistribute,
		ConditionSpOff,
		KillGain,
		IntervalKillGain,
		KillGuilty,
		KillBuffUp,
		KillBuffDown,
		KillElementBuffUp,
		BadStatusKiller,
		MultiBadStatusKiller,
		RaceKiller,
		JobKiller,
		InevitableKill,
		InstantDeathImmunity,
		InstantDeathImmunityLoss,
		DeathAwakening,
		Counter,
		CounterAttackUp,
		CounterRateUpper,
		CounterSpRecoveryUp,
		CounterSpAppendRecoveryUp,
		OnCounterSuccess,
		JustGuardRecover,
		ShieldDurabilityUp,
		ShieldSpRecoveryUp,
		ShieldLevelBuffAddition,
		ChargeUp,
		ChargeTimeReduction,
		ActionGaugeUp,
		ActionSkillCategoryBuff,
		AttackSkillBuff,
		ConditionActionSkillBuff,
		ConditionBuff,
		MultiConditionBuff,
		NormalStrike,
		BackAttackIncrease,
		DamageOffUp,
		DamageOffUpWhileFlying,
		HpAdvantageSpLossUp,
		LoneWolfUp,
		HatePower,
		Reinforcement,
		SpreadBuff,
		SpoilAdd,
		ParameterBuffCount,
		ChangeTribe,
		EffectPerCharacterType,
		BuffAdditionAccelerationBuff,
		DeBuffAdditionAccelerationBuff,
		SpecialDebuffAdditionAccelerationBuff,
		BuffExpansionForcedSkill,
		BuffExpansionHealingMagic,
		BuffExpansionSystemBuff,
	}

	public enum ConditionStateIncrease
	{
		CrisisBuff = 0,
		HPInAbundanceBuff,
		CrisisMultipleStatsbuff,
		HPInAbundanceMultistatsBuff,
	}

	public enum ConditionSkillAtkUp
	{
		SPPinchActionSkillBuff = 0,
		SPInAbundanceActionSkillStrike,
	}

	public enum ConditionSPDown
	{
		SPDownInCrisis = 0,
		SPDownInplentyHP,
	}

	public enum SpecialEffectType
	{
		Normal = 0,
		ActionSkill,
		CommonUse,
	}

	/// <summary>
	/// A character status (buff, debuff or ailment), as the hit data's effect number gives it.
	/// </summary>
	public enum Status
	{
		None = 0,
		AtkUp,
		AtkDown,
		DefUp,
		DefDown,
		HitUp,
		SpeedUp,
		SpeedDown,
		AttackSpeedUp,
		AttackSpeedDown,
		DebuffSpeedDown,
		HealUp,
		DamageCut,
		DamageDown,
		DamageReflection,
		Invincible,
		Poison,
		Burning,
		Shock,
		Stun,
		Sleep,
		Freeze,
		DevilFreeze,
		Darkness,
		ChocolateCovered,
		Conversion,
		SkillBan,
		Stickiness,
		Smart,
		Carrying,
		Transform,
		TransAmSystem,
		ElementUp,
		ElementDamageUp,
		AtkUpTimes,
		SkillAtkUpTimes,
		SkillSpDownTimes,
		ChangeNormalAttack,
		Absorption,
		GenericAbsorption,
		AttackDrain,
		CounterAttackBuff,
		MentalConcentration,
		MentalUpsage,
		NogateAttackBarrier,
		StatusBarrier,
		ShieldLevelBuff,
		PartyRegen,
		PartySPRegen,
		Resurrection,
		RaceKiller,
		RaceKillerAdd,
		SummonsMonster,
		AbnormalAcumulationGrant,
		OrchestraBuff,
		OrchestraAtkBuff,
		OrchestraDefBuff,
		OrchestraSpeedBuff,
		OrchestraAtkSpeedBuff,
		OrchestraDamageCutBuff,
		ShadowClone,
		ShadowCloneChase,
		ShadowCloneFunnel,
		ShadowCloneStand,
		RuleNoChange,
		RuleNoRolling,
		RuleNoRun,
		RuleNoSkill,
	}

	/// <summary>
	/// Character state ids these states report.
	/// </summary>
	public enum State
	{
		Idle = 0,
		Move,
		Attack,
		Damage,
		DamageBlast,
		CannonWarp,
		Working,
	}

	/// <summary>
	/// Motion ids played directly.
	/// </summary>
	public enum MOTION_ID_DEFINE
	{
		WAIT = 0,
		WALK,
		RUN,
		DAMAGE,
		REVIVAL,
		WORKING,
	}

	public enum MotionKind
	{
		Wait = 0,
		Walk,
		Run,
		WalkStealthily,
		RunStealthily,
	}

	public enum MotionCategory
	{
		NORMAL = 0,
		ACTION_SKILL,
	}

	public enum EnemyAnimationType
	{
		Wait = 0,
		Wait2,
		Damage,
		Damage2,
		WaitStun,
		WaitStun2,
		Die,
		Die2,
		Action1,
	}

	public enum HitEffect
	{
		None = 0,
		GripDamage,
	}

	/// <summary>
	/// Emotion stamps; UI_EmotionButton indexes its name messages by these 0 to 5, in this order.
	/// </summary>
	public enum EmotionType
	{
		Handwaving = 0,
		Bowing,
		Banzai,
		HighFive,
		Dogeza,
		Distress,
	}

	/// <summary>
	/// Town building kinds; the shop filter buttons are named after them.
	/// </summary>
	public enum BuildingCategory
	{
		None = 0,
		House,
		Resource,
		TrainingField,
		Laboratory,
		Decoration,
	}

	public enum BuildingResourceType
	{
		None = 0,
		Money,
		Soul,
	}

	/// <summary>
	/// A placed building's status, the same numbers as BuildingModel.Status.
	/// </summary>
	public enum TownBuildingStatusType
	{
		Construction = 0,
		Complecated,
		Waste,
		LevelUp,
		Keep,
	}

	/// <summary>
	/// A building's facing in quarter turns.
	/// </summary>
	public enum TownDirectionType
	{
		Type0 = 0,
		Type1,
		Type2,
		Type3,
	}

	public enum ItemType
	{
		None = 0,
		Gold,
		Soul,
		Card,
		Weapon,
		Item,
		TownDecoration,
		Hp,
		Sp,
	}

	public enum QuestBonusType
	{
		Bp = 0,
		Soul,
		Money,
		Exp,
		Love,
	}

	// The guild skill's type: 0 is none, 1 a status up, 2 a quest bonus (as the tree item's gem table).
	public enum GuildTreeType
	{
		StatusUp = 1,
		QuestBonus,
	}

	public enum BoostCategory
	{
		None = 0,
		Exp,
		Money,
		Soul,
		Rune,
		Love,
	}

	public enum QuestAISystemStageEvent
	{
		DefenceCarryingTargetToGoal = 0,
		DefenceCarryingForTimeLate,
	}

	public enum AppearCondition
	{
		None = 0,
		FlagSwitch,
	}

	/// <summary>
	/// A talk event's state, the same numbers as CardModel.Param.TalkEventStatus.
	/// </summary>
	public enum TalkEvent
	{
		Lock = 0,
		Open,
		EventEnd,
	}

	public enum TimeZone
	{
		Mid_daytime = 0,
		Evening,
		Night,
		Dark,
		Fushigi,
	}

	/// <summary>
	/// A hunting quest's adventure skill (the quest's adType).
	/// </summary>
	public enum AdventureSkill
	{
		None = 0,
	}
}
