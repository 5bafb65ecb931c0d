/*
 * Recomputes this player's combat stats from buffs, passive conditions and active statuses, and
 * works out how much SP the player gains from hits, guards and counters. UpdateParameter adds
 * every source into local rate and value totals and then writes final stats and per-effect fields
 * that other SP, damage and speed code reads, such as sprUp and sprMaxUp in GetAddSpValue.
 * EvaluateDamageData runs counters, voice, guard SP and shield-level logic after the base damage
 * step. HandleCoopEvent applies SP, shield and carry packets, letting the original instance take
 * effects in full and remote copies take a filtered set. The remaining methods answer movement,
 * healer, enemy and race queries, caching some results.
 */
using UnityEngine;

using System.Linq;



public partial class Player : Character
{
	// ==================== パラメータ計算 ====================
	/// <summary>
	/// ステータスを更新
	/// </summary>
	protected override void UpdateParameter()
	{
		// 上昇率を加算
		float atkRate = 1.0f + atkUpRate;
		// Rates begin at 1.0 and every later source adds to them, so a 0.2 bonus and a 0.1 bonus
		// together give a multiplier of 1.3, not 1.32.
		float defRate = 1.0f + defUpRate;
		// The leader-skill HIT bonus is only looked up when both a weapon and a unit are present.
		float hitRate = 1.0f + hitUpRate;
		if ( EquipWeapon != null && unit != null ) {
			// リーダースキルによるHIT増減を適用する
			hitRate += Singleton<InGameManager>.I.InGameLeaderSkill.GetHitUpRate(EquipWeapon.type, unit.Card.TribeTypes);
		}
		// Speed, movement, SP and damage totals begin at zero because they are deltas, later added
		// onto separate defaults or stored as extra rates.
		float atkSpeedRate = 0.0f;
		float moveRate		= 0.0f;
		float damageRateUp = 0f;
		float damageSeRateUp = 0f;
		// 上昇値を加算
		float atkValue	= atkUpValue;
		float defValue	= defUpValue;
		float hitValue	= hitUpValue;
		int sprValue = sprUpValue;
		int sprMaxValue = sprMaxUpValue;

		// バフ系
		float mpRegenerationRate = 0f;
		float skillUpRate = 0f;
		float dirActionUpValue = 0f;
		float healUpRate = 0f;
		float damageCutRate = 0f;

		// Kill-buff bonuses are added only while the gain buff is valid, and they touch nearly
		// every total, including healing and damage cut.
		if ( IsGainBuffValid() ) {
			atkRate += OnKillBuff.addAtkRate;
			defRate += OnKillBuff.addDefRate;
			hitRate += OnKillBuff.addHitRate;
			atkValue += OnKillBuff.addAtkValue;
			defValue += OnKillBuff.addDefValue;
			hitValue += OnKillBuff.addHitValue;
			moveRate += OnKillBuff.addMoveSpeedRate;
			atkSpeedRate += OnKillBuff.addAtkSpeedRate;
			dirActionUpValue += OnKillBuff.addActionSkillDamageRate;
			skillUpRate += OnKillBuff.addActionSkillRate;
			mpRegenerationRate += OnKillBuff.addSpOffRate;
			healUpRate += OnKillBuff.addHealUpRate;
			damageCutRate += OnKillBuff.addDamageCutRate;
		}

		// ピンチ時同時発動パッシブ(単数)のパラメータを反映
		if ( 0 < hpPinchConditions.Count() ) {
			// invokeHp is compared with the absolute Hp value, not a ratio, and every matching
			// condition stacks its boostRate onto attack, defence and hit alike.
			foreach ( PassiveSkillCondition hpPinchCondition in hpPinchConditions ) {
				if ( Hp <= hpPinchCondition.invokeHp ) {
					atkRate += hpPinchCondition.boostRate;
					defRate += hpPinchCondition.boostRate;
					hitRate += hpPinchCondition.boostRate;
				}
			}
		}

		// HPを満たしている時有効の同時発動パッシブ(単数)のパラメータを反映
		if ( 0 < hpEnoughConditions.Count() ) {
			// The check uses >=, so an Hp exactly equal to a shared threshold satisfies both a
			// pinch condition and an enough condition.
			foreach ( PassiveSkillCondition hpEnoughCondition in hpEnoughConditions ) {
				if ( Hp >= hpEnoughCondition.invokeHp ) {
					atkRate += hpEnoughCondition.boostRate;
					defRate += hpEnoughCondition.boostRate;
					hitRate += hpEnoughCondition.boostRate;
				}
			}
		}

		// ピンチ時同時発動パッシブ(複数)のパラメータを反映
		if ( 0 < multiHpPinchConditions.Count() ) {
			// Unlike the single conditions, each multi condition carries its own rate per stat,
			// and its SP rate goes into mpRegenerationRate.
			foreach ( PassiveSkillMultiCondition multiHpPinchCondition in multiHpPinchConditions ) {
				if ( Hp <= multiHpPinchCondition.invokeHp ) {
					atkRate += multiHpPinchCondition.atkBoostRate;
					defRate += multiHpPinchCondition.defBoostRate;
					hitRate += multiHpPinchCondition.hitBoostRate;
					atkSpeedRate += multiHpPinchCondition.atkSpeedBoostRate;
					moveRate += multiHpPinchCondition.moveSpeedBoostRate;
					mpRegenerationRate += multiHpPinchCondition.spBoostRate;
				}
			}
		}

		// HPを満たしている時有効の同時発動パッシブ(複数)のパラメータを反映
		if ( 0 < multiHpEnoughConditions.Count() ) {
			foreach ( PassiveSkillMultiCondition multiHpEnoughCondition in multiHpEnoughConditions ) {
				if ( Hp >= multiHpEnoughCondition.invokeHp ) {
					atkRate += multiHpEnoughCondition.atkBoostRate;
					defRate += multiHpEnoughCondition.defBoostRate;
					hitRate += multiHpEnoughCondition.hitBoostRate;
					atkSpeedRate += multiHpEnoughCondition.atkSpeedBoostRate;
					moveRate += multiHpEnoughCondition.moveSpeedBoostRate;
					mpRegenerationRate += multiHpEnoughCondition.spBoostRate;
				}
			}
		}

		// SP消費時(MAX)同時発動パッシブ(複数)のパラメータを反映
		if ( 0 < multiSpPinchConditions.Count() ) {
			foreach ( PassiveSkillMultiSpCondition multiSpPinchCondition in multiSpPinchConditions ) {
				// SP conditions feed only damageSeRateUp, which becomes attackDamageUpRate, and
				// skillUpRate, never the base attack, defence or hit rates.
				if ( Sp <= multiSpPinchCondition.invokeSp ) {
					damageSeRateUp += multiSpPinchCondition.attackBoostRate;
					skillUpRate += multiSpPinchCondition.actionBoostRate;
				}
			}
		}

		// SP蓄積時(MAX)同時発動パッシブ(複数)のパラメータを反映
		if ( 0 < multiSpEnoughConditions.Count() ) {
			foreach ( PassiveSkillMultiSpCondition multiSpEnoughCondition in multiSpEnoughConditions ) {
				if ( Sp >= multiSpEnoughCondition.invokeSp ) {
					damageSeRateUp += multiSpEnoughCondition.attackBoostRate;
					skillUpRate += multiSpEnoughCondition.actionBoostRate;
				}
			}
		}

		// 複数のHP/SP比率影響パッシブのパラメータを反映
		if ( 0 < hpSpRatioUpConditions.Count() ) {
			float boostRate = 0f;
			// Mathf.Max(1, ...) keeps a zero maximum from dividing by zero; in that case the ratio
			// is just the current value.
			float spRatio = (float)Sp / Mathf.Max(1, MaxSp);
			float hpRatio = (float)Hp / Mathf.Max(1, MaxHp);
			// Example: Sp 30 of MaxSp 100 gives spRatio 0.3; with IsRunShort the factor is 0.7, so
			// an atkRate of 0.2 adds 0.14 to the attack multiplier.
			foreach ( PassiveSkill.HpSpRatioUpParam hpSpRatio in hpSpRatioUpConditions ) {
				if(hpSpRatio.IsSpRate == true){
					//SP情報で設定
					if(hpSpRatio.IsRunShort == false){
						boostRate = spRatio;
					}
					else{
						//差分
						boostRate = 1.0f - spRatio;
					}
				}
				else{
					//HP情報で設定
					if(hpSpRatio.IsRunShort == false){
						boostRate = hpRatio;
					}
					else{
						//差分
						boostRate = 1.0f - hpRatio;
					}
				}
				atkRate += hpSpRatio.atkRate * boostRate;
				defRate += hpSpRatio.defRate * boostRate;
				hitRate += hpSpRatio.hitRate * boostRate;
				atkSpeedRate += hpSpRatio.atkSpdRate * boostRate;
				moveRate += hpSpRatio.spdRate * boostRate;
				dirActionUpValue += hpSpRatio.actionSkillDamageRate * boostRate;
			}
		}

		// 状態異常ステータス増減状態
		if ( statusAilmentCondtions.Any() ) {
			foreach ( StatusAilmentCondition condition in statusAilmentCondtions ) {
				// An up-condition applies only while its target status is currently present on
				// this player, that is, while GetStatus returns non-null.
				CharacterStatus status = GetStatus(condition.targetStatus);
				if ( status != null ) {
					atkRate += condition.atkUpRate;
					defRate += condition.defUpRate;
					hitRate += condition.hitUpRate;
					atkSpeedRate += condition.atkSpdRate;
					moveRate += condition.moveSpdRate;
					skillUpRate += condition.actionSkillUpRate;
					atkValue += condition.atkUpValue;
					defValue += condition.defUpValue;
					hitValue += condition.hitUpValue;
				}
			}
		}

		// 状態異常ステータス現象状態
		if ( statusAilmentCondtionsDown.Any() ) {
			foreach ( StatusAilmentConditionDown condition in statusAilmentCondtionsDown ) {
				bool isConditionMet = false;
				// A targetStatus of 0 means no specific status: the penalty then applies when the
				// player has any bad status.
				if ( condition.targetStatus != 0 ) {
					CharacterStatus status = GetStatus(condition.targetStatus);
					if ( status != null ) {
						isConditionMet = true;
					}
				} else {
					if ( HaveBadStatus() ) {
						isConditionMet = true;
					}
				}
				
				if ( isConditionMet ) {
					// Penalties are subtracted, so enough of them can push a rate below 1.0 and
					// shrink the base stat.
					atkRate -= condition.atkDownRate;
					defRate -= condition.defDownRate;
					hitRate -= condition.hitDownRate;
					atkValue -= condition.atkDownValue;
					defValue -= condition.defDownValue;
					hitValue -= condition.hitDownValue;
				}
			}
		}

		// オーケストラバフ(青)
		var orchestraBlueBuffStatus = GetStatus(Refer.Status.OrchestraBuff) as CharacterStatusOrchestraBuff;
		if ( orchestraBlueBuffStatus != null ) {
			atkRate += orchestraBlueBuffStatus.parameter.AtkUpRate;
			defRate += orchestraBlueBuffStatus.parameter.DefUpRate;
			moveRate += orchestraBlueBuffStatus.parameter.SpeedUpRate;
			atkSpeedRate += orchestraBlueBuffStatus.parameter.AtkSpeedUpRate;
			// The orchestra buff's DamageCutRate is added to damageRateUp, and that total is later
			// stored as damageCutRateTmp.
			damageRateUp += orchestraBlueBuffStatus.parameter.DamageCutRate;
		}

		// 狂戦士バフ
		var transformStatus = GetStatus(Refer.Status.Transform) as CharacterStatusTransform;
		if ( transformStatus != null ) {
			atkRate += transformStatus.GetRate(2);
			defRate += transformStatus.GetRate(3);
			hitRate += transformStatus.GetRate(4);
			// The transform status is read by numeric keys, and each value is added straight to
			// the matching total.
			moveRate += transformStatus.GetRate(35);
			atkSpeedRate += transformStatus.GetRate(24);
			damageRateUp += transformStatus.GetRate(7);
		}

		// 心眼の集い
		var mentalConcentrationStatus = GetStatus(Refer.Status.MentalConcentration) as CharacterStatusMentalConcentration;
		if ( mentalConcentrationStatus != null ) {
			// The same SPR bonus raises both the flat SP gain and the cap that GetAddSpValue
			// clamps against.
			sprValue += mentalConcentrationStatus.GetSprUp();
			sprMaxValue += mentalConcentrationStatus.GetSprUp();
		}

		//シールドレベルバフ
		var shieldLeveBuff = GetStatus( Refer.Status.ShieldLevelBuff) as CharacterStatusShieldLevelBuff;
		if(shieldLeveBuff != null){
			damageRateUp += shieldLeveBuff.GetDamageCutRatio();
			moveRate += shieldLeveBuff.GetMoveUpRatio();
			atkSpeedRate += shieldLeveBuff.GetAtkSpeedUpRatio();

			//シールドレベルバフが発動している時は、追加バフが重複してかかる
			if( hasShieldLevelBuffBoost ) {
				// The boost parameters stack on top of the base shield-level bonuses and are only
				// read while the shield level status exists.
				damageRateUp += shieldLevelBuffBoostParam.damageCutUpRatio;
				moveRate += shieldLevelBuffBoostParam.moveUpRatio;
				atkSpeedRate += shieldLevelBuffBoostParam.atkSpeedUpRaio;
			}
		}


		// While flying, damageTakenOffFlyingRate is added to the same damage-cut total.
		if( IsFlying() ) { damageRateUp += damageTakenOffFlyingRate; }

		// 鼓舞検査官ペトラ限定スキル用
		if( hasParameterUpBuffNumBoost ) {
			// The rates are passed by ref after every other source is summed, so this call sees
			// the full totals and can change them before the final values are built.
			OnParameterUpBuffNumBoost.CalcParameter(this, ref atkRate, ref defRate, ref hitRate, ref moveRate, ref atkSpeedRate);
		}

		// Example: base attack 100, atkRate 1.2 and atkValue 5 give 125 before Util.Ftoi, and the
		// AtkUp and AtkDown status amounts are then added to the result.
		AttackValue = Util.Ftoi(baseAttackValue * atkRate + atkValue) + GetStatusUpValue(baseAttackValue, Refer.Status.AtkUp) + GetStatusUpValue(baseAttackValue, Refer.Status.AtkDown);
		defence.DefenseValue = Util.Ftoi(baseDefenseValue * defRate + defValue) + GetStatusUpValue(baseDefenseValue, Refer.Status.DefUp) + GetStatusUpValue(baseDefenseValue, Refer.Status.DefDown);
		// Hit has no HitDown term, unlike attack and defence.
		Hit = Util.Ftoi(baseHit * hitRate + hitValue) + GetStatusUpValue(baseHit, Refer.Status.HitUp);
		Agi = baseAgi;
		// The attack speed is only rebuilt when the HP-condition total differs from the cached
		// tmpAttackSpeedUp, which avoids recomputing the status-driven speed on every update.
		if (atkSpeedRate != tmpAttackSpeedUp) {
			SetHpEnoughAttackSpeedRate(atkSpeedRate);
		}
		// 移動速度
		AddHpEnoughSpeedRate = moveRate;
		// 行動速度
		spConditionRate = mpRegenerationRate;
		// SP回復アップ
		sprUp = sprValue;
		sprMaxUp = sprMaxValue;
		// 攻撃ダメージアップ
		attackDamageUpRate = damageSeRateUp;
		// 必殺値アップ
		actionUpRateTmp = skillUpRate;
		// 奥義ダメージアップ
		ActionSkillDamageRate = dirActionUpValue;
		// 被ダメージカット
		damageCutRateTmp = damageRateUp;
		// 撃破時回復率アップ
		killHealUpRate = healUpRate;
		// 撃破時効果アップ
		killDamageCutRate = damageCutRate;
	}

