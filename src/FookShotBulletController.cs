/*
 * Drives a hookshot projectile that flies out from the shooter and draws a rope between the hook
 * and the shooter's weapon. It then retracts, warps the shooter to what it hit, or drags a hit
 * enemy toward the shooter. Update sets the rigidbody velocity from Speed, the out/back sign and a
 * distance-based factor, pulls any captured enemy, and carries the hook along with the shooter's
 * horizontal movement. FixedUpdate re-lays the rope, turns the hook back beyond RANGE, and removes
 * the bullet once the hook is behind the shooter. SetupBulletController must run first, because it
 * sets the rope anchor and the shooter's starting position.
 */
using UnityEngine;

public class FookShotBulletController : BulletController
{
    // フックショットの伸びる速度係数
    private const float SPEED_FACT_MAX = 3.0f;
    /// <summary>
    /// The outward factor is clamped between these two, so the hook keeps moving at 0.2 even close
    /// to RANGE.
    /// </summary>
    private const float SPEED_FACT_MIN = 0.2f;

    // フックショットの射程
    private const float RANGE = 6.5f;

    // 引き寄せ対象のキャラ
    private Character m_AttractedEnemy = null;

    // ヒットエフェクト
    private EffectController m_HitEffect = null;

    // フックショットのオブジェクト
    private GameObject m_Cylinder = null; // ロープ（円柱）
    private GameObject m_Fook = null;  // フック
    /// <summary>
    /// Rope anchor. It stays null until SetupBulletController runs, and while it is null UpdatShot
    /// neither draws the rope nor checks for the return point.
    /// </summary>
    private Transform m_WepTrans = null; // ステ武器の位置

    // 引き寄せ対象に飛んで行くスピード係数
    private float m_SpeedFact = SPEED_FACT_MAX;

    /// <summary>
    /// Shooter position when the hook was last shifted. SyncPosition measures the shooter's
    /// movement from this value.
    /// </summary>
    Vector3 m_PreShooterPos;

    /// <summary>
    /// Set once WarpToTarget commits. From then on SyncPosition stops dragging the hook with the
    /// shooter.
    /// </summary>
    bool m_IsWarp = false;

    /// <summary>
    /// True while the hook extends. Range, sticking into stage or objects, hitting the Monster_2007
    /// type and capturing an enemy all set it false, and nothing here sets it back to true.
    /// </summary>
    private bool m_IsGoAhead = true;

    // 進行方向（進む時は1、戻る時は-1）
    private int Direction
    {
        get
        {
            return m_IsGoAhead ? 1 : -1;
        }
    }

    // 引き寄せ中か
    private bool IsAttracting
    {
        get
        {
            return m_AttractedEnemy != null;
        }
    }

    protected override void Start()
    {
        base.Start();

        // The rope starts with zero length, and UpdatShot stretches it each physics step.
        SetUpRope();

        m_Fook = transform.FindChild("hook").gameObject;
    }

    // ロープの初期設定
    private void SetUpRope()
    {
        m_Cylinder = transform.FindChild("fookShotRope").gameObject;
        m_Cylinder.transform.localPosition = Vector3.zero;
        m_Cylinder.transform.localScale = new Vector3(0.06f, 0.0f, 0.06f);
        // Rotating 90 degrees about X lays the cylinder's length axis, local Y, along the
        // projectile's forward axis.
        m_Cylinder.transform.localRotation = Quaternion.Euler(90, 0, 0);
    }

    protected override void Update()
    {
        CalcTime();
        // Velocity is driven only while the rigidbody is non-kinematic and speed is positive.
        if (rigidbody.isKinematic == false && speed > 0.0f)
        {
            // For example, Speed 10 at distance 0 going out gives 10 × 1 × 3 = 30 units/s forward,
            // and returning with no capture gives 10 × -1 × 3 = -30.
            rigidbody.velocity = myTransform.forward * Speed * Direction * m_SpeedFact;
        }

        // 引き寄せ対象が決まったら、引き寄せ対象を自分の方まで引き寄せている
        UpdateAttractedEnemy();

        SyncPosition();
    }

    protected override void FixedUpdate()
    {
        // Rope layout and the range and return checks run in the physics step, while velocity is
        // set in Update.
        UpdatShot();
    }

    void SyncPosition()
    {
        if (m_IsWarp)
        {
            return;
        }

        var shooterCharacter = shooter as Character;
        if(null == shooterCharacter)
        {
            return;
        }
        Vector3 deltaPos = shooterCharacter.myTransform.position - m_PreShooterPos;
        // Only horizontal shooter movement is carried over. A move under 0.02 units is neither
        // applied nor recorded, so slow drift builds up until it crosses the threshold and is then
        // applied all at once.
        deltaPos.y = 0;
        if(deltaPos.magnitude < 0.02f)
        {
            return;
        }
        transform.position += deltaPos;
        m_PreShooterPos = shooterCharacter.myTransform.position;
    }

