/*
 * Timed bee status that deals a flat damage amount taken from hit.Num0 and sets the owner's move
 * speed to hit.Num1 percent. The speed is rewritten on every playing frame so it holds against
 * other writes, and it is reset to 1 on destroy. The duration is fixed at 10 seconds whatever the
 * hit data says.
 */
using UnityEngine;

public class CharacterStatusBeeInfest : CharacterStatusSpaceTimeEffectBase
{
    float spaceTime;
    float damageValue;
    float baseSpeed;

    public override void Setup(Character owner, AttackTable.HitData hit)
    {
        base.Setup(owner, hit, 117);

        statusId = 7;

        //ダメージ値
        damageValue = hit.Num0;

        //移動速度
        owner.MoveSpeedCoefficient = baseSpeed = hit.Num1 * 0.01f;

        Singleton<SoundManager>.I.Play(SoundManager.SE.se_as_v_00000004, false, 0f);
    }

    protected override void OnAlwaysEffect()
    {
        //移動速度
        owner.MoveSpeedCoefficient = baseSpeed;
    }

    protected override DamageData CreateDamageData()
    {
        AttackCollision.Attack atk = new AttackCollision.Attack();
        // The damage is a flat value, not a fraction of HP; the fraction is truncated to int.
        atk.AttackValue = (int)damageValue;

        DamageData damage = new DamageData();
        damage.Setup(atk, null, -1, owner.defence, null, false, true, false, DamageFont.ColorType.Bee_Infest, true);
        return damage;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        owner.MoveSpeedCoefficient = 1f;
    }

    protected override float GetEffectTime()
    {
        return 10;
    }

}
