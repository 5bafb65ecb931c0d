/*
 * Implements a status that spawns up to three ShadowCloneRoundBullet components on new effect
 * objects, one per empty slot in shadowCloneMine. Each bullet is configured from the hit entry
 * that follows this one in the attack's hit list. Its own timer counts down 3D delta time, and at
 * zero every bullet plays its destroy effect and the status component is destroyed.
 */
using System;
using UnityEngine;

public class CharacterStatusRoundBullet : CharacterStatusShadowCloneRound
{
    public const int MAX_ROUND_BULLET = 3;

    public override void Setup(Character owner, AttackTable.HitData hit)
    {
        // A num0 of zero or less returns before base.Setup, so nothing is set up. Example: num0 5
        // is capped to 3.
        this.mineNum = hit.num0;
        if (this.mineNum <= 0)
        {
            return;
        }
        if (this.mineNum > MAX_ROUND_BULLET)
        {
            this.mineNum = MAX_ROUND_BULLET;
        }
        this.mineEffectTime = hit.Num1;
        base.Setup(owner, hit, 0);
        this.statusId = 104;
        base.AllDestroyMine(false);
        AttackTable.Data data = AttackTable.Datas[hit.attackId];
        for (int i = 0; i < this.mineNum; i++)
        {
            if (this.shadowCloneMine[i] == null)
            {
                // Slot i reads entry orderId + i + 1, whose num0 is the bullet effect id, with +1
                // for the burst and +2 for the finish. Example: with orderId 2, the three slots
                // read entries 3, 4 and 5.
                AttackTable.HitData hitData = data.hitDatas[hit.orderId + (i + 1)];
                int bulletEffectId = hitData.num0;
                int burstEffectId = hitData.num0 + 1;
                int finishEffectId = hitData.num0 + 2;
                EffectController ec = base.CreateEffect(bulletEffectId);
                ShadowCloneRoundBullet shadowCloneRoundBullet = ec.gameObject.AddComponent<ShadowCloneRoundBullet>();
                // value and num2 are passed as percentages, each scaled by 0.01.
                shadowCloneRoundBullet.Setup(i, owner, ec, burstEffectId, finishEffectId, hit.value * 0.01f, hit.num2 * 0.01f, hitData);
                this.shadowCloneMine[i] = shadowCloneRoundBullet;
            }
        }
    }

    protected override void UpdateTimer()
    {
        this.timer -= Singleton<TimeManager>.I.DeltaTime3D;
        if (this.timer <= 0f)
        {
            for (int i = 0; i < this.mineNum; i++)
            {
                if (this.shadowCloneMine[i] is ShadowCloneRoundBullet)
                {
                    ShadowCloneRoundBullet shadowCloneRoundBullet = this.shadowCloneMine[i] as ShadowCloneRoundBullet;
                    shadowCloneRoundBullet.PlayDestroyEffect();
                }
            }
            UnityEngine.Object.Destroy(this);
        }
    }
}