    private void UpdatShot()
    {
        var shooterCharacter = shooter as Character;
        if (null == shooterCharacter)
        {
            return;
        }

        // A rolling shooter cancels the hookshot at once.
        if (shooterCharacter.IsRolling() == true)
        {
            RemoveBullet();
            return;
        }

        // 武器が設定されていなければ処理せず
        if(null == m_WepTrans)
        {
            return;
        }

        // ロープTransform情報変更
        Vector3 pos = (m_Fook.transform.position + m_WepTrans.position) / 2.0f;
        pos.y = transform.position.y;
        m_Cylinder.transform.position = pos;

        float distance = Vector3.Distance(m_Fook.transform.position, m_WepTrans.position);
        var scale = m_Cylinder.transform.localScale;
        // The Y scale is the distance × 0.48, so a 5-unit gap gives a scale of 2.4.
        scale.y = distance * 0.48f;
        m_Cylinder.transform.localScale = scale;

        Vector3 localPos = m_Cylinder.transform.localPosition;
        // Zeroing local X keeps the rope on the projectile's sideways centreline even when the
        // weapon sits off to one side.
        localPos.x = 0;
        m_Cylinder.transform.localPosition = localPos;

        // 指定の範囲以上は進まないようにしている
        if (distance > RANGE)
        {
            m_IsGoAhead = false;
        }

        // 戻り地点からの距離によってフックショットのスピードを調整している
        m_SpeedFact = GetSpeedFact(distance);

        if (m_IsGoAhead)
        {
            return;
        }

        // キャラがフックショットの戻り地点に来たら消す
        Vector3 forward = m_Fook.transform.position - shooterCharacter.myTransform.position;
        // Once returning, the bullet is removed when the hook lies behind the shooter's facing
        // direction, which is when the dot product of the shooter's forward and the
        // shooter-to-hook vector turns negative.
        float dot = Vector3.Dot(shooterCharacter.myTransform.forward, forward);
        if (dot < 0.0f)
        {
            RemoveBullet();
        }
    }

    // 引数の距離に応じてスピード係数を計算する
    private float GetSpeedFact(float distance)
    {
        // 移動方向に飛ばす時
        if (m_IsGoAhead == true)
        {
            // 距離に応じて小さくなっている。
            float dist = SPEED_FACT_MAX * (RANGE - distance) / RANGE;
            // The outward factor falls linearly: distance 0 gives 3.0, distance 3.25 gives 1.5,
            // and anything from about 6.07 onward clamps to 0.2.
            return Mathf.Clamp(dist, SPEED_FACT_MIN, SPEED_FACT_MAX);
        }

        // 引き寄せ時はスピードを速める
        if (IsAttracting == true)
        {
            // A return with a captured enemy uses 1.2, below the plain return's 3.0. The same
            // factor scales the pull in UpdateAttractedEnemy.
            return 1.2f;
        }

        return SPEED_FACT_MAX;
    }

    /// <summary>
    /// Checks run in a fixed order: stage, hookshot target, stage object, then the three character
    /// kinds. The first match wins, and a collider matching none of them leaves the hook flying.
    /// </summary>
    protected override void OnHit(Collider colliHitOther)
    {
        // 引き寄せ中は何にも当たらない
        if (IsAttracting == true)
        {
            return;
        }

        // ステージに刺さる時
        if (colliHitOther.gameObject.layer == LayerMask.NameToLayer("Stage"))
        {
            m_IsGoAhead = false;
            return;
        }

        // フックショット用のターゲットに当たった時
        FookShotTarget target = colliHitOther.GetComponent<FookShotTarget>();
        if (null != target)
        {
            // Only dedicated hookshot targets get the hit sound and effect; warps onto monsters do
            // not.
            WarpToTarget(target);

            CreateHitEffect();

            return;
        }

        // オブジェクトに刺さる時
        if (colliHitOther.gameObject.layer == LayerMask.NameToLayer("StageObject"))
        {
            m_IsGoAhead = false;
            return;
        }

        // キャラに当たった時
        Character character = colliHitOther.GetComponent<Character>();
        if (null != character)
        {
            // あしゅらマン
            if (IsValidAshuraman(character))
            {
                character.OnHitFookShot();
                // This case only turns the hook back; the character is notified but is neither
                // pulled nor warped to.
                m_IsGoAhead = false;
                return;
            }

            // 巨大テンシノヒトリムシ
            if (IsEnableAttractEnemy(character))
            {
                // Capturing disables the collider and starts the return. After that,
                // UpdateAttractedEnemy drags the enemy every frame.
                SetAttractEnemy(character);
                character.OnHitFookShot();
                return;
            }

            // 攻撃不可能なキャラ
            if (IsEnableWarpToEnemy(character))
            {
                WarpToTarget(character);
                character.OnHitFookShot();
                return;
            }
        }
    }

