/*
 * Turns one passive-skill record (a skill id, a value type, a display type and six integers) into
 * typed effect values that other code reads through getters, flags and nested parameter objects.
 * The constructor splits the skill id into a category and a sub-category and stores the six
 * integers in nums. It then fills the per-category action skill buff array and calls
 * SetupParameters, which switches on the category and runs at most one setup routine; that routine
 * decodes nums into the matching fields and Has flags. Each setup routine has its own number
 * format: whole percent divided by 100, tenths of a percent divided by 1000, or raw values. In
 * most of them -1 or a non-positive entry means the slot is unused.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Every decoded value is written during construction. Most properties have private setters, so
/// outside code mainly reads them. The exceptions are the public fields, the nested parameter
/// objects and the SpDistributeRate setter, which callers can change afterwards.
/// </summary>
public class PassiveSkill
{
		/// <summary>
		/// Filled only by SetupCounterBuff, and only when the value type is Value and the first
		/// three numbers are positive. skillId and attackId come from nums[0] and nums[1], the
		/// three order numbers from nums[2] to nums[4], and priority from nums[5].
		/// </summary>
		public class CounterBuffParam
		{
				public int skillId;
				public int attackId;
				/// <summary>
				/// The copy loop in SetupCounterBuff reads nums[2 + i] for each slot. The array
				/// length therefore decides how many numbers are copied, and any length above four
				/// would read past the six stored numbers.
				/// </summary>
				public int[] orderNos = new int[3];
				public int priority;
		}

		/// <summary>
		/// Filled by SetUpCounterTimeUp for Rate skills. Each field is set only when its source
		/// number is positive, so an unused slot stays at zero.
		/// </summary>
		public class CounterTimeUp
		{
				/// <summary>
				/// Copied as-is from nums[1], not scaled like the two rate fields.
				/// </summary>
				public int actionId;
				/// <summary>
				/// Whole percent divided by 100, so a stored 20 becomes 0.2.
				/// </summary>
				public float justTouchTimeUpRate;
				public float justDodgeColliderSizeUpRate;
		}

		/// <summary>
		/// One instance exists for each Refer.ActionSkillCategory name, held in
		/// actionSkillCategoryBuffArray. SetActionSkillCategoryBuff writes at most one entry, so
		/// the others keep zero rates.
		/// </summary>
		public class ActionSkillCategoryBuff
		{
				public float atkUpRate;
				public float elementAtkUpRate;
		}

		/// <summary>
		/// TargetStatus starts at -1 and IsActive at false, and both stay that way until
		/// SetupBadStatusKiller runs.
		/// </summary>
		public class BadStatusKillerInfo
		{
				public bool IsActive;
				public int TargetStatus = -1;
				public float Ratio;
		}

		/// <summary>
		/// TargetStatuses starts empty. SetupMultiBadStatusKiller puts a 0 at its front and then
		/// appends statuses from nums.
		/// </summary>
		public class MultiBadStatusKillerInfo
		{
				public bool IsActive;
				public List<int> TargetStatuses = new List<int> ();
				public float Ratio;
		}

		/// <summary>
		/// Written by SetupKillBuffUp with positive values and by SetupKillBuffDown with negated
		/// values. Whether the atk/def/hit amounts land in the Value fields or the Rate fields
		/// depends on the skill's value type. The two speed fields are always percent divided by
		/// 100.
		/// </summary>
		public class KillParam
		{
				public float atkUpRate;
				public float atkUpValue;
				public float defUpRate;
				public float defUpValue;
				public float hitUpRate;
				public float hitUpValue;
				public float atkSpeedUpRate;
				public float moveSpeedUpRate;

				/// <summary>
				/// Taken from nums[0] only when that number is positive, so zero means no count was
				/// given.
				/// </summary>
				public int buffLimitCount;
		}

		/// <summary>
		/// Filled only by SetupKillSpecialBuffUp. All five rates there are percent times 0.01, and
		/// spOffRate is stored negative.
		/// </summary>
		public class KillSpecialParam
		{
				public float damageCutRate;
				public float actionSkillDamageRate;
				public float actionSkillRate;
				public float healUpRate;
				public float spOffRate;
				/// <summary>
				/// Taken from nums[0]. SetupKillSpecialBuffUp skips the whole fill unless this
				/// number is positive.
				/// </summary>
				public int buffLimitCount;
		}

		/// <summary>
		/// Per-element rates that SetupKillElementUp writes. Both arrays are indexed by the numeric
		/// value of a Refer.ElementType.
		/// </summary>
		public class KillElementParam
		{
				/// <summary>
				/// The length is the number of names in Refer.ElementType. An element value only
				/// indexes in range while it stays below that count.
				/// </summary>
				public float[] ElementNormalUpRateArray = new float[System.Enum.GetNames (typeof(Refer.ElementType)).Length];
				public float[] ElementActionSkillUpRateArray = new float[System.Enum.GetNames (typeof(Refer.ElementType)).Length];

				/// <summary>
				/// Copied from nums[0], which must be positive for SetupKillElementUp to fill
				/// anything.
				/// </summary>
				public int buffLimitCount;
		}

		/// <summary>
		/// chargeMode stays at -1 unless SetChargeUp runs for a Rate skill. The three rates are
		/// percent times 0.01.
		/// </summary>
		public class ChargeUpInfo
		{
				public int chargeMode = -1;
				public float damageUpRate;
				public float sencerUpRate;
				public float actionSencerUpRate;

				/// <summary>
				/// Copies all four fields from another instance into this one, replacing whatever
				/// was here. Passing null throws on the first read.
				/// </summary>
				public void Set (PassiveSkill.ChargeUpInfo info)
				{
						chargeMode = info.chargeMode;
						damageUpRate = info.damageUpRate;
						sencerUpRate = info.sencerUpRate;
						actionSencerUpRate = info.actionSencerUpRate;
				}
		}

		/// <summary>
		/// The two flags come from nums[0] and nums[1], each true only when the number equals
		/// exactly 1. SetHpSpRatioUpParam gives every rate field named in the skill data the same
		/// shared rate, and fields that are not named stay at zero.
		/// </summary>
		public class HpSpRatioUpParam
		{
				public bool IsSpRate { get; set; }

				public bool IsRunShort { get; set; }

				public float actionSkillDamageRate;
				public float atkRate;
				public float defRate;
				public float hitRate;
				public float spdRate;
				public float atkSpdRate;
		}

		/// <summary>
		/// All five rates are per-mille, scaled by 0.001 in SetupParameterUpBuffNumBoost, so a
		/// stored 50 becomes 0.05.
		/// </summary>
		public class ParameterUpBuffNumBoostParam
		{
				public float atkUpRate;
				public float defUpRate;
				public float hitUpRate;
				public float moveSppedUpRate;
				public float atkSpeedUpRate;
		}

		/// <summary>
		/// The four ratios are whole percent divided by 100. sprUp is nums[4] copied without
		/// scaling.
		/// </summary>
		public class ShieldLevelBuffBoostParam
		{
				public float damageCutUpRatio;
				public float actionSkillUpRatio;
				public float moveUpRatio;
				public float atkSpeedUpRaio;
				public int sprUp;
		}

		/// <summary>
		/// Set once in the constructor. category and subCatecory are derived from its digits.
		/// </summary>
		private int skillId = 0; // スキル数値ID
		private int category = 0; // スキルカテゴリ
		private int subCatecory = 0; // スキルサブカテゴリ
		private int dispType = 0; // 素材表示用
		private int valueType = 0; // 効果タイプ
		private float hpUpValue = 0f; // HP増加 (実数値)
		private float hpUpRate = 0f; // HP増加 (倍率)
		private float spUpValue = 0f; // SP増加 (実数値)
		private float spUpRate = 0f; // SP増加 (倍率)
		private float atkUpValue = 0f; // 攻撃力増加 (実数値)
		private float atkUpRate = 0f; // 攻撃力増加 (倍率)
		private float defUpValue = 0f; // 防御力増加 (実数値)
		private float defUpRate = 0f; // 防御力増加 (倍率)
		private float hitUpValue = 0f; // 命中力増加 (実数値)
		private float hitUpRate = 0f; // 命中力増加 (倍率)
		private float attackSprUpValue = 0f; // アクションゲージ回復増加 (回復実数値)
		private float attackSprMaxUpValue = 0f; // アクションゲージ回復増加 (最大実数値)
		private float backAttackDamageUpValue = 0f; // 背後攻撃ダメージ増加 (実数値)
		private float backAttackDamageUpRate = 0f; // 背後攻撃ダメージ増加 (倍率)
		/// <summary>
		/// Set only by SetupCounterAttackUpParams for Rate skills, as nums[0] times 0.01.
		/// </summary>
		public float CounterAttackDamageUpRate { get; private set; } // ジャスト後攻撃ダメージ増加 (倍率)
		/// <summary>
		/// Set from nums[1] times 0.01 under the same condition, and only when that number is
		/// positive.
		/// </summary>
		public float CounterAttackElementUpRate { get; private set; } // ジャスト後属性攻撃ダメージ増加 (倍率)
		private float sensorUpValue = 0f; // 探知距離増加効果 (実数値)
		private float sensorUpRate = 0f; // 探知距離増加効果 (倍率)

		/// <summary>
		/// 状態異常にならない
		/// </summary>
		public bool IsPreventStatusAilments { get; private set; }

		/// <summary>
		/// 炎上無効
		/// </summary>
		public bool IsBurningInvalid { get; private set; }

		/// <summary>
		/// 減速無効
		/// </summary>
		public bool IsSlowInvalid { get; private set; }

		/// <summary>
		/// 感電無効
		/// </summary>
		public bool IsShockInvalid { get; private set; }

		/// <summary>
		/// 毒無効
		/// </summary>
		public bool IsPoisonInvalid { get; private set; }

		/// <summary>
		/// SP毒無効
		/// </summary>
		public bool IsSpPoisonInvalid { get; private set; }

		/// <summary>
		/// 暗闇無効
		/// </summary>
		public bool IsDarkInvalid { get; private set; }

		/// <summary>
		/// 凍結無効
		/// </summary>
		public bool IsFreezeInvalid { get; private set; }

		/// <summary>
		/// 気絶無効
		/// </summary>
		public bool IsStunInvalid { get; private set; }

		/// <summary>
		/// 混乱無効
		/// </summary>
		public bool IsConfusionInvalid { get; private set; }

		/// <summary>
		/// チョコ拘束無効
		/// </summary>
		public bool IsChocolateCoveredInvalid { get; private set; }

		/// <summary>
		/// 火属性攻撃無効
		/// </summary>
		public bool IsFireInvalid { get; private set; }

		/// <summary>
		/// 水属性攻撃無効
		/// </summary>
		public bool IsWaterInvalid { get; private set; }

		/// <summary>
		/// 雷属性攻撃無効
		/// </summary>
		public bool IsThunderInvalid { get; private set; }

		/// <summary>
		/// スキル封印
		/// </summary>
		public bool IsSkillBanInvalid { get; private set; }

		/// <summary>
		/// 寝返り
		/// </summary>
		public bool IsConversionInvalid { get; private set; }

		/// <summary>
		/// Filled from GetRateFromNums, so the unit is tenths of a percent: nums 15 and 5 give
		/// 0.155.
		/// </summary>
		private float damageOffRate = 0f; // 被ダメージ軽減 (倍率)
		private float damageOffWhileFlyingRate = 0f; // 浮遊中被ダメージ軽減 (倍率)
		private float hpAbsorptionRate = 0f; // HP吸収 (倍率)
		private float counterRate = 0f; // 反撃 (倍率)
		/// <summary>
		/// Raw nums[0] for Value skills; stays zero for Rate skills.
		/// </summary>
		private int hpRegenerationValue = 0; // HP回復 (実数値)
		/// <summary>
		/// nums[0] divided by 100, not GetRateFromNums, so a stored 5 becomes 0.05.
		/// </summary>
		private float hpRegenerationRate = 0f; // HP回復 (倍率)
		private float spOffRate = 0f; // SP減少効果 (倍率)
		/// <summary>
		/// Set by SetupSpLeak through GetRateFromNums, and by SetupSpecialParamDown as per-mille of
		/// nums[2].
		/// </summary>
		private float spLeakRate = 0f; // SP漏れ効果 (倍率)
		private float actionSkillBuffRate = 0f; // スキル時間増加 (倍率)

		/// <summary>
		/// Set only for Rate skills, as nums[0] / 100.
		/// </summary>
		public float HateAddRate { get; private set; } // 好かれ度累積倍率
		/// <summary>
		/// Set only for Value skills, as nums[0] converted to float.
		/// </summary>
		public float HateAddValue { get; private set; } // 好かれ度累積実数値

		/// <summary>
		/// 危機的状況ステータス上昇効果を持っているかの判定
		/// </summary>
		public bool HasPinch { get; private set; }

		/// <summary>
		/// nums[0] / 100, written whenever nums[0] is not -1, even when HasPinch stays false
		/// because nums[1] is -1.
		/// </summary>
		public float PinchHpRate { get; private set; }
		/// <summary>
		/// nums[1] / 100. It is written only together with HasPinch.
		/// </summary>
		public float PinchStatusBoostRate { get; private set; }

		/// <summary>
		/// HPが十分にあるステータス上昇効果を持っているかの判定
		/// </summary>
		public bool HasHpEnough { get; private set; }

		/// <summary>
		/// nums[0] / 100 for the HP-abundance sub-category. It can be set while HasHpEnough stays
		/// false.
		/// </summary>
		public float EnoughHpRate { get; private set; }
		public float EnoughStatusBoostRate { get; private set; }

		/// <summary>
		/// 危機的状況複数ステータス上昇効果を持っているかの判定
		/// </summary>
		public bool HasMultiPinch { get; private set; }

		/// <summary>
		/// Written by SetupMultiConditionBuff and also by SetupCondSPOff. Because each skill runs
		/// only one setup routine, the two never overwrite each other.
		/// </summary>
		public float MultiPinchHpRate { get; private set; }
		public float MultiPinchStatusBoostRate { get; private set; }
		/// <summary>
		/// Each of the five multi-pinch boosts comes from its own number (nums[1] to nums[5])
		/// divided by 100, and stays zero when that number is -1.
		/// </summary>
		public float MultiPinchAtkBoostRate { get; private set; }
		public float MultiPinchDefBoostRate { get; private set; }
		public float MultiPinchHitBoostRate { get; private set; }
		public float MultiPinchAtkSpeedBoostRate { get; private set; }
		public float MultiPinchMoveSpeedBoostRate { get; private set; }
		/// <summary>
		/// Written only by SetupCondSPOff, from nums[1] / 100.
		/// </summary>
		public float MultiPinchSpBoostRate { get; private set; }

		/// <summary>
		/// HPが十分にある複数ステータス上昇効果を持っているかの判定
		/// </summary>
		public bool HasMultiHpEnough { get; private set; }

		/// <summary>
		/// Mirrors MultiPinchHpRate for the HP-abundance sub-category. It is also shared with
		/// SetupCondSPOff.
		/// </summary>
		public float MultiEnoughHpRate { get; private set; }
		public float MultiEnoughStatusBoostRate { get; private set; }
		public float MultiEnoughAtkBoostRate { get; private set; }
		public float MultiEnoughDefBoostRate { get; private set; }
		public float MultiEnoughHitBoostRate { get; private set; }
		public float MultiEnoughAtkSpeedBoostRate { get; private set; }
		public float MultiEnoughMoveSpeedBoostRate { get; private set; }
		/// <summary>
		/// Written only by SetupCondSPOff, from nums[1] / 100.
		/// </summary>
		public float MultiEnoughSpBoostRate { get; private set; }

		/// <summary>
		/// SPが危機的状態条件複数ステータス上昇効果を持っている有無
		/// </summary>
		public bool HasMultiSpPinch { get; private set; }

		/// <summary>
		/// nums[0] / 100 for the SP-pinch sub-category in SetupCondActionSkillBuff.
		/// </summary>
		public float MultiPinchSpRate { get; private set; }
		/// <summary>
		/// The attack and action boosts are set only when both nums[1] and nums[2] are not -1.
		/// </summary>
		public float MultiSpPinchAttackBoostRate { get; private set; }
		public float MultiSpPinchActionBoostRate { get; private set; }

		/// <summary>
		/// SPが十分にある複数ステータス上昇効果を持っている有無
		/// </summary>
		public bool HasMultiSpEnough { get; private set; }

		/// <summary>
		/// nums[0] / 100 for the SP-abundance sub-category in SetupCondActionSkillBuff.
		/// </summary>
		public float MultiEnoughSpRate { get; private set; }
		public float MultiSpEnoughAttackBoostRate { get; private set; }
		public float MultiSpEnoughActionBoostRate { get; private set; }

		/// <summary>
		/// Created and assigned only in SetupCondRegen, from the sub-category and nums[0] to
		/// nums[4].
		/// </summary>
		public PassiveSkillConditionRegen.Description ConditionRegenDescription { get; private set; }

		/// <summary>
		/// 忍耐効果を持っているかの判定
		/// </summary>
		public bool HasPatience { get; private set; }

		/// <summary>
		/// nums[0] / 100. It is set only together with HasPatience, when nums[0] is not -1.
		/// </summary>
		public float PatienceRate { get; private set; }

		/// <summary>
		/// 即死無効効果を持っている
		/// </summary>
		public bool HasGuard { get; private set; }

		/// <summary>
		/// 即死無効確率
		/// </summary>
		private float guardRate = 0f;

		/// <summary>
		/// Read-only to callers. SetupGuard fills it through GetRateFromNums, so it is in tenths of
		/// a percent.
		/// </summary>
		public float GuardRate {
				get{ return guardRate; }
				private set{ guardRate = value; }
		}

		/// <summary>
		/// 即死無効解除
		/// </summary>
		public bool HasInstantDeath { get; private set; }

		/// <summary>
		/// 即死無効解除確率
		/// </summary>
		private float instantDeathRate = 0f;

		/// <summary>
		/// Filled by SetupInstantDeath through GetRateFromNums, in the same units as GuardRate.
		/// </summary>
		public float InstantDeathRate {
				get{ return instantDeathRate; }
				private set{ instantDeathRate = value; }
		}

		/// <summary>
		/// 指定したキャラクターの部族にまつわるスキルを持っているかの判定
		/// </summary>
		public bool HasRaceKiller { get; private set; }

		/// <summary>
		/// Assigned only from a positive nums[0]. Zero therefore goes with HasRaceKiller being
		/// false.
		/// </summary>
		private int raceKillerGroupId = 0;

		public int RaceKillerGroupId {
				get{ return raceKillerGroupId; }
				private set{ raceKillerGroupId = value; }
		}

		/// <summary>
		/// 種族ステータスアップ効果を持っている判定
		/// </summary>
		public bool HasTribeGroupUp { get; private set; }

		/// <summary>
		/// The tribe id comes from nums[0] and the five stat bonuses from nums[1] to nums[5], all
		/// copied as integers without scaling.
		/// </summary>
		public int TribeGroupUpTribe { get; private set; }
		public int TribeGroupUpHp { get; private set; }
		public int TribeGroupUpSp { get; private set; }
		public int TribeGroupUpAtk { get; private set; }
		public int TribeGroupUpDef { get; private set; }
		public int TribeGroupUpHit { get; private set; }

		/// <summary>
		/// 職業ステータスアップ効果を持っているかの判定
		/// </summary>
		public bool HasJobGroupUp { get; private set; }

		/// <summary>
		/// nums[1] to nums[5] copied as-is. nums[0] is not read by SetupJobGroupUp.
		/// </summary>
		public int JobGroupUpHp { get; private set; }
		public int JobGroupUpSp { get; private set; }
		public int JobGroupUpAtk { get; private set; }
		public int JobGroupUpDef { get; private set; }
		public int JobGroupUpHit { get; private set; }

		/// <summary>
		/// 特定キャラが味方にいるとき、ステータスアップ
		/// </summary>
		public bool HasEffectPerCharacterType { get; private set; }

		/// <summary>
		/// The type comes from nums[0] unscaled. The five EPCT rates below are nums[1] to nums[5]
		/// times 0.001.
		/// </summary>
		public int EPCTType { get; private set; }
		public float EPCTSpCut { get; private set; }
		public float EPCTActionSkillUp { get; private set; }
		public float EPCTAttackSpeedUp { get; private set; }
		public float EPCTMoveSpeedUp { get; private set; }
		public float EPCTDamageCut { get; private set; }

		/// <summary>
		/// 編成他が1人のみの場合はボーナス
		/// </summary>
		public bool HasLoneWolfUp { get; private set; }

		/// <summary>
		/// Copied from nums[1] to nums[5] unscaled. SetupLoneWolfUp does not read nums[0].
		/// </summary>
		public int LoneWolfUpHp { get; private set; }
		public int LoneWolfUpSp { get; private set; }
		public int LoneWolfUpAtk { get; private set; }
		public int LoneWolfUpDef { get; private set; }
		public int LoneWolfUpHit { get; private set; }

		/// <summary>
		/// 指定のキャラが編成にいる場合、ステータスUP
		/// </summary>
		public bool HasParameterUpWithChara { get; private set; }

		/// <summary>
		/// The two character ids come from nums[0] and nums[1], and the four stat bonuses from
		/// nums[2] to nums[5], all unscaled.
		/// </summary>
		public int ParameterUpWithCharaID1 { get; private set; }
		public int ParameterUpWithCharaID2 { get; private set; }
		public int ParameterUpWithCharaAtk { get; private set; }
		public int ParameterUpWithCharaDef { get; private set; }
		public int ParameterUpWithCharaHit { get; private set; }
		public int ParameterUpWithCharaAtkSpd { get; private set; }

		/// <summary>
		/// 各属性の効果割合が入った配列
		/// </summary>
		private float[] elementUpRateArray = new float[System.Enum.GetNames (typeof(Refer.ElementType)).Length];

		/// <summary>
		/// Returns the same array object this skill holds. A caller that writes into it changes
		/// this skill's values.
		/// </summary>
		public float[] ElementUpRateArray {
				get { return elementUpRateArray; }
		}

		/// <summary>
		/// 各属性の効果固定値が入った配列
		/// </summary>
		private int[] elementUpFixedArray = new int[System.Enum.GetNames (typeof(Refer.ElementType)).Length];

		public int[] ElementUpFixedArray {
				get { return elementUpFixedArray; }
		}

		/// <summary>
		/// 各属性の通常攻撃効果割合が入った配列
		/// </summary>
		private float[] elementNormalUpRateArray = new float[System.Enum.GetNames (typeof(Refer.ElementType)).Length];

		public float[] ElementNormalUpRateArray {
				get { return elementNormalUpRateArray; }
		}

		/// <summary>
		/// 各属性の通常攻撃効果固定値が入った配列
		/// </summary>
		private int[] elementNormalUpFixedArray = new int[System.Enum.GetNames (typeof(Refer.ElementType)).Length];

		public int[] ElementNormalUpFixedArray {
				get { return elementNormalUpFixedArray; }
		}

		/// <summary>
		/// 各属性の必殺攻撃効果割合が入った配列
		/// </summary>
		private float[] elementActionSkillUpRateArray = new float[System.Enum.GetNames (typeof(Refer.ElementType)).Length];

		public float[] ElementActionSkillUpRateArray {
				get { return elementActionSkillUpRateArray; }
		}

		/// <summary>
		/// 各属性の必殺攻撃効果固定値が入った配列
		/// </summary>
		private int[] elementActionSkillUpFixedArray = new int[System.Enum.GetNames (typeof(Refer.ElementType)).Length];

		public int[] ElementActionSkillUpFixedArray {
				get { return elementActionSkillUpFixedArray; }
		}
	
		private float attackSpeedUp = 0f; // 攻撃速度増加効果 (倍率)
		private float moveSpeedUp = 0f; // 移動速度増加効果 (倍率)
		private float buffTimeUpValue = 0f; // 自身のバフ時間延長効果 (実数値)
		private float buffTimeUpRate = 0f; // 自身のバフ時間延長効果 (倍率)
		private float healUpValue = 0f; // 回復効果増 (実数値)
		private float healUpRate = 0f; // 回復効果増 (倍率)
		private float shieldUpValue = 0f; // 盾耐久増加効果 (実数値)
		private float shieldUpRate = 0f; // 盾耐久増加効果 (倍率)

		/// <summary>
		/// Holds the six constructor numbers in order num1..num6. Most setup routines index
		/// positions 0 to 5 directly, and many treat -1 as an empty slot.
		/// </summary>
		private List<int> nums = new List<int> (); // 数値値情報

		/// <summary>
		/// Stays at its defaults unless SetupCounterBuff's conditions are met; check HasCounterBuff
		/// before reading it.
		/// </summary>
		public CounterBuffParam counterBuffParam = new CounterBuffParam ();
		/// <summary>
		/// Filled only by SetUpCounterTimeUp. For other skills every field stays zero.
		/// </summary>
		public CounterTimeUp counterTimeUp = new CounterTimeUp ();
	
		public float AttackSpeedUp {
				get{ return attackSpeedUp; }
				private set{ attackSpeedUp = value; }
		}

		public float MoveSpeedUp {
				get{ return moveSpeedUp; }
				private set{ moveSpeedUp = value; }
		}

		public float BuffTimeUpValue {
				get{ return buffTimeUpValue; }
				private set{ buffTimeUpValue = value; }
		}

		public float BuffTimeUpRate {
				get{ return buffTimeUpRate; }
				private set{ buffTimeUpRate = value; }
		}

		public float HealUpValue {
				get{ return healUpValue; }
				private set{ healUpValue = value; }
		}

		public float HealUpRate {
				get{ return healUpRate; }
				private set{ healUpRate = value; }
		}

		public float ShieldUpValue {
				get{ return shieldUpValue; }
				private set{ shieldUpValue = value; }
		}

		public float ShieldUpRate {
				get{ return shieldUpRate; }
				private set{ shieldUpRate = value; }
		}

		public float ShieldSPRUpValue {
				get{ return shieldSPRUpValue; }
				private set{ shieldSPRUpValue = value; }
		}

		public float CounterSPRUpValue {
				get{ return counterSPRUpValue; }
				private set{ counterSPRUpValue = value; }
		}

		public int CounterSPRUpActionId {
				get{ return counterSPRUpActionId; }
				private set{ counterSPRUpActionId = value; }
		}

		/// <summary>
		/// カウンター系の挙動を持っているかどうか
		/// </summary>
		public bool HasCounterBuff { get; private set; }

		/// <summary>
		/// 敵が状態異常にかかった時に、ステータスが上がる系効果
		/// </summary>
		public bool HasStatusAilmentUp { get; private set; }

		/// <summary>
		/// StatusAilmentUpTarget and the five stat values below are copied from nums[0] to nums[5]
		/// only when positive, so absent slots read as zero.
		/// </summary>
		public int StatusAilmentUpTarget { get; private set; }
		public int StatusAilmentUpAttack { get; private set; }
		public int StatusAilmentUpDef { get; private set; }
		public int StatusAilmentUpHit { get; private set; }
		public int StatusAilmentUpAtkSpeed { get; private set; }
		public int StatusAilmentUpMoveSpeed { get; private set; }

		/// <summary>
		/// 敵が状態異常にかかった時に、ステータスが下がる系効果
		/// </summary>
		public bool HasStatusAilmentDown { get; private set; }

		/// <summary>
		/// Unlike the Up variant, these four come straight from nums[0] to nums[3] without a
		/// positivity check, so a -1 in the data is stored as -1.
		/// </summary>
		public int StatusAilmentDownTarget { get; private set; }
		public int StatusAilmentDownAttack { get; private set; }
		public int StatusAilmentDownDef { get; private set; }
		public int StatusAilmentDownHit { get; private set; }

		/// <summary>
		/// アクションスキルカテゴリ毎のバフ効果が入った配列を取得
		/// </summary>
		/// <returns>The action skill category buff array.</returns>
		public ActionSkillCategoryBuff[] GetActionSkillCategoryBuffArray ()
		{
				// Returns the same array object, not a copy. Entries are non-null because
				// InitActionSkillCategoryBuff filled them in the constructor.
				return actionSkillCategoryBuffArray;
		}

		/// <summary>
		/// アクションスキルカテゴリ毎のバフ効果が入った配列を初期化
		/// </summary>
		private void InitActionSkillCategoryBuff ()
		{
				// Uses the count of enum names, the same length used to size
				// actionSkillCategoryBuffArray, so the loop fills every slot.
				int lRet = System.Enum.GetNames (typeof(Refer.ActionSkillCategory)).Length;
			
				for (int i = 0; i < lRet; i++) {
						// Replaces each null slot with a zero-rate entry. Without this,
						// SetActionSkillCategoryBuff and callers of
						// GetActionSkillCategoryBuffArray would see null entries.
						actionSkillCategoryBuffArray [i] = new ActionSkillCategoryBuff ();
				}
		}

		/// <summary>
		/// Field initializers run before the constructor body, so the array exists before
		/// InitActionSkillCategoryBuff fills it, even though this declaration comes later in the
		/// file.
		/// </summary>
		private ActionSkillCategoryBuff[] actionSkillCategoryBuffArray = new ActionSkillCategoryBuff[System.Enum.GetNames (typeof(Refer.ActionSkillCategory)).Length];

		/// <summary>
		/// 撃破時に効果があるかどうか
		/// </summary>
		public bool HasKillGain { get; private set; }
		/// <summary>
		/// 効果量を取得するときに何体倒したごとに反映するか
		/// </summary>
		public int IntervalKillGainCount { get; private set; }
		/// <summary>
		/// 効果が起動したときに表示するエフェクトID
		/// </summary>
		public int GainEffectId { get; private set; }
		/// <summary>
		/// 撃破時の回復量
		/// </summary>
		public float HPKillGainValue { get; private set; }
		/// <summary>
		/// 撃破時の回復率
		/// </summary>
		public float HPKillGainRate { get; private set; }
		/// <summary>
		/// Raw SP change per kill. Positive comes from SetupKillGain and SetupIntervalKillGain; the
		/// value is negated by SetupKillGuilty.
		/// </summary>
		public float SPKillGainValue { get; private set; }
		/// <summary>
		/// SP change per kill as percent / 100. It is negative when the value comes from
		/// SetupKillGuilty.
		/// </summary>
		public float SPKillGainRate { get; private set; }

		/// <summary>
		/// キル時にバフを撒く
		/// </summary>
		public bool HasKillBuff { get; private set; }

		/// <summary>
		/// Set only by SetupKillSpecialBuffUp, and only for Rate skills with a positive nums[0].
		/// </summary>
		public bool HasKillSpecialBuff { get; private set; }

		/// <summary>
		/// Set only by SetupKillElementUp, under the same Rate and positive nums[0] condition.
		/// </summary>
		public bool HasKillElementParam { get; private set; }

		/// <summary>
		/// Allocated at construction, so it is never null here. IsActive tells whether
		/// SetupBadStatusKiller filled it.
		/// </summary>
		public BadStatusKillerInfo BadStatusKiller = new BadStatusKillerInfo ();

		public MultiBadStatusKillerInfo MultiBadStatusKiller = new MultiBadStatusKillerInfo ();

		/// <summary>
		/// Shared by SetupKillBuffUp and SetupKillBuffDown. HasKillBuff tells whether either one
		/// ran.
		/// </summary>
		public KillParam OnKillBuff = new KillParam ();

		public KillSpecialParam OnKillSpecialBuff = new KillSpecialParam ();

		public KillElementParam OnKillElementParam = new KillElementParam ();

		/// <summary>
		/// Copied field by field by ChargeUpInfo.Set. chargeMode stays -1 unless SetChargeUp ran.
		/// </summary>
		public ChargeUpInfo ChargeUp = new ChargeUpInfo ();

		/// <summary>
		/// ジャスト後のカウンター効果増加
		/// </summary>
		private float counterSpRecoverValue = 0f;

		/// <summary>
		/// nums[0] converted to float by SetupCounterSpRecovery, without scaling.
		/// </summary>
		public float CounterSpRecoverValue {
				get{ return counterSpRecoverValue; }
				private set{ counterSpRecoverValue = value; }
		}

		/// <summary>
		/// バフ時間増加
		// </summary>
		private float buffBoostRate = 0f;

		/// <summary>
		/// nums[0] / 100 for Rate skills in SetupBuffBoostRate, set only when nums[0] is positive.
		/// </summary>
		public float BuffBoostRate {
				get{ return buffBoostRate; }
				private set{ buffBoostRate = value; }
		}

		/// <summary>
		/// オーケストラ系バフ時間増加効果
		/// </summary>
		private float orchestraBuffBoostRate = 0f;

		/// <summary>
		/// nums[1] / 100 from the same routine, set only when nums[1] is positive.
		/// </summary>
		public float OrchestraBuffBoostRate {
				get { return orchestraBuffBoostRate; }
				private set { orchestraBuffBoostRate = value; }
		}

		/// <summary>
		/// HPSP比例増減効果判定
		/// </summary>
		public bool HasHpSpRatioUp { get; private set; }

		/// <summary>
		/// Meaningful only when HasHpSpRatioUp is true; otherwise every field is false or zero.
		/// </summary>
		public HpSpRatioUpParam OnHpSpRatioUp = new HpSpRatioUpParam ();


		/// <summary>
		/// バフ数やデバフ数によって対象ステータスを増加させる効果を持っているか
		/// </summary>
		public bool HasParameterUpBuffNumBoost { get; private set; }

		/// <summary>
		/// Holds nums[0] as-is after SetupStatusSkillUp runs, and -1 otherwise.
		/// </summary>
		public int statusSkillUp = -1;

		/// <summary>
		/// Per-mille of nums[1], set only for Rate skills, so 250 becomes 0.25.
		/// </summary>
		public float statusSKillUpRate = 0f;

		private float spDistributeRate = 0f;

		/// <summary>
		/// Unlike most properties here, the setter is public, so outside code can replace the value
		/// that SetUpSpDistribute decoded.
		/// </summary>
		public float SpDistributeRate {
				get { return spDistributeRate; }
				set { spDistributeRate = value; }
		}

		public bool HasReduceChargeTime { get; private set; }

		/// <summary>
		/// Per-mille of nums[0], set together with HasReduceChargeTime for Rate skills.
		/// </summary>
		public float reduceChargeTimeRate = 0;

		private float justGuardHpRecoverRate = 0f;

		/// <summary>
		/// nums[0] / 100 for Rate skills. The float divisor keeps fractions, so 15 becomes 0.15.
		/// </summary>
		public float JustGuardHpRecoverRate {
				get{ return justGuardHpRecoverRate; }
				private set{ justGuardHpRecoverRate = value; }
		}

		private float justGuardSpRecoverRate = 0f;

		/// <summary>
		/// nums[1] / 100, set in the same routine as JustGuardHpRecoverRate.
		/// </summary>
		public float JustGuardSpRecoverRate {
				get{ return justGuardSpRecoverRate; }
				private set{ justGuardSpRecoverRate = value; }
		}

		public PassiveSkill (int skillId,
		                     string name,
		                     string description,
		                     int valueType,
		                     int num1,
		                     int num2,
		                     int num3,
		                     int num4,
		                     int num5,
		                     int num6,
		                     int dispType)
		{
				this.skillId = skillId;
				// Digits above the fifth are the category. For skillId 1203405 this gives category
				// 12, and the line below gives sub-category 3405 / 100 = 34, so the last two
				// digits are dropped.
				category = skillId / 100000;
				subCatecory = (skillId % 100000) / 100;

				this.valueType = valueType;
				this.dispType = dispType;
				// Keeps the six numbers in parameter order. Every setup routine relies on
				// positions 0 to 5 matching num1 to num6.
				nums.AddRange (new int[]{ num1, num2, num3, num4, num5, num6 });

				// Must run before SetupParameters, because SetActionSkillCategoryBuff writes into
				// the array entries created here.
				InitActionSkillCategoryBuff ();

				// Runs last, so category, subCatecory, valueType and nums are all in place when
				// the chosen setup routine reads them.
				SetupParameters ();
		}

		public int SkillId {
				get{ return skillId; }
				private set{ skillId = value; }
		}

		public int Category {
				get{ return category; }
				private set{ category = value; }
		}

		public int SubCategory {
				get{ return subCatecory; }
				private set{ subCatecory = value; }
		}

		public int DispType {
				get{ return dispType; }
				private set{ dispType = value; }
		}

		public int ValueType {
				get{ return valueType; }
				private set{ valueType = value; }
		}

		/// <summary>
		/// Returns the same list instance. Changes a caller makes to it would also change what this
		/// skill holds.
		/// </summary>
		public List<int> Nums {
				get{ return nums; }
				private set{ nums = value; }
		}

		public float HpUpValue {
				get{ return hpUpValue; }
				private set{ hpUpValue = value; }
		}

		public float HpUpRate {
				get{ return hpUpRate; }
				private set{ hpUpRate = value; }
		}

		public float SpUpValue {
				get{ return spUpValue; }
				private set{ spUpValue = value; }
		}

		public float SpUpRate {
				get{ return spUpRate; }
				private set{ spUpRate = value; }
		}

		public float AtkUpValue {
				get{ return atkUpValue; }
				private set{ atkUpValue = value; }
		}

		public float AtkUpRate {
				get{ return atkUpRate; }
				private set{ atkUpRate = value; }
		}

		public float DefUpValue {
				get{ return defUpValue; }
				private set{ defUpValue = value; }
		}

		public float DefUpRate {
				get{ return defUpRate; }
				private set{ defUpRate = value; }
		}

		public float HitUpValue {
				get{ return hitUpValue; }
				private set{ hitUpValue = value; }
		}

		public float HitUpRate {
				get{ return hitUpRate; }
				private set{ hitUpRate = value; }
		}

		public float AttackSprUpValue {
				get{ return attackSprUpValue; }
				private set{ attackSprUpValue = value; }
		}
	
		public float AttackSprMaxUpValue {
				get{ return attackSprMaxUpValue; }
				private set{ attackSprMaxUpValue = value; }
		}

		public float BackAttackDamageUpValue {
				get{ return backAttackDamageUpValue; }
				private set{ backAttackDamageUpValue = value; }
		}

		public float BackAttackDamageUpRate {
				get{ return backAttackDamageUpRate; }
				private set{ backAttackDamageUpRate = value; }
		}

		public float SensorUpValue {
				get{ return sensorUpValue; }
				private set{ sensorUpValue = value; }
		}

		public float SensorUpRate {
				get{ return sensorUpRate; }
				private set{ sensorUpRate = value; }
		}

		public float DamageOffRate {
				get{ return damageOffRate; }
				private set{ damageOffRate = value; }
		}

		public float DamageOffWhileFlyingRate {
				get{ return damageOffWhileFlyingRate; }
				private set{ damageOffWhileFlyingRate = value; }
		}

		public float HpAbsorptionRate {
				get{ return hpAbsorptionRate; }
				private set{ hpAbsorptionRate = value; }
		}

		public float CounterRate {
				get{ return counterRate; }
				private set{ counterRate = value; }
		}

		public int HpRegenerationValue {
				get{ return hpRegenerationValue; }
				private set{ hpRegenerationValue = value; }
		}

		public float HpRegenerationRate {
				get{ return hpRegenerationRate; }
				private set{ hpRegenerationRate = value; }
		}

		public float SpOffRate {
				get{ return spOffRate; }
				private set{ spOffRate = value; }
		}

		public float SpLeakRate {
				get{ return spLeakRate; }
				private set{ spLeakRate = value; }
		}

		public float ActionSkillBuffRate {
				get{ return actionSkillBuffRate; }
				private set{ actionSkillBuffRate = value; }
		}

		/// <returns>The effect ids.</returns>
		public List<int> GetEffectIds ()
		{
				List<int> ret = new List<int> ();
				switch (category) {
				case (int)Refer.PassiveSkillCategory.IntervalKillGain:

						if (nums [1] != -1) {
								ret.Add (nums [1]);
						}

						break;
				}

				return ret;
		}

		private float shieldSPRUpValue = 0f; // ガードSPR増加 (回復実数値)
		private float counterSPRUpValue = 0f; // 反撃SPR増加(+実数値)
		/// <summary>
		/// Copied from nums[1] by SetupCounterSPRUp without scaling.
		/// </summary>
		private int counterSPRUpActionId = 0; // 反撃SPR増加発動スキルID

		/// <summary>
		/// The numeric values equal the nums[0] codes that SetupPenetrateParam maps, so 1 to 4
		/// select the four non-NONE members.
		/// </summary>
		public enum PenetrateType
		{
				NONE				= 0,
				ALWAYS				= 1,
				ONCRITICAL			= 2,
				ALWAYS_IGNORE_REGIST 		= 3,
				ONCRITICAL_IGNORE_REGIST	= 4,
		}

		/// <summary>
		/// Defaults to NONE (0) until SetupPenetrateParam finds a matching code.
		/// </summary>
		public PenetrateType penetrateType;

		/// <summary>
		/// バフを他の人にかけられるかの判定（スキルL）
		/// </summary>
		public bool EnableSpreadBuff;

		/// <summary>
		/// Switches on the category derived from the skill id and runs at most one case. A category
		/// that matches no case leaves every effect at its default. Several categories write the
		/// same fields; for example, the KillGain, KillGuilty and IntervalKillGain routines all set
		/// HasKillGain.
		/// </summary>
		private void SetupParameters ()
		{
				switch (category) {
				case (int)Refer.PassiveSkillCategory.HpUp:
						SetUpHpUpValue ();
						break;
				case (int)Refer.PassiveSkillCategory.SpUp:
						SetUpSpUpValue ();
						break;
				case (int)Refer.PassiveSkillCategory.AtkUp:
						SetUpAtkUpValue ();
						break;
				case (int)Refer.PassiveSkillCategory.DefUp:
						SetUpDefUpValue ();
						break;
				case (int)Refer.PassiveSkillCategory.HitUp:
						SetUpHitUpValue ();
						break;
				case (int)Refer.PassiveSkillCategory.StatusAilmentsInvalid:
						SetupStatusBlock ();
						break;
				case (int)Refer.PassiveSkillCategory.ElementAttackInvalid:
						SetupElementBlock ();
						break;
				case (int)Refer.PassiveSkillCategory.DamageOffUp:
						SetupDamageCut ();
						break;
				case (int)Refer.PassiveSkillCategory.HpAbsorption:
						SetupHpSuction ();
						break;
				case (int)Refer.PassiveSkillCategory.CounterRateUpper:
						SetupCounter ();
						break;
				case (int)Refer.PassiveSkillCategory.HpRegeneration:
						SetupHpRegen ();
						break;
				case (int)Refer.PassiveSkillCategory.SpOff:
						SetupConsumeSPDown ();
						break;
				case (int)Refer.PassiveSkillCategory.SpLeak:
						SetupSpLeak ();
						break;
				case (int)Refer.PassiveSkillCategory.ConditionBuff:
						SetupConditionBuff ();
						break;
				case (int)Refer.PassiveSkillCategory.MultiConditionBuff:
						SetupMultiConditionBuff ();
						break;
				case (int)Refer.PassiveSkillCategory.BuffExpansionForcedSkill:
						SetupSkillTimeExtend ();
						break;
				case (int)Refer.PassiveSkillCategory.MultiStatusAilmentsInvalid:
						// Needs no numbers from nums; the category alone turns the flag on.
						IsPreventStatusAilments = true;
						break;
				case (int)Refer.PassiveSkillCategory.ElementAtkUp:
						// Each single-element category fixes the element. SetElementUpData is
						// called with no = 0, which makes the readers take the value from nums[1].
						SetElementUpData ((int)Refer.ElementType.Fire);
						break;
				case (int)Refer.PassiveSkillCategory.ElementWaterAtkUp:
						SetElementUpData ((int)Refer.ElementType.Water);
						break;
				case (int)Refer.PassiveSkillCategory.ElementThunderAtkUp:
						SetElementUpData ((int)Refer.ElementType.Thunder);
						break;
				case (int)Refer.PassiveSkillCategory.ElementLightAtkUp:
						SetElementUpData ((int)Refer.ElementType.Light);
						break;
				case (int)Refer.PassiveSkillCategory.ElementDarkAtkUp:
						SetElementUpData ((int)Refer.ElementType.Dark);
						break;
				case (int)Refer.PassiveSkillCategory.ElementAtkMultiUp:
						// In the multi-element form, nums[1] is the first element id and its value
						// comes from nums[2] (no = 1). A second element, if nums[3] is not -1,
						// takes its value from nums[4] (no = 2). Both share the effect type in
						// nums[0].
						SetElementUpData (Nums [1], 1);
						if (Nums [3] != -1) {
								SetElementUpData (Nums [3], 2);
						}
						break;
				case (int)Refer.PassiveSkillCategory.MoveSpeedUp:
						SetupMoveSpeedUp ();
						break;
				case (int)Refer.PassiveSkillCategory.HatePower:
						SetupHateAdd ();
						break;
				case (int)Refer.PassiveSkillCategory.RaceKiller:
						SetupRaceKiller ();
						break;
				case (int)Refer.PassiveSkillCategory.AttackSpeedUp:
						SetupAttackSpeedUp ();
						break;
				case (int)Refer.PassiveSkillCategory.SensorUp:
						SetupSensorUp ();
						break;
				case (int)Refer.PassiveSkillCategory.KillGain:
						SetupKillGain ();
						break;
				case (int)Refer.PassiveSkillCategory.KillGuilty:
						SetupKillGuilty ();
						break;
				case (int)Refer.PassiveSkillCategory.BuffExpansionSystemBuff:
						SetupBuffTimeUp ();
						break;
				case (int)Refer.PassiveSkillCategory.BuffExpansionHealingMagic:
						SetupHealTimeUp ();
						break;
				case (int)Refer.PassiveSkillCategory.ShieldDurabilityUp:
						SetupShieldTimeUp ();
						break;
				case (int)Refer.PassiveSkillCategory.ConditionalRegen:
						SetupCondRegen ();
						break;
				case (int)Refer.PassiveSkillCategory.SpoilAdd:
						SetupSpoilParam ();
						break;
				case (int)Refer.PassiveSkillCategory.StatusAilmentUp:
						SetupStatusAilmentUp ();
						break;
				case (int)Refer.PassiveSkillCategory.StatusAilmentDown:
						SetupStatusAilmentDown ();
						break;
				case (int)Refer.PassiveSkillCategory.DeathAwakening:
						SetupPatience ();
						break;
				case (int)Refer.PassiveSkillCategory.ChangeTribe:
						SetupTribeGroupUp ();
						break;
				case (int)Refer.PassiveSkillCategory.Reinforcement:
						SetupParameterUpWithChara ();
						break;
				case (int)Refer.PassiveSkillCategory.Counter:
						SetupCounterBuff ();
						break;
				case (int)Refer.PassiveSkillCategory.InstantDeathImmunity:
						SetupGuard ();
						break;
				case (int)Refer.PassiveSkillCategory.InstantDeathImmunityLoss:
						SetupInstantDeath ();
						break;
				case (int)Refer.PassiveSkillCategory.KillBuffUp:
						SetupKillBuffUp ();
						break;
				case (int)Refer.PassiveSkillCategory.KillBuffDown:
						SetupKillBuffDown ();
						break;
				case (int)Refer.PassiveSkillCategory.LoneWolfUp:
						SetupLoneWolfUp ();
						break;
				case (int)Refer.PassiveSkillCategory.InevitableKill:
						SetupPenetrateParam ();
						break;
				case (int)Refer.PassiveSkillCategory.MultiBadStatusKiller:
						SetupMultiBadStatusKiller ();
						break;
				case (int)Refer.PassiveSkillCategory.CounterSpRecoveryUp:
						SetupCounterSpRecovery ();
						break;
				case (int)Refer.PassiveSkillCategory.ShieldSpRecoveryUp:
						SetupShieldSPRUp ();
						break;
				case (int)Refer.PassiveSkillCategory.ConditionSpOff:
						SetupCondSPOff ();
						break;
				case (int)Refer.PassiveSkillCategory.JobKiller:
						SetupJobGroupUp ();
						break;
				case (int)Refer.PassiveSkillCategory.CounterSpAppendRecoveryUp:
						SetupCounterSPRUp ();
						break;
				case (int)Refer.PassiveSkillCategory.ConditionActionSkillBuff:
						SetupCondActionSkillBuff ();
						break;
				case (int)Refer.PassiveSkillCategory.SpreadBuff:
						SetupBaffCaster ();
						break;
				case (int)Refer.PassiveSkillCategory.BadStatusKiller:
						SetupBadStatusKiller ();
						break;
				case (int)Refer.PassiveSkillCategory.NormalStrike:
						SetupKillSpecialBuffUp ();
						break;
				case (int)Refer.PassiveSkillCategory.BuffAdditionAccelerationBuff:
						SetupBuffBoostRate ();
						break;
				case (int)Refer.PassiveSkillCategory.ActionSkillCategoryBuff:
						SetActionSkillCategoryBuff ();
						break;
				case (int)Refer.PassiveSkillCategory.HpAdvantageSpLossUp:
						SetHpSpRatioUpParam ();
						break;
				case (int)Refer.PassiveSkillCategory.KillElementBuffUp:
						SetupKillElementUp ();
						break;
				case (int)Refer.PassiveSkillCategory.ChargeUp:
						SetChargeUp ();
						break;
				case (int)Refer.PassiveSkillCategory.BackAttackIncrease:
						SetupBackAttackUp ();
						break;
				case (int)Refer.PassiveSkillCategory.DeBuffAdditionAccelerationBuff:
						SetupParameterDown ();
						break;
				case (int)Refer.PassiveSkillCategory.SpecialDebuffAdditionAccelerationBuff:
						SetupSpecialParamDown ();
						break;
				case (int)Refer.PassiveSkillCategory.StatusSkillUp:
						SetupStatusSkillUp ();
						break;
				case (int)Refer.PassiveSkillCategory.CounterAttackUp:
						SetupCounterAttackUpParams ();
						break;
				case (int)Refer.PassiveSkillCategory.ActionGaugeUp:
						SetupAttackSprUp ();
						break;
				case (int)Refer.PassiveSkillCategory.DamageOffUpWhileFlying:
						SetupDamageCutWhileFlying ();
						break;
				case (int)Refer.PassiveSkillCategory.OnCounterSuccess:
						SetUpCounterTimeUp ();
						break;
				case (int)Refer.PassiveSkillCategory.SpDistribute:
						SetUpSpDistribute ();
						break;
				case (int)Refer.PassiveSkillCategory.ParameterBuffCount:
						SetupParameterUpBuffNumBoost ();
						break;
				case (int)Refer.PassiveSkillCategory.EffectPerCharacterType:
						SetupEffectPerCharacterType ();
						break;
				case (int)Refer.PassiveSkillCategory.ChargeTimeReduction:
						SetupReduceChargeTime ();
						break;
				case (int)Refer.PassiveSkillCategory.JustGuardRecover:
						SetupJustGuardRecover ();
						break;
				case (int)Refer.PassiveSkillCategory.IntervalKillGain:
						SetupIntervalKillGain ();
						break;
				case (int)Refer.PassiveSkillCategory.ShieldLevelBuffAddition:
						SetupShieldLevelBuffBoost ();
						break;
				}
		}

		private void SetUpHpUpValue ()
		{
				// The value type picks between the raw nums[0] and the per-mille rate from
				// GetRateFromNums. A value type that is neither leaves both fields at zero. The
				// same pattern repeats for SP, ATK, DEF and HIT below.
				switch (valueType) {
				case (int)Refer.ValueType.Value:
						hpUpValue = GetValueFromNums ();
						break;
				case (int)Refer.ValueType.Rate:
						hpUpRate = GetRateFromNums ();
						break;
				}
		}

		private void SetUpSpUpValue ()
		{
				switch (valueType) {
				case (int)Refer.ValueType.Value:
						spUpValue = GetValueFromNums ();
						break;
				case (int)Refer.ValueType.Rate:
						spUpRate = GetRateFromNums ();
						break;
				}
		}

		private void SetUpAtkUpValue ()
		{
				switch (valueType) {
				case (int)Refer.ValueType.Value:
						atkUpValue = GetValueFromNums ();
						break;
				case (int)Refer.ValueType.Rate:
						atkUpRate = GetRateFromNums ();
						break;
				}
		}

		private void SetUpDefUpValue ()
		{
				switch (valueType) {
				case (int)Refer.ValueType.Value:
						defUpValue = GetValueFromNums ();
						break;
				case (int)Refer.ValueType.Rate:
						defUpRate = GetRateFromNums ();
						break;
				}
		}

		private void SetUpHitUpValue ()
		{

				switch (valueType) {
				case (int)Refer.ValueType.Value:
						hitUpValue = GetValueFromNums ();
						break;
				case (int)Refer.ValueType.Rate:
						hitUpRate = GetRateFromNums ();
						break;
				}
		}

		private void SetupStatusBlock ()
		{
				// The sub-category from the skill id selects which single ailment flag is turned
				// on. The six numbers are not read.
				switch (subCatecory) {
				case (int)Refer.StatusAilmentsInvalid.Burning:
						IsBurningInvalid = true;
						break;
				case (int)Refer.StatusAilmentsInvalid.SpeedLoss:
						IsSlowInvalid = true;
						break;
				case (int)Refer.StatusAilmentsInvalid.ElectricShock:
						IsShockInvalid = true;
						break;
				case (int)Refer.StatusAilmentsInvalid.Poison:
						IsPoisonInvalid = true;
						break;
				case (int)Refer.StatusAilmentsInvalid.Dark:
						IsDarkInvalid = true;
						break;
				case (int)Refer.StatusAilmentsInvalid.Freeze:
						IsFreezeInvalid = true;
						break;
				case (int)Refer.StatusAilmentsInvalid.Paralysis:
						IsStunInvalid = true;
						break;
				case (int)Refer.StatusAilmentsInvalid.SPReductionPoison:
						IsSpPoisonInvalid = true;
						break;
				case (int)Refer.StatusAilmentsInvalid.SkillInvalid:
						IsSkillBanInvalid = true;
						break;
				case (int)Refer.StatusAilmentsInvalid.Conversion:
						IsConversionInvalid = true;
						break;
				case (int)Refer.StatusAilmentsInvalid.Confusion:
						IsConfusionInvalid = true;
						break;
				case (int)Refer.StatusAilmentsInvalid.ChocolateCoveredInvalid:
						IsChocolateCoveredInvalid = true;
						break;
				}
		}

		private void SetupElementBlock ()
		{
				// Turns on the immunity flag for one element chosen by the sub-category. Other
				// sub-categories change nothing.
				switch (subCatecory) {
				case (int)Refer.ElementAttackInvalid.Fire:
						IsFireInvalid = true;
						break;
				case (int)Refer.ElementAttackInvalid.Water:
						IsWaterInvalid = true;
						break;
				case (int)Refer.ElementAttackInvalid.Thunder:
						IsThunderInvalid = true;
						break;
				}
		}
	

		private void SetupDamageCut ()
		{
				// GetRateFromNums example: nums[0] = 10 and nums[1] = -1 give 0.1.
				damageOffRate = GetRateFromNums ();
		}

		private void SetupDamageCutWhileFlying ()
		{
				damageOffWhileFlyingRate = GetRateFromNums ();
		}

		private void SetupHpSuction ()
		{
				hpAbsorptionRate = GetRateFromNums ();
		}

		private void SetupCounter ()
		{
				counterRate = GetRateFromNums ();
		}

		private void SetupHpRegen ()
		{
				// Rate here is nums[0] / 100, so 5 becomes 0.05. Value stays an int, which matches
				// the field's type.
				switch (valueType) {
				case (int)Refer.ValueType.Value:
						HpRegenerationValue = nums [0];
						break;
				case (int)Refer.ValueType.Rate:
						HpRegenerationRate = (nums [0] / 100f);
						break;
				}
		}

		private void SetupConsumeSPDown ()
		{
				spOffRate = GetRateFromNums ();
		}

		private void SetupSpLeak ()
		{
				spLeakRate = GetRateFromNums ();
		}

		private void SetupGuard ()
		{
				// The flag is set even if the decoded rate is zero.
				guardRate = GetRateFromNums ();
				HasGuard = true;
		}

		private void SetupInstantDeath ()
		{
				instantDeathRate = GetRateFromNums ();
				HasInstantDeath = true;
		}

		private void SetupConditionBuff ()
		{
				// The HP threshold is stored once nums[0] is not -1. The flag additionally needs
				// nums[1], so a skill whose nums[1] is -1 keeps HasPinch false.
				switch (subCatecory) {
				case (int)Refer.ConditionStateIncrease.CrisisBuff:
						if (nums [0] != -1) {
								PinchHpRate = (nums [0] / 100f);
								if (nums [1] != -1) {
										PinchStatusBoostRate = (nums [1] / 100f);
										HasPinch = true;
								}
						}
			
						break;
				case (int)Refer.ConditionStateIncrease.HPInAbundanceBuff:
						if (nums [0] != -1) {
								EnoughHpRate = (nums [0] / 100f);
								if (nums [1] != -1) {
										EnoughStatusBoostRate = (nums [1] / 100f);
										HasHpEnough = true;
								}
						}
			
						break;
				}
		}

		private void SetupMultiConditionBuff ()
		{
				// nums[0] is the HP threshold and gates the whole block. Each of nums[1] to
				// nums[5] independently adds its boost and turns on the flag. For example, [25,
				// 10, -1, -1, 5, -1] gives threshold 0.25, ATK 0.1 and attack speed 0.05.
				switch (subCatecory) {
				case (int)Refer.ConditionStateIncrease.CrisisMultipleStatsbuff:
						if (nums [0] != -1) {
								MultiPinchHpRate = (nums [0] / 100f);
								if (nums [1] != -1) {
										MultiPinchAtkBoostRate = (nums [1] / 100f);
										HasMultiPinch = true;
								}
								if (nums [2] != -1) {
										MultiPinchDefBoostRate = (nums [2] / 100f);
										HasMultiPinch = true;
								}
								if (nums [3] != -1) {
										MultiPinchHitBoostRate = (nums [3] / 100f);
										HasMultiPinch = true;
								}
								if (nums [4] != -1) {
										MultiPinchAtkSpeedBoostRate = (nums [4] / 100f);
										HasMultiPinch = true;
								}
								if (nums [5] != -1) {
										MultiPinchMoveSpeedBoostRate = (nums [5] / 100f);
										HasMultiPinch = true;
								}
						}
			
						break;
				case (int)Refer.ConditionStateIncrease.HPInAbundanceMultistatsBuff:
						if (nums [0] != -1) {
								MultiEnoughHpRate = (nums [0] / 100f);
								if (nums [1] != -1) {
										MultiEnoughAtkBoostRate = (nums [1] / 100f);
										HasMultiHpEnough = true;
								}
								if (nums [2] != -1) {
										MultiEnoughDefBoostRate = (nums [2] / 100f);
										HasMultiHpEnough = true;
								}
								if (nums [3] != -1) {
										MultiEnoughHitBoostRate = (nums [3] / 100f);
										HasMultiHpEnough = true;
								}
								if (nums [4] != -1) {
										MultiEnoughAtkSpeedBoostRate = (nums [4] / 100f);
										HasMultiHpEnough = true;
								}
								if (nums [5] != -1) {
										MultiEnoughMoveSpeedBoostRate = (nums [5] / 100f);
										HasMultiHpEnough = true;
								}
						}
			
						break;
				}
		}

		private void SetupStatusAilmentUp ()
		{
				// Set before any check, so the flag is true even when all six numbers are zero or
				// negative.
				HasStatusAilmentUp = true;

				if (0 < nums [0]) {
						StatusAilmentUpTarget = nums [0];
				}
				if (0 < nums [1]) {
						StatusAilmentUpAttack = nums [1];
				}
				if (0 < nums [2]) {
						StatusAilmentUpDef = nums [2];
				}
				if (0 < nums [3]) {
						StatusAilmentUpHit = nums [3];
				}
				if (0 < nums [4]) {
						StatusAilmentUpAtkSpeed = nums [4];
				}
				if (0 < nums [5]) {
						StatusAilmentUpMoveSpeed = nums [5];
				}
		}

		private void SetupStatusAilmentDown ()
		{
				// The flag is set unconditionally, and the four values are copied with no
				// filtering.
				HasStatusAilmentDown = true;

				StatusAilmentDownTarget = nums [0];
				StatusAilmentDownAttack = nums [1];
				StatusAilmentDownDef = nums [2];
				StatusAilmentDownHit = nums [3];
		}

		private void SetupPatience ()
		{
				// A -1 in nums[0] leaves both the flag and the rate unset.
				if (nums [0] != -1) {
						HasPatience = true;
						PatienceRate = nums [0] / 100f;
				}
		}

		/// <summary>
		/// Treats nums[0] as whole percent and nums[1] as tenths of a percent, returning the total
		/// in per-mille units. For example, 12 and 5 give 125 * 0.001 = 0.125, while 12 and -1 give
		/// 0.12.
		/// </summary>
		private float GetRateFromNums ()
		{
				int a = 0; // 数値1を整数部と小数部に分割

				a += nums [0] * 10; // 整数部は「%」を表しているのでそのまま加算
				if (nums [1] != -1) { 
						a += nums [1]; // 小数部は計算途中に「100」で割る必要があり少数になるので、「x0」している
				}

				return (a * 0.001f); // 割合計算
		}

		/// <summary>
		/// Returns nums[0] converted to float with no scaling.
		/// </summary>
		private float GetValueFromNums ()
		{
				return (nums [0]);
		}


		private float GetRateFromNumsForElement (int no)
		{
				// Maps the slot number to an index: 0 reads nums[1], 1 reads nums[2], and 2 reads
				// nums[4]. This matches the element-id and value pairs used by ElementAtkMultiUp.
				int numIndex = 1;
				if (0 < no) {
						numIndex = no * 2;
				}

				// Guards against indexes past the list. With six stored numbers, slot 3 would give
				// index 6 and return 0.
				if (nums.Count <= numIndex) {
						return 0f;
				}

				// Divides by 10000, so a stored 1500 becomes 0.15.
				return (nums [numIndex] / 10000f);
		}

		private float GetFixedValueFromNumsForElement (int no)
		{
				// Uses the same slot-to-index mapping as GetRateFromNumsForElement but returns the
				// number unscaled.
				int numIndex = 1;
				if (0 < no) {
						numIndex = no * 2;
				}

				if (nums.Count <= numIndex) {
						return 0f;
				}

				return (nums [numIndex]);
		}


		private void SetElementUpData (int elementType, int no = 0)
		{
				// nums[0] is the effect type and picks which array family receives the value.
				// Types matching no case write nothing.
				int setype = nums [0];

				switch (setype) {
				case (int)Refer.SpecialEffectType.Normal:
						SetElementNormalUpValue (elementType, no);
						break;
				case (int)Refer.SpecialEffectType.ActionSkill:
						SetElementActionSkillUpValue (elementType, no);
						break;
				case (int)Refer.SpecialEffectType.CommonUse:
						SetElementUpValue (elementType, no);
						break;
				}
		}

		private void SetElementNormalUpValue (int elementType, int no = 0)
		{
				// The value type decides between the rate array and the fixed-value array.
				// elementType must be a valid array index, or the write throws an
				// IndexOutOfRangeException.
				if (valueType == (int)Refer.ValueType.Rate) {
						float upRate = GetRateFromNumsForElement (no);

						elementNormalUpRateArray [elementType] = upRate;
				} else if (valueType == (int)Refer.ValueType.Value) {
						int fixValue;

						fixValue = Util.Ftoi (GetFixedValueFromNumsForElement (no));
						elementNormalUpFixedArray [elementType] = fixValue;
				}
		}

		private void SetElementActionSkillUpValue (int elementType, int no = 0)
		{
				// Same rule as SetElementNormalUpValue, but writes the action-skill arrays.
				if (valueType == (int)Refer.ValueType.Rate) {
						float upRate = GetRateFromNumsForElement (no);

						elementActionSkillUpRateArray [elementType] = upRate;
				} else if (valueType == (int)Refer.ValueType.Value) {
						int fixValue;

						fixValue = Util.Ftoi (GetFixedValueFromNumsForElement (no));
						elementActionSkillUpFixedArray [elementType] = fixValue;
				}
		}

		private void SetElementUpValue (int elementType, int no)
		{
				// Used for the CommonUse effect type. It writes the shared element arrays rather
				// than the normal or action-skill ones.
				if (valueType == (int)Refer.ValueType.Rate) {
						float upRate = GetRateFromNumsForElement (no);

						elementUpRateArray [elementType] = upRate;
				} else if (valueType == (int)Refer.ValueType.Value) {
						int fixValue;

						fixValue = Util.Ftoi (GetFixedValueFromNumsForElement (no));
						elementUpFixedArray [elementType] = fixValue;
				}
		}

		private void SetupRaceKiller ()
		{
				// A zero or negative group id leaves HasRaceKiller false.
				if (0 < nums [0]) {
						raceKillerGroupId = nums [0];
						HasRaceKiller = true;
				}
		}

		private void SetupMoveSpeedUp ()
		{
				// A per-mille rate from GetRateFromNums. SetupSpecialParamDown can instead store a
				// negative value in the same field.
				moveSpeedUp = GetRateFromNums ();
		}

		private void SetupAttackSpeedUp ()
		{
				// Same encoding as moveSpeedUp. This field is also the target of the negative
				// per-mille write in SetupSpecialParamDown.
				attackSpeedUp = GetRateFromNums ();
		}

		/// <summary>
		/// 好かれ度累積上昇関係
		/// </summary>
		private void SetupHateAdd ()
		{
				// Value keeps nums[0] as-is, while Rate divides it by 100, so 30 becomes 0.3.
				switch (valueType) {
				case (int)Refer.ValueType.Value:
						HateAddValue = nums [0];
						break;
				case (int)Refer.ValueType.Rate:
						HateAddRate = nums [0] / 100f;
						break;
				}
		}
	
		private void SetupSkillTimeExtend ()
		{
				// Per-mille rate from GetRateFromNums.
				actionSkillBuffRate = GetRateFromNums ();
		}

		/// <summary>
		/// バフ延長系
		/// </summary>
		private void SetupBuffTimeUp ()
		{
				switch (valueType) {
				case (int)Refer.ValueType.Value:
						buffTimeUpValue = GetValueFromNums ();
						break;
				case (int)Refer.ValueType.Rate:
						buffTimeUpRate = GetRateFromNums ();
						break;
				}
		}

		/// <summary>
		/// 回復増加系
		/// </summary>
		private void SetupHealTimeUp ()
		{
				switch (valueType) {
				case (int)Refer.ValueType.Value:
						healUpValue = GetValueFromNums ();
						break;
				case (int)Refer.ValueType.Rate:
						healUpRate = GetRateFromNums ();
						break;
				}
		}

		/// <summary>
		/// 盾耐久増加系
		/// </summary>
		private void SetupShieldTimeUp ()
		{
				switch (valueType) {
				case (int)Refer.ValueType.Value:
						shieldUpValue = GetValueFromNums ();
						break;
				case (int)Refer.ValueType.Rate:
						shieldUpRate = GetRateFromNums ();
						break;
				}
		}

		/// <summary>
		/// 探知距離増加効果
		/// </summary>
		private void SetupSensorUp ()
		{
				switch (valueType) {
				case (int)Refer.ValueType.Value:
						sensorUpValue = GetValueFromNums ();
						break;
				case (int)Refer.ValueType.Rate:
						sensorUpRate = GetRateFromNums ();
						break;
				}
		}

		/// <summary>
		/// 背後攻撃ダメージ増加
		/// </summary>
		private void SetupBackAttackUp ()
		{
				switch (valueType) {
				case (int)Refer.ValueType.Value:
						backAttackDamageUpValue = GetValueFromNums ();
						break;
				case (int)Refer.ValueType.Rate:
						backAttackDamageUpRate = GetRateFromNums ();
						break;
				}
		}

		private void SetupSpoilParam ()
		{
				// Zeroes all four HP/SP fields before subtracting, so the stored results are the
				// negated inputs. For Rate skills, nums [20, 10] become -0.2 and -0.1.
				float epsilon = 0.000f;
				spUpRate = epsilon;
				hpUpRate = epsilon;
				epsilon = 0.000f;
				spUpValue = epsilon;
				hpUpValue = epsilon;

				switch (valueType) {
				case (int)Refer.ValueType.Value:
						hpUpValue -= nums [0];
						spUpValue -= nums [1];
						break;
				case (int)Refer.ValueType.Rate:
						hpUpRate -= nums [0] / 100f;
						spUpRate -= nums [1] / 100f;
						break;
				}
		}

		private void SetupTribeGroupUp ()
		{
				// The six numbers map directly onto the tribe id and five stats.
				if (nums.Count >= 6) {
						HasTribeGroupUp = true;

						TribeGroupUpTribe = nums [0];
						TribeGroupUpHp = nums [1];
						TribeGroupUpSp = nums [2];
						TribeGroupUpAtk = nums [3];
						TribeGroupUpDef = nums [4];
						TribeGroupUpHit = nums [5];
				}
		}

		private void SetupLoneWolfUp ()
		{
				// Only nums[1] to nums[5] are read.
				if (nums.Count >= 6) {
						HasLoneWolfUp = true;

						LoneWolfUpHp = nums [1];
						LoneWolfUpSp = nums [2];
						LoneWolfUpAtk = nums [3];
						LoneWolfUpDef = nums [4];
						LoneWolfUpHit = nums [5];
				}
		}

		private void SetupParameterUpWithChara ()
		{
				// Stores two character ids followed by four stat bonuses.
				if (nums.Count >= 6) {
						HasParameterUpWithChara = true;

						ParameterUpWithCharaID1 = nums [0];
						ParameterUpWithCharaID2 = nums [1];
						ParameterUpWithCharaAtk = nums [2];
						ParameterUpWithCharaDef = nums [3];
						ParameterUpWithCharaHit = nums [4];
						ParameterUpWithCharaAtkSpd = nums [5];
				}
		}

		private void SetupBadStatusKiller ()
		{
				// Ratio is percent / 100, so a stored 50 becomes 0.5. TargetStatus is copied
				// as-is.
				if (BadStatusKiller != null) {
						BadStatusKiller.IsActive = true;
						BadStatusKiller.TargetStatus = nums [0];
						BadStatusKiller.Ratio = nums [1] / 100f;
				}
		}

		private void SetupMultiBadStatusKiller ()
		{
				// Prepends 0, then appends nums[1] onward until the first negative entry. For
				// example, nums [50, 3, 7, -1, 9, 2] give Ratio 0.5 and TargetStatuses [0, 3, 7].
				if (MultiBadStatusKiller != null) {
						MultiBadStatusKiller.IsActive = true;
						MultiBadStatusKiller.Ratio = nums [0] / 100f;

						MultiBadStatusKiller.TargetStatuses.Add (0);
						for (int i = 1; i < nums.Count; i++) {
								if (nums [i] < 0) {
										break;
								}
								MultiBadStatusKiller.TargetStatuses.Add (nums [i]);
						}
				}
		}

		private void SetupKillGain ()
		{
				// Sets the interval to 1 and the effect id to -1, so this reward applies on every
				// kill and GetEffectIds returns nothing for it. Only positive HP and SP numbers
				// are stored.
				HasKillGain = true;
				IntervalKillGainCount = 1;
				GainEffectId = -1;

				switch (valueType) {
				case (int)Refer.ValueType.Value:
						if (0 < nums [0]) {
								HPKillGainValue = nums [0];
						}
						if (0 < nums [1]) {
								SPKillGainValue = nums [1];
						}
						break;
				case (int)Refer.ValueType.Rate:
						if (0 < nums [0]) {
								HPKillGainRate = nums [0] / 100f;
						}
						if (0 < nums [1]) {
								SPKillGainRate = nums [1] / 100f;
						}
						break;
				}
		}

		private void SetupKillGuilty ()
		{
				// Same setup as SetupKillGain, but stores negated values, so a stored 10 becomes
				// an HP change of -10 or, for Rate, -0.1.
				HasKillGain = true;
				IntervalKillGainCount = 1;
				GainEffectId = -1;

				switch (valueType) {
				case (int)Refer.ValueType.Value:
						if (0 < nums [0]) {
								HPKillGainValue = -(nums [0]);
						}
						if (0 < nums [1]) {
								SPKillGainValue = -(nums [1]);
						}
						break;
				case (int)Refer.ValueType.Rate:
						if (0 < nums [0]) {
								HPKillGainRate = -(nums [0]) / 100f;
						}
						if (0 < nums [1]) {
								SPKillGainRate = -(nums [1]) / 100f;
						}
						break;
				}
		}

		/// <summary>
		/// 指定したインターバルごとに撃破時回復を得る
		/// </summary>
		private void SetupIntervalKillGain ()
		{
				HasKillGain = true;
				// Unlike the other kill-gain routines, the interval and effect id come from the
				// data, and nums[1] is also what GetEffectIds returns. The rest of this routine
				// reads both HP and SP as a rate and a raw value from nums[2] to nums[5], each
				// only when positive.
				IntervalKillGainCount = nums [0];
				GainEffectId = nums [1];

				if (0 < nums [2]) {
						HPKillGainRate = nums [2] / 100f;
				}
				if (0 < nums [3]) {
						HPKillGainValue = nums [3];
				}
				if (0 < nums [4]) {
						SPKillGainRate = nums [4] / 100f;
				}
				if (0 < nums [5]) {
						SPKillGainValue = nums [5];
				}
		}

		private void SetupKillBuffUp ()
		{
				// The field is allocated at declaration, so the null check passes. nums[0] is the
				// buff limit. In the Value branch, speeds still use percent / 100 while ATK, DEF
				// and HIT stay raw.
				if (OnKillBuff != null) {
						HasKillBuff = true;

						if (0 < nums [0]) {
								OnKillBuff.buffLimitCount = nums [0];
						}

						switch (valueType) {
						case (int)Refer.ValueType.Value:
								if (0 < nums [1]) {
										OnKillBuff.atkUpValue = nums [1];
								}
								if (0 < nums [2]) {
										OnKillBuff.defUpValue = nums [2];
								}
								if (0 < nums [3]) {
										OnKillBuff.hitUpValue = nums [3];
								}
								if (0 < nums [4]) {
										OnKillBuff.atkSpeedUpRate = nums [4] / 100f;
								}
								if (0 < nums [5]) {
										OnKillBuff.moveSpeedUpRate = nums [5] / 100f;
								}
								break;
						case (int)Refer.ValueType.Rate:
								if (0 < nums [1]) {
										OnKillBuff.atkUpRate = nums [1] / 100f;
								}
								if (0 < nums [2]) {
										OnKillBuff.defUpRate = nums [2] / 100f;
								}
								if (0 < nums [3]) {
										OnKillBuff.hitUpRate = nums [3] / 100f;
								}
								if (0 < nums [4]) {
										OnKillBuff.atkSpeedUpRate = nums [4] / 100f;
								}
								if (0 < nums [5]) {
										OnKillBuff.moveSpeedUpRate = nums [5] / 100f;
								}
								break;
						}
				}
		}


		private void SetupKillBuffDown ()
		{
				// Mirrors SetupKillBuffUp with every stored amount negated. For example, a Rate
				// skill with nums[1] = 15 gives atkUpRate -0.15.
				if (OnKillBuff != null) {
						HasKillBuff = true;

						if (0 < nums [0]) {
								OnKillBuff.buffLimitCount = nums [0];
						}

						switch (valueType) {
						case (int)Refer.ValueType.Value:
								if (0 < nums [1]) {
										OnKillBuff.atkUpValue = -(nums [1]);
								}
								if (0 < nums [2]) {
										OnKillBuff.defUpValue = -(nums [2]);
								}
								if (0 < nums [3]) {
										OnKillBuff.hitUpValue = -(nums [3]);
								}
								if (0 < nums [4]) {
										OnKillBuff.atkSpeedUpRate = -(nums [4]) / 100f;
								}
								if (0 < nums [5]) {
										OnKillBuff.moveSpeedUpRate = -(nums [5]) / 100f;
								}
								break;
						case (int)Refer.ValueType.Rate:
								if (0 < nums [1]) {
										OnKillBuff.atkUpRate = -(nums [1]) / 100f;
								}
								if (0 < nums [2]) {
										OnKillBuff.defUpRate = -(nums [2]) / 100f;
								}
								if (0 < nums [3]) {
										OnKillBuff.hitUpRate = -(nums [3]) / 100f;
								}
								if (0 < nums [4]) {
										OnKillBuff.atkSpeedUpRate = -(nums [4]) / 100f;
								}
								if (0 < nums [5]) {
										OnKillBuff.moveSpeedUpRate = -(nums [5]) / 100f;
								}
								break;
						}
				}
		}

		private void SetupPenetrateParam ()
		{
				// Codes 1 to 4 map onto the matching PenetrateType members. 0, -1 or any other
				// value leaves the NONE default.
				if (nums [0] > -1) {
						switch (nums [0]) {
						case 1:
								penetrateType = PenetrateType.ALWAYS;
								break;
						case 2:
								penetrateType = PenetrateType.ONCRITICAL;
								break;
						case 3:
								penetrateType = PenetrateType.ALWAYS_IGNORE_REGIST;
								break;
						case 4:
								penetrateType = PenetrateType.ONCRITICAL_IGNORE_REGIST;
								break;
						}
				}
		}

		private void SetupShieldSPRUp ()
		{
				// nums[0] is stored unscaled through the property's private setter.
				ShieldSPRUpValue = nums [0];
		}

		private void SetupCondSPOff ()
		{
				// Reuses the multi-condition HP threshold fields and flags. The boost written is
				// the SP-specific one, nums[1] / 100, and it needs nums[0] to be present first.
				switch (subCatecory) {
				case (int)Refer.ConditionSPDown.SPDownInCrisis:
						if (nums [0] != -1) {
								MultiPinchHpRate = (nums [0] / 100f);
								if (nums [1] != -1) {
										MultiPinchSpBoostRate = (nums [1] / 100f);
										HasMultiPinch = true;
								}
						}
						break;
				case (int)Refer.ConditionSPDown.SPDownInplentyHP:
						if (nums [0] != -1) {
								MultiEnoughHpRate = (nums [0] / 100f);
								if (nums [1] != -1) {
										MultiEnoughSpBoostRate = (nums [1] / 100f);
										HasMultiHpEnough = true;
								}
						}
						break;
				}
		}

		private void SetupJobGroupUp ()
		{
				// nums[0] is not read. The five stat bonuses come from nums[1] to nums[5].
				if (nums.Count >= 6) {
						HasJobGroupUp = true;

						JobGroupUpHp = nums [1];
						JobGroupUpSp = nums [2];
						JobGroupUpAtk = nums [3];
						JobGroupUpDef = nums [4];
						JobGroupUpHit = nums [5];
				}
		}

		private void SetupCounterSPRUp ()
		{
				CounterSPRUpValue = nums [0]; // 回復量
				CounterSPRUpActionId = nums [1]; // 発動スキルID
		}

		private void SetupCondActionSkillBuff ()
		{
				// The SP threshold is stored once nums[0] is present. The flag needs both nums[1]
				// and nums[2], so a single missing boost leaves HasMultiSpPinch or
				// HasMultiSpEnough false.
				switch (subCatecory) {
				case (int)Refer.ConditionSkillAtkUp.SPPinchActionSkillBuff:
						if (nums [0] != -1) {
								MultiPinchSpRate = (nums [0] / 100f);
								if ((nums [1] != -1) && (nums [2] != -1)) {
										MultiSpPinchAttackBoostRate = nums [1] / 100f;
										MultiSpPinchActionBoostRate = nums [2] / 100f;
										HasMultiSpPinch = true;
								}
						}
						break;
				case (int)Refer.ConditionSkillAtkUp.SPInAbundanceActionSkillStrike:
						if (nums [0] != -1) {
								MultiEnoughSpRate = (nums [0] / 100f);
								if ((nums [1] != -1) && (nums [2] != -1)) {
										MultiSpEnoughAttackBoostRate = nums [1] / 100f;
										MultiSpEnoughActionBoostRate = nums [2] / 100f;
										HasMultiSpEnough = true;
								}
						}
						break;
				}
		}

		private void SetupBaffCaster ()
		{
				// The category alone enables spreading; nums are not read.
				EnableSpreadBuff = true;
		}

		private void SetupCondRegen ()
		{
				// The sub-category becomes the condition type, nums[0] / 100 the threshold,
				// nums[1] the value type and nums[2] the amount. Interval and effect are
				// overwritten only when positive, otherwise the Description's own defaults remain.
				ConditionRegenDescription = new PassiveSkillConditionRegen.Description ();

				ConditionRegenDescription.conditionkType = (PassiveSkillConditionRegen.ConditionType)(subCatecory);
				ConditionRegenDescription.conditionRate = nums [0] / 100f;
				ConditionRegenDescription.valueType = (Refer.ValueType)nums [1];
				ConditionRegenDescription.value = nums [2];
				if (0 < nums [3]) {
						ConditionRegenDescription.interval = nums [3];
				}
				if (0 < nums [4]) {
						ConditionRegenDescription.effect = (EffectManager.Effect)nums [4];
				}
		}

		private void SetupKillSpecialBuffUp ()
		{
				// Requires a Rate skill and a positive buff limit in nums[0]. Each of the five
				// rates is percent times 0.01 and is written only when positive. spOffRate is
				// negated, so 30 becomes -0.3.
				if (OnKillSpecialBuff != null) {
						if (0 < nums [0] && (valueType == (int)Refer.ValueType.Rate)) {
								HasKillSpecialBuff = true;
								OnKillSpecialBuff.buffLimitCount = nums [0];

								if (0 < nums [1]) {
										OnKillSpecialBuff.damageCutRate = nums [1] * 0.01f;
								}
								if (0 < nums [2]) {
										OnKillSpecialBuff.healUpRate = nums [2] * 0.01f;
								}
								if (0 < nums [3]) {
										OnKillSpecialBuff.actionSkillDamageRate = nums [3] * 0.01f;
								}
								if (0 < nums [4]) {
										OnKillSpecialBuff.spOffRate = nums [4] * -0.01f;
								}
								if (0 < nums [5]) {
										OnKillSpecialBuff.actionSkillRate = nums [5] * 0.01f;
								}
						}
				}
		}

		private void SetupKillElementUp ()
		{
				// nums[1] is a per-mille rate, nums[2] the effect type, and nums[3] to nums[5] up
				// to three element ids. Each id from Fire up to but not including Max receives the
				// rate, and others such as -1 are skipped. CommonUse writes both arrays. For
				// example, a rate of 150 gives 0.15 for every listed element.
				if (OnKillElementParam != null) {
						if (0 < nums [0] && (valueType == (int)Refer.ValueType.Rate)) {
								HasKillElementParam = true;
								OnKillElementParam.buffLimitCount = nums [0];

								int rate = nums [1];
								int setype = nums [2];
								for (int i = 3; i < 6; i++) {
										if (nums [i] >= (int)Refer.ElementType.Fire && nums [i] < (int)Refer.ElementType.Max) {
												if (setype == (int)Refer.SpecialEffectType.Normal || setype == (int)Refer.SpecialEffectType.CommonUse) {
														OnKillElementParam.ElementNormalUpRateArray [nums [i]] = rate * 0.001f;
												}

												if (setype == (int)Refer.SpecialEffectType.ActionSkill || setype == (int)Refer.SpecialEffectType.CommonUse) {
														OnKillElementParam.ElementActionSkillUpRateArray [nums [i]] = rate * 0.001f;
												}
										}
								}
						}
				}
		}

		private void SetupBuffBoostRate ()
		{
				// Non-Rate skills keep both boost rates at zero.
				if (valueType != (int)Refer.ValueType.Rate) {
						return;
				}

				if (0 < nums [0]) {
						BuffBoostRate = nums [0] / 100f;
				}

				// With six stored numbers this check always holds, so nums[1] is decoded whenever
				// it is positive.
				if (1 < nums.Count) {
						if (0 < nums [1]) {
								OrchestraBuffBoostRate = nums [1] / 100f;
						}
				}
		}

		private void SetActionSkillCategoryBuff ()
		{
				// nums[0] names the action-skill category index. Out-of-range indexes are ignored.
				// The ATK and element rates are percent times 0.01, so 20 becomes 0.2.
				if (valueType != (int)Refer.ValueType.Rate) {
						return;
				}

				int categoryEnumNum = nums [0];
				int max = System.Enum.GetNames (typeof(Refer.ActionSkillCategory)).Length;
				if (0 <= categoryEnumNum && categoryEnumNum < max) {
						actionSkillCategoryBuffArray [categoryEnumNum].atkUpRate = nums [1] * 0.01f;
						actionSkillCategoryBuffArray [categoryEnumNum].elementAtkUpRate = nums [2] * 0.01f;
				}
		}

		private void SetChargeUp ()
		{
				// Non-Rate skills leave chargeMode at -1, which is how an unset ChargeUp looks to
				// callers.
				if (valueType != (int)Refer.ValueType.Rate) {
						return;
				}

				ChargeUp.chargeMode = nums [0];
				ChargeUp.damageUpRate = nums [1] * 0.01f;
				ChargeUp.sencerUpRate = nums [2] * 0.01f;
				ChargeUp.actionSencerUpRate = nums [3] * 0.01f;
		}

		private void SetHpSpRatioUpParam ()
		{
				// Requires a Rate skill and more than three numbers. nums[0] and nums[1] become
				// the two flags, and nums[2] is a percent rate shared by all targets. Each later
				// number is read as a Refer.PassiveSkillCategory, and the matching stat field
				// receives the rate. For example, nums [1, 0, 15, AtkUp, DefUp, -1] give 0.15 ATK
				// and 0.15 DEF, driven by SP.
				int data_count = nums.Count;

				if (valueType != (int)Refer.ValueType.Rate || data_count <= 3) {
						return;
				}

				HasHpSpRatioUp = true;

				OnHpSpRatioUp.IsSpRate = nums [0] == 1;
				OnHpSpRatioUp.IsRunShort = nums [1] == 1;

				float rate = nums [2] * 0.01f;

				for (int i = 3; i < data_count; i++) {
						// Values that match none of the six listed categories are skipped, and
						// later entries are still examined.
						switch ((Refer.PassiveSkillCategory)nums [i]) {
						case Refer.PassiveSkillCategory.AtkUp:
								OnHpSpRatioUp.atkRate = rate;
								break;
						case Refer.PassiveSkillCategory.DefUp:
								OnHpSpRatioUp.defRate = rate;
								break;
						case Refer.PassiveSkillCategory.HitUp:
								OnHpSpRatioUp.hitRate = rate;
								break;
						case Refer.PassiveSkillCategory.MoveSpeedUp:
								OnHpSpRatioUp.spdRate = rate;
								break;
						case Refer.PassiveSkillCategory.AttackSpeedUp:
								OnHpSpRatioUp.atkSpdRate = rate;
								break;
						case Refer.PassiveSkillCategory.AttackSkillBuff:
								OnHpSpRatioUp.actionSkillDamageRate = rate;
								break;
						}
				}
		}

		private void SetupParameterDown ()
		{
				// Rate numbers are per-mille and negated, so 50 becomes -0.05. Value numbers are
				// negated raw. Both write the same HP/SP/ATK/DEF/HIT fields that the Up categories
				// use, and each only when its number is positive.
				if (valueType == (int)Refer.ValueType.Rate) {
						if (0 < nums [0]) {
								hpUpRate = -nums [0] * 0.001f;
						}
						if (0 < nums [1]) {
								spUpRate = -nums [1] * 0.001f;
						}
						if (0 < nums [2]) {
								atkUpRate = -nums [2] * 0.001f;
						}
						if (0 < nums [3]) {
								defUpRate = -nums [3] * 0.001f;
						}
						if (0 < nums [4]) {
								hitUpRate = -nums [4] * 0.001f;
						}
				} else if (valueType == (int)Refer.ValueType.Value) {
						if (0 < nums [0]) {
								hpUpValue = -nums [0];
						}
						if (0 < nums [1]) {
								spUpValue = -nums [1];
						}
						if (0 < nums [2]) {
								atkUpValue = -nums [2];
						}
						if (0 < nums [3]) {
								defUpValue = -nums [3];
						}
						if (0 < nums [4]) {
								hitUpValue = -nums [4];
						}
				}
		}

		private void SetupSpecialParamDown ()
		{
				// Movement and attack speed become negative per-mille, while spLeakRate is stored
				// positive, so 20 becomes 0.02. Value skills change nothing.
				if (valueType == (int)Refer.ValueType.Rate) {
						if (0 < nums [0]) {
								moveSpeedUp = -nums [0] * 0.001f;
						}
						if (0 < nums [1]) {
								attackSpeedUp = -nums [1] * 0.001f;
						}
						if (0 < nums [2]) {
								spLeakRate = nums [2] * 0.001f;
						}
				}
		}

		private void SetupStatusSkillUp ()
		{
				// The target is copied for any value type. Only Rate skills also set the per-mille
				// rate.
				statusSkillUp = nums [0];

				if (valueType == (int)Refer.ValueType.Rate) {
						statusSKillUpRate = nums [1] * 0.001f;
				}
		}

		private void SetupCounterAttackUpParams ()
		{
				// Both rates are percent times 0.01, and each is written only when its number is
				// positive.
				if (valueType == (int)Refer.ValueType.Rate) {
						if (0 < nums [0]) {
								CounterAttackDamageUpRate = nums [0] * 0.01f;
						}
						if (0 < nums [1]) {
								CounterAttackElementUpRate = nums [1] * 0.01f;
						}
				}
		}

		private void SetupAttackSprUp ()
		{
				// Only Value skills are decoded. Both numbers are copied raw and only when
				// positive.
				if (valueType == (int)Refer.ValueType.Value) {
						if (0 < nums [0]) {
								attackSprUpValue = nums [0];
						}
						if (0 < nums [1]) {
								attackSprMaxUpValue = nums [1];
						}
				}
		}

		private void SetupCounterBuff ()
		{
				// Needs a Value skill, positive skill and attack ids, and a positive first order
				// number. The Count check holds for the six stored numbers.
				if (valueType == (int)Refer.ValueType.Value && 0 < nums [0] && 0 < nums [1] && 0 < nums [2] && nums.Count >= 6) {
						HasCounterBuff = true;

						counterBuffParam.skillId = nums [0];
						counterBuffParam.attackId = nums [1];
						// Copies nums[2], nums[3] and nums[4] into the three order slots; priority
						// then comes from nums[5].
						for (int i = 0; i < counterBuffParam.orderNos.Length; i++) {
								counterBuffParam.orderNos [i] = nums [2 + i];
						}
						counterBuffParam.priority = nums [5];
				}
		}

		/// <summary>
		/// 必殺技ジャスト時間拡張
		/// </summary>
		private void SetUpCounterTimeUp ()
		{
				// Both rates are percent times 0.01 and the action id is raw. Each is set only
				// when its number is positive.
				if (valueType == (int)Refer.ValueType.Rate) {
						if (0 < nums [0]) {
								counterTimeUp.justTouchTimeUpRate = nums [0] * 0.01f;
						}
						if (0 < nums [1]) {
								counterTimeUp.actionId = nums [1];
						}
						if (0 < nums [2]) {
								counterTimeUp.justDodgeColliderSizeUpRate = nums [2] * 0.01f;
						}
				}
		}

		private void SetUpSpDistribute ()
		{
				if (valueType == (int)Refer.ValueType.Rate) {
						if (0 < nums [0]) {
								// Whole percent / 100 through the public setter. Zero or negative
								// input leaves the default.
								SpDistributeRate = nums [0] / 100f;
						}
				}
		}

		public ParameterUpBuffNumBoostParam parameterUpBuffNumBoostParam = new ParameterUpBuffNumBoostParam ();

		private void SetupParameterUpBuffNumBoost ()
		{
				// All five numbers are scaled by 0.001 without a positivity check, so a stored -1
				// becomes -0.001.
				if (valueType == (int)Refer.ValueType.Rate) {

						HasParameterUpBuffNumBoost = true;

						parameterUpBuffNumBoostParam.atkUpRate = nums [0] * 0.001f;
						parameterUpBuffNumBoostParam.defUpRate = nums [1] * 0.001f;
						parameterUpBuffNumBoostParam.hitUpRate = nums [2] * 0.001f;
						parameterUpBuffNumBoostParam.moveSppedUpRate = nums [3] * 0.001f;
						parameterUpBuffNumBoostParam.atkSpeedUpRate = nums [4] * 0.001f;

				}
		}

		private void SetupEffectPerCharacterType ()
		{
				// nums[0] is the type id, unscaled. The remaining five are per-mille, scaled
				// without a positivity check.
				if (valueType == (int)Refer.ValueType.Rate) {

						HasEffectPerCharacterType = true;

						EPCTType = nums [0];

						EPCTSpCut = nums [1] * 0.001f;

						EPCTActionSkillUp = nums [2] * 0.001f;

						EPCTAttackSpeedUp = nums [3] * 0.001f;

						EPCTMoveSpeedUp = nums [4] * 0.001f;

						EPCTDamageCut = nums [5] * 0.001f;

				}
		}

		private void SetupReduceChargeTime ()
		{
				if (valueType == (int)Refer.ValueType.Rate) {

						HasReduceChargeTime = true;

						// Per-mille, so 100 becomes 0.1.
						reduceChargeTimeRate = nums [0] * 0.001f;
				}
		}

		private void SetupJustGuardRecover ()
		{
				if (valueType == (int)Refer.ValueType.Rate) {
						// Both rates divide by 100 whatever their sign, so -1 becomes -0.01.
						JustGuardHpRecoverRate = nums [0] / 100f;
						JustGuardSpRecoverRate = nums [1] / 100f;
				}
		}

		private void SetupCounterSpRecovery ()
		{
				// Raw nums[0] converted to float.
				counterSpRecoverValue = GetValueFromNums ();
		}

		public ShieldLevelBuffBoostParam shieldLevelBuffBoostParam = new ShieldLevelBuffBoostParam ();

		/// <summary>
		/// シールドエフェクトとって剥がしての状態推移によってバフ管理が変わる専用の識別フラグ
		/// </summary>
		public bool HasShieldLevelBuffBoost { get; private set; }

		private void SetupShieldLevelBuffBoost ()
		{
				// Only Rate skills set the flag. The four ratios are percent / 100, and sprUp
				// keeps nums[4] unscaled.
				if (valueType == (int)Refer.ValueType.Rate) {
						HasShieldLevelBuffBoost = true;

						shieldLevelBuffBoostParam.damageCutUpRatio = nums [0] / 100f;
						shieldLevelBuffBoostParam.actionSkillUpRatio = nums [1] / 100f;
						shieldLevelBuffBoostParam.moveUpRatio = nums [2] / 100f;
						shieldLevelBuffBoostParam.atkSpeedUpRaio = nums [3] / 100f;
						shieldLevelBuffBoostParam.sprUp = nums [4];
				}
		}
}
