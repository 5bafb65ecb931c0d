/*
 * Holds the values one hit feeds into the damage calculation: the attacker, the skill, knockback
 * and stagger gains, one buildup gain and one force-hit flag per ailment, and the attack and
 * enchant ids behind them. The hit-data Setup derives these from an AttackTable.HitData, the
 * attacker's equipped weapon and any ailment-grant enchant on the attacker. The long Setup instead
 * overwrites each value directly from its arguments. Attacker and SkillId are read during
 * derivation, so they must be assigned through their setters before the hit-data Setup runs.
 * IsGainStatus and IsAttackEnchant summarise the result for callers.
 */
using UnityEngine;
using System;

/// <summary>
/// ダメージ計算式で計算されるようのステータス
/// </summary>
public class StatusData
{
    /// <summary>
    /// Starts as an empty hit: all assigned gains are zero, there is no attacker, every force flag
    /// is off, and the four id fields hold -1, which IsAttackEnchant treats as no enchant.
    /// </summary>
    public StatusData()
    {
        KnockBackGain = 0;
        FaintGain = 0;
        AttackerPosition = Vector3.zero;
        Attacker = null;
        SkillId = 0;
        ActionUpRate = 0f;
        FlameGain = 0;
        SlowGain = 0;
        ShockGain = 0;
        PoisonGain = 0;
        DarkGain = 0;
        FreezeGain = 0;
        SleepGain = 0;
        ConfusionGain = 0;
        ChocolateGain = 0;
        // -1 marks an id as unset. SetupStatusEffects puts the enchant ids back to -1 on every
        // hit-data Setup, and AttackId and HitId are then replaced from the hit data.
        AttackId = -1;
        HitId = -1;
        EnchantAttackId = -1;
        EnchantHitId = -1;
        IsFlameForceHit = false;
        IsSlowForceHit = false;
        IsShockForceHit = false;
        IsPoisonForceHit = false;
        IsDarkForceHit = false;
        IsFreezeForceHit = false;
        IsDevilFreezeForceHit = false;
        IsSpPoisonForceHit = false;
        IsSleepForceHit = false;
        IsConfusionForceHit = false;
        IsChocolateForceHit = false;
        // Status knockback starts on, while damage is not ignored and ailments are not blocked.
        // Neither step of the hit-data Setup touches these three flags, so only their setters and
        // the long Setup change them.
        IsStatusKnockBack = true;
        IsIgnoreDamage = false;
        IsBadStatusBlock = false;
    }

    /// <summary>
    /// ノックバック増加量
    /// </summary>
    /// <value>The knock back gain.</value>
    public int KnockBackGain { get; private set; }

    /// <summary>
    /// よろめき増加量
    /// </summary>
    /// <value>The faint gain.</value>
    public int FaintGain { get; set; }

    /// <summary>
    /// 攻撃者位置
    /// </summary>
    /// <value>The attacker position.</value>
    public Vector3 AttackerPosition { get; set; }

    /// <summary>
    /// 攻撃者
    /// </summary>
    /// <value>The attacker.</value>
    public StageObject Attacker { get; set; }

    /// <summary>
    /// スキルID
    /// </summary>
    /// <value>The skill identifier.</value>
    public int SkillId { get; set; }

    /// <summary>
    /// スキルにより変わるステータス返し
    /// </summary>
    /// <value>The action up rate.</value>
    public float ActionUpRate { get; set; }