	// ==================== ステータス ====================

	public override void ResetAttackSpeedRate()
	{
		// The reset keeps the HP-condition speed bonus cached in tmpAttackSpeedUp but drops the
		// AttackSpeedUp and AttackSpeedDown status rates that SetHpEnoughAttackSpeedRate adds.
		AttackSpeedRate = DefaultAttackSpeedRate + tmpAttackSpeedUp;
	}

	// 攻撃速度
	private void SetHpEnoughAttackSpeedRate(float atkSpeedRate)
	{
		// Caching here is what lets UpdateParameter detect a change and what ResetAttackSpeedRate
		// falls back to.
		tmpAttackSpeedUp = atkSpeedRate;
		var attackSpeedDownStatus = GetStatus(Refer.Status.AttackSpeedDown) as CharacterStatusAttackSpeedDown;
		float attackSpeedUpRate = GetStatusUpRate(Refer.Status.AttackSpeedUp);
		float attackSpeedDownRate = 0f;
		if ( attackSpeedDownStatus != null ) {
			attackSpeedDownRate = attackSpeedDownStatus.GetRate();
		}
		// All parts are summed, so the speed-down status rate lowers the result only if GetRate
		// returns a negative value.
		AttackSpeedRate = DefaultAttackSpeedRate + atkSpeedRate + attackSpeedUpRate + attackSpeedDownRate;
	}

