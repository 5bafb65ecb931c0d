/*
 * Resolves incoming damage for a player character, spends SP on action skills, and handles the
 * effects, targeting, SP sharing and death that go with them. A hit is first filtered by
 * IsAttackPuppet and IsDamageableState. CalculateDamage then applies cut rates, distance and
 * hit-count corrections, shield reduction and a barrier, and AdjustDamageValue lets patience hold
 * the player at 1 HP. PlaySkill spends SP, sums charge and buff bonuses, and hands off to Skill,
 * which installs a PlayerStateAction. The shared chargeMode field is read by PlaySkill and
 * GetSensorRadius and copied into each new action state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class Player : Character
{
    /// <summary>
    /// Any existing guard effect is destroyed first, so only one instance is attached at a time.
    /// The new one is parented to this character at zero local offset and does not follow its
    /// rotation.
    /// </summary>
    public void CreateChatchGuardEffect()
    {
        // Clearing first keeps m_ChatchGurdEffect pointing at the only live instance before the
        // field is overwritten below.
        DeleteChatchGuardEffect();
        m_ChatchGurdEffect = Singleton<EffectManager>.I.Create(
            EffectManager.Effect.CatchGuard, myTransform);
        m_ChatchGurdEffect.Parent = myTransform;
        m_ChatchGurdEffect.LocalPosition = Vector3.zero;
        m_ChatchGurdEffect.isDependRotation = false;
    }
    /// <summary>
    /// Does nothing when no guard effect exists, so it can be called repeatedly, for example from
    /// CreateChatchGuardEffect.
    /// </summary>
    private void DeleteChatchGuardEffect()
    {
        if (m_ChatchGurdEffect != null)
        {
            Singleton<EffectManager>.I.Destroy(m_ChatchGurdEffect, true);
            m_ChatchGurdEffect = null;
        }
    }

    #region Status

    /// <summary>
    /// Builds the buff from the second hit entry of the first attack of the special attack skill,
    /// so the tables must hold at least those entries or the indexing throws. The guard counter
    /// gurdNum is zeroed only after the buff is applied, so counting restarts from the buff.
    /// </summary>
    private void SetShieldLevelBuff()
    {
        int actionId = GetSpecialAttackSkillId();
        int attackId = ActionSkillTable.Datas[actionId].attackIds[0];
        AttackTable.HitData hit = AttackTable.Datas[attackId].hitDatas[1];
        CharacterStatusShieldLevelBuff status = SetupShieldLevelBuff(hit);
        SetStatusList(status);
        gurdNum = 0;
    }

    /// <summary>
    /// Same pattern as DeleteChatchGuardEffect: destroys the just-guard effect and clears the
    /// field, and does nothing when none exists.
    /// </summary>
    private void DeleteJustGurdEffect()
    {
        if (m_JustGurdEffect != null)
        {
            Singleton<EffectManager>.I.Destroy(m_JustGurdEffect, true);
            m_JustGurdEffect = null;
        }
    }
    #endregion Status

    #region Attack

    /// <summary>
    /// Non-player attackers go to the base rule. A player's hit counts as a puppet attack only if
    /// the attacker is a puppet and neither side is an enemy puppet. Heal, reinforcement,
    /// status-recovery and SP-heal hits are never treated as puppet attacks.
    /// </summary>
    protected override bool IsAttackPuppet(AttackCollision ac)
    {
        Player attacker = ac.Attacker as Player;

        if (null == attacker)
        {
            return base.IsAttackPuppet(ac);
        }

        bool isPuppetAttacker = attacker.IsPuppet && (!IsEnemyPuppet && !attacker.IsEnemyPuppet);

        // Because || binds tighter than ?:, the whole chain of four checks is the condition: any
        // supportive effect gives false, and otherwise isPuppetAttacker decides.
        return IsHealAttackCollision(ac.hit.effect) ||
            IsReinforcementAttackCollision(ac.hit.effect, ac.hit.value) ||
            IsStatusRecoveryAttackCollision(ac.hit.effect) ||
            IsSpHealAttackCollision(ac.hit.effect) ? false : isPuppetAttacker;
    }

    /// <summary>
    /// Runs its checks in order and returns false at the first one that fails. A puppet, a missing
    /// state context or state, and a returning or appearing player cannot be damaged at all.
    /// </summary>
    protected override bool IsDamageableState(GameObject hitObj, AttackCollision ac)
    {
        if (IsPuppet)
        {
            return false;
        }

        if (null == StateContext)
        {
            return false;
        }

        if (null == StateContext.CurrentState)
        {
            return false;
        }

        if (IsReturning || IsAppearing)
        {
            return false;
        }

        // This state list applies only to non-enemy players. Immobile is listed only to fall
        // through, so an immobile player stays hittable. Blast, upper, rolling, cannon-warp and
        // capsule states are invulnerable.
        if (!IsEnemy())
        {
            Character.StateID id = (Character.StateID)StateContext.CurrentState.GetID();
            switch (id)
            {
                case Character.StateID.Immobile:
                    break;
                case Character.StateID.DamageBlast:
                case Character.StateID.DamageUpper:
                case Character.StateID.Rolling:
                case Character.StateID.StandbyCannonWarp:
                case Character.StateID.CannonWarp:
                case Character.StateID.InCapsule:
                    return false;
            }
        }

        // A placement object that disables flying cannot hit this player while the player is
        // flying.
        if (ac.Attacker != null)
        {
            PlacementObject po = ac.Attacker as PlacementObject;
            // player only
            if (null != po && po.IsDisableFlying() && IsFlying())
            {
                return false;
            }
        }

        // ヒット後の行動可能フレームではダメージ判定を行わない
        CharacterStateAction action = StateContext.CurrentState as CharacterStateAction;
        // Only action states carry the no-damage flag and the skill id that the checks below
        // depend on.
        if (null != action)
        {
            if (action.IsNoDamage)
            {
                return false;
            }
            
            // ウェーブスキル使用中＆敵ではない＆カウンター中じゃない時はダメージを受けない
            if (stageEnemyData == null)
            {
                // isAlwaysHit lets grip-damage hits and skills in the AlwaysHitAttack category get
                // through the action-skill protection below.
                bool isAlwaysHit = false;
                if (ac != null && ac.hit != null && ac.hit.effect == (int)Refer.HitEffect.GripDamage) isAlwaysHit = true;
                if (ActionSkillTable.Datas.ContainsKey(ac.skillId))
                {
                    ActionSkillTable.Data skillData = ActionSkillTable.Datas[ac.skillId];
                    if (skillData != null && skillData.category == Refer.ActionSkillCategory.AlwaysHitAttack) isAlwaysHit = true;
                }

                // While an action skill runs, a normal player takes no damage unless a counter
                // window is open or the hit is always-hit. For example, counterTime 0.5 lets the
                // hit through, and counterTime 0 blocks it.
                if (IsActionSkill(action.SkillId) && counterTime <= 0.0f && !isAlwaysHit)
                {
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Adds up every damage-cut source into one fraction. For example, passive 0.1, leader 0.05,
    /// statuses 0.2 and a defence term of (150 - 100) * 0.2 / 100 = 0.1 give 0.45, which means 45%
    /// of damage is removed.
    /// </summary>
    private float CalculateDamageCut()
    {
        float damageCutRate = Singleton<GlobalDataManager>.I.m_Player.info.defDamageCutRate;
        XorInt damageCutUnderValue = Singleton<GlobalDataManager>.I.m_Player.info.defDamageCutUnderValue;

        // パッシブスキルによるダメージカットを算出する。
        float rate = damageTakenOffRate;

        // リーダスキルによるダメージ軽減を算出する。
        rate += Singleton<InGameManager>.I.InGameLeaderSkill.GetDamageTakenDownRate(EquipWeapon.type, unit.Card.TribeTypes);
        rate += GetStatusUpRate(Refer.Status.DamageCut);
        rate += GetStatusUpRate(Refer.Status.DamageDown);
        rate += killDamageCutRate;
        rate += damageCutRateTmp;
        if (damageCutRate > 0)
        {
            // Max with 0 means defence below the threshold adds nothing instead of a negative
            // rate. The term is added only when the global rate is positive.
            rate += Mathf.Max(defence.DefenseValue - (int)damageCutUnderValue, 0) * damageCutRate / 100.0f;
        }
        // With rate as both value and lower bound, this only caps the total at 0.9, so at least
        // 10% of the damage always remains. A negative total is left unchanged and raises damage.
        rate = Mathf.Clamp(rate, rate, 0.9f);
        return rate;
    }

    /// <summary>
    /// Destruct damage skips the cut, the corrections and the shield step, but still goes through
    /// the barrier and the minimum-1 rule.
    /// </summary>
    protected override int CalculateDamage(DamageData damage)
    {
        int damageValue = base.CalculateDamage(damage);
        if (!damage.IsDestruct)
        {
            // ダメージカットの算出を行う。
            float rate = CalculateDamageCut();
            // The int cast truncates. For example, 1000 with a 0.45 cut gives 550.
            damageValue = (int)(damageValue * (1.0f - rate));
            //距離ダメージ軽減を算出する
            float bowDistanceCorrection = GetBowDistanceCorrection(damage);
            damageValue = CalculateCorrectionDamage(damage, damageValue, bowDistanceCorrection);
            //剣の連撃ヒット数ダメージ軽減を算出する
            float swordHitCorrection = GetSwordHitNumCorrection(damage);
            damageValue = CalculateCorrectionDamage(damage, damageValue, swordHitCorrection);

            // シールドダメージ軽減
            if (damage.IsShield)
            {
                // Only the part of the damage up to ShieldValue is reduced. For example, 550
                // damage with shield 300 and ratio 0.5 gives 300 * 0.5 + 250 = 400.
                int shieldCutValue = Mathf.Min(damageValue, (int)ShieldValue);
                int leftDamageValue = Mathf.Max(0, damageValue - (int)ShieldValue);
                float shieldCutRatio = Singleton<GlobalDataManager>.I.m_Player.info.shieldCutRatio;
                damageValue = (int)(shieldCutValue * (1.0f - shieldCutRatio)) + leftDamageValue;
            }
        }

        // 不屈のバリア
        CharacterStatusNogateAttackBarrier barrier =
            GetStatus(Refer.Status.NogateAttackBarrier) as CharacterStatusNogateAttackBarrier;
        if (barrier != null)
        {
            // When the barrier reports that it handled the hit, its own damage figure replaces the
            // computed value.
            if (barrier.OnDamage(damageValue))
            {
                damageValue = barrier.GetDamage();
            }
        }

        // Damage that is neither barrier nor ignore damage is at least 1, so full cuts or
        // corrections never produce a zero hit.
        if (!damage.IsBarrier && !damage.IsIgnoreDamage && damageValue <= 0) damageValue = 1;
        return damageValue;
    }

    /// <summary>
    /// With patience active, a hit that would kill leaves 1 HP, but only when HP is at or above the
    /// threshold. For example, with Hp 500 and PatienceHp 100, an 800 hit becomes 499. With Hp 50,
    /// the lethal hit passes.
    /// </summary>
    protected override int AdjustDamageValue(int damageValue)
    {
        if (HasPatience)
        {
            // The minimum threshold of 2 keeps Hp - 1 at 1 or more.
            int patiencedHp = Mathf.Max(2, (int)PatienceHp);

            if (Hp >= patiencedHp && damageValue >= Hp)
            {
                damageValue = Hp - 1;
            }
        }

        return damageValue;
    }

    /// <summary>
    /// After the base reaction, refreshes the HP gauge, shakes the camera only for a
    /// user-controlled player, and shakes the matching UI icon.
    /// </summary>
    protected override void OnDamageReaction(DamageData damage)
    {
        base.OnDamageReaction(damage);

        //被ダメ時にスロットのHPゲージ減少
        SetHpInfo();

        if (controller != null && controller.IsUser())
        {
            Singleton<StageManager>.I.mainCamera.Shake(Vector3.up * 0.2f, 0.3f);
        }
        //PlayerSlotNo == 4の場合 = ヘルパーの場合
        if (PlayerSlotNo<0)
        {
            // A negative slot has no UI icon, so icon shaking is skipped.
            return;
        }
        // Here slot 4 outside 2-player coop counts as the helper on slot number alone.
        // EvaluateSpDamage also requires IsHelper.
        bool fromHelper = (!Singleton<CoopManager>.I.IsCoop2p && PlayerSlotNo == 4);
        bool fromBuddy = (Singleton<CoopManager>.I.IsCoop2p && PlayerSlotNo == Singleton<CoopManager>.I.buddyPlayerSlotNo);
        if( fromHelper || fromBuddy )
        {
            Singleton<InGameManager>.I.InGameUI.ShakeHelperIcon();
        }
        else if(Singleton<CharacterManager>.I.myChara == this)
        {
            Singleton<InGameManager>.I.InGameUI.ShakeMyCharaIcon();
        }
        else
        {
            Singleton<InGameManager>.I.InGameUI.ShakeCharaIcon(PlayerSlotNo);
        }
    }

    #endregion Attack

    #region Heal

    /// <summary>
    /// Every landed hit counts up the combo chain and ends stealth.
    /// </summary>
    public override void OnHitAttack(StageObject other)
    {
        Singleton<InGameManager>.I.CountUpChain();
        EndStealth();
    }

    protected override DamageFont PlayDamageEffect(StageObject hitObj, DamageData damage, int damageValue, int elementDamageValue, Vector3 attackerPosition)
    {
        DamageFont font = base.PlayDamageEffect(hitObj, damage, damageValue, elementDamageValue, attackerPosition);

        return font;
    }

    #endregion Heal

    #region TargetingSensor

    /// <summary>
    /// Compares game objects so that the owner never appears in its own list. Without a sensor area
    /// it returns an empty list, not null.
    /// </summary>
    public override List<Character> GetCharactersInsideSensorArea()
    {
        if (SensorArea == null)
        {
            return new List<Character>();
        }

        return SensorArea.GetCharactersInside((owner, chara) => owner.gameObject != chara.gameObject);
    }

    /// <summary>
    /// Returns the closest character that matches the relation, measured to its weak point, or null
    /// when nothing matches. With a single candidate only the relation is checked.
    /// </summary>
    public override Character GetNearestCharacterInsideSensorArea(Relationship.Type targetRelation)
    {
        List<Character> charas = GetCharactersInsideSensorArea();
        Character returnNearChara = null;
        if (charas.Count <= 0) { return null; }

        if (charas.Count == 1)
        {
            if (IsMatchedRerationShip(charas[0], targetRelation))
                returnNearChara = charas[0];
            return returnNearChara;
        }

        if (charas.Count > 1)
        {
            float nearest = Mathf.Infinity;
            foreach (Character chara in charas)
            {
                if (IsMatchedRerationShip(chara, targetRelation))
                {
                    // Squared distance gives the same ordering as true distance and avoids the
                    // square root.
                    float dist = (chara.GetWeakPointTransform().position - myTransform.position).sqrMagnitude;
                    if (dist < nearest)
                    {
                        returnNearChara = chara;
                        nearest = dist;
                    }
                }
            }
            return returnNearChara;
        }
        return returnNearChara;

    }

    #endregion TargetingSensor

    #region Targeting

    /// <summary>
    /// After the base handling, the sensor area is set up again.
    /// </summary>
    public override void LostTarget()
    {
        base.LostTarget();

        SetupSensorArea();
    }

    /// <summary>
    /// Zeroes NonTargetingTimer after the base reset.
    /// </summary>
    public override void ResetNonTargetingTimer()
    {
        base.ResetNonTargetingTimer();

        NonTargetingTimer = 0.0f;
    }

    #endregion Targeting
    /// <summary>
    /// Removes the counter effect, then leaves the counter. Outside an action state it goes idle. A
    /// looping action object is pushed to the next action, and a non-looping one goes idle.
    /// </summary>
    private void CounterAttack()
    {
        if (counterEffect != null)
        {
            Singleton<EffectManager>.I.Destroy(counterEffect, true);
            counterEffect = null;
        }

        CharacterStateAction tmpState = StateContext.CurrentState as CharacterStateAction;
        if (null == tmpState)
        {
            Idle();
            return;
        }
        // Assumes nowPlayingActionId is a valid index into the state's actions.
        ActionObjectTable aot = tmpState.actions[tmpState.nowPlayingActionId].aot;
        if (!aot.currentActionObj.isLoop)
        {
            Idle();
        }
        else
        {
            tmpState.ForcePlayNextAction();
        }
    }

    #region Action

    /// <summary>
    /// Installs a step-in state facing dir.
    /// </summary>
    public override void StepIn(Vector3 dir)
    {
        PlayerStateStepIn newState = new PlayerStateStepIn(this);
        newState.Forward = dir;
        StateContext.SetState(newState);
    }

    #endregion Action

    #region ActionSkill

    /// <summary>
    /// Checked in order: dead, a skill already playing, any of seven disabling statuses, then SP.
    /// </summary>
    public bool IsEnablePlaySkill(int actionskillId)
    {
        if (IsDead())
        {
            return false;
        }

        if (IsSkillPlaying)
        {
            return false;
        }

        if (GetStatus(Refer.Status.SkillBan) != null ||
            GetStatus(Refer.Status.Stun) != null ||
            GetStatus(Refer.Status.Freeze) != null ||
            GetStatus(Refer.Status.DevilFreeze) != null ||
            GetStatus(Refer.Status.Shock) != null ||
            GetStatus(Refer.Status.Sleep) != null ||
            GetStatus(Refer.Status.Stickiness) != null)
        {
            return false;
        }

        if (!HasSkillSp(actionskillId))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Drops any carried object and refuses while a skill is playing. It then spends SP, builds a
    /// damage bonus from charge level and buffs, plays the matching sound, and starts the skill
    /// state.
    /// </summary>
    public bool PlaySkill(int actionSkillId, CharacterStateAction.SKILL_TYPE skillType = CharacterStateAction.SKILL_TYPE.NONE)
    {
        if (isCarrying())
        {
            RemoveCarrying();
        }

        if (IsSkillPlaying)
        {
            return false;
        }

        // The cost already includes the reductions and surcharges from GetNeedSPforActionSkill.
        int usedSp = GetNeedSPforActionSkill(actionSkillId);

        // The SP before spending is kept so that Skill can pass it into the new state.
        spBeforeSkill = Sp;
        Sp -= usedSp;

        //------同期------
        if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop)
        {
            // The SP change is sent as a negative delta, and only the original character
            // broadcasts it, so each spend goes out once.
            Coop_Model_Sp param = new Coop_Model_Sp(-usedSp);
            param.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);

            // 送信・・・は、自分のキャラだけ
            if (IsOriginal)
                Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_Sp>(param);
        }
        //-----------------

        float actionUpRate = 0.0f;
        float actionUpRateToTheEnd = 0.0f;

        // チャージショットのチャージ段階によるダメージ上昇値を算出する。
        float chargeShotAtkUpRate = 0;
        if (EquipWeapon != null)
        {
            // The weapon type enum minus one is the table index. For example, type 3 reads entry
            // 2.
            int weaponType = (int)EquipWeapon.type - 1;
            if (Singleton<GlobalDataManager>.I.m_Player.info.chargeShotAtkBoost.Count > weaponType)
            {
                // chargeMode -1 means no charge level. Passive ChargeUpInfo entries add up for
                // every level at or below the current one. For example, boost 0.3 at level 2 plus
                // two entries at levels 0 and 1 of 0.05 each gives 0.4.
                if (chargeMode != -1 && Singleton<GlobalDataManager>.I.m_Player.info.chargeShotAtkBoost[weaponType].boost.Count > chargeMode)
                {
                    chargeShotAtkUpRate = Singleton<GlobalDataManager>.I.m_Player.info.chargeShotAtkBoost[weaponType].boost[chargeMode];
                    if (chargeUpInfoArray != null)
                    {
                        foreach (PassiveSkill.ChargeUpInfo chargeInfo in chargeUpInfoArray)
                        {
                            if (chargeInfo.chargeMode <= chargeMode)
                            {
                                chargeShotAtkUpRate += chargeInfo.damageUpRate;
                            }
                        }
                    }
                }
            }
        }

        CharacterStatusSkillAtkUpTimes skillAtkUpTimes = GetStatus(Refer.Status.SkillAtkUpTimes) as CharacterStatusSkillAtkUpTimes;
        if (skillAtkUpTimes != null)
        {
            skillAtkUpTimes.OnActionSkillStart();
        }

        bool isUsedRenzoku = false;
        float mentalConcentrationRate = 0;
        CharacterStatusMentalConcentration mentalConcentration = GetStatus(Refer.Status.MentalConcentration) as CharacterStatusMentalConcentration;
        // Mental concentration, mental upsage and the shield level buff each add their rate, reset
        // chargeMode to 0 for the sound choice, and mark the skill as a consecutive use.
        if (mentalConcentration != null)
        {
            mentalConcentrationRate = mentalConcentration.GetActionSkillUpRate();
            chargeMode = 0;
            isUsedRenzoku = true;
            mentalConcentration.OnActionSkillStart();
        }

        float mentalUpsageRate = 0;
        CharacterStatusMentalUpsage mentalUpsage = GetStatus(Refer.Status.MentalUpsage) as CharacterStatusMentalUpsage;
        if (mentalUpsage != null)
        {
            mentalUpsageRate += mentalUpsage.GetMentalUpsageActionSkillUpRate();
            chargeMode = 0;
            isUsedRenzoku = true;
            mentalUpsage.OnActionSkillStart();
        }

        float shieldLevelBuffRate = 0;
        CharacterStatusShieldLevelBuff shieldLevelBuff = GetStatus(Refer.Status.ShieldLevelBuff) as CharacterStatusShieldLevelBuff;
        if (shieldLevelBuff != null)
        {
            shieldLevelBuffRate += shieldLevelBuff.GetActionSkillUpRatio();
            if (hasShieldLevelBuffBoost)
            {
                shieldLevelBuffRate += shieldLevelBuffBoostParam.actionSkillUpRatio;
            }
            chargeMode = 0;
            isUsedRenzoku = true;
            shieldLevelBuff.OnActionSkillStart();
        }

        // actionUpRate stays 0. All bonuses go into the rate that lasts to the end of the skill.
        actionUpRateToTheEnd += chargeShotAtkUpRate + mentalConcentrationRate + mentalUpsageRate + shieldLevelBuffRate;

        if (ActionSkillTable.Datas[actionSkillId].IsActionSkill())
        {
            // An uncharged skill (-1) always plays the camera sound. Charge levels 0, 1 and 2 or
            // higher play their own sound only when some bonus is positive.
            switch (chargeMode)
            {
                case -1:
                    Singleton<SoundManager>.I.Play(SoundManager.SE.skill_cam);
                    break;
                case 0:
                    if (actionUpRateToTheEnd > 0)
                    {
                        Singleton<SoundManager>.I.Play(SoundManager.SE.skill_ch_mo1);
                    }
                    break;
                case 1:
                    if (actionUpRateToTheEnd > 0)
                    {
                        Singleton<SoundManager>.I.Play(SoundManager.SE.skill_ch_mo2);
                    }
                    break;
                default:
                    if (actionUpRateToTheEnd > 0)
                    {
                        Singleton<SoundManager>.I.Play(SoundManager.SE.skill_ch_mo3);
                    }
                    break;
            }

            PlayEffect(EffectManager.Effect.SkillCam, name, Vector3.zero);
        }

        // actionUpRateTmp is added after the sound choice, so it never decides which sound plays.
        actionUpRateToTheEnd += actionUpRateTmp;

        // After a consecutive-use buff, chargeMode becomes 2. Skill then copies 2 into the new
        // state, and GetSensorRadius uses the level-2 boosts during that skill.
        if (isUsedRenzoku)
        {
            chargeMode = 2;
        }

        CharacterStateAction tmp = Skill(actionSkillId, skillType, actionUpRate, actionUpRateToTheEnd);
        IsSkillPlaying = true;
        return (null == tmp) ? false : true;
    }

    /// <summary>
    /// Returns null without any state change when the id is invalid. Otherwise it builds and
    /// installs a PlayerStateAction that holds the bonuses, the current chargeMode and the SP
    /// recorded before the skill.
    /// </summary>
    public CharacterStateAction Skill(int skillId, CharacterStateAction.SKILL_TYPE skillType, float upRate = 0.0f,
        float upRateToTheEnd = 0.0f, bool isNoDamage = false)
    {
        if (!IsValidSkill(skillId))
        {
            return null;
        }

        PlayerStateAction newState = new PlayerStateAction(this);
        newState.Setup(skillId);
        newState.SkillType = skillType;
        newState.ActionUpRate = upRate;
        newState.ActionUpRateToTheEnd = upRateToTheEnd;
        newState.IsNoDamage = isNoDamage;
        newState.ActionChargeMode = chargeMode;
        newState.SpBeforeSkill = spBeforeSkill;
        newState.FunnelAttackEnable = true;
        StateContext.SetState(newState);

        // Bow and rod keep IsFirstAttack. Every other weapon type clears it.
        switch (EquipWeapon.type)
        {
            case Refer.WeaponType.Bow:
            case Refer.WeaponType.Rod:
                break;
            default:
                // 通常でアクションへと遷移すると先頭判定部分に誘導されたままとなるため、初期化を行う。
                IsFirstAttack = false;
                break;
        }
        return newState;
    }

    /// <summary>
    /// The base-signature entry point drops any carried object and starts the skill with type NONE
    /// and no bonuses.
    /// </summary>
    public override CharacterStateAction Skill(int skillId)
    {
        if (isCarrying())
        {
            RemoveCarrying();
        }

        return Skill(skillId, CharacterStateAction.SKILL_TYPE.NONE);
    }

    #endregion ActionSkill

    #region StatusUpdate

    /// <summary>
    /// Stage enemy data overrides the radius directly and skips both the skill bonuses and the
    /// charge correction. Otherwise the base is 4, or the per-weapon table value, or 6 for bow and
    /// rod when the table is too short. This is then multiplied by the charge correction.
    /// </summary>
    public override float GetSensorRadius()
    {
        //ステ上書きならそれを返す
        if (stageEnemyData != null)
        {
            return stageEnemyData.param.range;
        }

        float ret = 4.0f;
        float correction = 1.0f;
        if (EquipWeapon != null)
        {
            int weaponType = (int)EquipWeapon.type - 1;

            if (Singleton<GlobalDataManager>.I.m_Player.info.sensorRadius.Count > weaponType)
            {
                ret = Singleton<GlobalDataManager>.I.m_Player.info.sensorRadius[weaponType];
            }
            else
            {
                switch (EquipWeapon.type)
                {
                    case Refer.WeaponType.Bow:
                    case Refer.WeaponType.Rod:
                        {
                            ret = 6.0f;
                        }
                        break;
                    default:
                        {
                        }
                        break;
                }
            }

            // During a player action, the charge level stored in that action state is used.
            // Otherwise the live chargeMode is used.
            int currentChargeMode = -1;
            bool isActionSkill = false;
            if (StateContext.CurrentState != null
                && StateContext.CurrentState is PlayerStateAction)
            {
                PlayerStateAction playerAction = StateContext.CurrentState as PlayerStateAction;
                currentChargeMode = playerAction.ActionChargeMode;
                isActionSkill = IsActionSkill(playerAction.SkillId);
            }
            else
            {
                currentChargeMode = chargeMode;
            }

            // Action skills use the action-range boosts and the actionSencerUpRate bonuses.
            // Everything else uses the shot-range boosts, summed over levels in the same way as in
            // PlaySkill.
            if (isActionSkill)
            {
                if (Singleton<GlobalDataManager>.I.m_Player.info.chargeActionRangeBoost.Count > weaponType)
                {
                    if (currentChargeMode != -1 && Singleton<GlobalDataManager>.I.m_Player.info.chargeActionRangeBoost[weaponType].boost.Count > currentChargeMode)
                    {
                        correction = Singleton<GlobalDataManager>.I.m_Player.info.chargeActionRangeBoost[weaponType].boost[currentChargeMode];
                        if (chargeUpInfoArray != null)
                        {
                            foreach (PassiveSkill.ChargeUpInfo chargeInfo in chargeUpInfoArray)
                            {
                                if (chargeInfo.chargeMode <= currentChargeMode)
                                {
                                    correction += chargeInfo.actionSencerUpRate;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                if (Singleton<GlobalDataManager>.I.m_Player.info.chargeShotRangeBoost.Count > weaponType)
                {
                    if (currentChargeMode != -1 && Singleton<GlobalDataManager>.I.m_Player.info.chargeShotRangeBoost[weaponType].boost.Count > currentChargeMode)
                    {
                        correction = Singleton<GlobalDataManager>.I.m_Player.info.chargeShotRangeBoost[weaponType].boost[currentChargeMode];
                        if (chargeUpInfoArray != null)
                        {
                            foreach (PassiveSkill.ChargeUpInfo chargeInfo in chargeUpInfoArray)
                            {
                                if (chargeInfo.chargeMode <= currentChargeMode)
                                {
                                    correction += chargeInfo.sencerUpRate;
                                }
                            }
                        }
                    }
                }
            }
        }

        return GetSensorRadiusSkilled(ret) * correction;
    }
    /// <summary>
    /// For example, a radius of 5 with sensorUpRate 0.2, sensorUpValue 1 and an action bonus of 0
    /// gives 1.2 * 5 + 1 = 7.
    /// </summary>
    private float GetSensorRadiusSkilled(float radius)
    {
        return (((1.0f + sensorUpRate) * radius) + sensorUpValue + sensorUpValueForAction);
    }

    /// <summary>
    /// Shield multiplier. For example, shieldUpRate 0.25 gives 1.25.
    /// </summary>
    private float GetShieldUpRate()
    {
        return (1.0f + shieldUpRate);
    }

    /// <summary>
    /// Takes a share of oldPlayer's SP, capped by the room left in this player's SP. For example, a
    /// donor with SP 200 and rate 0.25 offers 50, but MaxSp 300 minus current SP 280 leaves room
    /// for only 20. Nothing happens when the amount is 0 or less.
    /// </summary>
    private void SpDistribute(Player oldPlayer)
    {
        int spHealValue = (int)((int)oldPlayer.Sp * oldPlayer.spDistributeRate);
        int healableValue = (int)MaxSp - (int)Sp;

        // 回復量が、回復可能量を上回っている場合
        if (healableValue < spHealValue)
            spHealValue = healableValue;

        if (spHealValue > 0)
        {
            SpHealData healData = new SpHealData(spHealValue, true, Refer.AttackTarget.Myself, this);
            SpDamageData damageData = new SpDamageData(spHealValue, true, Refer.AttackTarget.Myself);

            SpHeal(healData, false);
            // The same amount, with the donor's slot number, goes to the other SpDistribute
            // overload after this player's own SP heal.
            SpDistribute(damageData, oldPlayer.PlayerSlotNo);

            CreateSpDistributeEffect();
        }
    }
    /// <summary>
    /// Destroys any previous receive effect before creating a new one, so the effects do not stack.
    /// </summary>
    private void CreateSpDistributeEffect()
    {
        if (spReceiveEf != null) { Singleton<EffectManager>.I.Destroy(spReceiveEf); }

        spReceiveEf = Singleton<EffectManager>.I.Create(EffectManager.Effect.SpReceive, this.myTransform);
        if (spReceiveEf != null) { spReceiveEf.Parent = myTransform; }

    }

    #endregion StatusUpdate

    #region HpSp

    /// <summary>
    /// The leader heal bonus is added before the base heal. For example, 100 with rate 0.2 becomes
    /// 100 + Ftoi(20). The HP gauge is refreshed afterwards.
    /// </summary>
    protected override void EvaluateHeal(int healValue, bool isDrawFont)
    {
        // リーダースキルによる回復度UPを含めた回復値を求める。
        healValue += Util.Ftoi(healValue * Singleton<InGameManager>.I.InGameLeaderSkill.GetHealUpRate(EquipWeapon.type, unit.Card.TribeTypes));

        base.EvaluateHeal(healValue, isDrawFont);

        //回復時にスロットのHPゲージ増加
        SetHpInfo();
    }

    /// <summary>
    /// Dead players gain nothing. The leader bonus is added, then SP is kept within 0 to MaxSp. The
    /// text shows the boosted amount, not the gain after clamping. For example, SP 90 of 100 healed
    /// by 20 ends at 100 but shows 20.
    /// </summary>
    protected override void EvaluateSpHeal(int spHealValue, bool isDrawFont)
    {
        if (IsDead())
        {
            return;
        }

        // リーダースキルによるSP回復度UPを含めた回復値を求める。
        float normalLeaderStatusRate = Singleton<InGameManager>.I.InGameLeaderSkill.GetSpHealUpRate(EquipWeapon.type);
        spHealValue += Util.Ftoi(spHealValue * normalLeaderStatusRate);

        int sp = Mathf.Min((int)MaxSp, (int)Sp + spHealValue);
        Sp = Mathf.Max(0, sp);

        if (isDrawFont)
            DrawSpHealText(spHealValue);
    }

    /// <summary>
    /// Dead players take nothing. SP is floored at 0, with a flash, damage effect, sound, camera
    /// shake for the user, and the same icon logic as OnDamageReaction. Here slot 4 also needs
    /// IsHelper.
    /// </summary>
    protected override void EvaluateSpDamage(int spDamageValue, bool isDrawFont, Vector3 attackerPosition)
    {
        if (IsDead())
        {
            return;
        }

        SetHitFlash();

        Sp = Mathf.Max(0, (int)Sp - spDamageValue);

        if (isDrawFont)
            DrawSpDamageText(spDamageValue, attackerPosition);

        Singleton<EffectManager>.I.Create(EffectManager.Effect.Damage, myTransform);

        Singleton<SoundManager>.I.Play(SoundManager.SE.damage);

        if (controller != null && controller.IsUser())
        {
            Singleton<StageManager>.I.mainCamera.Shake(Vector3.up * 0.2f, 0.3f);
        }

        //PlayerSlotNo == 4の場合 = ヘルパーの場合
        if (PlayerSlotNo < 0) return;
        bool fromHelper = (!Singleton<CoopManager>.I.IsCoop2p && PlayerSlotNo == 4 && IsHelper);
        bool fromBuddy = (Singleton<CoopManager>.I.IsCoop2p && PlayerSlotNo == Singleton<CoopManager>.I.buddyPlayerSlotNo);
        if (fromHelper || fromBuddy)
        {
            Singleton<InGameManager>.I.InGameUI.ShakeHelperIcon();
        }
        else if (Singleton<CharacterManager>.I.myChara == this)
        {
            Singleton<InGameManager>.I.InGameUI.ShakeMyCharaIcon();
        }
        else
        {
            Singleton<InGameManager>.I.InGameUI.ShakeCharaIcon(PlayerSlotNo);
        }
    }

    /// <summary>
    /// Lowers SP, floored at 0, with only the optional text. There is no flash, sound or shake,
    /// unlike SP damage.
    /// </summary>
    protected override void EvaluateSpDistribute(int spDamageValue, bool isDrawFont)
    {
        if (IsDead())
        {
            return;
        }

        Sp = Mathf.Max(0, (int)Sp - spDamageValue);

        if (isDrawFont)
            DrawSpDistributeText(spDamageValue);
    }

    /// <summary>
    /// When this object is inactive, the text appears at the player's UI panel. In 2-player coop
    /// the slot is first mapped to its UI slot, and an out-of-range slot falls back to the base
    /// position.
    /// </summary>
    protected override Vector3 GetHealFontPosition()
    {
        if (!this.gameObject.activeInHierarchy)
        {
            int slotNo = PlayerSlotNo;
            if (Singleton<CoopManager>.I.IsCoop2p)
            {
                slotNo = Singleton<InGameManager>.I.InGameUI.GetUISlotNo(slotNo);
            }
            if (slotNo >= 0 && slotNo < Singleton<InGameManager>.I.InGameUI.playerInfos.Length)
            {
                UI_InGamePlayer playerInfo = Singleton<InGameManager>.I.InGameUI.playerInfos[slotNo];
                if (playerInfo != null)
                {
                    return playerInfo.transform.position;
                }
            }
        }
        return base.GetHealFontPosition();
    }

    #endregion HpSp

    #region Voice

    /// <summary>
    /// Uses the equipped unit card's id.
    /// </summary>
    public override void PlayVoice(SoundManager.VoiceType type)
    {
        PlayVoice(unit.Card.cardId, type);
    }

    /// <summary>
    /// Does nothing when no SoundManager instance is valid.
    /// </summary>
    public override void PlayVoice(int cardId, SoundManager.VoiceType type)
    {
        if (!Singleton<SoundManager>.IsValid())
        {
            return;
        }
        Singleton<SoundManager>.I.PlayVoice(cardId, type);
    }

    #endregion Voice

    #region UI

    public void SetHpInfo()
    {
        SetHpSlider();
    }

    #endregion UI

    /// <summary>
    /// Checks slots 0 to 3 and returns true at the first assigned skill whose SP cost is covered.
    /// Status bans are not considered here.
    /// </summary>
    public bool CanUseSkill()
    {
        for (int i = 0; i < 4; ++i)
        {
            int actionSkillId = GetSlotActionSkillId(i);
            if (actionSkillId >= 0 && HasSkillSp(actionSkillId))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Slots 0 and 1 are the card's skills, and slots 2 and 3 are the weapon skills. Slots above 3
    /// give -1. A negative slot takes the slotNo &lt; 2 branch and returns asId2.
    /// </summary>
    public int GetSlotActionSkillId(int slotNo)
    {
        int actionSkillId = -1;
        if (slotNo < 2)
        {
            actionSkillId = (int)((slotNo == 0) ? unit.Card.asId1 : unit.Card.asId2);
        }
        else if (slotNo == 2)
        {
            actionSkillId = weaponActionSkill1;
        }
        else if (slotNo == 3)
        {
            actionSkillId = weaponActionSkill2;
        }
        return actionSkillId;
    }

    /// <summary>
    /// Mirrors GetSlotActionSkillId: slots up to 1, negatives included, are character skills, slots
    /// 2 and 3 are weapon skills, and higher slots are NONE.
    /// </summary>
    public CharacterStateAction.SKILL_TYPE GetSkillType(int slotNo)
    {
        if (slotNo <= 1)
        {
            return CharacterStateAction.SKILL_TYPE.CHARA_ACTION_SKIL;
        }
        else if (slotNo <= 3)
        {
            return CharacterStateAction.SKILL_TYPE.WEAPON_ACTION_SKILL;
        }
        return CharacterStateAction.SKILL_TYPE.NONE;
    }

    /// <summary>
    /// SP equal to the cost is enough.
    /// </summary>
    public bool HasSkillSp(int actionSkillId)
    {
        int needSp = GetNeedSPforActionSkill(actionSkillId);
        if (Sp < needSp)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Scales the table cost by reductions and surcharges, with a floor of 0.1. For example,
    /// reduction 0.3, condition 0.1 and next-skill discount 0.05 give 0.75, so a 40 SP skill costs
    /// Ftoi(30). An unknown id costs 0.
    /// </summary>
    public int GetNeedSPforActionSkill(int actionSkillId)
    {
        if (ActionSkillTable.Datas.ContainsKey(actionSkillId))
        {
            float ratio = 1.0f - SpCostReductionRate + spConditionRate + spLeaderSkillRate - nextSkillSpDownRate;
            if (ratio < 0.1f) ratio = 0.1f;//1割以下にはさせない

            float floatNeedSp = ActionSkillTable.Datas[actionSkillId].sp * ratio;

            return Util.Ftoi(floatNeedSp);
        }
        return 0;
    }

    #region Damage

    /// <summary>
    /// Installs a blast state carrying velocity and returns it to the caller.
    /// </summary>
    public override CharacterState DamageBlast(Vector3 velocity)
    {
        PlayerStateDamageBlast newState = new PlayerStateDamageBlast(this);
        newState.Velocity = velocity;
        StateContext.SetState(newState);
        return (newState);
    }

    public override CharacterState DamageUpper()
    {
        PlayerStateDamageUpper newState = new PlayerStateDamageUpper(this);
        StateContext.SetState(newState);
        return (newState);
    }
    #endregion Damage

    #region Die

    /// <summary>
    /// The death motion is chosen by weapon type and job style, and the current animation name is
    /// updated by reference.
    /// </summary>
    public override void PlayMotionDie()
    {
        base.PlayMotionDie();

        Motion.CrossFadeDie(animation, EquipWeapon.type, jobStyleScene, ref currentAnimationName);
    }

    /// <summary>
    /// Puppets never go through the death update.
    /// </summary>
    protected override bool UpdateDie(DamageData damage)
    {
        if (IsPuppet)
        {
            return false;
        }

        return base.UpdateDie(damage);
    }

    /// <summary>
    /// In scenario mode death is ignored entirely: neither the base death nor CommonDeath runs.
    /// </summary>
    public override void Death(int skillId, StageObject attacker)
    {
        if (Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.IsScenario)
        {
            return;
        }

        base.Death(skillId, attacker);
        CommonDeath();
    }

    public override void Death()
    {
        if (Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.IsScenario)
        {
            return;
        }

        base.Death();
        CommonDeath();
    }

    /// <summary>
    /// Shared by both Death overloads. It drops any carried object, locks player switching on the
    /// UI slot, closes coop dialogs for the user's own non-puppet character, and clears on-kill
    /// buff stacks.
    /// </summary>
    void CommonDeath()
    {
        if (isCarrying())
        {
            RemoveCarrying();
        }

        //PlayerSlotが範囲内・・・
        if (PlayerSlotNo != -1 && Singleton<InGameManager>.IsValid())
        {
            //ヘルパーでないか、ヘルパーであってもCoopの場合
            if (PlayerSlotNo != 4 || Singleton<CoopManager>.I.IsCoop2p || !IsHelper)
            {
                int index = Singleton<InGameManager>.I.InGameUI.GetUISlotNo(PlayerSlotNo);
                if (index >= 0)
                {
                    Singleton<InGameManager>.I.InGameUI.playerInfos[index].IsPlayerChangeable = false;
                }
            }
        }

        if (Singleton<CoopManager>.I.IsCoop)
        {
            // 自分のキャラで・・・
            if (Singleton<CoopManager>.I.IsMyChara(PlayerSlotNo))
            {
                // パペットでなかったら・・・
                if (IsEnemyPuppet == false)
                {
                    // ダイアログを閉じる
                    Singleton<CoopManager>.I.CloseCoopDialogs();
                }
            }
        }

        if (IsGainBuffValid())
        {
            OnKillBuff.ClearStack();
        }
    }

    #endregion Die

    /// <summary>
    /// Enemy puppets have five times the base maximum HP, so 2000 reads as 10000. The setter stores
    /// the unscaled value.
    /// </summary>
    public override int MaxHp
    {
        get
        {
            int depalaHp = base.MaxHp;
            if (IsEnemyPuppet)
            {
                depalaHp *= 5;
            }
            return depalaHp;
        }
        set { base.MaxHp = value; }
    }
    /// <summary>
    /// Replaces any previous puppet effect with a new one on statusTransform, with zero offset,
    /// unit scale and no rotation following. Nothing happens when EffectManager is not valid.
    /// </summary>
    public void PrePuppet()
    {
        if (Singleton<EffectManager>.IsValid())
        {
            if (null != puppetEffectCtrl)
            {
                Singleton<EffectManager>.I.Destroy(puppetEffectCtrl);
                puppetEffectCtrl = null;
            }

            puppetEffectCtrl = Singleton<EffectManager>.I.Create(
                EffectManager.Effect.PrePuppet, statusTransform);
            if (null != puppetEffectCtrl)
            {
                puppetEffectCtrl.Parent = statusTransform;
                puppetEffectCtrl.LocalPosition = Vector3.zero;
                puppetEffectCtrl.LocalScale = Vector3.one;
                puppetEffectCtrl.isDependRotation = false;
            }
        }
    }
}
