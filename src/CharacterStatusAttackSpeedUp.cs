/*
 * Buff that raises the owner's attack speed when the equipped weapon passes the same weapon filter
 * as the slow-down status. Its duration is scaled by the owner's buff time. OnDestroy resets the
 * attack speed.
 */
using UnityEngine;

public class CharacterStatusAttackSpeedUp : CharacterStatus
{
    private const int EFFECT_ID = 874;
    [SerializeField]
    private Refer.WeaponType targetWeaponType;

    [SerializeField]
    private float speedUpRate;

    public override void Setup(Character owner, AttackTable.HitData hit)
    {
        statusId = 40;

        if (IsTarget(owner.EquipWeapon.type, hit.elemAtk))
        {
            base.Setup(owner, hit, EFFECT_ID);
            Player player = owner as Player;
            // num0 is a percent. Example: with default 1.0, num0 30 and BuffBoostRate 0.1, the
            // non-player result is 1.4, and a player also adds tmpAttackSpeedUp.
            speedUpRate = hit.num0 * 0.01f;

            //デフォルトの攻撃速度に対する割合を計算する
            if (player != null)
            {
                owner.AttackSpeedRate = owner.DefaultAttackSpeedRate + speedUpRate + player.tmpAttackSpeedUp + owner.BuffBoostRate;
            }
            else
            {
                owner.AttackSpeedRate = owner.DefaultAttackSpeedRate + speedUpRate + owner.BuffBoostRate;
            }
        }
        else
        {
            // On a mismatch, the status lasts its time with no effect and reports a rate of 0.
            base.Setup(owner, hit, 0);
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        owner.ResetAttackSpeedRate();
    }


    public override bool IsBad()
    {
        return false;
    }

    private bool IsTarget(Refer.WeaponType weaponType, int targetWeaponType)
    {
        // 0 matches any weapon, 1 to 100 needs an exact match, and larger values divide by 100 and
        // match every type other than the quotient.
        if (targetWeaponType == 0)
        {
            return true;
        }
        else if (targetWeaponType <= 100)
        {
            if (weaponType == (Refer.WeaponType)targetWeaponType)
            {
                return true;
            }
            return false;
        }
        int parent = targetWeaponType / 100;
        if (weaponType != (Refer.WeaponType)parent)
        {
            return true;
        }
        return false;
    }

    protected override float GetEffectTime()
    {
        float time = base.GetEffectTime();
        return owner.GetBuffTime(time);
    }

    public override float GetRate()
    {
        return speedUpRate;
    }
}