	private void AddSp(int addSp, bool handicapFlag = true, bool drawFontFlag = false)
	{
		// ハンデを加算
		if ( handicapFlag ) {
			// Example: a gain of 3 with handicapSpr -5 becomes -2 and is floored to 0. Without the
			// handicap flag no floor applies, so a negative addSp lowers Sp.
			addSp += handicapSpr;
			addSp = Mathf.Max(addSp, 0);
		}
		int tmp_sp = Sp + addSp;
		// Sp always stays within 0..MaxSp. The popup text shows addSp after the handicap and floor
		// but before this clamp.
		Sp = Mathf.Clamp(tmp_sp, 0, MaxSp);
		if ( drawFontFlag ) {
			DrawSpHealText(addSp);
		}
	}

	/// <summary>
	/// 通常攻撃ダメージによるSP回復
	/// </summary>
	/// <param name="damage">ダメージ情報</param>
	/// <param name="damageValue">ダメージ値</param>
	public void AddSpByHitDamage(DamageData damage, int damageValue)
	{
		// Action-skill hits and hits flagged to cut SP gain give no SP here.
		if ( IsActionSkill(damage.SkillId) ) {
			// 攻撃が必殺技だった
			return;
		}

		if ( damage.IsForcedCutSpAdd ) {
			// SP獲得効果がカット（キセキ）
			return;
		}

		// SP回復値
		int addSp = GetAddSpValue(damage.SkillId);

		// SP溜まっているかしらべる
		bool isAlreadyReachMax = CanUseSkill();

		// ハンデを加えてSPを加算
		AddSp(addSp);

		// 今回ので上限に達したかしらべる
		if ( !isAlreadyReachMax && CanUseSkill() ) {
			PlayCanUseSkillEffect();
		}
	}

