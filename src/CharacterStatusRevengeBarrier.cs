/// <summary>
/// Implements a barrier buff that ends on the first damage it sees. hitCount starts at 1, and
/// OnDamage brings it to zero. Unless the owner is in CharacterStatePredation, a Player owner able
/// to use revengeSkillId (from num0) then releases touch control and plays that skill. The status
/// ends either way. num2 overrides the effect id, the timer stops counting once it reaches zero,
/// and the duration is scaled by the owner's GetBuffTime.
/// </summary>
public class CharacterStatusRevengeBarrier : CharacterStatus
{
    private int hitCount;

    private int revengeSkillId;

    public override void Setup(Character owner, AttackTable.HitData hit)
    {
        int effect = 1493;
        if (0 < hit.num0)
        {
            this.revengeSkillId = hit.num0;
        }
        if (0 < hit.num2)
        {
            effect = hit.num2;
        }
        int initialHitCount = 1;
        if (0 < initialHitCount)
        {
            this.hitCount = initialHitCount;
        }
        base.Setup(owner, hit, effect);
        this.statusId = 60;
    }

    public void OnDamage(DamageData damage)
    {
        if (0 < this.hitCount)
        {
            this.hitCount--;
            if (0 >= this.hitCount)
            {
                if (this.owner.StateContext != null && !(this.owner.StateContext.CurrentState is CharacterStatePredation))
                {
                    Player player = this.owner as Player;
                    if (player != null && this.revengeSkillId > 0 && player.IsEnablePlaySkill(this.revengeSkillId))
                    {
                        // Touch control is released before PlaySkill is called.
                        this.RequestClosePunicon(player);
                        player.PlaySkill(this.revengeSkillId, CharacterStateAction.SKILL_TYPE.NONE);
                    }
                }
                base.End();
            }
        }
    }

    private void RequestClosePunicon(Player player)
    {
        if (player == null)
        {
            return;
        }
        UserController userController = player.controller as UserController;
        if (userController == null)
        {
            return;
        }
        userController.RequestControlOnTouchUp();
    }

    protected override void UpdateTimer()
    {
        // Once the timer reaches zero the base update is skipped, so the timer does not run
        // further below zero.
        if (0f >= this.timer)
        {
            return;
        }
        base.UpdateTimer();
    }

    public override bool IsBad()
    {
        return false;
    }

    protected override float GetEffectTime()
    {
        float effectTime = base.GetEffectTime();
        return this.owner.GetBuffTime(effectTime);
    }
}
