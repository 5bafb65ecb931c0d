/** 
 * @file     CharacterStatusRuleNoRolling.cs
 * @brief    キャラクター状態:ルール:職種封じ
 * @date     2012/11/16
 */
using UnityEngine;




/// <summary>
/// キャラクター状態:ルール:職種封じ
/// </summary>
public class CharacterStatusRuleNoRolling : CharacterStatusRule
{
    /// <summary>
    /// Set when a roll starts after the status has armed; cleared after each break.
    /// </summary>
    bool enable = false;
    /// <summary>
    /// Arms the status once the owner has been seen not rolling, so a roll already running at setup
    /// does not count. It is never reset.
    /// </summary>
    bool isEffectState = false;

    public override void Setup(Character owner, AttackTable.HitData hit)
    {
        base.Setup(owner, hit, (int)EffectDataTable.ID.HOSTILE_RULE_PLAYER_NO_ROLL);
        this.statusId = (int)Refer.Status.RuleNoRolling;
    }

    /// <summary>
    /// breakEffectId is ignored; the break effect comes from the sign of hit.num0. statusId is set
    /// first because SetPartyPlayer and RemoveOtherRule both switch on it.
    /// </summary>
    public void Setup(Character owner, AttackTable.HitData hit, int breakEffectId, bool hostFlag = true)
    {
        base.Setup(owner, hit, (int)EffectDataTable.ID.HOSTILE_RULE_PLAYER_NO_ROLL);
        if (hit.num0 < 0)
        {
            this.breakRuleEffectId = (int)EffectDataTable.ID.HOSTILE_RULE_PLAYER;
        }
        else
        {
            this.breakRuleEffectId = (int)EffectDataTable.ID.HOSTILE_RULE_ALL;
        }
        this.statusId = (int)Refer.Status.RuleNoRolling;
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
    /// Three-step latch, each step checked every frame. Not rolling arms the status; a roll then
    /// sets enable; the frame the roll ends calls BerakRule. Example: idle, roll, idle gives one
    /// break. Endless rules stay armed, so each later roll breaks again.
    /// </summary>
    protected override void Update()
    {
        base.Update();

        if (!this.owner.IsRolling() && !this.isEffectState)
        {
            this.isEffectState = true;
        }

        if (this.owner.IsRolling() && this.isEffectState)
        {
            enable = true; 
        }

        // The break fires when the roll finishes, not when it starts.
        if (enable && !this.owner.IsRolling())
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
