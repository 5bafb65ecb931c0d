/*
 * Builds a player's combat stats from one of three sources: a unit model (the full in-game
 * pipeline), a bare card model, or enemy data. The unit path first sets passive skills, default
 * ailment resistances, passive-skill parameters and the weapon. It then derives HP, SP, attack,
 * defence, shield, hit and agility from card and weapon base values, a town rate scaled by the
 * leader skill's building-effect rate, a guild rate and flat or rate bonuses. In crusade mode, HP
 * and SP carry over from the stored crusade card. Each path ends by rebuilding statusAilments from
 * the defence block and calling SetHpInfo, and the unit and enemy paths also recompute
 * HP-triggered skill thresholds from the resulting Hp.
 */
using System.Collections.Generic;
using UnityEngine;
using Refer;

public partial class Player : Character
{
	public virtual void SetupParameterFromUnitModel(UnitModel.Param unit)
	{
		// Must be assigned first, because SetupDefaultDefenceParam and later steps read
		// this.unit.Card rather than the parameter.
		this.unit = unit;

		//所持スキルをセットアップ
		unit.SetupPassiveSkill();
		this.PassiveSkills = unit.m_passiveSkills;

		// Runs after the unit is stored because it reads unit.Card's block values.
		SetupDefaultDefenceParam();

		SetupParameterFromPassiveSkill();

		// The weapon must be equipped before the stat math, which reads EquipWeapon.type and
		// unit.Weapon values.
		SetupWeapon(unit.Weapon);

		// Starts as a fresh instance and is only replaced in crusade mode; Find can return null
		// there, which the IsCrusade checks below handle by falling back to full HP and SP.
		CrusadeCardModel crusadeModel = new CrusadeCardModel();
		if (Singleton<InGameManager>.IsValid() && InGameManager.I.IsCrusade)
		{
			crusadeModel = GlobalDataManager.I.m_Player.crusadeCards.Find(c => c.CardId == unit.Card.cardId);
		}

		//最大HP
		int bufHp;
		// Outside a valid InGameManager, MaxHp and Hp are left as they were.
		if (InGameManager.IsValid() == true) {
			// Example: hp 1000, addHp 200, TownAddHPRate 0.1, BuildingEffectUpRate 0.5 gives 1200
			// * (1 + 0.1 * 1.5) = 1380.
			bufHp = 
				Util.DtoI((((int)unit.Card.hp + (int)unit.Card.addHp) * (1d + unit.TownAddHPRate * (1d + InGameManager.I.InGameLeaderSkill.BuildingEffectUpRate))));
			// Passive and leader-skill rates multiply the town-scaled HP, then the flat value is
			// added; with a rate of 0.1 and hpUpValue 50, 1380 gives 138 + 50 = 188.
			int hpUp = 
				Util.DtoI((((double)hpUpRate + InGameManager.I.InGameLeaderSkill.GetHpUpRate(EquipWeapon.type,unit.Card.TribeTypes))*bufHp) + hpUpValue);
			// The guild rate also applies to the town-scaled HP; at 0.05 it adds 69, so the
			// example ends at 1380 + 188 + 69 = 1637.
			hpUp += Util.DtoI((double)bufHp * unit.GuildAddHPRate);
			bufHp += hpUp;
			// Crusade HP carries over from the stored card and is capped at MaxHp; there is no
			// lower bound, so a stored 0 stays 0.
			if( InGameManager.I.IsCrusade && crusadeModel != null) {
				MaxHp = Mathf.Max(1, bufHp);
				Hp = crusadeModel.hp;
				if( Hp > MaxHp ) {
					Hp = MaxHp;
				}
			}
			else {
				// MaxHp is clamped to at least 1 even when bonuses drive the sum to zero or below.
				int val = Mathf.Max(1, bufHp);
				MaxHp = val;
				Hp = val;
			}
		}

		//体力減少割合（この割合になったら「対応」）
		PatienceHp = Util.Ftoi(Hp * patienceRate);

		//HP条件のスキルに、自分のHPを加算
		foreach (PassiveSkillCondition hpPinchCondition in hpPinchConditions) {
			// Thresholds use current Hp, not MaxHp, so a crusade unit carried over at 800 HP with
			// a rate of 0.3 triggers at 240.
			hpPinchCondition.invokeHp = Util.Ftoi(Hp * hpPinchCondition.invokeHpRate);
		}
		foreach (PassiveSkillCondition hpEnoughCondition in hpEnoughConditions) {
			hpEnoughCondition.invokeHp = Util.Ftoi(Hp * hpEnoughCondition.invokeHpRate);
		}
		//複合条件のスキルに、自分のHPを加算
		foreach (PassiveSkillMultiCondition multiCondition in multiHpPinchConditions) {
			multiCondition.invokeHp = Util.Ftoi(Hp * multiCondition.invokeHpRate);
		}
		foreach (PassiveSkillMultiCondition multiCondition in multiHpEnoughConditions) {
			multiCondition.invokeHp = Util.Ftoi(Hp * multiCondition.invokeHpRate);
		}

		//デフォルトの走行速度を取得
		int cardWeaponType = (int)unit.Card.WeaponType - 1;
		// The lists are indexed by the card's weapon type minus one; if a list is too short, the
		// previous base speed is kept.
		if ( GlobalDataManager.I.m_Player.info.walkSpeed.Count > cardWeaponType )
			baseWalkSpeed = GlobalDataManager.I.m_Player.info.walkSpeed[cardWeaponType];

		if ( GlobalDataManager.I.m_Player.info.runSpeed.Count > cardWeaponType )
			baseRunSpeed = GlobalDataManager.I.m_Player.info.runSpeed[cardWeaponType];

		//コンボ数
		ComboNum = (int)unit.Card.comboNum;

		if( InGameManager.IsValid() == true ) {
			//総SP
			int baseSp = Util.DtoI(((int)unit.Card.sp + (int)unit.Card.addSp) * (1d + unit.TownAddSPRate * (1d + InGameManager.I.InGameLeaderSkill.BuildingEffectUpRate)));
			// Example: baseSp 100, spUpRate 0.2 plus leader rate 0.1, spUpValue 5 gives 100 + 35 =
			// 135; a guild rate of 0.1 then adds 10 on the next line.
			MaxSp = Mathf.Max( 1, baseSp + 
				Util.DtoI(baseSp * ((double)spUpRate + InGameManager.I.InGameLeaderSkill.GetSpUpRate(EquipWeapon.type,unit.Card.TribeTypes)) + spUpValue));
			MaxSp = Mathf.Max(1, MaxSp + Util.DtoI((double)baseSp * unit.GuildAddSPRate));
			// As with HP, carried-over SP is capped at MaxSp only from above.
			if( InGameManager.I.IsCrusade && crusadeModel != null ) {
				Sp = crusadeModel.sp;
				if( Sp > MaxSp ) {
					Sp = MaxSp;
				}
			}
			else {
				Sp = MaxSp;
			}

			if( EquipWeapon != null ) {
				//攻撃力
				baseAttackValue = Util.DtoI(((int)unit.Card.atk + (int)unit.Card.addAtk + (int)unit.Weapon.attack) * (1d + unit.TownAddAtkRate * (1d + InGameManager.I.InGameLeaderSkill.BuildingEffectUpRate)));
				// Unlike HP, the guild rate here applies to the raw card-plus-weapon sum, not to
				// the town-scaled value.
				baseAttackValue += Util.DtoI((double)((int)unit.Card.atk + (int)unit.Card.addAtk + (int)unit.Weapon.attack) * unit.GuildAddAtkRate);
				// AttackValue adds passive rate and flat bonuses on top of the base;
				// baseAttackValue keeps the value without them.
				AttackValue = Util.DtoI(baseAttackValue * (1d + atkUpRate) + atkUpValue);
			
				//防御力
				baseDefenseValue = Util.DtoI(((int)unit.Card.def + (int)unit.Card.addDef + (int)unit.Weapon.defense) * (1d + unit.TownAddDefRate * (1d + InGameManager.I.InGameLeaderSkill.BuildingEffectUpRate)));
				baseDefenseValue += Util.DtoI((double)((int)unit.Card.def + (int)unit.Card.addDef + (int)unit.Weapon.defense) * unit.GuildAddDefRate);
				defence.DefenseValue = Util.DtoI(baseDefenseValue * (1d + defUpRate) + defUpValue);


				//シールド
				List<float> shieldRateList = GlobalDataManager.I.m_Player.info.shieldVitalRate;
				// This list is indexed by EquipWeapon.type directly, while the walk and run lists
				// use the card weapon type minus one.
				if (shieldRateList != null && shieldRateList.Count > (int)EquipWeapon.type)
				{
					float buf = shieldRateList[(int)EquipWeapon.type];
					// A zero, negative or missing rate leaves ShieldValue and ShieldValueMax
					// untouched.
					if (buf > 0f)
					{
						// The cast truncates toward zero instead of going through Util.DtoI like
						// the other stats.
						XorInt shieldValue = (int)(defence.DefenseValue * buf * GetShieldUpRate() + shieldUpValue);
						ShieldValue = shieldValue;
						ShieldValueMax = shieldValue;
					}
				}

				//命中
				if( InGameManager.IsValid() == true ) {
					baseHit = Util.DtoI(((int)unit.Card.hit + (int)unit.Card.addHit + (int)unit.Weapon.hit) * (1d + unit.TownAddHitRate * (1d + InGameManager.I.InGameLeaderSkill.BuildingEffectUpRate)));
					baseHit += Util.DtoI((double)((int)unit.Card.hit + (int)unit.Card.addHit + (int)unit.Weapon.hit) * unit.GuildAddHitRate);
					// The leader-skill hit rate and hitUpRate are summed before they multiply
					// baseHit.
					Hit = Util.DtoI(baseHit * (1d + InGameManager.I.InGameLeaderSkill.GetHitUpRate(EquipWeapon.type,unit.Card.TribeTypes) + hitUpRate) + hitUpValue);

					//敏捷
					baseAgi = Util.DtoI(((int)unit.Card.agi + (int)unit.Card.addAgi + (int)unit.Weapon.agi) * (1d + unit.TownAddAgiRate * (1d + InGameManager.I.InGameLeaderSkill.BuildingEffectUpRate)));
					baseAgi += Util.DtoI((double)((int)unit.Card.agi + (int)unit.Card.addAgi + (int)unit.Weapon.agi) * unit.GuildAddAgiRate);
					// Agility gets only the leader-skill rate, with no separate up-rate or flat
					// value.
					Agi = Util.DtoI(baseAgi * (1d + InGameManager.I.InGameLeaderSkill.GetAgiUpRate(EquipWeapon.type)));

					//攻撃速度上昇（カードとリーダースキル）
					AttackSpeedRate += InGameManager.I.InGameLeaderSkill.GetAttackSpeedUpRate(EquipWeapon.type, unit.Card.TribeTypes);

					// AttackSpeedRate accumulates with +=, so calling setup again on the same
					// object adds the leader bonus twice; the default is snapshotted after that
					// addition.
					DefaultAttackSpeedRate = AttackSpeedRate;
				}
			}

			//SP回転率上昇（リーダースキル)
			spLeaderSkillRate = InGameManager.I.InGameLeaderSkill.GetSpRate(EquipWeapon.type,unit.Card.TribeTypes);

			//移動速度上昇（リーダースキル)
			AddSpeedRate += InGameManager.I.InGameLeaderSkill.GetSpeedUpRate(EquipWeapon.type, unit.Card.TribeTypes);

			//アクションスキル威力上昇（リーダースキル)
			ActionSkillBuffRate += InGameManager.I.InGameLeaderSkill.GetActionSkillUpRate(EquipWeapon.type, unit.Card.TribeTypes);

			//状態異常付加値上昇(リーダースキル系)
			BadStatusAddUpRate += InGameManager.I.InGameLeaderSkill.GetBadStatusAddUpRate(EquipWeapon.type, unit.Card.TribeTypes);
		}

		//SP条件のスキルに、自分のSPを加算
		foreach (var multiCondition in multiSpPinchConditions) {
			// SP thresholds follow the Sp value just set; outside a valid InGameManager they use
			// whatever Sp already held.
			multiCondition.invokeSp = Util.Ftoi(Sp * multiCondition.invokeSpRate);
		}
		foreach (var multiCondition in multiSpEnoughConditions) {
			multiCondition.invokeSp = Util.Ftoi(Sp * multiCondition.invokeSpRate);
		}

		//武器属性防御
		defence.WeaponAttributeBlock.SlashBlock = unit.Card.slashBlock;
		defence.WeaponAttributeBlock.BeatBlock = unit.Card.beatBlock;
		defence.WeaponAttributeBlock.StabBlock = unit.Card.stabBlock;
		defence.WeaponAttributeBlock.MagicBlock = unit.Card.magicBlock;
		//属性防御
		defence.AttributeBlock.FireBlock = unit.Card.fireBlock;
		defence.AttributeBlock.WaterBlock = unit.Card.waterBlock;
		defence.AttributeBlock.ThunderBlock = unit.Card.thunderBlock;
		defence.AttributeBlock.DarkBlock = unit.Card.darkBlock;
		defence.AttributeBlock.LightBlock = unit.Card.lightBlock;
		//状態異常防御
		statusAilments = new StatusAilments(defence.StatusAilmentsBlock);

		//アクションスキルのステータスをキャラクターに渡す
		InitWeaponActionSkill(unit);

		//難易度（HP増減、攻撃力増減）
		SetupHandicap();

		//HP情報をキャラクターに渡す
		SetHpInfo();
	}