    /// <summary>
    /// 炎状態増加量
    /// </summary>
    /// <value>The flame gain.</value>
    public int FlameGain { get; private set; }
    /// <summary>
    /// 炎状態強制ヒットフラグ
    /// </summary>
    public bool IsFlameForceHit { get; private set; }
    /// <summary>
    /// 鈍足状態増加量
    /// </summary>
    /// <value>The slow gain.</value>
    public int SlowGain { get; private set; }
    /// <summary>
    /// 鈍足状態強制ヒットフラグ
    /// </summary>
    public bool IsSlowForceHit { get; private set; }
    /// <summary>
    /// 気絶状態増加量
    /// </summary>
    /// <value>The shock gain.</value>
    public int ShockGain { get; private set; }
    /// <summary>
    /// 気絶状態強制ヒットフラグ
    /// </summary>
    public bool IsShockForceHit { get; private set; }
    /// <summary>
    /// 毒状態増加量
    /// </summary>
    /// <value>The poison gain.</value>
    public int PoisonGain { get; private set; }
    /// <summary>
    /// 毒状態強制ヒットフラグ
    /// </summary>
    public bool IsPoisonForceHit { get; private set; }
    /// <summary>
    /// 闇状態増加量
    /// </summary>
    /// <value>The dark gain.</value>
    public int DarkGain { get; private set; }
    /// <summary>
    /// 暗闇状態強制ヒットフラグ
    /// </summary>
    public bool IsDarkForceHit { get; private set; }
    /// <summary>
    /// 氷結状態増加量
    /// </summary>
    /// <value>The freeze gain.</value>
    public int FreezeGain { get; private set; }
    /// <summary>
    /// 氷結状態強制ヒットフラグ
    /// </summary>
    public bool IsFreezeForceHit { get; private set; }
    /// <summary>
    /// 魔氷状態増加量
    /// </summary>
    /// <value>The devil freeze gain.</value>
    public int DevilFreezeGain { get; private set; }
    /// <summary>
    /// 魔氷状態
    /// </summary>
    public bool IsDevilFreezeForceHit { get; private set; }
    /// <summary>
    /// 原罪状態増加量
    /// </summary>
    /// <value>The sp poison gain.</value>
    public int SpPoisonGain { get; private set; }
    /// <summary>
    /// 原罪状態強制ヒットフラグ
    /// </summary>
    public bool IsSpPoisonForceHit { get; private set; }
    /// <summary>
    /// 眠り状態増加量
    /// </summary>
    /// <value>The sleep gain.</value>
    public int SleepGain { get; private set; }
    /// <summary>
    /// 眠り状態強制ヒットフラグ
    /// </summary>
    public bool IsSleepForceHit { get; private set; }
    /// <summary>
    /// 混乱状態増加量
    /// </summary>
    /// <value>The confusion gain.</value>
    public int ConfusionGain { get; private set; }
    /// <summary>
    /// 混乱状態強制ヒットフラグ
    /// </summary>
    public bool IsConfusionForceHit { get; private set; }
    /// <summary>
    /// チョコレートコーティング状態増加量
    /// </summary>
    /// <value>The chocolate gain.</value>
    public int ChocolateGain { get; private set; }
    /// <summary>
    /// チョコレートコーティング状態強制ヒットフラグ
    /// </summary>
    public bool IsChocolateForceHit { get; private set; }

    #region 状態異常付与情報
    /// <summary>
    /// アクションID
    /// </summary>
    /// <value>The action identifier.</value>
    public int AttackId { get; private set; }
    /// <summary>
    /// ヒットID
    /// </summary>
    /// <value>The hit identifier.</value>
    public int HitId { get; private set; }
    /// <summary>
    /// エンチャントされたアクションID
    /// </summary>
    /// <value>The enchant attack id.</value>
    public int EnchantAttackId { get; private set; }
    /// <summary>
    /// エンチャントされたヒットID
    /// </summary>
    /// <value>The enchant hit id.</value>
    public int EnchantHitId { get; private set; }
    #endregion

    /// <summary>
    /// HPの増減があるかどうか(攻撃を食らったとき、HPが減らないように)
    /// </summary>
    /// <value><c>true</c> if this instance is ignore damage; otherwise, <c>false</c>.</value>
    public bool IsIgnoreDamage { get; set; }

    /// <summary>
    /// 状態異常によりノックバックするかどうか
    /// </summary>
    public bool IsStatusKnockBack { get; set; }

    /// <summary>
    /// 状態異常を吸収するか
    /// </summary>
    public bool IsBadStatusBlock { get; set; }

