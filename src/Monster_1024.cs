/*
 * Controls a flying monster that grabs characters. StartCatch takes a bone name and a radius and
 * sets up a grab sphere. Each frame, UpdateCatch then grabs every original or standalone friend
 * whose centre lies inside that sphere, until EndCatch or ReleaseChara clears the radius.
 * CatchDamage hurts everyone currently held, and playing the damage motion releases them all. Hit
 * detection and visibility come back when most actions end and when the AI controller first
 * appears, which also resets the IsTackled flag.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Monster_1024 : MiddleMonster
{
    private EnemyAIController aiController;

    /// <summary>
    /// AI flag read from the runtime controller; it is set false when the controller first becomes
    /// available in Update.
    /// </summary>
    private AISystem.BoolParameter isTackledParameter = null;

    /// <summary>
    /// Zero or less disables grabbing; StartCatch sets it and EndCatch resets it to 0.
    /// </summary>
    private float             catcherRadius;  // 掴み判定半径
    /// <summary>
    /// Shadow object returned by base.SetupShadow; SetObjVisible toggles it along with the model
    /// and relies on it being set.
    /// </summary>
    private GameObject        shadowRoot;     // 影のオブジェクト

    protected override void Awake()
    {
        base.Awake();

        RotateSpeed = 3.0f;
    }

    protected override void SetupShadow()
    {
        if (0 == shadows.Count)
        {
            string[] names = { "Spine",
                               "Mouth",
                               "Wing2_L",
                               "Wing2_R",
                               "Wing3_L",
                               "Wing3_R",
                               "Tail1",
                               "Tail3",
                             };

            SearchShadows(names, myTransform, ref shadows);
        }
        shadowRoot = base.SetupShadow(0.75f);
    }

    public override CharacterStateMoveTurning MoveTurning()
    {
        CharacterStateMoveTurning result = new CharacterStateMoveTurning(this);
        // Turns for a random 0.5 to 1 second at speed 1 and makes that the current state.
        result.timer = UnityEngine.Random.Range(0.5f, 1.0f);
        result.speed = 1.0f;
        StateContext.SetState(result, true);
        return result;
    }

    protected override void Start()
    {
        base.Start();

        aiController = controller as EnemyAIController;

        if ( null != aiController && null != aiController.aiRuntimeController )
        {
            isTackledParameter = (AISystem.BoolParameter)aiController.aiRuntimeController.controller.GetParameter("IsTackled");
        }
    }

    protected override void Update()
    {
        base.Update();

        if ( null == aiController )
        {
            aiController = controller as EnemyAIController;

            // On the first frame the controller exists, this clears IsTackled, restores hits and
            // visibility, releases anyone held and idles a living monster.
            if (null != aiController && null != aiController.aiRuntimeController )
            {
                isTackledParameter = (AISystem.BoolParameter)aiController.aiRuntimeController.controller.GetParameter("IsTackled");
                isTackledParameter.Value = false;

                SetHitMode(true);
                SetObjVisible(true);
                ReleaseAllCatchCharacter(true);

                if (IsAlive())
                {
                    Idle(false);
                }
            }
        }

        UpdateCatch();
    }

    private void Down()
    {
        // Calls Down with a random value from 1 to 1.5.
        Down(UnityEngine.Random.Range(1.0f, 1.5f));
    }

    public override void PlayMotionDownStart()
    {
        currentAnimationName = "anm_11024005_s";
        Motion.CrossFade(animation, currentAnimationName, -1.0f);
    }

    public override void PlayMotionDown()
    {
        currentAnimationName = "anm_11024005_l";
        Motion.CrossFade(animation, currentAnimationName, -1.0f);
    }

    public override void PlayMotionDownEnd()
    {
        currentAnimationName = "anm_11024005_e";
        Motion.CrossFade(animation, currentAnimationName, -1.0f);
    }

    public override void PlayMotionRun()
    {
        PlayMotionWalk();
    }

    /// <summary>
    /// Any damage motion also ends grabbing and drops every held character.
    /// </summary>
    public override void PlayMotionDamage()
    {
        base.PlayMotionDamage();
        ReleaseChara();
    }

    /// <summary>
    /// Hides or shows both the model and its shadow.
    /// </summary>
    public void SetObjVisible(bool isVisible)
    {
        shadowRoot.SetActive(isVisible);
        SetVisible(isVisible);
    }

    //------------------------------------------------------------------
    /*!
    @brief アクション完了
    @param[in] skill ActionSkillTable.Data アクション
    */
    //------------------------------------------------------------------
    public override void OnActionEnd(ActionSkillTable.Data skill)
    {
        base.OnActionEnd(skill);

        // After the grab and release actions the monster stays as it is; every other action
        // restores hit detection and visibility.
        if( GetEnemySkillId(5) == skill.skillId || // くっつき（掴み）アクション開始
            GetEnemySkillId(7) == skill.skillId)   // 放し飼いアクション開始
        {
            return;
        }

        SetHitMode(true); // 当たり判定生成
        SetObjVisible(true);
    }

    // 掴み更新
    private void UpdateCatch()
    {
        // Grabs only while a radius is set and a catch bone exists.
        if( 0 < catcherRadius && null != CatchTransform)
        {
            // The sphere centres midway between the monster and the catch bone: monster at (0,0,0)
            // and bone at (4,2,0) give (2,1,0).
            Vector3 centerPosition = (myTransform.position + CatchTransform.position) * 0.5f;
            List<Character> charaList = Singleton<CharacterManager>.I.SearchValidFriends();

            foreach( Character chara in charaList)
            {
                if(false == chara.IsOriginal && false == chara.IsStandalone)
                {
                    continue;
                }

                // 捕食状態何もしない
                if ( chara.StateContext.CurrentState is CharacterStatePredation )
                {
                    continue;
                }

                // Squared distances are compared, so no square root is needed; a character still
                // inside is passed to CatchCharacter again on later frames.
                if((chara.GetCenterPosition() - centerPosition).sqrMagnitude < (catcherRadius * catcherRadius))
                {
                    CatchCharacter(chara);
                }
            }
        }
    }

    /// <summary>
    /// args[0] must be the bone name and args[1] a float radius; the casts throw if the types
    /// differ.
    /// </summary>
    private void StartCatch(object[] args)
    {
        string target = (string)args[0];
        float radius = (float)args[1];

        // Releases anyone held before setting up a new grab; if the bone is not found,
        // catcherRadius keeps its old value.
        ReleaseAllCatchCharacter(false);

        Transform catchTrans = SearchTransform(target);
        if(null == catchTrans)
        {
            return;
        }

        SetCatchTransform(catchTrans);

        float scale = 1.0f;
        if (null != stageEnemyData)
        {
            scale = stageEnemyData.param.scale;
        }
        // The radius scales with the stage enemy's scale: radius 2 at scale 1.5 gives 3, and
        // without stage data the scale stays 1.
        catcherRadius = scale * radius;
    }

    private void EndCatch()
    {
        catcherRadius = 0;
    }

    /// <summary>
    /// 掴みダメージ
    /// </summary>
    /// <param name="attackId">攻撃ID</param>
    public void CatchDamage(int attackId)
    {
        // Builds one attack collision from the given attack id and shares it for all held
        // characters, each hurt at its weak point relative to this monster.
        AttackCollision att = AttackCollision.CreateAttackBoxCollision(this, gameObject, currentAttack, attackId, Vector3.zero, Vector3.one, string.Empty, 0.1f);
        
        Character[] charas = GetCatchCharacters();
        if( null != charas)
        {
            foreach (Character chara in charas)
            {
                chara.BeHurt(chara.GetWeakPointTransform(this).gameObject, att);
            }
        }
    }

    private void ReleaseChara()
    {
        EndCatch();
        ReleaseAllCatchCharacter(true);
    }

    protected override void OnActionEndRelease(ActionSkillTable.Data skill)
    {
        // Skips the base release handling for the skill-9 action, but only when no action is
        // running.
        if (false == IsActingAction() && skill.skillId == GetEnemySkillId(9))
        {
            return;
        }

        base.OnActionEndRelease(skill);
    }

    
    public override CharacterStatus AddStatus(CharacterStatus status)
    {
        // Poison added to this monster gets a DamageRate of 10 before it is registered.
        if (status is CharacterStatusPoison)
        {
            CharacterStatusPoison p = status as CharacterStatusPoison;
            p.DamageRate = 10;
        }
        return base.AddStatus(status);
    }



}