	protected override int EvaluateDamageData(DamageData damage)
	{
		// The base evaluation runs first, and its damage value feeds the counter attack.
		int dmgVal = base.EvaluateDamageData( damage );

		// 反撃
		EvaluateCounter(dmgVal, damage);

		// ダメージボイス
		if ( !damage.IsSlipDamage ) {
			// The damage voice plays for non-slip, non-barrier hits that were either not guarded
			// or broke the shield.
			if ( !damage.IsShield || damage.IsShieldBreak ) {
				if ( !damage.IsBarrier ) {
					PlayDamageVoice();
				}
			}
		}

		if ( damage.IsShield ) {
			shieldHitEffectTimer = shieldHitEffectTimerMax;
		}

		// Captured before guard SP is added, so the ready aura fires only on the transition to
		// full.
		bool isAlreadyReachMax = CanUseSkill();
		//ジャストガードの時は、他のガード時の獲得SPと違う挙動
		if( damage.IsShield && damage.IsJustGurd==false){
			//通常のガードで獲得出来るSPは固定値
			int getSPByOriginalShield = 1;
			bool drawFontFlag = false;

			if( LancerImproveEnable ) {
				//ランサーならば、攻撃者がキャラクターの時は突き攻撃のSPを採用する
				if( damage.Attacker is Character ) {
					// With the lancer improvement, a guard against a Character uses the SP of
					// normal attack slot 0, and any other attacker gives 0 base SP, though
					// shieldSPRUpValue still applies.
					getSPByOriginalShield = GetAddSpValue(GetNormalAttackSkillId(0));
					drawFontFlag = true;
				} else {
					getSPByOriginalShield = 0;
				}
			}

			//SP獲得
			int getSpValue = getSPByOriginalShield + Util.Ftoi(shieldSPRUpValue);
			AddSp(getSpValue, true, drawFontFlag);	// ハンデを加えてSPを加算
			UpdatePunicon();	// パニッシャーの数値を更新

			if( isAlreadyReachMax==false && CanUseSkill()){
				PlayCanUseSkillEffect();	// SP100%なら発動オーラ
			}
			
		}

		if( LancerImproveEnable ) {
			//ランサー改善検証。ジャストガード時の処理
			if( damage.IsJustGurd ) {
				SuccessJustGurd(damage);
			}
			//シールドアクションを取った回数計算
			if( damage.IsShield ) {
				// gurdNum counts every guarded hit, just guards included, since both set IsShield.
				gurdNum++;
			}

			//シールドレベル強化
			int shieldLvUpGurdNum = (int)Singleton<GlobalDataManager>.I.m_Player.info.shieldLvUpGurdNum;
			// This check runs on every damage event, not only guards. gurdNum is not reset here,
			// so once the threshold is reached each later call applies the level buff again. A
			// just guard applies it immediately.
			if( ( shieldLvUpGurdNum > 0 && gurdNum >= shieldLvUpGurdNum ) || damage.IsJustGurd ) {
				SetShieldLevelBuff();
			}
		}


		//パラメータ処理
		ShieldValue = damage.ShieldValue;
		IsShieldBreak = damage.IsShieldBreak;
		if ( damage.IsShieldBreak ) {
			ShieldBreakTime = ShieldBreakTimeMax;
		}

		// ヒットストップで通信遅延しないようスタンした瞬間に送る
		// ただしコントローラーが無ければ送る相手がいないので送らない
		if ( IsOriginal || IsStandalone ) {
			// シールドブレイクで吹っ飛ばす
			if ( damage.IsShieldBreak ) {
				Vector3 direction = (myTransform.position - damage.AttackerPosition);
				// Zeroing y before Normalize keeps the knockback horizontal; if both positions
				// coincide, Unity's Normalize leaves a zero vector.
				direction.y = 0.0f;
				direction.Normalize();
				KnockBack(StatusAilments.KnockBackType.KnockBack, direction);
			}
		}

		return dmgVal;
	}

	/// <summary>
	/// 画面に出るパニッシャーメーターを更新する
	/// 表示するだけなのでAttackValueが変動しても
	/// パニッシャー前進のタイミングが変わるだけ
	/// </summary>
	private void UpdatePunicon()
	{
		// コントローラーがまだ無いのは未生成のパネル
		// ゲージ更新を今はスキップする
		var controller_ = controller as UserController;
		// Players without a UserController skip the gauge update.
		if ( controller_ != null ) {
			controller_.UpdatePunicon();
		}
	}