    // ヒットエフェクトを生成
    private void CreateHitEffect()
    {
        // サウンドの再生
        SoundManager.I.PlaySE(SoundManager.SE.FookShotHit.ToString(), false);

        // The handle is kept so OnDestroy can remove the effect together with the bullet.
        m_HitEffect = EffectManager.I.Create(EffectManager.Effect.FookShotHit, myTransform);
    }

    /// <summary>
    /// 説明: スルーする (できる) 指定のColliderか
    /// 引数: 指定のCollider
    /// 返値: スルーする (できる) か
    /// </summary>
    private bool IsThroughEnable(Collider collider)
    {
        // ステージのレイヤー、ステージオブジェクトのレイヤーならスルーしない
        if (collider.gameObject.layer == LayerMask.NameToLayer("Stage") ||
            collider.gameObject.layer == LayerMask.NameToLayer("StageObject")
        )
        {
            // Every layer other than Stage and StageObject counts as passable.
            return false;
        }

        return true;
    }

    public override void Setup(GlobalDataManager.ProjectileWeapon weaponData, Transform startTransform)
    {
        // 速度セットアップ
        base.Setup(weaponData, startTransform);

        // ダメージなし、当たり判定の移動速度を抑える
        if (attackCollision != null)
        {
            attackCollision.isForcedCutSpAdd = true;
            attackCollision.attack.IsIgnoreDamage = true;
        }
    }

    public override void SetupBulletController(StageObject shooter, float speed, int nowAttackValue, AttackTable.HitData hitData)
    {
        base.SetupBulletController(shooter, speed, nowAttackValue, hitData);

        // Without a shooter the anchor stays null, so the rope is never drawn.
        if (Shooter == null)
        {
            return;
        }

        Transform tmp = Shooter.SearchTransform("WepPos_R");
        // Falls back to the shooter's own transform when no WepPos_R transform is found.
        m_WepTrans = tmp != null ? tmp : Shooter.myTransform;

        // Sets the starting point that SyncPosition measures movement from.
        m_PreShooterPos = Shooter.myTransform.position;
    }

    // 飛んでいる状態から、ターゲットの位置にワープする
    private void WarpToTarget(StageObject target)
    {
        var shooterCharacter = shooter as Character;

        // キャラが存在しないor瀕死であければ戻す
        if (null == shooterCharacter)
        {
            RemoveBullet();
            return;
        }
        if (shooterCharacter.IsDead())
        {
            RemoveBullet();
            return;
        }

        // 弾のCollider無効
        gameObject.collider.enabled = false;

        // 弾の移動を止める
        Speed = 0;
        // The frozen hook stays at the hit point while the shooter travels to the target.
        rigidbody.velocity = Vector3.zero;

        m_IsWarp = true;

        bool isCoop = (CoopManager.IsValid() && CoopManager.I.IsCoop);
        // In two-player co-op on the original side, the first alive, standalone friend other than
        // the shooter is snapped to the shooter's pose and given its own warp. Control then falls
        // through so the shooter warps as well.
        if (isCoop && CoopManager.I.IsCoop2p && shooterCharacter.IsOriginal)
        {
            // 2p先を操作してる場合はフックショットしてる方の反対側のキャラが移動する。
            var charaList = CharacterManager.I.GetActiveFriends();
            foreach (var chara in charaList)
            {
                if(chara == shooterCharacter)
                {
                    continue;
                }
                if(chara.IsStandalone == false)
                {
                    continue;
                }
                if(chara.IsAlive() == false)
                {
                    continue;
                }
                chara.myTransform.position = shooterCharacter.myTransform.position;
                chara.myTransform.rotation = chara.TargetRotate = shooterCharacter.myTransform.rotation;

                var warpState2 = new CharacterStateFookShotMove(chara, target);
                chara.StateContext.SetState(warpState2);
                break;
            }
        }
        else if (isCoop && shooterCharacter.IsPuppet)
        {
            // 2P操作されている相手側は何もしない
            // 押されているキャラはステートは発動側の処理の中でセットしている
            return;
        }

        // Only the shooter's state receives this bullet; the partner and helper states get only
        // the target.
        var warpState = new CharacterStateFookShotMove(shooterCharacter, target, this);
        shooterCharacter.StateContext.SetState(warpState);

        // 追従Helperを引っ張る
        var helper = CharacterManager.I.helper;
        // A living follower helper is teleported to the shooter and warps along in every
        // non-puppet case.
        if (helper != null && helper.IsAlive())
        {
            helper.myTransform.position = shooterCharacter.myTransform.position;
            helper.myTransform.rotation = helper.TargetRotate = shooterCharacter.myTransform.rotation;

            var warpState2 = new CharacterStateFookShotMove(helper, target);
            helper.StateContext.SetState(warpState2);
        }
    }

