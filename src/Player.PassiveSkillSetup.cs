/*
 * Turns the player's passive skill list into the player's combat parameters when the player is
 * created. SetupParameterFromPassiveSkill first runs the Init helpers, then walks every
 * PassiveSkill once, accumulating flat values, rates, condition lists, kill buffs and status or
 * element immunities into Player fields. Deck-dependent bonuses rely on CountOfCharacterType and
 * on similar inline lookups that pick the unit source by mode: 2-player coop, 4-player coop, or
 * solo deck plus helper. Some float totals are held in locals and converted to int only after the
 * loop, and the SP cost reduction rate is capped at 1 at the end.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// プレイヤー用キャラクター
/// </summary>
public partial class Player : Character
{
	/// <summary>
	/// プレイヤーが所持しているユニットのパッシブスキルのパラメータを反映させる
	/// <remarks>プレイヤー生成時に呼び出される</remarks>
	/// </summary>
	private void SetupParameterFromPassiveSkill()
	{
		// A null list returns before any Init call, so the kill, counter and upsage helpers are
		// not initialised either, and every parameter keeps its prior value.
		if(PassiveSkills == null)
		{
			return;
		}


		// The Init calls run before the loop so the loop's += steps build on the values they set.
		// OnCounterBuff must be initialised here because the loop later calls SetCounterBuff on
		// it.
		InitParameterFromPassiveSkill();
		
		// 状態異常キル時効果
		InitBadStatusKiller();
		
		// キル時効果
		InitKillBuff();

		// カウンターに関するバフ
		OnCounterBuff.Init(this);

		// 人数バフの初期化
		InitMentalUpsage();

		// 変数上書き用に退避
		float healUpValue			= 0f;
		// These two totals and healUpValue are summed as floats across all skills and converted
		// once after the loop, so fractional parts from several skills add up before conversion.
		float atkSprUpValue			= 0f;
		float atkSprMaxUpValue		= 0f;

		//パッシブスキルのパラメータを反映
		foreach( PassiveSkill passiveSkill in PassiveSkills )
		{
			// Value and Rate skills feed separate totals. A skill whose ValueType is neither adds
			// nothing in this switch but still reaches the type-independent steps below.
			switch( ( Refer.ValueType )passiveSkill.ValueType )
			{
				case Refer.ValueType.Value:
					hpUpValue				+= passiveSkill.HpUpValue;
					spUpValue				+= passiveSkill.SpUpValue;
					atkUpValue				+= passiveSkill.AtkUpValue;
					defUpValue				+= passiveSkill.DefUpValue;
					hitUpValue				+= passiveSkill.HitUpValue;
                    // Attack SPR values go into locals, not fields; the fields sprUpValue and
                    // sprMaxUpValue are only written after the loop.
                    atkSprUpValue			+= passiveSkill.AttackSprUpValue;
                    atkSprMaxUpValue		+= passiveSkill.AttackSprMaxUpValue;
                    BuffTimeUpValue			+= passiveSkill.BuffTimeUpValue;
                    healUpValue				+= passiveSkill.HealUpValue;
					sensorUpValue			+= passiveSkill.SensorUpValue;
					shieldUpValue			+= passiveSkill.ShieldUpValue;
					shieldSPRUpValue		+= passiveSkill.ShieldSPRUpValue;
                    this.BackAttackDamageUpValue += passiveSkill.BackAttackDamageUpValue;
                    // Counter SPR bonuses are kept per action id: the first skill for an id
                    // creates the entry and later skills with the same id add to it. For example,
                    // two skills for one id with 5 and 3 leave 8 under that id.
                    if (!this.counterSPRUpValue.ContainsKey(passiveSkill.CounterSPRUpActionId))
                    {
                        this.counterSPRUpValue.Add(passiveSkill.CounterSPRUpActionId, passiveSkill.CounterSPRUpValue);
                    }
                    else
                    {
                        this.counterSPRUpValue[passiveSkill.CounterSPRUpActionId] += passiveSkill.CounterSPRUpValue;
                    }
					break;


				case Refer.ValueType.Rate:
					hpUpRate				+= passiveSkill.HpUpRate;
					spUpRate				+= passiveSkill.SpUpRate;
					atkUpRate				+= passiveSkill.AtkUpRate;
					defUpRate				+= passiveSkill.DefUpRate;
					hitUpRate				+= passiveSkill.HitUpRate;
					BuffTimeUpRate			+= passiveSkill.BuffTimeUpRate;
					BuffBoostRate			+= passiveSkill.BuffBoostRate;
					OrchestraBuffBoostRate  += passiveSkill.OrchestraBuffBoostRate;
                    HealUpRate              += passiveSkill.HealUpRate;
					sensorUpRate			+= passiveSkill.SensorUpRate;
					shieldUpRate			+= passiveSkill.ShieldUpRate;
                    this.BackAttackDamageUpRate += passiveSkill.BackAttackDamageUpRate;
                    this.CounterAttackDamageUpRate += passiveSkill.CounterAttackDamageUpRate;
					this.CounterAttackElementUpRate += passiveSkill.CounterAttackElementUpRate;
                    // Just-touch and just-dodge rates come from the skill's counterTimeUp block
                    // and are only summed for Rate skills.
                    this.JustTouchTimeUpRate += passiveSkill.counterTimeUp.justTouchTimeUpRate;
                    this.JustDodgeColliderSizeUpRate += passiveSkill.counterTimeUp.justDodgeColliderSizeUpRate;
					spDistributeRate		+= passiveSkill.SpDistributeRate;
					break;
			}

            // An action id of 0 leaves rollingActionId unchanged; when several skills carry a
            // nonzero id, the last one in the list wins.
            if (passiveSkill.counterTimeUp.actionId != 0)
            {
                rollingActionId = passiveSkill.counterTimeUp.actionId;
            }

			// SpOffRate raises and SpLeakRate lowers the same total, so opposing skills cancel.
			// Only an upper cap of 1 is applied after the loop.
			SpCostReductionRate		+= passiveSkill.SpOffRate;
			SpCostReductionRate		-= passiveSkill.SpLeakRate;
			damageTakenOffRate		+= passiveSkill.DamageOffRate;
			damageTakenOffFlyingRate+= passiveSkill.DamageOffWhileFlyingRate;
			DamageHpAbsorptionRate	+= passiveSkill.HpAbsorptionRate;
			CounterRate				+= passiveSkill.CounterRate;
			CounterSpRecoverValue	+= passiveSkill.CounterSpRecoverValue;

			// Hate and regeneration follow the same split as above: Value skills add a flat
			// amount, Rate skills add a ratio, and other types add neither.
			switch( ( Refer.ValueType )passiveSkill.ValueType )
			{
				case Refer.ValueType.Value:
					AddHatePlus				+= passiveSkill.HateAddValue;
					break;
				case Refer.ValueType.Rate:
					AddHateRatio			+= passiveSkill.HateAddRate;
					break;
			}

			switch( ( Refer.ValueType )passiveSkill.ValueType )
			{
				case Refer.ValueType.Value:
					hpRegenerationValue		+= passiveSkill.HpRegenerationValue;
					break;
				case Refer.ValueType.Rate:
					hpRegenerationRate		+= passiveSkill.HpRegenerationRate;
					break;
			}

			ActionSkillBuffRate				+= passiveSkill.ActionSkillBuffRate;

			// 初期化処理よりこちらが後に呼ばれるので、 + = を使用している
			AttackSpeedRate				+= passiveSkill.AttackSpeedUp;
			// DefaultAttackSpeedRate is reassigned after every change to AttackSpeedRate in this
			// loop, so once the loop ends it equals the final accumulated AttackSpeedRate.
			DefaultAttackSpeedRate		= AttackSpeedRate;
			AddSpeedRate				+= passiveSkill.MoveSpeedUp;

			if(passiveSkill.HasReduceChargeTime){
				ReduceChargeTimeRate		+= passiveSkill.reduceChargeTimeRate;
			}

			// Charge-up entries are copied into new ChargeUpInfo objects and appended, one per
			// qualifying skill; a chargeMode of -1 or a null ChargeUp adds nothing.
			if (passiveSkill.ChargeUp != null && passiveSkill.ChargeUp.chargeMode != -1) {
				PassiveSkill.ChargeUpInfo chargeUpInfo = new PassiveSkill.ChargeUpInfo();
				chargeUpInfo.Set(passiveSkill.ChargeUp);
				chargeUpInfoArray.Add(chargeUpInfo);
			}

			// Only positive just-guard recovery rates are added, so a zero or negative rate in a
			// skill changes nothing.
			if(passiveSkill.JustGuardHpRecoverRate > 0.0f){
				justGuardHpRecoverRate		+= passiveSkill.JustGuardHpRecoverRate;
			}

			if(passiveSkill.JustGuardSpRecoverRate > 0.0f){
				justGuardSpRecoverRate		+= passiveSkill.JustGuardSpRecoverRate;
			}

            // Unlike most flags here, the shield level boost keeps only one parameter set: a later
            // skill with this flag overwrites the earlier skill's param.
            if (passiveSkill.HasShieldLevelBuffBoost)
            {
                hasShieldLevelBuffBoost = true;
                shieldLevelBuffBoostParam = passiveSkill.shieldLevelBuffBoostParam;
            }

            if (passiveSkill.HasGuard)
            {
                hasGuard = true;
                guardRate += passiveSkill.GuardRate;
            }

            // Instant death rates from several skills are summed, and the flag stays true once any
            // skill sets it.
            if (passiveSkill.HasInstantDeath)
            {
                this.HasInstantDeath = true;
                this.InstantDeathRate += passiveSkill.InstantDeathRate;
            }

			// 身軽なスパートの発動スイッチ
			if( passiveSkill.EnableSpreadBuff ){
				// The |= only runs when the skill's flag is true, so this sets the switch once any
				// skill enables it and never clears it.
				m_EnableSpreadReinforcement |= passiveSkill.EnableSpreadBuff;
			}

			// Skills with a penetrate type other than NONE are handed to
			// UpdatePassiveSkillPenetrate one at a time, in list order.
			if( passiveSkill.penetrateType != PassiveSkill.PenetrateType.NONE ){
				UpdatePassiveSkillPenetrate( passiveSkill );
			}

			// プレイヤーHPの値でバフがかかる
			if( passiveSkill.HasPinch )
			{
				// Each pinch skill adds its own condition entry rather than merging into an
				// existing one, so two skills with different HP thresholds stay separate checks.
				PassiveSkillCondition psCondition = new PassiveSkillCondition();
				psCondition.invokeHpRate	= passiveSkill.PinchHpRate;
				psCondition.boostRate		= passiveSkill.PinchStatusBoostRate;

				hpPinchConditions.Add( psCondition );
			}
			if(passiveSkill.HasMultiPinch)
			{
				// The multi variant also keeps one entry per skill, carrying separate boost rates
				// for attack, defence, hit, attack speed, move speed and SP.
				PassiveSkillMultiCondition psCondition = new PassiveSkillMultiCondition();
				psCondition.invokeHpRate	= passiveSkill.MultiPinchHpRate;
				psCondition.boostRate		= passiveSkill.MultiPinchStatusBoostRate;
				psCondition.atkBoostRate = passiveSkill.MultiPinchAtkBoostRate;
				psCondition.defBoostRate = passiveSkill.MultiPinchDefBoostRate;
				psCondition.hitBoostRate = passiveSkill.MultiPinchHitBoostRate;
				psCondition.atkSpeedBoostRate = passiveSkill.MultiPinchAtkSpeedBoostRate;
				psCondition.moveSpeedBoostRate = passiveSkill.MultiPinchMoveSpeedBoostRate;
				psCondition.spBoostRate = passiveSkill.MultiPinchSpBoostRate;

				multiHpPinchConditions.Add( psCondition );
			}
			// SPの値でバフがかかるもの
			if( passiveSkill.HasMultiSpPinch )
			{
				PassiveSkillMultiSpCondition psCondition = new PassiveSkillMultiSpCondition();
				psCondition.invokeSpRate	= passiveSkill.MultiPinchSpRate;
				psCondition.attackBoostRate = passiveSkill.MultiSpPinchAttackBoostRate;
				psCondition.actionBoostRate = passiveSkill.MultiSpPinchActionBoostRate;

				multiSpPinchConditions.Add( psCondition );
			}

			// 状態異常耐性(up)が指定数以上かによって発動するバフ
			if( passiveSkill.HasStatusAilmentUp )
			{
				// The condition is built from the whole skill and appended; the same list also
				// receives entries from statusSkillUp at the end of the loop body.
				StatusAilmentCondition statusAilmentCondition = new StatusAilmentCondition( passiveSkill );
				statusAilmentCondtions.Add( statusAilmentCondition );
			}

			// 状態異常耐性(down:指定数を超えたら)が指定数以下かによって発動するバフ
			if( passiveSkill.HasStatusAilmentDown )
			{
				StatusAilmentConditionDown statusAilmentCondition = new StatusAilmentConditionDown( passiveSkill );
				statusAilmentCondtionsDown.Add( statusAilmentCondition );
			}
			
			if( passiveSkill.HasRaceKiller )
			{
				RaceKillerSkillData skillData = new RaceKillerSkillData();
				skillData.groupId = passiveSkill.RaceKillerGroupId;
				psRaceKillerSkillData.Add(skillData);
			}
			
			// Killer ratios are indexed by the target status and summed per status, so two skills
			// for the same status add their ratios. Target statuses of 106 and above are skipped
			// and do not set HasBadStatusKiller.
			if(passiveSkill.BadStatusKiller != null && passiveSkill.BadStatusKiller.IsActive){
				// 指定された状態異常の与ダメに倍率をかけれるようにするために、
				// 状態異常と同じタイプの方配列を用意する
				int targetStatus = passiveSkill.BadStatusKiller.TargetStatus;
				if(targetStatus < 106){
					HasBadStatusKiller = true;
					BadStatusKiller[targetStatus] += passiveSkill.BadStatusKiller.Ratio;
				}
			}
			
			// 複数の状態異常に対して状態異常キラーが適用される用
			if(passiveSkill.MultiBadStatusKiller != null && passiveSkill.MultiBadStatusKiller.IsActive){
				// Each listed status gets the skill's single shared Ratio, under the same skip
				// rule for indexes of 106 and above.
				foreach( int targetStatus in passiveSkill.MultiBadStatusKiller.TargetStatuses )
				{
					if(targetStatus < 106){
						HasBadStatusKiller = true;
						BadStatusKiller[targetStatus] += passiveSkill.MultiBadStatusKiller.Ratio;
					}
				}
			}

			// キル時効果
			if(passiveSkill.HasKillGain ){
				// Kill-gain data is copied field by field into a new entry, one entry per skill,
				// and appended to multiKillGainConditions.
				PassiveSkillKillGain kb = new PassiveSkillKillGain();
				kb.intervalKillGainCount = passiveSkill.IntervalKillGainCount;
				kb.gainEffectId = passiveSkill.GainEffectId;
				kb.hpKillGainRate = passiveSkill.HPKillGainRate;
				kb.hpKillGainValue = passiveSkill.HPKillGainValue;
				kb.spKillGainRate = passiveSkill.SPKillGainRate;
				kb.spKillGainValue = passiveSkill.SPKillGainValue;
				

				multiKillGainConditions.Add(kb);
			}


			// ピギバン所持時、キル時のバフ
			if(OnKillBuff != null)
			{
				// All three kill buff kinds are added only when OnKillBuff is non-null. If it is
				// null, these skills are passed over silently and hasKillBuff stays false for
				// them.
				if(passiveSkill.HasKillBuff == true && passiveSkill.OnKillBuff != null)
				{
					hasKillBuff 							= true;

					// OnKillParam refers to the same OnKillBuff object, so AddBuffParam below adds
					// a unit to OnKillBuff itself; each skill contributes its own unit with its
					// own BuffCountMax.
					KillBuffParam OnKillParam 				= OnKillBuff;
					KillBuffParamUnit OnKillParamUnit		= new KillBuffParamUnit();
					OnKillParamUnit.BuffCountMax 			= passiveSkill.OnKillBuff.buffLimitCount;
					OnKillParamUnit.addAtkRateUnit			= passiveSkill.OnKillBuff.atkUpRate;
					OnKillParamUnit.addDefRateUnit			= passiveSkill.OnKillBuff.defUpRate;
					OnKillParamUnit.addHitRateUnit			= passiveSkill.OnKillBuff.hitUpRate;
					OnKillParamUnit.addAtkValueUnit			= passiveSkill.OnKillBuff.atkUpValue;
					OnKillParamUnit.addDefValueUnit			= passiveSkill.OnKillBuff.defUpValue;
					OnKillParamUnit.addHitValueUnit			= passiveSkill.OnKillBuff.hitUpValue;
					OnKillParamUnit.addAtkSpeedRateUnit     = passiveSkill.OnKillBuff.atkSpeedUpRate;
					OnKillParamUnit.addMoveSpeedRateUnit	= passiveSkill.OnKillBuff.moveSpeedUpRate;

					OnKillParam.AddBuffParam(OnKillParamUnit);
				}
				
				if(passiveSkill.HasKillSpecialBuff == true && passiveSkill.OnKillSpecialBuff != null)
				{
					hasKillBuff 							= true;

					KillBuffParam OnKillParam 				= OnKillBuff;
					KillBuffParamUnit OnKillParamUnit		= new KillBuffParamUnit();
					OnKillParamUnit.BuffCountMax 			= passiveSkill.OnKillSpecialBuff.buffLimitCount;
					OnKillParamUnit.addDamageCutRateUnit	= passiveSkill.OnKillSpecialBuff.damageCutRate;
					OnKillParamUnit.addHealUpRateUnit		= passiveSkill.OnKillSpecialBuff.healUpRate;
					OnKillParamUnit.addActionSkillDamageRateUnit = passiveSkill.OnKillSpecialBuff.actionSkillDamageRate;
					OnKillParamUnit.addActionSkillRateUnit  = passiveSkill.OnKillSpecialBuff.actionSkillRate;
					OnKillParamUnit.addSpOffRateUnit		= passiveSkill.OnKillSpecialBuff.spOffRate;

					OnKillParam.AddBuffParam(OnKillParamUnit);
				}
				if(passiveSkill.HasKillElementParam == true && passiveSkill.OnKillElementParam != null)
				{
					hasKillBuff 							= true;

					KillBuffParamUnit OnKillParamUnit		= new KillBuffParamUnit();
					OnKillParamUnit.BuffCountMax 			= passiveSkill.OnKillElementParam.buffLimitCount;

					// The loop copies exactly six entries from each of the skill's element arrays
					// into the unit's arrays, and the source and target arrays are read at indexes
					// 0 through 5.
					for( int i = 0; i < 6; ++i ){
						OnKillParamUnit.addElementNormalUpRateUnitArray[i] = passiveSkill.OnKillElementParam.ElementNormalUpRateArray[i];
						OnKillParamUnit.addElementActionSkillUpRateUnitArray[i] = passiveSkill.OnKillElementParam.ElementActionSkillUpRateArray[i];
					}


					OnKillBuff.AddBuffParam(OnKillParamUnit);
				}
			}
			// カウンターに関するバフ
			if(passiveSkill.HasCounterBuff == true)
			{
				hasCounterBuff = true;
				// SetCounterBuff is called once for each counter-buff skill on the object
				// initialised before the loop.
				OnCounterBuff.SetCounterBuff(passiveSkill.counterBuffParam);
			}	

			// 味方増加によるバフ
			if(passiveSkill.HasParameterUpBuffNumBoost)
			{
				hasParameterUpBuffNumBoost = true;
				// Parameters from every skill with this flag are passed to AddParamter on the same
				// object initialised before the loop.
				OnParameterUpBuffNumBoost.AddParamter(passiveSkill.parameterUpBuffNumBoostParam);
			}

			// プレイヤーHPの値でバフがかかる (パッシブスキルのみ)
			if( passiveSkill.HasHpEnough )
			{
				// HP-enough conditions mirror the pinch lists above: one entry per skill, kept in
				// their own lists.
				PassiveSkillCondition psCondition = new PassiveSkillCondition();
				psCondition.invokeHpRate	= passiveSkill.EnoughHpRate;
				psCondition.boostRate		= passiveSkill.EnoughStatusBoostRate;

				hpEnoughConditions.Add( psCondition );
			}
			if(passiveSkill.HasMultiHpEnough)
			{
				PassiveSkillMultiCondition psCondition = new PassiveSkillMultiCondition();
				psCondition.invokeHpRate	= passiveSkill.MultiEnoughHpRate;
				psCondition.boostRate		= passiveSkill.MultiEnoughStatusBoostRate;
				psCondition.atkBoostRate = passiveSkill.MultiEnoughAtkBoostRate;
				psCondition.defBoostRate = passiveSkill.MultiEnoughDefBoostRate;
				psCondition.hitBoostRate = passiveSkill.MultiEnoughHitBoostRate;
				psCondition.atkSpeedBoostRate = passiveSkill.MultiEnoughAtkSpeedBoostRate;
				psCondition.moveSpeedBoostRate = passiveSkill.MultiEnoughMoveSpeedBoostRate;
				psCondition.spBoostRate = passiveSkill.MultiEnoughSpBoostRate;

				multiHpEnoughConditions.Add( psCondition );
			}

			if( passiveSkill.HasMultiSpEnough )
			{
				PassiveSkillMultiSpCondition psCondition = new PassiveSkillMultiSpCondition();
				psCondition.invokeSpRate	= passiveSkill.MultiEnoughSpRate;
				psCondition.attackBoostRate = passiveSkill.MultiSpEnoughAttackBoostRate;
				psCondition.actionBoostRate = passiveSkill.MultiSpEnoughActionBoostRate;

				multiSpEnoughConditions.Add( psCondition );
			}

			if( passiveSkill.HasPatience ){
				HasPatience = true;
				// Among patience skills, only the smallest PatienceRate is kept. The first skill
				// is compared against whatever patienceRate held before the loop, so a value above
				// that start value is never stored.
				if( passiveSkill.PatienceRate < patienceRate ){
					patienceRate = passiveSkill.PatienceRate;
				}
			}

			// 2017/06/20追加 HP SPの割合で発動するバフ
			if( passiveSkill.HasHpSpRatioUp )
			{
				// The ratio-up block is copied field by field into a new HpSpRatioUpParam, so
				// later changes to the skill's own block do not reach the stored entry.
				PassiveSkill.HpSpRatioUpParam ratioUpParam = new PassiveSkill.HpSpRatioUpParam();

				ratioUpParam.IsSpRate = passiveSkill.OnHpSpRatioUp.IsSpRate;
				ratioUpParam.IsRunShort = passiveSkill.OnHpSpRatioUp.IsRunShort;
				ratioUpParam.atkRate = passiveSkill.OnHpSpRatioUp.atkRate;
				ratioUpParam.defRate = passiveSkill.OnHpSpRatioUp.defRate;
				ratioUpParam.hitRate = passiveSkill.OnHpSpRatioUp.hitRate;
				ratioUpParam.spdRate = passiveSkill.OnHpSpRatioUp.spdRate;
				ratioUpParam.atkSpdRate = passiveSkill.OnHpSpRatioUp.atkSpdRate;
				ratioUpParam.actionSkillDamageRate = passiveSkill.OnHpSpRatioUp.actionSkillDamageRate;

				hpSpRatioUpConditions.Add(ratioUpParam);
			}

			if (passiveSkill.HasTribeGroupUp)
			{
				// Every unit of the tribe counts, duplicates included. With ValueType 0 the bonus
				// is added as a flat amount per unit; with ValueType 1 it is divided by 100 first.
				// For example, TribeGroupUpAtk 10 with 3 matching units adds 30 flat, or 0.3 to
				// atkUpRate.
				int countOfDeck = this.CountOfCharacterType(passiveSkill.TribeGroupUpTribe);
				switch (passiveSkill.ValueType)
				{
				case 0:
					this.hpUpValue += passiveSkill.TribeGroupUpHp * countOfDeck;
					this.spUpValue += passiveSkill.TribeGroupUpSp * countOfDeck;
					this.atkUpValue += passiveSkill.TribeGroupUpAtk * countOfDeck;
					this.defUpValue += passiveSkill.TribeGroupUpDef * countOfDeck;
					this.hitUpValue += passiveSkill.TribeGroupUpHit * countOfDeck;
					break;
				case 1:
					this.hpUpRate += passiveSkill.TribeGroupUpHp / 100f * countOfDeck;
					this.spUpRate += passiveSkill.TribeGroupUpSp / 100f * countOfDeck;
					this.atkUpRate += passiveSkill.TribeGroupUpAtk / 100f * countOfDeck;
					this.defUpRate += passiveSkill.TribeGroupUpDef / 100f * countOfDeck;
					this.hitUpRate += passiveSkill.TribeGroupUpHit / 100f * countOfDeck;
					break;
				}
			}

			if (passiveSkill.HasEffectPerCharacterType)
			{
				int countOfDeck = this.CountOfCharacterType(passiveSkill.EPCTType);
                // Per-character-type effects are applied only when ValueType is 1, and each amount
                // is multiplied by the unit count with no division by 100, unlike the tribe and
                // job bonuses.
                if (passiveSkill.ValueType == 1)
                {
                    this.SpCostReductionRate += passiveSkill.EPCTSpCut * countOfDeck;
                    this.ActionSkillBuffRate += passiveSkill.EPCTActionSkillUp * countOfDeck;
                    this.AttackSpeedRate += passiveSkill.EPCTAttackSpeedUp * countOfDeck;
                    this.DefaultAttackSpeedRate = this.AttackSpeedRate;
                    this.AddSpeedRate += passiveSkill.EPCTMoveSpeedUp * countOfDeck;
                    this.damageTakenOffRate += passiveSkill.EPCTDamageCut * countOfDeck;
                }
			}

			if (passiveSkill.HasJobGroupUp)
			{
				// A HashSet counts distinct weapon types, not units. For example, two units with
				// one weapon type and a helper with another give a Count of 2.
				HashSet<Refer.WeaponType> weaponTypeHashSet = new HashSet<Refer.WeaponType>();

				if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop2p)
				{
					// In 2-player coop, if this player's unit card ucId is among the local
					// player's stock cards, the local hand is used; otherwise the buddy's units
					// are used. The helper is not counted in this mode.
					bool trueCoop = GlobalDataManager.I.m_Player.stockCards.Where(c => c.ucId == this.unit.Card.ucId).Count() > 0;
					if (trueCoop)
					{
						foreach (UnitModel.Param param in Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits)
						{
							weaponTypeHashSet.Add(param.Card.WeaponType);
						}
					}
					else
					{
						foreach (UnitModel.Param param in Singleton<CoopManager>.I.buddyInfo.UnitParams)
						{
							weaponTypeHashSet.Add(param.Card.WeaponType);
						}
					}
				}
                else if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop4)
                {
                    // In 4-player coop, each of the four slots counts only when its status is
                    // APPLIED and both its client info and unit param are present; each slot adds
                    // one unit.
                    for (int i = 0; i < 4; i++)
                    {
                        if (Singleton<CoopManager>.I.SlotList[i].status != RoomModel.SlotInfo.Status.APPLIED)
                        {
                            continue;
                        }
                        CoopManager.ClientInfo clientInfo = Singleton<CoopManager>.I.SlotList[i].clientInfo;
                        if (clientInfo == null)
                        {
                            continue;
                        }
                        UnitModel.Param unitparam = clientInfo.UnitParam;
                        if (unitparam == null)
                        {
                            continue;
                        }
                        weaponTypeHashSet.Add(unitparam.Card.WeaponType);
                    }
                }
				else
				{
					// Solo play uses the current hand plus the helper unit when one is set.
					foreach (UnitModel.Param param in Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits)
					{
						weaponTypeHashSet.Add(param.Card.WeaponType);
					}
					
					UnitModel.Param helper = Singleton<GlobalDataManager>.I.m_Helper;
					if(helper != null)
					{
						weaponTypeHashSet.Add(helper.Card.WeaponType);
					}
				}

				// Rates divide by 100 before multiplying by the count, so JobGroupUpHp 5 with
				// three weapon types adds 0.15 to hpUpRate, or 15 flat with ValueType 0.
				switch (passiveSkill.ValueType)
				{
				case 0:
					this.hpUpValue += passiveSkill.JobGroupUpHp * weaponTypeHashSet.Count;
					this.spUpValue += passiveSkill.JobGroupUpSp * weaponTypeHashSet.Count;
					this.atkUpValue += passiveSkill.JobGroupUpAtk * weaponTypeHashSet.Count;
					this.defUpValue += passiveSkill.JobGroupUpDef * weaponTypeHashSet.Count;
					this.hitUpValue += passiveSkill.JobGroupUpHit * weaponTypeHashSet.Count;
					break;
				case 1:
					this.hpUpRate += passiveSkill.JobGroupUpHp / 100f * weaponTypeHashSet.Count;
					this.spUpRate += passiveSkill.JobGroupUpSp / 100f * weaponTypeHashSet.Count;
					this.atkUpRate += passiveSkill.JobGroupUpAtk / 100f * weaponTypeHashSet.Count;
					this.defUpRate += passiveSkill.JobGroupUpDef / 100f * weaponTypeHashSet.Count;
					this.hitUpRate += passiveSkill.JobGroupUpHit / 100f * weaponTypeHashSet.Count;
					break;
				}
			}

			if (passiveSkill.HasParameterUpWithChara)
			{
				bool enable = false;

				// In 2-player coop this check looks at the local hand first and then the buddy's
				// units, whichever side owns this unit, and it skips the buddy when buddyInfo is
				// null.
				if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop2p)
				{
					foreach (UnitModel.Param param in Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits)
					{
                        if (this.isEnableParameterUpWithCharaCardId(passiveSkill, param.Card.cardId))
                        {
                            enable = true;
                            break;
						}
					}
					if (!enable && Singleton<CoopManager>.I.buddyInfo != null){
						foreach (UnitModel.Param param in Singleton<CoopManager>.I.buddyInfo.UnitParams)
						{
							if (this.isEnableParameterUpWithCharaCardId(passiveSkill, param.Card.cardId))
							{
								enable = true;
								break;
							}
						}
					}
				}
				else if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop4)
				{
					for (int i = 0; i < 4; i++)
					{
						if (Singleton<CoopManager>.I.SlotList[i].status != RoomModel.SlotInfo.Status.APPLIED)
						{
							continue;
						}
						CoopManager.ClientInfo clientInfo = Singleton<CoopManager>.I.SlotList[i].clientInfo;
						if (clientInfo == null)
						{
							continue;
						}
						UnitModel.Param unitparam = clientInfo.UnitParam;
						if (unitparam == null)
						{
							continue;
						}
						if (this.isEnableParameterUpWithCharaCardId(passiveSkill, unitparam.Card.cardId))
						{
							enable = true;
							break;
						}
					}
				}
				else
				{
					foreach (UnitModel.Param param in Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits)
					{
						if (this.isEnableParameterUpWithCharaCardId(passiveSkill, param.Card.cardId))
						{
							enable = true;
							break;
						}
					}
					if (!enable)
					{
						UnitModel.Param helper = Singleton<GlobalDataManager>.I.m_Helper;
						if (helper != null && this.isEnableParameterUpWithCharaCardId(passiveSkill, helper.Card.cardId))
						{
							enable = true;
						}
					}
				}
				// The bonus is applied once no matter how many units match. Attack speed is raised
				// only in the rate case, and DefaultAttackSpeedRate is kept in step with it.
				if (enable)
				{
					switch (passiveSkill.ValueType)
					{
					case 0:
						this.atkUpValue += passiveSkill.ParameterUpWithCharaAtk;
						this.defUpValue += passiveSkill.ParameterUpWithCharaDef;
						this.hitUpValue += passiveSkill.ParameterUpWithCharaHit;
						break;
					case 1:
						this.atkUpRate += passiveSkill.ParameterUpWithCharaAtk / 100f;
						this.defUpRate += passiveSkill.ParameterUpWithCharaDef / 100f;
						this.hitUpRate += passiveSkill.ParameterUpWithCharaHit / 100f;
						this.AttackSpeedRate += passiveSkill.ParameterUpWithCharaAtkSpd / 100f;
						this.DefaultAttackSpeedRate = this.AttackSpeedRate;
						break;
					}
				}
			}

			if( passiveSkill.HasLoneWolfUp ){
				// Lone-wolf handling is left to AddLoneWolfUp, which is called once per skill that
				// has it.
				AddLoneWolfUp(passiveSkill);
			}

            if (passiveSkill.IsBurningInvalid)
            {
                // Each Invalid flag sets only its own block value to 0, and no step here ever sets
                // one back, so one skill's immunity cannot be undone by another skill.
                defence.StatusAilmentsBlock.flame = 0;
            }

			if (passiveSkill.IsSlowInvalid)
            { 
				defence.StatusAilmentsBlock.slow = 0;
			}

			if (passiveSkill.IsShockInvalid)
            { 
				defence.StatusAilmentsBlock.shock = 0;
			}

			if (passiveSkill.IsPoisonInvalid)
            { 
				defence.StatusAilmentsBlock.poison = 0;
			}

			if (passiveSkill.IsDarkInvalid)
            { 
				defence.StatusAilmentsBlock.dark = 0;
			}

			if (passiveSkill.IsFreezeInvalid)
            { 
				defence.StatusAilmentsBlock.freeze = 0;
			}

			if (passiveSkill.IsStunInvalid)
            { 
				defence.StatusAilmentsBlock.faint = 0;
			}

			if (passiveSkill.IsSpPoisonInvalid)
            { 
				defence.StatusAilmentsBlock.spPoison = 0;
			}

			if (passiveSkill.IsSkillBanInvalid)
            { 
                defence.StatusAilmentsBlock.skillBan = 0;
			}

			if (passiveSkill.IsConversionInvalid)
            { 
                defence.StatusAilmentsBlock.conversion = 0;
			}

			if (passiveSkill.IsConfusionInvalid)
            { 
                defence.StatusAilmentsBlock.confusion = 0;
			}
			
			if (passiveSkill.IsChocolateCoveredInvalid)
            { 
                defence.StatusAilmentsBlock.chocolateCovered = 0;
			}

            if (passiveSkill.IsPreventStatusAilments)
            {
                // This branch zeroes all twelve block values handled above and sets
                // IsPreventStatusAilments, which covers every individual Invalid flag in one step.
                defence.StatusAilmentsBlock.flame = 0;
                defence.StatusAilmentsBlock.slow = 0;
                defence.StatusAilmentsBlock.shock = 0;
                defence.StatusAilmentsBlock.poison = 0;
                defence.StatusAilmentsBlock.dark = 0;
                defence.StatusAilmentsBlock.freeze = 0;
                defence.StatusAilmentsBlock.faint = 0;
                defence.StatusAilmentsBlock.spPoison = 0;
                defence.StatusAilmentsBlock.skillBan = 0;
                defence.StatusAilmentsBlock.conversion = 0;
                defence.StatusAilmentsBlock.confusion = 0;
                defence.StatusAilmentsBlock.chocolateCovered = 0;
                defence.IsPreventStatusAilments = true;
            }

            // 追加 カマイタチによる被ダメージ+ジェスチーム属性にキリンガが含まれるようになったため、火耐性無効も追加
            if (passiveSkill.IsFireInvalid)
            {
                // Element immunity flags are only ever set to true here, so one skill with the
                // flag is enough.
                this.defence.ElementInvalid.IsFireInvalid = true;
            }
            if (passiveSkill.IsWaterInvalid)
            {
                this.defence.ElementInvalid.IsWaterInvalid = true;
            }
            if (passiveSkill.IsThunderInvalid)
            {
                this.defence.ElementInvalid.IsThunderInvalid = true;
            }

			// Element and action-skill category arrays are passed on for every skill, whatever its
			// ValueType, to helpers that combine them.
			AddElementUpRate(passiveSkill.ElementUpRateArray);
			AddElementUpFixed(passiveSkill.ElementUpFixedArray);
			AddElementActionSkillUpRate(passiveSkill.ElementActionSkillUpRateArray);
			AddElementActionSkillUpFixed(passiveSkill.ElementActionSkillUpFixedArray);
			AddElementNormalUpRate(passiveSkill.ElementNormalUpRateArray);
			AddElementNormalUpFixed(passiveSkill.ElementNormalUpFixedArray);
			
			SetActionSkillCategoryBuff(passiveSkill.GetActionSkillCategoryBuffArray());

			// A regen component is added only while an InGameManager is valid, and each skill with
			// a description adds its own component to the player's GameObject.
			if(Singleton<InGameManager>.IsValid() == true){
				if(passiveSkill.ConditionRegenDescription != null)
				{
					PassiveSkillConditionRegen regen = gameObject.AddComponent<PassiveSkillConditionRegen> ();
					regen.Setup (this, passiveSkill.ConditionRegenDescription);
				}
			}
			
			// A statusSkillUp of 0 or more adds a condition built from that index and its rate;
			// negative values add nothing.
			if (passiveSkill.statusSkillUp >= 0) {
				StatusAilmentCondition statusAilmentCondition = new StatusAilmentCondition (passiveSkill.statusSkillUp, passiveSkill.statusSKillUpRate);
				statusAilmentCondtions.Add (statusAilmentCondition);
			}
		}// foreach PassiveSkill

		// 小数となっているステータスを int に。
		HealUpValue		= Util.Ftoi( healUpValue );
		sprUpValue		= Util.Ftoi( atkSprUpValue );
		sprMaxUpValue	= Util.Ftoi( atkSprMaxUpValue );

        // Only values above 1 are lowered; totals at or below 1, including negative ones, are left
        // as they are.
        if (this.SpCostReductionRate > 1f)
        {
            this.SpCostReductionRate = 1f;
        }

	}

    /// <summary>
    /// Counts units of the given tribe from the same source chosen by game mode as the job group
    /// lookup. Each matching unit counts once, so duplicates add up, and the result is 0 when no
    /// unit matches.
    /// </summary>
    private int CountOfCharacterType(int CharacterType)
    {
        int countOfDeck = 0;

        if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop2p)
        {
            bool trueCoop = GlobalDataManager.I.m_Player.stockCards.Where(c => c.ucId == this.unit.Card.ucId).Count() > 0;

            if (trueCoop)
            {
                foreach (UnitModel.Param param in Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits)
                {
                    if (param.Card.IsTribe(CharacterType))
                    {
                        countOfDeck++;
                    }
                }
            }
            else
            {
                // This branch reads buddyInfo.UnitParams directly, so it relies on buddyInfo being
                // set whenever this player's unit is not among the local stock cards.
                foreach (UnitModel.Param param in Singleton<CoopManager>.I.buddyInfo.UnitParams)
                {
                    if (param.Card.IsTribe(CharacterType))
                    {
                        countOfDeck++;
                    }
                }
            }
        }
        else if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop4)
        {
            // As in the job group lookup, only APPLIED slots with both client info and a unit
            // param are checked, across four slots.
            for (int i = 0; i < 4; i++)
            {
                if (Singleton<CoopManager>.I.SlotList[i].status != RoomModel.SlotInfo.Status.APPLIED)
                {
                    continue;
                }
                CoopManager.ClientInfo clientInfo = Singleton<CoopManager>.I.SlotList[i].clientInfo;
                if (clientInfo == null)
                {
                    continue;
                }
                UnitModel.Param unitparam = clientInfo.UnitParam;
                if (unitparam == null)
                {
                    continue;
                }
                if (unitparam.Card.IsTribe(CharacterType))
                {
                    countOfDeck++;
                }
            }
        }
        else
        {
            foreach (UnitModel.Param param in Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits)
            {
                if (param.Card.IsTribe(CharacterType))
                {
                    countOfDeck++;
                }
            }

            // The helper adds at most one to the count, and only when it is set and matches the
            // tribe.
            UnitModel.Param helper = Singleton<GlobalDataManager>.I.m_Helper;
            if (helper != null && helper.Card.IsTribe(CharacterType))
            {
                countOfDeck++;
            }            
        }

        return countOfDeck;
    }
}
