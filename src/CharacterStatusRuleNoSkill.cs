/** 
 * @file     CharacterStatusRuleNoSkill.cs
 * @brief    キャラクター状態:ルール:技封じ
 * @date     2012/11/16
 */
using UnityEngine;




/// <summary>
/// キャラクター状態:ルール:技封じ
/// </summary>
public class CharacterStatusRuleNoSkill : CharacterStatusRule
{
    /// <summary>
    /// Set when a skill starts after the status has armed; cleared after each break.
    /// </summary>
    bool enable = false;
    /// <summary>
    /// Arms the status once no skill is playing, so a skill already running when the rule starts is
    /// not punished. It is never cleared.
    /// </summary>
    bool isEffectState = false;

    public override void Setup(Character owner, AttackTable.HitData hit)
    {
        base.Setup(owner, hit, (int)EffectDataTable.ID.HOSTILE_RULE_PLAYER_NO_CAST);
        this.statusId = (int)Refer.Status.RuleNoSkill;
    }

    /// <summary>
    /// breakEffectId is ignored; a negative hit.num0 selects the player-only break effect, and
    /// other values select the all-target effect. statusId must be set before SetPartyPlayer and
    /// RemoveOtherRule.
    /// </summary>
    public void Setup(Character owner, AttackTable.HitData hit, int breakEffectId, bool hostFlag = true)
    {
        base.Setup(owner, hit, (int)EffectDataTable.ID.HOSTILE_RULE_PLAYER_NO_CAST);
        if (hit.num0 < 0)
        {
            this.breakRuleEffectId = (int)EffectDataTable.ID.HOSTILE_RULE_PLAYER;
        }
        else
        {
            this.breakRuleEffectId = (int)EffectDataTable.ID.HOSTILE_RULE_ALL;
        }
        this.statusId = (int)Refer.Status.RuleNoSkill;
        if (hostFlag)
        {
            this.SetPartyPlayer();
        }

        this.RemoveOtherRule();
    }

    public override bool IsBad()
    {
        return false;
    }

    /// <summary>
    /// Latch in the same form as the rolling rule: idle arms it, a skill start sets enable, and the
    /// skill's end triggers BerakRule. Timed rules end after the first break, while endless ones
    /// (Num1 == -1) stay armed and punish each later skill.
    /// </summary>
    protected override void Update()
    {
        base.Update();

        if (!this.owner.IsSkillPlaying && !this.isEffectState)
        {
            this.isEffectState = true;
        }

        if (this.owner.IsSkillPlaying && this.isEffectState)
        {
            enable = true; 
        }

        if (enable && !this.owner.IsSkillPlaying)
        {
            this.BerakRule();
            enable = false;
            if (!this.IsContinueStatus())
            {
                this.End();
            }
        }
    }
}