    #region 引きよせ系

    // キャラを次のフックショットの当たり判定で捕獲する
    private void SetAttractEnemy(Character enemy)
    {
        m_AttractedEnemy = enemy;
        m_IsGoAhead = false;
        // Turning back and disabling the collider ensures no later hit can replace the captured
        // enemy.
        gameObject.collider.enabled = false;
    }

    // 引数のキャラは、冷凍マンモスの様に、フックショットで引きよせる対象か
    private bool IsEnableAttractEnemy(Character enemy)
    {
        if (IsValidEnemy(enemy) == false)
        {
            return false;
        }

        if (enemy.IsAttractEnabled == false)
        {
            return false;
        }

        // プレイヤーの場合は、掴まれるかどうか
        if (enemy as Player)
        {
            if (enemy.IsEnablePush() == false)
            {
                return false;
            }
        }

        // A shooter that is not a Character can never attract.
        var character = shooter as Character;
        // 撃ったのがキャラか
        if (character == null)
        {
            return false;
        }

        return true;

    }

    // 引数キャラは、トリックンの様にワープ先となり、フックショットで当たったら必ず戻るキャラか
    private bool IsEnableWarpToEnemy(Character enemy)
    {
        if (IsValidEnemy(enemy) == false)
        {
            return false;
        }

        // This rule excludes attraction: only monsters whose IsAttractEnabled is false can be
        // warped to.
        if (enemy.IsAttractEnabled == true)
        {
            return false;
        }

        // モンスターか
        Monster monster = enemy as Monster;
        if (monster == null)
        {
            return false;
        }

        // 撃ったのがキャラか
        Character character = shooter as Character;
        if (character == null)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Both hit rules and the per-frame pull require an enemy that is non-null, active in the
    /// hierarchy, alive, with its character controller enabled and in hit mode.
    /// </summary>
    private bool IsValidEnemy(Character enemy)
    {
        if (enemy == null)
        {
            return false;
        }

        if (!enemy.gameObject.activeInHierarchy)
        {
            return false;
        }

        if (enemy.IsDead())
        {
            return false;
        }

        if (!enemy.characterController.enabled)
        {
            return false;
        }

        if (!enemy.IsHitMode())
        {
            return false;
        }

        return true;
    }

    private bool IsValidAshuraman(Character enemy)
    {
        if (!IsValidEnemy(enemy))
        {
            return false;
        }

        // Only the Monster_2007 type takes this branch.
        Monster_2007 ashuraman = enemy as Monster_2007;
        if (ashuraman == null)
        {
            return false;
        }

        return true;
    }

    // 引き寄せ対象キャラを引きつける
    private void UpdateAttractedEnemy()
    {
        // The enemy is re-checked every frame, and null fails at once. If the captured enemy dies
        // or leaves hit mode the pull stops, but m_AttractedEnemy stays set, so OnHit keeps
        // ignoring hits.
        if (IsEnableAttractEnemy(m_AttractedEnemy) == false)
        {
            return;
        }

        // キャラと引き寄せ対象の距離を計算
        Vector3 v = (shooter.myTransform.position - m_AttractedEnemy.myTransform.position);
        // ２次元同士の距離を計算するので、ショットの高さではなく、0を高さとする
        v.y = 0f;

        // The pull speed toward the shooter is Speed × m_SpeedFact; Speed 10 with the 1.2 return
        // factor gives 12 units/s. SimpleMove takes a per-second velocity and applies gravity
        // itself.
        Vector3 enableVec = (v.normalized * Speed * m_SpeedFact);
        // フックショットシューターに近づけていく
        m_AttractedEnemy.characterController.SimpleMove(enableVec);
    }

    #endregion

    protected override void OnDestroy()
    {
        base.OnDestroy();

        var chara = shooter as Character;
        if (chara == null)
        {
            return;
        }

        // 回避、死亡、被食（丸焦げに退避）中ではない時に、フックショットのアクションによってスペシャル状態になっていたら通常状態にする
        if (!chara.IsRolling() &&
            !chara.IsDead() &&
            !chara.IsPredation() &&
            chara.StateContext.CurrentState != null &&
            chara.StateContext.CurrentState is PlayerStateAction)
        {
            // フックショットの技か
            var action = chara.StateContext.CurrentState as PlayerStateAction;
            if (action.SkillId == 18 || action.SkillId == 19)
            {
                // A shooter still in a player action state, and not rolling, dead or in predation,
                // is sent back to idle, so destroying the hook ends its action.
                chara.Idle(false);
            }
        }

        // エフエクト削除
        if (m_HitEffect != null)
        {
            // Removes the effect created by CreateHitEffect, if any.
            EffectManager.I.Destroy(m_HitEffect);
        }
    }
}
