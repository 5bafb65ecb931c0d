/*
 * Drives the body half of a two-part monster. In Start it finds its head's stage entry, which is
 * the same-group enemy with a cluster id one higher, and Update then resolves the live head from
 * the group's spawned enemies. While the owning instance is moving to its target, it stops and
 * idles once within 3 units on the ground plane. BuffAbsorbStart strips the listed buffs from the
 * current target and stores copies, and BuffAbsorb later applies them to this monster through
 * SetupStatus, so the two must run in that order. Death also kills the head, and running is
 * replaced by walking.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Monster_1022 : MiddleMonster
{
    /// <summary>
    /// Cached EnemyAIController; it stays null until the controller is of that type, and Update
    /// retries the cast every frame until it succeeds.
    /// </summary>
    private EnemyAIController aiController;

    /// <summary>
    /// Stage entry of the head, found in Start and used to pick the matching spawned Monster_1023.
    /// </summary>
    private InGameManager.Enemy headEnemyData = null;
    /// <summary>
    /// Live head, resolved lazily in Update because it may not exist yet at Start; Death forwards
    /// to it.
    /// </summary>
    private Monster_1023 headMonster = null;

    //吸収予定のバフデータ
    private List<AttackTable.HitData> absorbBuffHitDatas = null;

    //吸収対象のバフ一覧
    private static readonly Refer.Status[] AbsorbBuffStatusTypeListMaster =
    {
		Refer.Status.AtkUp,
		Refer.Status.AtkDown,
		Refer.Status.DefUp,
		Refer.Status.DefDown,
		Refer.Status.SpeedUp,
        Refer.Status.DebuffSpeedDown,
    };

    protected override void Start()
    {
        base.Start();

        aiController = controller as EnemyAIController;

        // Scans the stages for the one whose enemy list holds this body's entry; only that stage's
        // enemies are searched for the head, and the loop stops there.
        foreach( KeyValuePair<int, InGameManager.Stage> stage in Singleton<InGameManager>.I.stages )
        {
            if ( stage.Value.enemies.Contains( stageEnemyData ) )
            {
                List<InGameManager.Enemy> enemies = stage.Value.enemies.FindAll(o => o.data.group == stageEnemyData.data.group);

                // The head is the same-group enemy whose cluster id is one higher: body cluster 4
                // gives head cluster 5. If none matches, Find returns null and Update never looks
                // the head up.
                int headEnemyDataClusterId = stageEnemyData.data.clusterId + 1;
                headEnemyData = enemies.Find(o => o.data.clusterId == headEnemyDataClusterId);
                break;
            }
        }
    }

    protected override void Update()
    {
        base.Update();

        // When the AI controller was not ready in Start, the first frame it appears also resets a
        // living monster to idle.
        if ( null == aiController )
        {
            aiController = controller as EnemyAIController;

            if ( null != aiController && null != aiController.aiRuntimeController )
            {
                if ( IsAlive() )
                {
                    Idle(false);
                }
            }
        }

        if ( null == headMonster && null != headEnemyData )
        {
            // Searches only this monster's group; the cast yields null if the match is not a
            // Monster_1023, and the lookup then repeats next frame.
            headMonster = Singleton<CharacterManager>.I.GetEnemiesFromGroup(GroupID).Find(o => o.stageEnemyData == headEnemyData) as Monster_1023;
        }

        // Only the original or standalone instance makes this movement decision.
        if ( IsOriginal || IsStandalone )
        {
            if ( StateContext.CurrentState is CharacterStateMoveToTarget )
            {
                float targetCollisionSize = 3.0f;

                // Height is dropped so the stop distance is measured on the ground plane. Squared
                // lengths are compared: a target 2 units away gives 4 <= 9, so the monster idles.
                Vector3 direction = GetTargetPosition() - myTransform.position;
                direction.y = 0.0f;

                if( direction.sqrMagnitude <= (targetCollisionSize * targetCollisionSize) )
                {
                    Idle(false);
                }
            }
        }
    
    }


    protected override void SetupShadow()
    {
        // Shadow bones are searched only while the list is empty; later calls reuse it.
        if ( 0 == shadows.Count )
        {
            string[] names = { "Head",
                               "Spine",
                               "Tail1",
                               "Weapon", };

            SearchShadows(names, myTransform, ref shadows);
        }

        base.SetupShadow(0.75f);
    }


    /// <summary>
    /// Returns before touching absorbBuffHitDatas when there is no Character target, so any earlier
    /// list is left as it was.
    /// </summary>
    protected void BuffAbsorbStart()
    {
        if(null == TargetObject)
        {
            return;
        }

        Character targetCharacter = TargetObject as Character;
        if(null == targetCharacter)
        {
            return;
        }

        //直近までのバフを探し出して保持しておく
        absorbBuffHitDatas = new List<AttackTable.HitData>();
        for(int i = 0; i < AbsorbBuffStatusTypeListMaster.Length; ++i)
        {
            Refer.Status absorbStatus = AbsorbBuffStatusTypeListMaster[i];
            // Statuses the target lacks are skipped, so the list holds at most one entry per
            // listed type, six at most.
            CharacterStatus status = targetCharacter.GetStatus(absorbStatus);
            if(null == status)
            {
                continue;
            }
            // Builds a separate HitData from the status's hit fields so the stored copy does not
            // rely on the status object that is ended and removed below.
            AttackTable.HitData hitData = new AttackTable.HitData();
            hitData.attackId = status.hit.attackId;
            hitData.orderId = status.hit.orderId;
            hitData.knockBack = status.hit.knockBack;
            hitData.knockBackSpeed = status.hit.knockBackSpeed;
            hitData.faint = status.hit.faint;
            hitData.stat = status.hit.stat;
            hitData.statGain = status.hit.statGain;
            hitData.statVal1 = status.hit.statVal1;
            hitData.statVal2 = status.hit.statVal2;
            hitData.value = status.hit.value;
            hitData.num0 = status.hit.num0;
            hitData.num1 = status.hit.num1;
            hitData.num2 = status.hit.num2;
            hitData.targetType = status.hit.targetType;
            hitData.target = status.hit.target;
            hitData.effect = status.hit.effect;
            hitData.type = status.hit.type;
            hitData.placementObjectId = status.hit.placementObjectId;
            hitData.elem = status.hit.elem;
            hitData.elemAtk = status.hit.elemAtk;
            hitData.attribute = status.hit.attribute;
            // Num1 is set to a fixed 30 on every copy instead of taking the target's value.
            hitData.Num1 = 30.0f;
            absorbBuffHitDatas.Add(hitData);

            //バフを終わらせる
            status.End();
            // The target loses the buff here, before any effect plays or the copy is applied to
            // this monster.
            targetCharacter.RemoveStatus(absorbStatus);
        }

        //吸収するバフがないのなら削除
        if( 0 >= absorbBuffHitDatas.Count)
        {
            return;
        }

        //演出
        {
            // Effects play only when at least one buff was taken: one is parented to the target
            // and one to this monster, so each follows its owner.
            EffectController absorb = Singleton<EffectManager>.I.Create(2065, TargetObject.myTransform);
            absorb.Parent = TargetObject.myTransform;
        }
        {
            EffectController eff = Singleton<EffectManager>.I.Create(2833, myTransform);
            eff.Parent = myTransform;
        }
    }
    /// <summary>
    /// Applies every stored copy to this monster and then drops the list, so one absorption is
    /// applied only once. Without a prior BuffAbsorbStart it only sets the list to null.
    /// </summary>
    protected void BuffAbsorb()
    {
        //  保持しているステータスを再適用する
        if (null != absorbBuffHitDatas && absorbBuffHitDatas.Count > 0)
        {
            foreach( AttackTable.HitData hitData in absorbBuffHitDatas)
            {
                CharacterStatus status = SetupStatus(hitData);
            }
        }
        //  吸収は完了したので破棄
        absorbBuffHitDatas = null;
    }

    /// <summary>
    /// Kills the head first so that the pair dies together.
    /// </summary>
    public override void Death()
    {
        if ( null != headMonster )
        {
            headMonster.Death();
        }

        base.Death();
    }

    /// <summary>
    /// Casts the hit's effect to a status type and reuses an existing status of that type or adds
    /// the matching component. It then sets the status up from the hit and registers it. Types
    /// outside the six absorbable ones return null and change nothing.
    /// </summary>
    protected CharacterStatus SetupStatus( AttackTable.HitData hitData )
    {
        Refer.Status status = (Refer.Status)hitData.effect;

        CharacterStatus chstatus = GetStatus(status);
        if ( null == chstatus )
        {
            switch (status)
            {
                case Refer.Status.AtkUp: chstatus = gameObject.AddComponent<CharacterStatusAtkUp>();  break;
                case Refer.Status.AtkDown: chstatus = gameObject.AddComponent<CharacterStatusAtkDown>(); break;
                case Refer.Status.DefUp: chstatus = gameObject.AddComponent<CharacterStatusDefUp>(); break;
                case Refer.Status.DefDown: chstatus = gameObject.AddComponent<CharacterStatusDefDown>(); break;
                case Refer.Status.SpeedUp: chstatus = gameObject.AddComponent<CharacterStatusSpeedUp>(); break;
                case Refer.Status.DebuffSpeedDown: chstatus = gameObject.AddComponent<CharacterStatusDebuffSpeedDown>(); break;
                default: return null;
            }
        }

        chstatus.Setup(this, hitData);
        AddStatus(chstatus);

        return chstatus;
    }

    /// <summary>
    /// Running always uses the walk motion and the walk speed.
    /// </summary>
    public override void PlayMotionRun()
    {
        PlayMotionWalk();
    }

    public override float GetRunSpeed()
    {
        return GetWalkSpeed();
    }
}