	/// <summary>
	/// 最終的なSP獲得量を算出する
	/// </summary>
	/// <param name="skillId">スキルデータ検索キー</param>
	/// <returns>SP獲得量</returns>
	private int GetAddSpValue(int skillId)
	{
		int addSp = 0;
		int sprMin = 1;

		// Without a cap table entry for the weapon, sprMax stays int.MaxValue and the clamp below
		// only enforces the minimum of 1.
		int sprMax = int.MaxValue;
		if ( Singleton<GlobalDataManager>.I.m_Player.info.sprCap != null && EquipWeapon != null ) {
			int wpnType = (int)EquipWeapon.type;	// 武器種別が番号に入っている前提
			if ( wpnType < Singleton<GlobalDataManager>.I.m_Player.info.sprCap.Count ) {
				sprMax = (int)Singleton<GlobalDataManager>.I.m_Player.info.sprCap[wpnType] + sprMaxUp;
			}
		}

		// The base gain is 3% of MaxSp: MaxSp 100 gives 3.0 before Util.Ftoi.
		addSp = Util.Ftoi(MaxSp * 0.03f);

		if ( Singleton<GlobalDataManager>.I.m_Player.info.additionalSPR != null && EquipWeapon != null ) {
			int wpnType = (int)EquipWeapon.type;	// 武器種別が番号に入っている前提
			if ( wpnType < Singleton<GlobalDataManager>.I.m_Player.info.additionalSPR.Count ) {
				// 武器別の追加SPを足す
				addSp += (int)Singleton<GlobalDataManager>.I.m_Player.info.additionalSPR[wpnType];
			}

			if ( Singleton<GlobalDataManager>.I.m_Player.info.additionalSPRAttack != null ) {
				// The attack-type table is indexed one below the weapon type, and
				// GetNormalAttackSkillIndex picks the entry for this skill within that weapon's
				// row.
				--wpnType;					// 攻撃種別テーブルは添字が1つずれる
				if ( wpnType < Singleton<GlobalDataManager>.I.m_Player.info.additionalSPRAttack.Count ) {
					int aId = GetNormalAttackSkillIndex(skillId);
					if ( 0 <= aId && aId < Singleton<GlobalDataManager>.I.m_Player.info.additionalSPRAttack[wpnType].spr.Count ) {
						// 武器攻撃種別の追加SPを足す
						addSp += (int)Singleton<GlobalDataManager>.I.m_Player.info.additionalSPRAttack[wpnType].spr[aId];
					}
				}
			}
		}

		addSp += sprUp;
		// The clamp to [1, sprMax] covers only the base and table gains. The counter, just-dodge,
		// shield-level and crusade adjustments below come after it and can exceed the cap.
		addSp = Mathf.Clamp(addSp, sprMin, sprMax);

		// スキル毎の増加MPを加える
		if ( counterSPRUpValue.ContainsKey(skillId) ) {
			addSp += (int)(counterSPRUpValue[skillId]);
		}

		// 特殊MP獲得 ジャストガード成功時カウンター攻撃
		if ( IsJustDodgeAttack(skillId) ) {
			var counterBuffStatus = GetStatus(Refer.Status.CounterAttackBuff) as CharacterStatusCounterAttackBuff;
			if ( counterBuffStatus != null ) {
				addSp += counterBuffStatus.GetSprUpValue();
			}
		}

		/* シールドレベル計算 */
		var shieldLeveBuff = GetStatus( Refer.Status.ShieldLevelBuff) as CharacterStatusShieldLevelBuff;
		if(shieldLeveBuff != null){
			addSp += shieldLeveBuff.GetSprByShieldLevelBuff();
			//シールドレベルバフ中はSP獲得数が追加になる
			if( hasShieldLevelBuffBoost ) {
				addSp += shieldLevelBuffBoostParam.sprUp;
			}
		}

		//魔道クエストではフロアに応じた倍率をかける
		float AddRate = 1f;
		if (Singleton<InGameManager>.I.IsCrusade)//魔道クエスト
		{
			var floorData = Singleton<GlobalDataManager>.I.m_CrusadeStatus;
			// Example: hard 11 and nightmare 21 give thresholds 10 and 20, so floors 11-20 use the
			// hard rate, 21 and above use nightmare, and lower floors use normal.
			int HardFloor = floorData.eventFloors.hard-1;
			int NightmareFloor = floorData.eventFloors.nightmare - 1;
			int NowFloor = floorData.userStatus.floor;
			if (NowFloor > NightmareFloor)
			{
				AddRate = floorData.spRegenRate.nightmare;
			}
			else if (NowFloor > HardFloor)
			{
				AddRate = floorData.spRegenRate.hard;
			}
			else
				AddRate = floorData.spRegenRate.normal;

			// The cast truncates toward zero: 7 SP at rate 1.5 gives 10.5, stored as 10.
			addSp = (int)(addSp * AddRate);
		}

		return addSp;
	}

