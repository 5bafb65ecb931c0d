/*
 * Buff that swaps the owner's normal attack combo for one described by hit data. The action number
 * and the effect attach point come from the second hit entry of the attack's table data. The
 * motion id, the effect id and the offsets for special actions and motions come from this hit.
 * Effects are placed on the status transform or on a player's hand, and the duration is scaled by
 * the owner's buff time.
 */
using UnityEngine;

public class CharacterStatusChangeNormalAttack : CharacterStatus
{
    public int NormalAttackActionBaseNo { get; private set; }
    public int NormalAttackMotionBaseId { get; private set; }
    public int SpecialAttackActionAddNum { get; private set; }
    public int SpecialAttackMotionAddNum { get; private set; }

    int buffEffectId;
    Transform effectAttachTrans;
    bool isDependEffect;

    public override void Setup(Character owner, AttackTable.HitData hit)
    {
        AttackTable.Data attackData = AttackTable.Datas[hit.attackId];
        // 攻撃2ヒット目のデータ
        AttackTable.HitData baseAttackHit = attackData.hitDatas[1];

        buffEffectId = hit.num0;                //エフェクトの種類　攻撃時の付与
        NormalAttackMotionBaseId = hit.num2;    //通常攻撃コンボのモーションID
        NormalAttackActionBaseNo = baseAttackHit.num0;          //通常攻撃行動番号
        SpecialAttackActionAddNum = hit.statVal1;        //特殊行動に加算する数
        SpecialAttackMotionAddNum = hit.statVal2;  //特殊モーションに加算する数

        effectAttachTrans = owner.statusTransform;
        Player player = owner as Player;

        // 0 uses the status transform with zero offset and unit scale. 1 and 2 use a player's
        // right or left hand with reset rotation. For non-players, 1 and 2 keep the status
        // transform with isDependEffect false, as does any other value.
        switch (baseAttackHit.num1)        //エフェクトを付与する場所
        {
            case 0: //Player以外デフォルト
                effectAttachTrans = owner.statusTransform;
                isDependEffect = true;
                break;
            case 1: //右手               
                if (player != null)
                {
                    effectAttachTrans = player.AttachHandR;
                    isDependEffect = false;
                }
                break;
            case 2: //左手
                if (player != null)
                {
                    effectAttachTrans = player.AttachHandL;
                    isDependEffect = false;
                }
                break;
        }

        // The attach point is chosen before base.Setup, which calls PlayEffect with buffEffectId
        // when that id is positive.
        base.Setup(owner, hit, buffEffectId);
        statusId = 83;
    }

    protected override void PlayEffect(int id)
    {
        if (!gameObject.activeInHierarchy)
            return;

        if (effect == null || effect.IsDestroyed)
        {
            // Uses the id argument and creates an effect only when none is alive.
            effect = Singleton<EffectManager>.I.Create(id, effectAttachTrans);
            if (effect != null)
            {
                effect.Parent = effectAttachTrans;
                if (isDependEffect)
                {
                    effect.LocalPosition = Vector3.zero;
                    effect.LocalScale = Vector3.one;
                    effect.isDependRotation = false;
                }
                else
                {
                    effect.LocalScale = Vector3.one * owner.GetRadius();
                    effect.LocalPosition = Vector3.zero;
                    effect.LocalRotation = Quaternion.identity;
                    effect.LocalScale = Vector3.one;
                }
            }
        }
    }


    protected override float GetEffectTime()
    {
        float time = base.GetEffectTime();
        return owner.GetBuffTime(time);
    }

    public override bool IsBad()
    {
        return false;
    }
}