    /// <summary>
    /// True when the eleven ailment gains together exceed zero. KnockBackGain and FaintGain are not
    /// counted, so a hit that carries only knockback or stagger returns false.
    /// </summary>
    public bool IsGainStatus()
    {
        // The test is on the total, not on each gain. With FlameGain 0, PoisonGain 15 and every
        // other gain 0, the sum is 15 and the result is true.
        if ((FlameGain + SlowGain + ShockGain + PoisonGain + DarkGain +
            FreezeGain + DevilFreezeGain + SpPoisonGain + SleepGain +
            ConfusionGain + ChocolateGain) > 0)
        {
            return true;

        }

        return false;
    }

    public bool IsAttackEnchant()
    {
        // Within a hit-data Setup, both enchant ids are written together only where an
        // ailment-grant enchant beats the gain already derived, so either id being -1 means no
        // enchant was applied.
        return (EnchantAttackId != -1) && (-1 != EnchantHitId);
    }

    /// <summary>
    /// Records which attack and hit produced this data and clears the enchant ids. This must run
    /// before SetupStatusGain, which reads AttackId and HitId and may then set the enchant ids;
    /// running this afterwards would wipe them back to -1.
    /// </summary>
    private void SetupStatusEffects(AttackTable.HitData hitData)
    {
        AttackId = hitData.attackId;
        HitId = hitData.orderId;
        EnchantAttackId = -1;
        EnchantHitId = -1;
    }