	/// <summary>
	/// 状態異常防御の初期値を設定する
	/// </summary>
	protected void SetupDefaultDefenceParam()
	{
		//状態異常防御
		//ノックバック
		defence.StatusAilmentsBlock.knockBack[0] = 10;
		defence.StatusAilmentsBlock.knockBack[1] = 30;
		defence.StatusAilmentsBlock.knockBack[2] = 100;
		defence.StatusAilmentsBlock.faint = 100;
		// Each ailment resistance is 100 scaled by the card's percent bonus: flameBlock 50 gives
		// 150, and -100 gives 0; the cast truncates fractions.
		defence.StatusAilmentsBlock.flame = (int)(100.0f * (1.0f + (float)unit.Card.flameBlock / 100.0f));
		defence.StatusAilmentsBlock.slow = (int)(100.0f * (1.0f + (float)unit.Card.slowBlock / 100.0f));
		defence.StatusAilmentsBlock.shock = (int)(100.0f * (1.0f + (float)unit.Card.shockBlock / 100.0f));
		defence.StatusAilmentsBlock.poison = (int)(100.0f * (1.0f + (float)unit.Card.poisonBlock / 100.0f));
		defence.StatusAilmentsBlock.spPoison = (int)(100.0f * (1.0f + (float)unit.Card.spPoisonBlock / 100.0f));
		defence.StatusAilmentsBlock.skillBan = (int)(100.0f * (1.0f + (float)unit.Card.skillBanBlock / 100.0f));
		defence.StatusAilmentsBlock.conversion = (int)(100.0f * (1.0f + (float)unit.Card.conversionBlock / 100.0f));
		defence.StatusAilmentsBlock.dark = (int)(100.0f * (1.0f + (float)unit.Card.darkBlock / 100.0f));
		defence.StatusAilmentsBlock.freeze = (int)(100.0f * (1.0f + (float)unit.Card.freezeBlock / 100.0f));
		defence.StatusAilmentsBlock.sleep = (int)(100.0f * (1.0f + (float)unit.Card.sleepBlock / 100.0f));
		defence.StatusAilmentsBlock.confusion = (int)(100.0f * (1.0f + (float)unit.Card.confusionBlock / 100.0f));
		defence.StatusAilmentsBlock.chocolateCovered = (int)(100.0f * (1.0f + (float)unit.Card.chocolateCoveredBlock / 100.0f));
	}

