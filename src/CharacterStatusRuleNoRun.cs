/// <summary>
/// A status that ends when its owner starts running. Each update while running calls BerakRule,
/// then ends the status unless IsContinueStatus says otherwise. IsBad returns false. The
/// four-argument Setup chooses the break effect from the sign of hit.num0.
/// </summary>
public class CharacterStatusRuleNoRun : CharacterStatusRule
{
	public CharacterStatusRuleNoRun()
	{
	}

	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		base.Setup(owner, hit, 0);
		this.statusId = 50;
	}

	public void Setup(Character owner, AttackTable.HitData hit, int breakEffectId, bool hostFlag = true)
	{
		base.Setup(owner, hit, 0);
		// A negative num0 selects 1811; zero or positive selects 1860.
		if (hit.num0 < 0)
		{
			this.breakRuleEffectId = 1811;
		}
		else
		{
			this.breakRuleEffectId = 1860;
		}
		this.statusId = 50;
		if (hostFlag)
		{
			this.SetPartyPlayer();
		}
		// Called last, after statusId and the party-player flag are set.
		this.RemoveOtherRule();
	}

	public override bool IsBad()
	{
		return false;
	}

	protected override void Update()
	{
		base.Update();
		if (this.owner.IsRunning())
		{
			this.BerakRule();
			if (!this.IsContinueStatus())
			{
				this.End();
			}
		}
	}
}
