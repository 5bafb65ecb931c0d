/*
 * Buff that carries data for accumulating an abnormal state on matching attacks. Setup chooses
 * where effects attach: both hands for a player, or the status transform otherwise. It then runs
 * the base setup, which spawns one effect per non-null attach point. The getters read the stored
 * hit data so other code can check the action skill, attack id, hit number, state type and amount
 * gained. This class manages its own array of effect controllers in place of the base effect
 * field, and duration passes through the owner's buff-time scaling.
 */
using UnityEngine;

public class CharacterStatusAbnormalAcumulationEnchant : CharacterStatus
{
    private enum Attach
    {
        eLeft = 0,
        eRight,
        eMax,
    }

    //Playerの場合は両方に手にエフェクトが付く。
    Transform[] effectAttach = new Transform[(int)Attach.eMax];

    //エフェクトコントローラー
    EffectController[] effectControllers = new EffectController[(int)Attach.eMax];

    //  エフェクトを親の影響を受けるかフラグフラグ　
    bool isDependEffect = true;

    public override void Setup(Character owner, AttackTable.HitData hit)
    {
        Player player = owner as Player;
        if (player != null)
        {
            //プレイヤー
            effectAttach[(int)Attach.eLeft] = player.AttachHandL;
            // Attach points must be filled before base.Setup, because base.Setup calls PlayEffect,
            // which reads them.
            effectAttach[(int)Attach.eRight] = player.AttachHandR;
            isDependEffect = false;
        }
        else
        {
            //プレイヤー以外
            effectAttach[(int)Attach.eLeft] = owner.statusTransform;
            effectAttach[(int)Attach.eRight] = null;
            isDependEffect = true;
        }
        base.Setup(owner, hit, hit.num0);
        // statusId is assigned after base.Setup, which does not set it.
        statusId = 102;
    }

    protected override void PlayEffect(int id)
    {
        if (!gameObject.activeInHierarchy)
            return;

        for (int i = 0; i < (int)Attach.eMax; ++i)
        {
            if (effectAttach[i] != null)
            {
                // Each slot creates its effect only when it has none or the old one was destroyed,
                // so re-enabling the object does not duplicate the effects.
                if (effectControllers[i] == null || effectControllers[i].IsDestroyed)
                {
                    effectControllers[i] = Singleton<EffectManager>.I.Create(id, effectAttach[i]);
                    if (effectControllers[i] != null)
                    {
                        effectControllers[i].Parent = effectAttach[i];
                        if (isDependEffect)
                        {
                            effectControllers[i].LocalPosition = Vector3.zero;
                            effectControllers[i].LocalScale = Vector3.one;
                            effectControllers[i].isDependRotation = false;
                        }
                        else
                        {
                            effectControllers[i].LocalScale = Vector3.one * owner.GetRadius();
                            effectControllers[i].LocalPosition = Vector3.zero;
                            effectControllers[i].LocalRotation = Quaternion.identity;
                            effectControllers[i].LocalScale = Vector3.one;
                        }
                    }
                }
            }
        }
    }

    protected override void OnDisable()
    {
        // Effects are torn down whenever the object is disabled; the base OnEnable calls
        // PlayEffect again with the stored id.
        DestoryEffect();
    }

    protected override void DestoryEffect()
    {
        // When EffectManager is gone, the controllers are left as they are.
        if (!Singleton<EffectManager>.IsValid())
        {
            return;
        }
        for (int i = 0; i < (int)Attach.eMax; ++i)
        {
            if (effectControllers[i] != null)
            {
                Singleton<EffectManager>.I.Destroy(effectControllers[i], true);
                effectControllers[i] = null;
            }
        }
    }

    /// <summary>
    /// Does not call base.OnDestroy, so it removes its own effects and unregisters itself from the
    /// owner directly.
    /// </summary>
    protected override void OnDestroy()
    {
        DestoryEffect();

        if (owner != null)
        {
            owner.RemoveStatus(this);
        }
    }

    /// <summary>
    /// 有効なアクションスキルかどうかの判定
    /// </summary>
    /// <returns></returns>
    public bool IsValidGrant(int skillId)
    {
        // hit.num0 works as a filter. A value of 0 accepts only skills that are not action skills,
        // and 1 accepts only action skills. Any other value accepts every skill.
        if (hit.num0 == 0 && owner.IsActionSkill(skillId))
        { 
            return false;
        }
        else if (hit.num0 == 1 && !owner.IsActionSkill(skillId))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// 蓄積する状態異常の種類を取得
    /// </summary>
    /// <returns></returns>
    public Refer.AbnormalState GetStatusType()
    {
        return (Refer.AbnormalState)hit.num2;
    }

    /// <summary>
    /// 状態異常が発動する攻撃アクションIDの取得
    /// </summary>
    /// <returns></returns>
    public int GetActionId()
    {
        return hit.attackId;
    }

    /// <summary>
    /// 状態異常が発動する攻撃HIT番号の取得
    /// </summary>
    /// <returns></returns>
    public int GetHitId()
    {
        // orderId is zero-based, so the first hit entry reports hit number 1.
        return hit.orderId + 1;
    }

    /// <summary>
    /// 状態異常の蓄積値を取得
    /// </summary>
    /// <returns></returns>
    public int GetStatusGain()
    {
        return hit.statVal1;
    }

    public override bool IsBad()
    {
        return false;
    }

    protected override float GetEffectTime()
    {
        float time = base.GetEffectTime();
        // Takes hit.Num1, or 10 seconds, and passes it through owner.GetBuffTime.
        return owner.GetBuffTime(time);
    }
}
