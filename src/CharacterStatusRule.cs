/** 
 * @file     CharacterStatusRule.cs
 * @brief    基底クラスキャラクター状態クラス
 * @date     2012/02/17
 */
using UnityEngine;




/// <summary>
/// キャラクター状態クラス(基底クラス)
/// </summary>
public class CharacterStatusRule : CharacterStatus
{

    /// <summary>
    /// ルールブレイク時エフェクト
    /// </summary>
    public EffectController breakEffect;

    /// <summary>
    /// Effect id that PlayBreakEffect shows when the rule is broken; BerakRule skips the effect
    /// when it is 0. The four-argument Setup overloads of the subclasses overwrite it according to
    /// the sign of hit.num0.
    /// </summary>
    public int breakRuleEffectId = (int)EffectDataTable.ID.HOSTILE_RULE_PLAYER;

    /// <summary>
    /// Rest time in seconds written to InGameManager.RuleRestTime when hit.Num1 is -1 and hit.Num0
    /// is not negative; the status itself still never times out in that case.
    /// </summary>
    private float darkTeacherRuleTime = 15;

    /// <summary>
    /// Chooses the status duration from the hit data and, for the local player's character only,
    /// copies the rule limit into InGameManager. Num1 == -1 with Num0 &lt; 0 gives an endless
    /// status and no limit display; Num1 == -1 otherwise gives an endless status with a 15-second
    /// rest time; any other Num1 is used directly, so Num1 = 10 gives a 10-second status and
    /// RuleRestTime 10.
    /// </summary>
    protected override float GetEffectTime()
    {
        //OFFの場合は、永続する
        if (this.hit.Num1 == -1 && this.hit.Num0 < 0)
        {
            // Only the local player's own status drives the shared rule display; copies placed on
            // other characters leave it unchanged.
            if (this.owner == CharacterManager.I.myChara)
            {
                InGameManager.I.IsHaveRuleLimit = false;
            }
            return float.PositiveInfinity;
        }
        else if(this.hit.Num1 == -1)
        {
            if (this.owner == CharacterManager.I.myChara)
            {
                InGameManager.I.RuleRestTime = darkTeacherRuleTime;
                InGameManager.I.IsHaveRuleLimit = true;
            }
            return float.PositiveInfinity;
        }
        else
        {
			if(this.owner == CharacterManager.I.myChara)
			{
				InGameManager.I.RuleRestTime = hit.Num1;
				InGameManager.I.IsHaveRuleLimit = true;
			}
            return hit.Num1;
        }
    }