    /// <summary>
    /// ステータス増加量のsetup
    /// </summary>
    /// <param name="hitData">Hit data.</param>
    private void SetupStatusGain(AttackTable.HitData hitData)
    {
        // クリア
        KnockBackGain = 0;
        // Every gain is reset first, so the += steps below act as plain assignments for this hit
        // and nothing carries over from an earlier Setup on the same instance. The enchant ids are
        // not cleared here; SetupStatusEffects does that.
        FaintGain = 0;
        FlameGain = 0;
        SlowGain = 0;
        ShockGain = 0;
        PoisonGain = 0;
        DarkGain = 0;
        FreezeGain = 0;
        DevilFreezeGain = 0;
        SpPoisonGain = 0;
        SleepGain = 0;
        ConfusionGain = 0;
        ChocolateGain = 0;

        // Force flags are cleared with the gains; within this method, only the enchant comparison
        // below sets one back to true.
        IsFlameForceHit = false;
        IsSlowForceHit = false;
        IsShockForceHit = false;
        IsPoisonForceHit = false;
        IsDarkForceHit = false;
        IsFreezeForceHit = false;
        IsDevilFreezeForceHit = false;
        IsSpPoisonForceHit = false;
        IsSleepForceHit = false;
        IsConfusionForceHit = false;
        IsChocolateForceHit = false;

        // The attacker decides where the values come from. A Character with a weapon mixes hit,
        // weapon and enchant values. A Character without a weapon uses the hit scaled by 1.0. Any
        // other attacker, including a null Attacker, adds the hit's raw numbers.
        var actionDamage = Attacker as Character;
        if (null != actionDamage)
        {
            // Multiplier for ailment buildup. It stays 1.0 unless a weapon is equipped, in which
            // case the attacker's BadStatusAddUpRate is added, so a rate of 0.2 gives 1.2.
            float attackPower = 1.0f;
            if (actionDamage.EquipWeapon != null)
            {
                // The weapon's parameters add knockback and stagger on both weapon paths, and
                // supply the ailment on the non-skill path.
                var weaponParam = actionDamage.EquipWeapon.param;

                attackPower += actionDamage.BadStatusAddUpRate;

                // スキル攻撃で対応したアクションの場合
                if (actionDamage.IsActionSkill(SkillId))
                {
                    // 状態異常属性付与を行う
                    // ノックバック系は武器の値を加算
                    KnockBackGain += hitData.knockBack + weaponParam.knockBack;
                    // Knockback and stagger are the hit's value plus the weapon's, in both the
                    // skill and the non-skill branch. For example, a knockback of 3 from the hit
                    // and 2 from the weapon gives 5.
                    FaintGain += hitData.faint + weaponParam.faint;

                    // A skill action takes its ailment from the hit data only, scaled: statGain
                    // 100 with attackPower 1.2 gives 120. Neither the weapon's ailment nor the
                    // grant enchant is applied on this path.
                    int statusGain = Util.Ftoi(hitData.statGain * attackPower);
                    // Each case adds to exactly one gain. A stat that matches no case, such as
                    // None, adds nothing and leaves every ailment gain at zero.
                    switch (hitData.stat)
                    {
                        case (int)Refer.AbnormalState.Flame:
                            FlameGain += statusGain;
                            break;
                        case (int)Refer.AbnormalState.Slow:
                            SlowGain += statusGain;
                            break;
                        case (int)Refer.AbnormalState.Shock:
                            ShockGain += statusGain;
                            break;
                        case (int)Refer.AbnormalState.Poison:
                            PoisonGain += statusGain;
                            break;
                        case (int)Refer.AbnormalState.Dark:
                            DarkGain += statusGain;
                            break;
                        case (int)Refer.AbnormalState.Freeze:
                            FreezeGain += statusGain;
                            break;
                        case (int)Refer.AbnormalState.SpPoison:
                            SpPoisonGain += statusGain;
                            break;
                        case (int)Refer.AbnormalState.Sleep:
                            SleepGain += statusGain;
                            break;
                        case (int)Refer.AbnormalState.Confusion:
                            ConfusionGain += statusGain;
                            break;
                        case (int)Refer.AbnormalState.DevilFreeze:
                            DevilFreezeGain += statusGain;
                            break;
                        case (int)Refer.AbnormalState.ChocolateCovered:
                            ChocolateGain += statusGain;
                            break;
                    }
                }
                // 対象外の場合
                else
                {
                    // ノックバック系は武器の値を加算
                    KnockBackGain += hitData.knockBack + weaponParam.knockBack;
                    FaintGain += hitData.faint + weaponParam.faint;

                    // Only a Player can take the exception path. For any other Character the cast
                    // gives null, isException is false, and the weapon's ailment is used.
                    Player player = actionDamage as Player;
                    // 状態異常属性付与を行わない場合
                    bool isException = (null != player) && player.IsStandAttackStatus(AttackId, HitId);
                    // The hit's own ailment is used only when the player check passes and the hit
                    // carries a real ailment with a positive gain. In every other case the
                    // weapon's ailment is used instead, so a hit without an ailment still applies
                    // the weapon's.
                    if (isException && hitData.stat != (int)Refer.AbnormalState.None && 0 < hitData.statGain)
                    {
                        int statusGain = Util.Ftoi(hitData.statGain * attackPower);
                        switch (hitData.stat)
                        {
                            case (int)Refer.AbnormalState.Flame:
                                FlameGain += statusGain;
                                break;
                            case (int)Refer.AbnormalState.Slow:
                                SlowGain += statusGain;
                                break;
                            case (int)Refer.AbnormalState.Shock:
                                ShockGain += statusGain;
                                break;
                            case (int)Refer.AbnormalState.Poison:
                                PoisonGain += statusGain;
                                break;
                            case (int)Refer.AbnormalState.Dark:
                                DarkGain += statusGain;
                                break;
                            case (int)Refer.AbnormalState.Freeze:
                                FreezeGain += statusGain;
                                break;
                            case (int)Refer.AbnormalState.SpPoison:
                                SpPoisonGain += statusGain;
                                break;
                            case (int)Refer.AbnormalState.Sleep:
                                SleepGain += statusGain;
                                break;
                            case (int)Refer.AbnormalState.Confusion:
                                ConfusionGain += statusGain;
                                break;
                            case (int)Refer.AbnormalState.DevilFreeze:
                                DevilFreezeGain += statusGain;
                                break;
                            case (int)Refer.AbnormalState.ChocolateCovered:
                                ChocolateGain += statusGain;
                                break;
                        }
                    }
                    else
                    {
                        // The weapon's ailment is scaled the same way: statGain 40 with
                        // attackPower 1.2 gives 48 buildup.
                        int weaponStatGain = Util.Ftoi(weaponParam.statGain * attackPower);

                        // The weapon's stat picks which gain receives the value; a weapon whose
                        // stat matches no case adds no ailment.
                        switch (weaponParam.stat)
                        {
                            case (int)Refer.AbnormalState.Flame:
                                FlameGain += weaponStatGain;
                                break;
                            case (int)Refer.AbnormalState.Slow:
                                SlowGain += weaponStatGain;
                                break;
                            case (int)Refer.AbnormalState.Shock:
                                ShockGain += weaponStatGain;
                                break;
                            case (int)Refer.AbnormalState.Poison:
                                PoisonGain += weaponStatGain;
                                break;
                            case (int)Refer.AbnormalState.Dark:
                                DarkGain += weaponStatGain;
                                break;
                            case (int)Refer.AbnormalState.Freeze:
                                FreezeGain += weaponStatGain;
                                break;
                            case (int)Refer.AbnormalState.SpPoison:
                                SpPoisonGain += weaponStatGain;
                                break;
                            case (int)Refer.AbnormalState.Sleep:
                                SleepGain += weaponStatGain;
                                break;
                            case (int)Refer.AbnormalState.Confusion:
                                ConfusionGain += weaponStatGain;
                                break;
                            case (int)Refer.AbnormalState.DevilFreeze:
                                DevilFreezeGain += weaponStatGain;
                                break;
                            case (int)Refer.AbnormalState.ChocolateCovered:
                                ChocolateGain += weaponStatGain;
                                break;
                        }
                    }

                    // The grant enchant is checked only after the hit or weapon ailment has been
                    // added, so it compares against that gain and can only raise it.
                    var grantEnchant = actionDamage.GetStatus( Refer.Status.AbnormalAcumulationGrant ) as CharacterStatusAbnormalAcumulationEnchant;
                    if (null != grantEnchant)
                    {
                        // Scaled by the same attackPower as the weapon, so an enchant gain of 50
                        // with attackPower 1.2 gives 60.
                        int grantEnchantGain = Util.Ftoi(grantEnchant.GetStatusGain() * attackPower);

                        // 状態異常付与のエンチャントが有効な場合
                        switch (grantEnchant.GetStatusType())
                        {
                            case Refer.AbnormalState.Flame:
                                // The gain is replaced only when the enchant is strictly larger.
                                // An existing gain of 30 against an enchant of 60 becomes 60 and
                                // sets the force flag, while an equal 30 keeps the existing value
                                // with no flag. An enchant for an ailment the hit and weapon did
                                // not add compares against 0, so it applies alongside the weapon's
                                // ailment.
                                if (FlameGain < grantEnchantGain)
                                {
                                    IsFlameForceHit = true;
                                    // The enchant ids are written only when the enchant wins, so
                                    // after a hit-data Setup, IsAttackEnchant is true exactly when
                                    // some ailment gain came from the enchant.
                                    EnchantAttackId = grantEnchant.GetActionId();
                                    EnchantHitId = grantEnchant.GetHitId();
                                    // The enchant value replaces the gain rather than adding to
                                    // it, so 30 followed by 60 gives 60, not 90.
                                    FlameGain = grantEnchantGain;
                                }
                                break;
                            case Refer.AbnormalState.Slow:
                                if (SlowGain < grantEnchantGain)
                                {
                                    IsSlowForceHit = true;
                                    EnchantAttackId = grantEnchant.GetActionId();
                                    EnchantHitId = grantEnchant.GetHitId();
                                    SlowGain = grantEnchantGain;
                                }
                                break;
                            case Refer.AbnormalState.Shock:
                                if (ShockGain < grantEnchantGain)
                                {
                                    IsShockForceHit = true;
                                    EnchantAttackId = grantEnchant.GetActionId();
                                    EnchantHitId = grantEnchant.GetHitId();
                                    ShockGain = grantEnchantGain;
                                }
                                break;
                            case Refer.AbnormalState.Poison:
                                if (PoisonGain < grantEnchantGain)
                                {
                                    IsPoisonForceHit = true;
                                    EnchantAttackId = grantEnchant.GetActionId();
                                    EnchantHitId = grantEnchant.GetHitId();
                                    PoisonGain = grantEnchantGain;
                                }
                                break;
                            case Refer.AbnormalState.Dark:
                                if (DarkGain < grantEnchantGain)
                                {
                                    IsDarkForceHit = true;
                                    EnchantAttackId = grantEnchant.GetActionId();
                                    EnchantHitId = grantEnchant.GetHitId();
                                    DarkGain = grantEnchantGain;
                                }
                                break;
                            case Refer.AbnormalState.Freeze:
                                if (FreezeGain < grantEnchantGain)
                                {
                                    IsFreezeForceHit = true;
                                    EnchantAttackId = grantEnchant.GetActionId();
                                    EnchantHitId = grantEnchant.GetHitId();
                                    FreezeGain = grantEnchantGain;
                                }
                                break;
                            case Refer.AbnormalState.SpPoison:
                                if (SpPoisonGain < grantEnchantGain)
                                {
                                    IsSpPoisonForceHit = true;
                                    EnchantAttackId = grantEnchant.GetActionId();
                                    EnchantHitId = grantEnchant.GetHitId();
                                    SpPoisonGain = grantEnchantGain;
                                }
                                break;
                            case Refer.AbnormalState.Sleep:
                                if (SleepGain < grantEnchantGain)
                                {
                                    IsSleepForceHit = true;
                                    EnchantAttackId = grantEnchant.GetActionId();
                                    EnchantHitId = grantEnchant.GetHitId();
                                    SleepGain = grantEnchantGain;
                                }
                                break;
                            case Refer.AbnormalState.Confusion:
                                if (ConfusionGain < grantEnchantGain)
                                {
                                    IsConfusionForceHit = true;
                                    EnchantAttackId = grantEnchant.GetActionId();
                                    EnchantHitId = grantEnchant.GetHitId();
                                    ConfusionGain = grantEnchantGain;
                                }
                                break;
                            case Refer.AbnormalState.DevilFreeze:
                                if (DevilFreezeGain < grantEnchantGain)
                                {
                                    IsDevilFreezeForceHit = true;
                                    EnchantAttackId = grantEnchant.GetActionId();
                                    EnchantHitId = grantEnchant.GetHitId();
                                    DevilFreezeGain = grantEnchantGain;
                                }
                                break;
                            case Refer.AbnormalState.ChocolateCovered:
                                if (ChocolateGain < grantEnchantGain)
                                {
                                    IsChocolateForceHit = true;
                                    EnchantAttackId = grantEnchant.GetActionId();
                                    EnchantHitId = grantEnchant.GetHitId();
                                    ChocolateGain = grantEnchantGain;
                                }
                                break;
                        }
                    }
                }
            }
            else
            {
                // With no weapon, knockback and stagger come from the hit alone. The ailment is
                // scaled by attackPower, which is still 1.0 here, so the result is the hit's
                // statGain passed through Ftoi.
                KnockBackGain += hitData.knockBack;
                FaintGain += hitData.faint;

                // The value is converted back to int with Ftoi before it is added, as on the
                // weapon paths.
                int statGain = Util.Ftoi(hitData.statGain * attackPower);
                switch (hitData.stat)
                {
                    case (int)Refer.AbnormalState.Flame:
                        FlameGain += statGain;
                        break;
                    case (int)Refer.AbnormalState.Slow:
                        SlowGain += statGain;
                        break;
                    case (int)Refer.AbnormalState.Shock:
                        ShockGain += statGain;
                        break;
                    case (int)Refer.AbnormalState.Poison:
                        PoisonGain += statGain;
                        break;
                    case (int)Refer.AbnormalState.Dark:
                        DarkGain += statGain;
                        break;
                    case (int)Refer.AbnormalState.Freeze:
                        FreezeGain += statGain;
                        break;
                    case (int)Refer.AbnormalState.SpPoison:
                        SpPoisonGain += statGain;
                        break;
                    case (int)Refer.AbnormalState.Sleep:
                        SleepGain += statGain;
                        break;
                    case (int)Refer.AbnormalState.Confusion:
                        ConfusionGain += statGain;
                        break;
                    case (int)Refer.AbnormalState.DevilFreeze:
                        DevilFreezeGain += statGain;
                        break;
                    case (int)Refer.AbnormalState.ChocolateCovered:
                        ChocolateGain += statGain;
                        break;
                }
            }
        }
        else
        {
            // An attacker that is not a Character, or a null Attacker, takes the hit's knockback
            // and stagger with no weapon bonus and no scaling.
            KnockBackGain += hitData.knockBack;
            FaintGain += hitData.faint;

            switch (hitData.stat)
            {
                case (int)Refer.AbnormalState.Flame:
                    // statGain is added as stored: a value of 25 in the hit data becomes 25
                    // buildup here.
                    FlameGain += hitData.statGain;
                    break;
                case (int)Refer.AbnormalState.Slow:
                    SlowGain += hitData.statGain;
                    break;
                case (int)Refer.AbnormalState.Shock:
                    ShockGain += hitData.statGain;
                    break;
                case (int)Refer.AbnormalState.Poison:
                    PoisonGain += hitData.statGain;
                    break;
                case (int)Refer.AbnormalState.Dark:
                    DarkGain += hitData.statGain;
                    break;
                case (int)Refer.AbnormalState.Freeze:
                    FreezeGain += hitData.statGain;
                    break;
                case (int)Refer.AbnormalState.SpPoison:
                    SpPoisonGain += hitData.statGain;
                    break;
                case (int)Refer.AbnormalState.Sleep:
                    SleepGain += hitData.statGain;
                    break;
                case (int)Refer.AbnormalState.Confusion:
                    ConfusionGain += hitData.statGain;
                    break;
                case (int)Refer.AbnormalState.DevilFreeze:
                    DevilFreezeGain += hitData.statGain;
                    break;
                case (int)Refer.AbnormalState.ChocolateCovered:
                    ChocolateGain += hitData.statGain;
                    break;
            }
        }
    }