	/// <summary>
	/// カード情報から、パラメーターをセットアップ
	/// </summary>
	public void SetupParameterFromCardModel(CardModel.Param card)
	{
		// The card-only path uses the default weapon for the card's type and skips passive skills
		// and default resistances, so statusAilments is built from whatever the defence block
		// already holds.
		SetupWeapon(WeaponModel.GetDefaultWeapon(card.WeaponType));

		//HP
		int bufHp = (int)card.hp;
		// HP comes straight from the card with no clamp to 1 and no bonuses.
		MaxHp = bufHp;
		Hp = bufHp;

		//状態異常防御
		statusAilments = new StatusAilments(defence.StatusAilmentsBlock);

		//HP情報をキャラクターに渡す
		SetHpInfo();
	}

	/// <summary>
	/// 敵情報から、パラメーターをセットアップ
	/// </summary>
	public override void SetupParameterFromEnemyData(InGameManager.Enemy enemy)
	{
		// Defaults are set before the weapon and the base setup, so those steps can adjust them.
		SetupDefaultDefenceParam();

		//武器（デフォルト武器が設定されていたらデフォルト武器、未設定なら指定された武器）
		if (enemy.param.weaponId == 0)
		{
			// The weapon type is taken from one digit of the monster's model id: 1230000 / 100000
			// = 12, and 12 % 10 = 2.
			SetupWeapon(WeaponModel.GetDefaultWeapon((WeaponType)((MonsterTable.Datas[enemy.param.monsterId].modelId / 100000) % 10)));
		}
		else
		{
			SetupWeapon(enemy.param.weaponId);
		}
		// The thresholds below read Hp after this base call returns.
		base.SetupParameterFromEnemyData(enemy);

		PatienceHp = Util.Ftoi(Hp * patienceRate);
		//HP条件のスキルに、自分のHPを加算
		foreach (PassiveSkillCondition hpPinchCondition in hpPinchConditions)
		{
			hpPinchCondition.invokeHp = Util.Ftoi(Hp * hpPinchCondition.invokeHpRate);
		}
		foreach (PassiveSkillCondition hpEnoughCondition in hpEnoughConditions)
		{
			hpEnoughCondition.invokeHp = Util.Ftoi(Hp * hpEnoughCondition.invokeHpRate);
		}
		//複合条件のスキルに、自分のHPを加算
		foreach (PassiveSkillMultiCondition multiCondition in multiHpPinchConditions)
		{
			multiCondition.invokeHp = Util.Ftoi(Hp * multiCondition.invokeHpRate);
		}
		foreach (PassiveSkillMultiCondition multiCondition in multiHpEnoughConditions)
		{
			multiCondition.invokeHp = Util.Ftoi(Hp * multiCondition.invokeHpRate);
		}

		//コンボ数
		ComboNum = 1;

		//状態異常防御
		statusAilments = new StatusAilments(defence.StatusAilmentsBlock);

		//HP情報をキャラクターに渡す
		SetHpInfo();
	}

