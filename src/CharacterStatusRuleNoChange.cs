/** 
 * @file     CharacterStatusRuleNoChange.cs
 * @brief    キャラクター状態:ルール:変身禁止クラス
 * @date     2013/01/18
 */
using UnityEngine;


/// <summary>
/// キャラクター状態:ルール:変身禁止クラス
/// </summary>
public class CharacterStatusRuleNoChange : CharacterStatusRule
{
	/// <summary>
	/// 変身したか
	/// </summary>
	bool changed = false;

    /// <summary>
    /// Minimal setup: sets only the status id. It neither spreads the rule nor removes other rules,
    /// and breakRuleEffectId keeps its field default.
    /// </summary>
    public override void Setup(Character owner, AttackTable.HitData hit)
    {
        base.Setup(owner, hit, (int)EffectDataTable.ID.HOSTILE_RULE_PLAYER_NO_TRANS);
        this.statusId = (int)Refer.Status.RuleNoChange;
    }

    /// <summary>
    /// breakEffectId is not read; the break effect depends on hit.num0 (negative selects the
    /// player-only id). statusId is set before SetPartyPlayer and RemoveOtherRule because both
    /// switch on it. With hostFlag false, the rule is not spread again.
    /// </summary>
    public void Setup(Character owner, AttackTable.HitData hit, int breakEffectId, bool hostFlag = true)
    {
        base.Setup(owner, hit, (int)EffectDataTable.ID.HOSTILE_RULE_PLAYER_NO_TRANS);
        if (hit.num0 < 0)
        {
            this.breakRuleEffectId = (int)EffectDataTable.ID.HOSTILE_RULE_PLAYER;
        }
        else
        {
            this.breakRuleEffectId = (int)EffectDataTable.ID.HOSTILE_RULE_ALL;
        }
        this.statusId = (int)Refer.Status.RuleNoChange;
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
	/// Marks that a transformation happened; Update performs the break check later.
	/// </summary>
	public void setChanged()
	{
		this.changed = true;
	}

	/// <summary>
	/// Once a transformation is flagged, waits until the owner, as a Player, is no longer
	/// appearing, then breaks the rule once. Timed rules end there, and endless rules keep
	/// watching. If the owner is not a Player, the flag stays set and no break happens.
	/// </summary>
	protected override void Update()
	{
		base.Update();
		if (this.changed)
		{
			//変身したので変身演出が終わり切り替わったら切る
			global::Player player = this.owner as global::Player;
			if (player != null && !player.IsAppearing)
			{
				//切り替わりあと
				this.BerakRule();
                
				this.changed = false;
				if (!this.IsContinueStatus())
				{
					this.End();
				}
			}
		}
	}
}