    /// <summary>
    /// ステータスデータのセットアップ
    /// </summary>
    /// <param name="attack">Attack.</param>
    /// <param name="hitData">Hit data.</param>
    public void Setup(AttackCollision.Attack attack, AttackTable.HitData hitData)
    {
        // Order matters here: this call sets AttackId and HitId and clears the enchant ids, and
        // the next call reads those ids and may set the enchant ids.
        SetupStatusEffects(hitData);
        // Gain derivation reads Attacker and SkillId, which this overload does not set, so callers
        // must assign them beforehand through the property setters.
        SetupStatusGain(hitData);
    }

    /// <summary>
    /// ステータスデータのセットアップ
    /// </summary>
    /// <param name="attackerPosition">Attacker position.</param>
    /// <param name="attackerObject">Attacker object.</param>
    /// <param name="skillId">Skill identifier.</param>
    /// <param name="knockBackGain">Knock back gain.</param>
    /// <param name="faintGain">Faint gain.</param>
    /// <param name="flameGain">Flame gain.</param>
    /// <param name="slowGain">Slow gain.</param>
    /// <param name="shockGain">Shock gain.</param>
    /// <param name="poisonGain">Poison gain.</param>
    /// <param name="darkGain">Dark gain.</param>
    /// <param name="freezeGain">Freeze gain.</param>
    /// <param name="devilFreezeGain">Devil freeze gain.</param>
    /// <param name="sleepGain">Sleep gain.</param>
    /// <param name="spPosionGain">Sp posion gain.</param>
    /// <param name="confusionGain">Confusion gain.</param>
    /// <param name="chocolateGain">Chocolate gain.</param>
    /// <param name="attackId">Attack identifier.</param>
    /// <param name="hitId">Hit identifier.</param>
    /// <param name="enchantAttackId">Enchant attack identifier.</param>
    /// <param name="enchantHitId">Enchant hit identifier.</param>
    /// <param name="actionUpRate">Action up rate.</param>
    /// <param name="isStatusKnockBack">状態異常によりノックバックするかどうか</param>
    /// <param name="isIgnoreDamage">HPの増減があるかどうか(攻撃を食らったとき、HPが減らないように)</param>
    /// <param name="isFlameForceHit">炎状態強制ヒットフラグ</param>
    /// <param name="isSlowForceHit">鈍足状態強制ヒットフラグ</param>
    /// <param name="isShockForceHit">気絶状態強制ヒットフラグ</param>
    /// <param name="isPoisonForceHit">毒状態強制ヒットフラグ</param>
    /// <param name="isDarkForceHit">闇状態強制ヒットフラグ</param>
    /// <param name="isFreezeForceHit">氷結状態強制ヒットフラグ</param>
    /// <param name="isDevilFreezeForceHit">魔氷状態強制ヒットフラグ</param>
    /// <param name="isSpPoisonForceHit">原罪状態強制ヒットフラグ</param>
    /// <param name="isSleepForceHit">眠り状態強制ヒットフラグ</param>
    /// <param name="isConfusionForceHit">混乱状態強制ヒットフラグ</param>
    /// <param name="isBadStatusBlock">状態異常を吸収するか</param>
    /// <param name="isChocoForceHit">チョコレートコーティング状態強制ヒットフラグ</param>
    public void Setup(Vector3 attackerPosition, StageObject attackerObject, int skillId,
        int knockBackGain, int faintGain, int flameGain, int slowGain, int shockGain,
        int poisonGain, int darkGain, int freezeGain, int devilFreezeGain, int sleepGain,
        int spPosionGain, int confusionGain, int chocolateGain, int attackId, int hitId,
        int enchantAttackId, int enchantHitId, float actionUpRate, bool isStatusKnockBack,
        bool isIgnoreDamage, bool isFlameForceHit, bool isSlowForceHit, bool isShockForceHit,
        bool isPoisonForceHit, bool isDarkForceHit, bool isFreezeForceHit,
        bool isDevilFreezeForceHit, bool isSpPoisonForceHit, bool isSleepForceHit,
        bool isConfusionForceHit, bool isBadStatusBlock, bool isChocoForceHit)
    {
        // Copies each value straight from its argument with no scaling or checks. It needs no
        // Attacker or SkillId set beforehand, and it replaces everything the hit-data Setup would
        // derive.
        AttackerPosition = attackerPosition;
        Attacker = attackerObject;
        SkillId = skillId;
        KnockBackGain = knockBackGain;
        FaintGain = faintGain;
        FlameGain = flameGain;
        SlowGain = slowGain;
        ShockGain = shockGain;
        PoisonGain = poisonGain;
        DarkGain = darkGain;
        FreezeGain = freezeGain;
        DevilFreezeGain = devilFreezeGain;
        // The argument order differs from the property order: sleepGain comes before spPosionGain,
        // and isBadStatusBlock comes before isChocoForceHit, so positional callers must follow the
        // signature exactly.
        SleepGain = sleepGain;
        SpPoisonGain = spPosionGain;
        ConfusionGain = confusionGain;
        ChocolateGain = chocolateGain;
        AttackId = attackId;
        HitId = hitId;
        EnchantAttackId = enchantAttackId;
        EnchantHitId = enchantHitId;
        ActionUpRate = actionUpRate;
        // These three flags, set here together with IsBadStatusBlock below, are never written by
        // the hit-data Setup; this overload and the setters are the only way to change them.
        IsStatusKnockBack = isStatusKnockBack;
        IsIgnoreDamage = isIgnoreDamage;
        IsFlameForceHit = isFlameForceHit;
        IsSlowForceHit = isSlowForceHit;
        IsShockForceHit = isShockForceHit;
        IsPoisonForceHit = isPoisonForceHit;
        IsDarkForceHit = isDarkForceHit;
        IsFreezeForceHit = isFreezeForceHit;
        IsDevilFreezeForceHit = isDevilFreezeForceHit;
        IsSpPoisonForceHit = isSpPoisonForceHit;
        IsSleepForceHit = isSleepForceHit;
        IsConfusionForceHit = isConfusionForceHit;
        IsBadStatusBlock = isBadStatusBlock;
        IsChocolateForceHit = isChocoForceHit;
    }
}