	private void EvaluateCounter(int damageValue, DamageData damage)
	{
		// Counters need a real attacker, a non-destruct hit and positive damage.
		if ( !damage.IsDestruct && damage.Attacker != null && 0 < damageValue ) {
			if ( 0 < CounterRate ) {
				AttackCollision.Attack counterAtk = new AttackCollision.Attack();
				// Example: 200 damage with CounterRate 0.25 sends back a 50-point attack.
				counterAtk.AttackValue = Util.Ftoi(damageValue * CounterRate);

				DamageData counterDamage = new DamageData();
				// The counter is built from a fresh attack with only AttackValue set and is
				// applied straight to the attacker's Damage.
				counterDamage.Setup(counterAtk, null, -1, damage.Attacker.defence, null, false, false, false, DamageFont.ColorType.ToEnemy, true);
				damage.Attacker.Damage(counterDamage);
			}

			// Counter SP follows the same before/after check as hit SP, so the ready effect shows
			// only on the transition to full.
			if ( 0 < CounterSpRecoverValue ) {
				// SP無関係攻撃じゃないか
				if ( !damage.IsForcedCutSpAdd ) {
					// SP溜まっているかしらべる
					bool isAlreadyReachMax = CanUseSkill();

					// ハンデを加えてSPを加算
					AddSp(Util.Ftoi(CounterSpRecoverValue));

					// 今回ので上限に達したかしらべる
					if ( !isAlreadyReachMax && CanUseSkill() ) {
						PlayCanUseSkillEffect();
					}
				}
			}

		}
	}

	/// <summary>
	/// エフェクト　奥義発動
	/// </summary>
	private void PlayCanUseSkillEffect()
	{
		EffectController effect = Singleton<EffectManager>.I.Create(EffectManager.Effect.CanSkill, myTransform);
		if ( effect != null ) {
			// Parenting to the player keeps the aura attached as the player moves.
			effect.Parent = myTransform;
		}
	}

	// ダメージを受けたときのボイスを再生する
	private void PlayDamageVoice()
	{
		// Random.Range with ints excludes the upper bound, giving 0..99: 33 values pick Damage1,
		// 33 pick Damage2 and 34 pick Damage3.
		int rand = Random.Range(0, 100);
		if ( rand < 33 ) {
			PlayVoice(SoundManager.VoiceType.Damage1);
		} else if ( rand < 66 ) {
			PlayVoice(SoundManager.VoiceType.Damage2);
		} else {
			PlayVoice(SoundManager.VoiceType.Damage3);
		}
	}

	/// <summary>
	/// HPを自然回復
	/// </summary>
	private void UpdateHpRegeneration()
	{
		hpRegenerationRateTimer += Singleton<TimeManager>.I.DeltaTime3D;
		// The timer resets to 0 rather than subtracting 5, so any time over 5 seconds is dropped
		// from the next interval.
		if ( 5f < hpRegenerationRateTimer ) {
			hpRegenerationRateTimer = 0;
			// Example: flat 10 plus 1% of MaxHp 1000 heals 20 per tick, and a total of 0 or less
			// skips the heal.
			int healValue = hpRegenerationValue + Util.Ftoi(MaxHp * hpRegenerationRate);
			if ( 0 < healValue ) {
				HealData healData = new HealData(healValue, true, Refer.AttackTarget.Myself);
				Heal(healData);
			}
		}
	}

	/// <summary>
	/// ダメージを受けない
	/// </summary>
	public void SetNoDamage(float time)
	{
		IsNoDamage = true;
		// A time of zero or less leaves IsNoDamage set, because UpdateNoDamage only counts down a
		// positive timer.
		NoDamageTimer = time;

	}

	/// <summary>
	/// 更新
	/// </summary>
	private void UpdateNoDamage()
	{
		if ( IsNoDamage && 0 < NoDamageTimer ) {
			NoDamageTimer -= Singleton<TimeManager>.I.DeltaTime3D;
			if ( NoDamageTimer < 0 ) {
				NoDamageTimer = 0;
				IsNoDamage = false;
			}
		}

	}

	/// <summary>
	/// リングリーダーが死んだら死ぬだけ。
	/// </summary>
	private void UpdatePuppet()
	{
		// Only the authoritative instance decides the puppet's death, so other clients do not each
		// trigger it.
		if ( !IsStandalone && !IsOriginal ) {
			return;
		}
		if ( !IsEnemyPuppet ) {
			return;
		}
		if ( IsDead() ) {
			return;
		}
		StageObject ringleaderObject = Singleton<StageManager>.I.GetStageObject(
								puppetRingleaderObjectId);
		// A missing ringleader counts as dead.
		if ( (ringleaderObject == null) || ringleaderObject.IsDead() ) {
			Death();
		}
	}