	/// <summary>
	/// スキルのパラメータ情報を初期化する
	/// </summary>
	private void InitParameterFromPassiveSkill()
	{
		m_penetrateType = PassiveSkill.PenetrateType.NONE;

		// Together with the penetrate reset above, this returns skill-derived values to their
		// defaults before passive skills are applied again.
		InitActionSkillCategoryBuff();
	}
	private void InitMentalUpsage()
	{
		// The parameter object is created once and reused; Init rebinds it to this player on each
		// call.
		if( paramMentalUpsage == null ) paramMentalUpsage = new MentalUpsageParam();
		paramMentalUpsage.Init(this);
		// The enable flag is cached here, so it only changes when InitMentalUpsage runs again.
		isEnableMentalUpsage = paramMentalUpsage.IsEnableMentalUpsage();

	}

	public void ResetMentalUpsageAtkHitCount()
	{
		// Does nothing if InitMentalUpsage has never run.
		if( paramMentalUpsage != null ) paramMentalUpsage.ResetMentalUpSageAtkHitCount();
	}

	public void RemoveAllMentalUpsage()
	{
		CharacterStatus pStatus = GetStatus(Refer.Status.MentalUpsage);
		if( pStatus != null )
		{
			// End runs before the status is removed, so its cleanup still sees it attached; the
			// hit count is reset whether or not the status existed.
			pStatus.End();
			RemoveStatus(Refer.Status.MentalUpsage);
		}
		ResetMentalUpsageAtkHitCount();
	}

	/// シールドレベルバフ効果を消す.
	public void RemoveShieldLevelBuff()
	{
		// Follows the same end-then-remove order as RemoveAllMentalUpsage, but with no counter to
		// reset.
		CharacterStatus pStatus = GetStatus(Refer.Status.ShieldLevelBuff);
		if (pStatus != null)
		{
			pStatus.End();
			RemoveStatus(Refer.Status.ShieldLevelBuff);
		}
	}
}