    /// <summary>
    /// True exactly in the endless cases of GetEffectTime (Num1 == -1). After a break, the
    /// subclasses call this to decide between ending the status and continuing to enforce the rule.
    /// </summary>
    protected virtual bool IsContinueStatus()
    {
        if (this.hit.Num1 == -1)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Penalty for breaking the rule. Returns at once unless the owner is the local player's
    /// character, so each client punishes only its own character. The order is: idle the owner,
    /// play the break effect if an id is set, then build an attack box from the hit's attack data
    /// and apply it to the owner through BeHurt.
    /// </summary>
    public virtual void BerakRule()
    {
        if (CharacterManager.I.myChara != this.owner)
        {
            return;
        }
        
        // Idling first interrupts whatever the owner is doing before the penalty hit lands.
        this.owner.Idle();
        if (this.breakRuleEffectId != 0)
        {
            PlayBreakEffect();
        }

        // Uses the attack data of the hit that created this rule, so the penalty's strength comes
        // from that table entry.
        AttackTable.Data atk = (AttackTable.Datas[this.hit.attackId]);
        // The box is created under the stage's field model at this status's position. It is passed
        // straight to BeHurt below, so the owner is hurt by it directly.
        AttackCollision ac = AttackCollision.CreateAttackBoxCollision(
                    null,
                    StageManager.I.FieldModel.gameObject,
                    atk,
                    1,
                    transform.position,
                    Vector3.zero,
                    string.Empty,
                    0.1f
                );

        // The owner's own GameObject is passed as the source, so the damage is self-inflicted.
        this.owner.BeHurt(
            this.owner.gameObject,
            ac
            );
    }

    /// <summary>
    /// Creates the break effect on the owner's status transform. When creation succeeds, the effect
    /// is parented there with zero offset and unit scale and is not tied to rotation, so it follows
    /// the owner. Each call replaces the stored breakEffect reference.
    /// </summary>
    public virtual void PlayBreakEffect()
    {
        // The effect attaches to the owner's status transform.
        Transform statusTransform = owner.statusTransform;
        this.breakEffect = EffectManager.I.Create(
            this.breakRuleEffectId,
            statusTransform
            );
        // Create may return null, in which case no transform settings are applied.
        if (this.breakEffect != null)
        {
            this.breakEffect.Parent = statusTransform;
            this.breakEffect.LocalPosition = Vector3.zero;
            this.breakEffect.LocalScale = Vector3.one;
            this.breakEffect.isDependRotation = false;
        }
    }

    /// <summary>
    /// 自分以外のルールスキルを消す。
    /// </summary>
    public virtual void RemoveOtherRule()
    {
        // The four rule statuses exclude one another. Whichever rule this is, the other three on
        // the same owner are ended. Each lookup uses an "as" cast, so a missing status comes back
        // null and is skipped.
        CharacterStatusRuleNoSkill ruleNoSkillOther = this.owner.GetStatus(Refer.Status.RuleNoSkill) as CharacterStatusRuleNoSkill;
        CharacterStatusRuleNoRolling ruleNoRoollingOther = this.owner.GetStatus(Refer.Status.RuleNoRolling) as CharacterStatusRuleNoRolling;
        CharacterStatusRuleNoChange ruleNoChangeOther = this.owner.GetStatus(Refer.Status.RuleNoChange) as CharacterStatusRuleNoChange;
        CharacterStatusRuleNoRun ruleNoRunOther = this.owner.GetStatus(Refer.Status.RuleNoRun) as CharacterStatusRuleNoRun;

        // statusId must already be set; the subclass Setup overloads assign it before calling
        // here. An id that is not one of the four rules matches no case, and nothing is ended.
        switch (this.statusId)
        {
            case (int)Refer.Status.RuleNoSkill:
                if (ruleNoRoollingOther != null) ruleNoRoollingOther.End();
                if (ruleNoChangeOther != null) ruleNoChangeOther.End();
                if (ruleNoRunOther != null) ruleNoRunOther.End();
                break;
            case (int)Refer.Status.RuleNoRolling:
                if (ruleNoSkillOther != null) ruleNoSkillOther.End();
                if (ruleNoChangeOther != null) ruleNoChangeOther.End();
                if (ruleNoRunOther != null) ruleNoRunOther.End();
                break;
            case (int)Refer.Status.RuleNoChange:
                if (ruleNoSkillOther != null) ruleNoSkillOther.End();
                if (ruleNoRoollingOther != null) ruleNoRoollingOther.End();
                if (ruleNoRunOther != null) ruleNoRunOther.End();
                break;
            case (int)Refer.Status.RuleNoRun:
                if (ruleNoSkillOther != null) ruleNoSkillOther.End();
                if (ruleNoRoollingOther != null) ruleNoRoollingOther.End();
                if (ruleNoChangeOther != null) ruleNoChangeOther.End();
                break;
        }
    }

    /// <summary>
    /// Spreads this rule to allied players. Does nothing in 4-player coop. Outside coop, the owner
    /// counts as the host side. In 2-player coop, membership in partyMembers or buddyMembers picks
    /// the side. In any other coop mode neither flag is set, and nothing spreads.
    /// </summary>
    public virtual void SetPartyPlayer()
    {
        if (CoopManager.I.IsCoop4)
        {
            return;
        }
        bool isHostPlayer = false;
        bool isBuddy = false;
        // Null when the owner is not a Player; the membership loops below then find no match.
        Player playerObj = this.owner as Player;
        if (!CoopManager.I.IsCoop)
        {
            isHostPlayer = true;
        }
        else
        {
            if(CoopManager.I.IsCoop2p)
            {
                foreach (Player player in InGameManager.I.partyMembers)
                {
                    if (playerObj == player)
                    {
                        isHostPlayer = true;
                    }
                }
                foreach (Player buddy in InGameManager.I.buddyMembers)
                {
                    if (playerObj == buddy)
                    {
                        isBuddy = true;
                    }
                }
            }
        }

        // Host side: candidates are non-enemy characters other than the owner. In 2-player coop
        // they must also be in partyMembers, and the helper character is always excluded.
        if (isHostPlayer)
        {
            foreach (Character player in CharacterManager.I.characters)
            {
                if (player != null)
                {
                    if (player.IsEnemy())
                    {
                        continue;
                    }

                    Player chara = player as Player;
                    if (playerObj == chara)
                    {
                        continue;
                    }
                    // In 2-player coop the rule stays within the owner's own group.
                    if(CoopManager.I.IsCoop2p)
                    {
                        bool isPartyMembers = false;

                        foreach (Player member in InGameManager.I.partyMembers)
                        {
                            if (chara == member)
                            {
                                isPartyMembers = true;
                            }
                        }
                        if (!isPartyMembers)
                        {
                            continue;
                        }
                    }

                    if (player == CharacterManager.I.helper)
                    {
                        continue;
                    }
                    // Only the status type of this rule is copied, passing the same hit and break
                    // effect id, and false as the last argument.
                    switch (statusId)
                    {
                        case (int)Refer.Status.RuleNoRolling:
                            // Allies that already carry this rule are skipped, so their existing
                            // status and timer are kept and no duplicate is added.
                            if (!player.GetStatus(Refer.Status.RuleNoRolling))
                            {
                                CharacterStatusRuleNoRolling ruleNoRollingPlayer = player.SetupRuleNoRolling(hit, this.breakRuleEffectId, false);
                                player.SetStatusList(ruleNoRollingPlayer);
                            }
                            break;

                        case (int)Refer.Status.RuleNoSkill:
                            if (!player.GetStatus(Refer.Status.RuleNoSkill))
                            {
                                CharacterStatusRuleNoSkill ruleNoSkillPlayer = player.SetupRuleNoSkill(hit, this.breakRuleEffectId, false);
                                player.SetStatusList(ruleNoSkillPlayer);
                            }
                            break;

                        case (int)Refer.Status.RuleNoChange:
                            if (!player.GetStatus(Refer.Status.RuleNoChange))
                            {
                                CharacterStatusRuleNoChange ruleNoChangePlayer = player.SetupRuleNoChange(hit, this.breakRuleEffectId, false);
                                player.SetStatusList(ruleNoChangePlayer);
                            }
                            break;

                        case (int)Refer.Status.RuleNoRun:
                            if (!player.GetStatus(Refer.Status.RuleNoRun))
                            {
                                CharacterStatusRuleNoRun ruleNoRunPlayer = player.SetupRuleNoRun(hit, this.breakRuleEffectId, false);
                                player.SetStatusList(ruleNoRunPlayer);
                            }
                            break;
                    }
                }
            }
        }
        else if (isBuddy)
        {
            foreach (Character player in CharacterManager.I.characters)
            {
                if (player != null)
                {
                    if (player.IsEnemy())
                    {
                        continue;
                    }

                    Player chara = player as Player;
                    if (playerObj == chara)
                    {
                        continue;
                    }
                    if (CoopManager.I.IsCoop2p)
                    {
                        bool isBuddyMember = false;
                        foreach (Player buddy in InGameManager.I.buddyMembers)
                        {
                            if (chara == buddy)
                            {
                                isBuddyMember = true;
                            }
                        }
                        if (!isBuddyMember)
                        {
                            continue;
                        }
                    }

                    // The local player's character never receives a rule spread from a buddy
                    // owner.
                    if (player == CharacterManager.I.myChara)
                    {
                        continue;
                    }
                    switch (statusId)
                    {
                        case (int)Refer.Status.RuleNoRolling:
                            if (!player.GetStatus(Refer.Status.RuleNoRolling))
                            {
                                CharacterStatusRuleNoRolling ruleNoRollingPlayer = player.SetupRuleNoRolling(hit, this.breakRuleEffectId, false);
                                player.SetStatusList(ruleNoRollingPlayer);
                            }
                            break;

                        case (int)Refer.Status.RuleNoSkill:
                            if (!player.GetStatus(Refer.Status.RuleNoSkill))
                            {
                                CharacterStatusRuleNoSkill ruleNoSkillPlayer = player.SetupRuleNoSkill(hit, this.breakRuleEffectId, false);
                                player.SetStatusList(ruleNoSkillPlayer);
                            }
                            break;

                        case (int)Refer.Status.RuleNoChange:
                            if (!player.GetStatus(Refer.Status.RuleNoChange))
                            {
                                CharacterStatusRuleNoChange ruleNoChangePlayer = player.SetupRuleNoChange(hit, this.breakRuleEffectId, false);
                                player.SetStatusList(ruleNoChangePlayer);
                            }
                            break;

                        case (int)Refer.Status.RuleNoRun:
                            if (!player.GetStatus(Refer.Status.RuleNoRun))
                            {
                                CharacterStatusRuleNoRun ruleNoRunPlayer = player.SetupRuleNoRun(hit, this.breakRuleEffectId, false);
                                player.SetStatusList(ruleNoRunPlayer);
                            }
                            break;
                    }
                }
            }
        }
    }
}