	public override bool HandleCoopEvent(Coop_Model_Base model)
	{
		// The outer switch handles some packet types directly. The others go through the inner
		// switch, and anything unmatched there is passed to the base class.
		PACKET_TYPE packetType = model.packet_type;

		switch ( packetType ) {
		case PACKET_TYPE.SP_HEAL: {
				Coop_Model_SpHeal coopModel_SpHeal = (Coop_Model_SpHeal)model;

				SpHealData spHealData = coopModel_SpHeal.ConvertToSpHealData();

				if ( IsDead() == false ) {
					// The original instance applies every SP heal. A remote copy applies only
					// heals it cast on itself or a friend, or heals from others aimed at friends.
					if ( IsOriginal ) {
						// こっち側の場合は、すべてのSP回復を受け取る
						// パケット送信はしない
						SpHeal(spHealData, false, true, false);
					} else {
						// 自分が回復元の場合
						if ( spHealData.Attacker == this ) {
							// 自分または味方が対象なら
							if ( spHealData.TargetType == Refer.AttackTarget.Myself ||
								spHealData.TargetType == Refer.AttackTarget.Friend ) {
								// パケット送信はしない
								EvaluateSpHeal(spHealData.HealValue, spHealData.IsDrawFont);
							}
						} else {
							if ( spHealData.TargetType == Refer.AttackTarget.Friend ||
								spHealData.TargetType == Refer.AttackTarget.FriendWithoutMyself ||
								spHealData.TargetType == Refer.AttackTarget.FriendAndReservesWithoutMyself ) {
								EvaluateSpHeal(spHealData.HealValue, spHealData.IsDrawFont);
							}
						}

						// 控えも回復する
						if ( Singleton<CoopManager>.I.IsCoop2p && coopModel_SpHeal.HealReserves ) {
							// In two-player coop the reserves are also healed when the packet says
							// so.
							SpHealReserves(spHealData);
						}
					}
				}
			}
			break;

		case PACKET_TYPE.SP_DAMAGE: {
				// SPダメージ
				Coop_Model_SpDamage coopModel_SpDamage = (Coop_Model_SpDamage)model;
				SpDamageData spDamageData = coopModel_SpDamage.ConvertToSpDamageData();

				if ( IsDead() == false ) {
					// The original applies the full SP damage. A remote copy evaluates only the
					// value, plus reserves in two-player coop.
					if ( IsOriginal ) {
						// こっち側の場合は、すべてのSPダメージを受け取る
						// パケット送信はしない
						SpDamage(spDamageData);
					} else {
						EvaluateSpDamage(spDamageData.DamageValue, spDamageData.IsDrawFont, spDamageData.AttackerPosition);

						// 控えもダメージを受ける
						if ( Singleton<CoopManager>.I.IsCoop2p && coopModel_SpDamage.DamageReserves ) {
							SpDamageReserves(spDamageData);
						}
					}
				}
			}
			break;

		case PACKET_TYPE.SKILL_TOUCH: {
				Coop_Model_SkillTouch coopModel = (Coop_Model_SkillTouch)model;
				if ( coopModel != null ) {
					OnPuppetTapOnSkill(coopModel.index, coopModel.invalidTime, coopModel.version);
				}
			}
			break;

		case PACKET_TYPE.CHARGE: {
				Coop_Model_Charge coopModel = (Coop_Model_Charge)model;
				if ( coopModel != null ) {
					SetChargeAttackMode(coopModel.isEnable, coopModel.mode, false);
				}
			}
			break;

		default:
			switch ( packetType ) {
			// SP回復
			case PACKET_TYPE.SP: {
					Coop_Model_Sp coopModel_Sp = (Coop_Model_Sp)model;
					// The SP packet adds its amount directly, without the clamp or handicap used
					// by AddSp.
					Sp += coopModel_Sp.SP;
				}
				break;

			case PACKET_TYPE.SP_DISTRIBUTE: {
					Coop_Model_SpDistribute coopModel_SpDistribute = (Coop_Model_SpDistribute)model;
					SpDamageData spDamageData = coopModel_SpDistribute.ConvertToSpDamageData();

					if ( IsDead() == false ) {
						// こっち側の場合は、ダメージSPを分配をする
						// パケット送信はしない
						if ( IsOriginal ) {
							// The original distributes from its own slot, while a two-player
							// remote copy evaluates on the player in the packet's old slot without
							// redistributing.
							SpDistribute(spDamageData, PlayerSlotNo);
							CreateSpDistributeEffect();
						} else if ( Singleton<CoopManager>.I.IsCoop2p ) {
							Player dmgToPlayer = Singleton<InGameManager>.I.players[coopModel_SpDistribute.oldPlayerSlotNo];
							if ( dmgToPlayer != null ) {
								// こっち側の場合は、ダメージSPを分配をする。
								// パケットを受けた場合は分配しない（パケットを受けるのは分配ゲージが変動する時）。
								dmgToPlayer.EvaluateSpDistribute(spDamageData.DamageValue, false);
								CreateSpDistributeEffect();
							}
						}
					}
				}
				break;

			// シールド
			case PACKET_TYPE.SHIELD: {
					var coopModel = (Coop_Model_Shield)model;
					if ( coopModel != null ) {
						SetShielding(coopModel.isShield, false);
					}
				}
				break;

            case PACKET_TYPE.REMOVE_CARRYING:
                {
                    var coopModel = (Coop_Model_RemoveCarrying)model;
                    if( coopModel != null) {
                        RemoveCarryingImpl(coopModel.CarryableObjectPos);
                    }
                }
                break;

			default:
				// Unhandled types return the base result. Every handled case falls through to
				// return true.
				return base.HandleCoopEvent(model);
			}
			break;
		}

		//処理したのでtrueを返す。
		return true;
	}

	/// <summary>
	/// 歩いてる時専用のフラグ
	/// 運搬中の歩きも含む
	/// </summary>
	/// <returns>歩いてる時はtrue</returns>
	public virtual bool IsWalkPlaying()
	{
		// The walk and run checks include carry animations, and both read unit and EquipWeapon
		// without null checks.
		return Motion.IsWalkPlaying(animation, (int)unit.Card.motionType, EquipWeapon.type, jobStyleScene) ||
			Motion.IsCarryWalkPlaying(animation, (int)unit.Card.motionType, EquipWeapon.type, jobStyleScene);
	}
	/// <summary>
	/// 走ってる時専用のフラグ
	/// 運搬中の走りも含む
	/// </summary>
	/// <returns>走ってる時はtrue</returns>
	public virtual bool IsRunPlaying()
	{
		return Motion.IsRunPlaying(animation, (int)unit.Card.motionType, EquipWeapon.type, jobStyleScene) ||
			Motion.IsCarryRunPlaying(animation, (int)unit.Card.motionType, EquipWeapon.type, jobStyleScene);
	}
	/// <summary>
	/// 飛行状態
	/// </summary>
	/// <returns>飛行中はtrue</returns>
	public override bool IsFlying()
	{
		if ( unit == null ) { return false; }
		if ( unit.Card.WeaponType != Refer.WeaponType.RiderLance ) { return false; }
		// Flying requires a RiderLance card, not carrying, and running.
		if (isCarrying()) { return false; }

		return IsRunning();
	}

	/// <summary>
	/// ダメージデータ作って返す
	/// </summary>
	/// <returns>ダメージデータ</returns>
	/// <param name="ac">攻撃衝突データ</param>
	protected override DamageData CreateDamageData(GameObject hitObj, AttackCollision ac, bool isBackAttack)
	{
		DamageData damageData = ac.CreateDamageData(defence, isBackAttack);
		damageData.HitObjName = hitObj.name;

		// Outside coop, slot 4 takes no damage from attackers that are neither a Player nor a
		// Monster, though the damage data is still returned.
		if ( (!Singleton<CoopManager>.I.IsCoop) && (this.PlayerSlotNo == 4) ) {
			Player player = ac.Attacker as Player;
			Monster monster = ac.Attacker as Monster;
			if ( (player == null) && (monster == null) ) {
				damageData.DamageValue = 0;
				damageData.ElementDamageValue = 0;
			}
		}

		return damageData;
	}

