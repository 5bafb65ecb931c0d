/*
 * Debuff that lowers the owner's attack speed only when the equipped weapon matches the hit's
 * weapon filter. OnDestroy restores the owner's attack speed.
 */
using UnityEngine;
public class CharacterStatusAttackSpeedDown : CharacterStatus
{
    private const int EFFECT_ID = 1178;
    [SerializeField]
    private Refer.WeaponType targetWeaponType;

    [SerializeField]
    private float speedDownRate;

    public override void Setup(Character owner, AttackTable.HitData hit)
    {
        statusId = 43;
        if (IsTarget(owner.EquipWeapon.type, hit.elemAtk))
        {
            base.Setup(owner, hit, EFFECT_ID);
            Player player = owner as Player;
            // num0 is a percent, so 20 becomes 0.2. Example: a default of 1.0 drops to 0.8, and a
            // player then gets tmpAttackSpeedUp added back.
            speedDownRate = hit.num0 / 100f;

            //デフォルトの攻撃速度に対する割合を計算する
            //tmpAttackSpeedUp : クエストステート中に影響するすべての攻撃速度上昇値
            if (player != null)
            {
                owner.AttackSpeedRate = owner.DefaultAttackSpeedRate - speedDownRate + player.tmpAttackSpeedUp;
            }
            else
            {
                owner.AttackSpeedRate = owner.DefaultAttackSpeedRate - speedDownRate;
            }
        }
        else
        {
            // On a mismatch, the status still runs its timer without an effect, and speedDownRate
            // stays 0.
            base.Setup(owner, hit, 0);
        }
    }

    protected override void Update()
    {
        base.Update();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Runs after base cleanup and calls the owner's own attack speed reset.
        owner.ResetAttackSpeedRate();
    }

    private bool IsTarget(Refer.WeaponType weaponType, int targetWeaponType)
    {
        // Filter values: 0 matches any weapon, and 1 to 100 must equal the weapon type. Above 100,
        // the value is divided by 100, so 300 gives 3, and the method returns true for any weapon
        // type other than 3.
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

    public override float GetRate()
    {
        return speedDownRate;
    }
}
