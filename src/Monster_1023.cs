/*
 * Drives the head half of the pair. It finds its body's stage entry, which has the same group and
 * a cluster id one lower, then resolves the live Monster_1022. Each frame it pins itself to the
 * body's Head_Pos bone, copies the body's target and mirrors the body's bad-status, idle and
 * damage motions. The head takes no hits, damage, statuses or knockback, and it dies only when its
 * body is missing or dead; only the owning instance calls Death. The body's GameObject reaches the
 * AI through the BodyMonster parameter.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Monster_1023 : MiddleMonster
{
    private EnemyAIController aiController;

    /// <summary>
    /// AI parameter that receives the body's GameObject once both the parameter and the body exist.
    /// </summary>
    private AISystem.GameObjectParameter bodyMonsterParameter = null;
    private InGameManager.Enemy bodyEnemyData = null;
    private Monster_1022 bodyMonster = null;

    /// <summary>
    /// The body's Head_Pos bone, found once the body is known; the head's position follows it every
    /// frame after that.
    /// </summary>
    private Transform bodyAttachTransform = null;

    protected override void Start()
    {
        base.Start();

        aiController = controller as EnemyAIController;

        if (null != aiController && null != aiController.aiRuntimeController)
        {
            bodyMonsterParameter = (AISystem.GameObjectParameter)aiController.aiRuntimeController.controller.GetParameter("BodyMonster");
            if(null != bodyMonsterParameter && null != bodyMonster)
            {
                bodyMonsterParameter.Value = bodyMonster.gameObject;
            }
        }

        foreach (KeyValuePair<int, InGameManager.Stage> stage in Singleton<InGameManager>.I.stages )
        {
            if ( stage.Value.enemies.Contains( stageEnemyData ) )
            {
                List<InGameManager.Enemy> enemies = stage.Value.enemies.FindAll(o => o.data.group == stageEnemyData.data.group);

                // The body's cluster id is the head's minus one: head 5 looks for body 4.
                int bodyEnemyDataClusterId = stageEnemyData.data.clusterId -1;
                bodyEnemyData = enemies.Find(o => o.data.clusterId == bodyEnemyDataClusterId);
                break;
            }
        }

        // Turns off hit detection and hides the head from targeting.
        SetHitMode(false);
        IsTargetable = false;
        IsNonTarget = true;
    }

    protected override void Update()
    {
        base.Update();

        if (null == aiController)
        {
            aiController = controller as EnemyAIController;

            if (null != aiController && null != aiController.aiRuntimeController)
            {
                bodyMonsterParameter = (AISystem.GameObjectParameter)aiController.aiRuntimeController.controller.GetParameter("BodyMonster");

                if ( null != bodyMonsterParameter && null != bodyMonster )
                {
                    bodyMonsterParameter.Value = bodyMonster.gameObject;
                }

                if (IsAlive())
                {
                    Idle(false);
                }
            }
        }

        // Until the body is found, the rest of the update is skipped. If the lookup fails, the
        // owning instance kills the head, so a head without a matching body does not stay alive.
        if (null == bodyMonster)
        {
            if ( bodyEnemyData != null )
            {
                bodyMonster = Singleton<CharacterManager>.I.GetEnemiesFromGroup(GroupID).Find(o => o.stageEnemyData == bodyEnemyData) as Monster_1022;
            }

            if (null == bodyMonster)
            {
                if (IsOriginal || IsStandalone)
                {
                    Death();
                }
                return;
            }

            if ( null != bodyMonsterParameter )
            {
                bodyMonsterParameter.Value = bodyMonster.gameObject;
            }
        }
        else
        {
            // A dead body ends the head too; the IsDead check keeps Death from being called again
            // every frame.
            if (bodyMonster.IsDead() && !IsDead())
            {
                if (IsOriginal || IsStandalone)
                {
                    Death();
                }
                return;
            }

            // The bone is searched on the first frame that has a body, and the head is moved to it
            // from the next frame on.
            if (null == bodyAttachTransform)
            {
                bodyAttachTransform = StageObject.FindTransformInChildren(bodyMonster.myTransform, "Head_Pos");
            }
            else
            {
                myTransform.position = bodyAttachTransform.position;

                // 1022の索敵ターゲットがいたら索敵ターゲット判定をコピーしておく
                if (bodyMonster.TargetObject != TargetObject)
                {
                    SetTargetObject(bodyMonster.TargetObject);
                }

            }

            // A bad status on the body overrides the motion and skips target lookup; otherwise the
            // idle motion is applied only while in the idle state.
            if (bodyMonster.HaveBadStatus())
            {
                ChangePlayMotion((int)EnemyMotionKind.badStatus);
            }
            else
            {
                if (StateContext.CurrentState is CharacterStateIdle)
                {
                    ChangePlayMotion((int)EnemyMotionKind.idle);
                }

                LookupTarget();
            }

            if (IsOriginal || IsStandalone)
            {
                // A hit on the body makes the owning head go idle and play the damage motion.
                if (bodyMonster.StateContext.CurrentState is CharacterStateDamage)
                {
                    if (IsOriginal || IsStandalone)
                    {
                        Idle(false);
                    }
                    ChangePlayMotion((int)EnemyMotionKind.damage);
                }
            }
        }
    }

    protected override void SetupShadow()
    {
        if (0 == shadows.Count)
        {
            string[] names = { "Root",
                               };

            SearchShadows(names, myTransform, ref shadows);
        }

        base.SetupShadow(0.75f);
    }

    /// <summary>
    /// Skips the cross-fade when that motion is already current, so calling this every frame does
    /// not restart the animation.
    /// </summary>
    private void ChangePlayMotion(int id)
    {
        string name = GetMotionName(id);

        if ( name == currentAnimationName )
        {
            return;
        }

        currentAnimationName = name;
        Motion.CrossFade(animation, currentAnimationName, -1.0f);
    }

    /// <summary>
    /// Incoming statuses are ignored.
    /// </summary>
    public override void Status(StatusData status)
    {

    }

    /// <summary>
    /// Returns 0 for every hit and changes nothing.
    /// </summary>
    public override Int32 Damage(DamageData damage)
    {
        // 落として削除するまで無敵

        return 0;
    }

    protected override bool CanKnockBack()
    {
        return false;
    }

    /// <summary>
    /// Keeps the head out of the boss name display and off the minimap.
    /// </summary>
    public override bool IsShowNameBossAppear() { return false; }

    public override bool IsDisplayMinimap() { return false; }

}