	public override HealData CreateHealData(AttackTable.HitData hit, float upRate, bool isDrawFont)
	{
		// 回復アップ率を算出（1.0で＋100%）
		float healValUpRate = GetHealUpRate() + upRate;
		// 回復値アップ（回復値UPからの計算式で算出される、影響加算値）
		int healValUp = GetHealUpValue();

		return new HealData(AttackValue, hit, ActionSkillBuffRate, isDrawFont, healValUpRate, healValUp);
	}

	public override SpHealData CreateSpHealData(AttackTable.HitData hit, float upRate, bool isDrawFont, StageObject attacker)
	{
		// SP heals add ActionSkillBuffRate to upRate, while SP damage on the next method passes
		// upRate alone.
		return new SpHealData(AttackValue, hit, upRate + ActionSkillBuffRate, isDrawFont, attacker);
	}

	public override SpDamageData CreateSpDamageData(AttackTable.HitData hit, float upRate, bool isDrawFont, Vector3 attackerPosition)
	{
		return new SpDamageData(AttackValue, hit, upRate, isDrawFont, attackerPosition);
	}

	/// <summary>
	/// Sound Event
	/// </summary>
	/// <param name="type">Type.</param>
	public void PlaySE( GachaCharacterEvent.SEType type )
	{
	}

	public void OnBackLightEnable()
	{
	}

	public void OnRareryLogo()
	{
	}

	public void OnChangeTexture1()
	{
	}

	public void OnChangeTexture2()
	{
	}

	// 装備している必殺技のうち最小の必要SP
	public int GetMinNeedSPForActionSkill()
	{
		// int.MaxValue is returned when no slot has an equippable skill, so callers should treat
		// it as none found.
		int ret = int.MaxValue;

		//装備可能である4つのアクションスキルのうち
		//一番必要SPが小さいアクションスキルを計算する
		for( int i = 0 ; i < 4 ; ++i )
		{
			int asId = GetSlotActionSkillId(i);
			if( asId < 0 ) continue;//そのアクションスキルは装備できない

			int needSP = GetNeedSPforActionSkill(asId);
			if( needSP < ret ) ret = needSP;
		}

		//求まってない時はintの最大が返る。
		return ret;
	}

	public override int GetCachedSkillAttackValueForAI(ActionSkillTable.Data asData)
	{
		int skillId = asData.skillId;

		// The value is cached per skillId from the AttackValue and heal rates at first call, and
		// is not recomputed here when those later change.
		if (_cachedSkillAttackValueDic.ContainsKey(skillId))
			return _cachedSkillAttackValueDic[skillId];

		// 回復アップ率を算出（1.0で＋100%）
		float healValUpRate = GetHealUpRate();
		// 回復値アップ（回復値UPからの計算式で算出される、影響加算値）
		int healValUp = GetHealUpValue();

		int attackValue = ActionSkillTable.CalculateAttackValueForAI(AttackValue, ActionSkillBuffRate, asData, healValUpRate, healValUp);
		_cachedSkillAttackValueDic[skillId] = attackValue;

		return attackValue;
	}

	public bool IsHealer()
	{
		// The nullable field caches the answer, so it is fixed after the first call.
		if (_isHealer != null)
			return _isHealer.Value;

		// The card's two skills and the two weapon skills are checked in turn, and the first heal
		// skill found makes the player a healer.
		int asId1 = (int)unit.Card.asId1;
		if (IsHealActionSkill(asId1))
		{
			_isHealer = true;
			return _isHealer.Value;
		}
		int asId2 = (int)unit.Card.asId2;
		if (IsHealActionSkill(asId2))
		{
			_isHealer = true;
			return _isHealer.Value;
		}
		if (IsHealActionSkill(weaponActionSkill1))
		{
			_isHealer = true;
			return _isHealer.Value;
		}
		if (IsHealActionSkill(weaponActionSkill2))
		{
			_isHealer = true;
			return _isHealer.Value;
		}
		_isHealer = false;
		return _isHealer.Value;
	}

	private bool IsHealActionSkill(int asId)
	{
		// Ids missing from the table count as not healing.
		if (!ActionSkillTable.Datas.ContainsKey(asId)){ return false; }
		
		ActionSkillTable.Data data = ActionSkillTable.Datas[asId];
		if (data.category == Refer.ActionSkillCategory.Heal) {
			return true;
		}

		return false;
	}

	public override bool IsEnemy()
	{
		if ( IsEnemyPuppet ) { return true; }
		//魔道クエスト
		if (stageEnemyData != null) { return true; }
		return  false;
	}

	public override bool IsAlive()
	{
		// Enemy puppets never count as alive, even when not dead.
		return !IsDead() && !IsEnemyPuppet;
	}

	// レースキラーの対象か
	public bool IsRaceKillerTarget( int targetRace, int groupId )
	{
		// A race or group of 0 means no race killer applies.
		if( ( targetRace == 0 ) ||
			( groupId    == 0 ) ) {
			return false;
		} else {
			RaceKillerMasterModel.Param param = Singleton<GlobalDataManager>.I.m_RaceKillerMaster;
			// The player must belong to a master group whose raceParams include the target race.
			var targetGroup = param.groups.Find( grp => {
				 return grp.groupId == groupId; } );

			if( targetGroup != null ) {
				var raceParam = targetGroup.raceParams.Find( rcp => {
					return rcp.race == targetRace; } );
				if( raceParam != null ) {
					return true;
				}
			}
		}
		return false;
	}
}
