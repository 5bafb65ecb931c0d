/*
 * Turret that runs Idle → Targetting → Shoot → Idle, with Damage and Dead able to interrupt. Idle
 * picks a random living, targetable friend inside a 10-unit, 360° AngleArea and marks its position
 * with a lock-on effect. Targetting turns the Yrotate node toward that point horizontally until
 * within 3°. Shoot fires four curved bullets from four muzzles at staggered times, then waits
 * before resetting. Critical damage, death and leaving the Playing stage state clear the target,
 * lock-on, shot count and shoot flag.
 */
using UnityEngine;
using System.Collections.Generic;

public class RocketLauncher : BreakableObjectBase {
    
    private enum Step
    {
        Idle = 0,
        Targetting = 1,
        Shoot = 2,
        Damage = 3,
        Dead = 4,
		Max,
    }
    
    private AngleArea angleArea;
    /// <summary>
    /// One muzzle per shot, indexed by shotCount 0 to 3.
    /// </summary>
    private Transform[] shotTransform                   = new Transform[4];
    private float shotTimer                             = 0f;
    private int shotCount                               = 0;
    /// <summary>
    /// Null means there is no target. A value is the position captured at selection, so the turret
    /// does not track a target that moves afterwards.
    /// </summary>
    private Vector3? targetPosition                     = null;
    
    private Transform rotateNode;
    
    private EffectController lockOnEffect = null;
    
    private Step step = Step.Idle;
    
    protected override void HitReaction(Collider collider) {
        base.HitReaction(collider);
        
        AttackCollision _ac = collider.gameObject.GetComponent<AttackCollision>();
        this.HitReaction_impl(_ac);
    }
    
    /// <summary>
    /// Both HitReaction overloads end here: a hit from a Player ends that player's stealth.
    /// </summary>
    private void HitReaction_impl( AttackCollision ac )
    {
        if (ac == null)
            return;

        var attacker = ac.Attacker as Player;        
        if ( attacker != null )
        {
            attacker.EndStealth();
        }
    }
    
    protected override void HitReaction(AttackCollision ac) {
        base.HitReaction(ac);
        this.HitReaction_impl(ac);
    }
    
    public override void PlayBreakEffect() {
    }

    public override void PlayBreakSE() {
    }

    protected override void Start() {
        base.Start();
        
        // カメラが大きく動きすぎるため
        isPlayScaleDestroyEffect = false;
        // 壊れたはずなのにコリジョンが残り続けるため
        isColliderBreak = false;
        
        // 射角
        this.angleArea = ((GameObject)Instantiate(Resources.Load("Common/Prefabs/AngleArea"))).GetComponent<AngleArea>();
        this.angleArea.transform.parent = this.transform;
        this.angleArea.transform.localPosition = Vector3.zero;
        this.angleArea.transform.localRotation = Quaternion.identity;
        this.angleArea.transform.localScale = Vector3.one;
        this.angleArea.owner = this;
        this.angleArea.renderer.enabled = false;
        this.angleArea.radius = 10.0f;
        // A 360° area of radius 10 acts as a circle around the turret, and its renderer is hidden.
        this.angleArea.degree = 360f;
        
        // 発射位置
        this.shotTransform[0] = this.SearchTransform("shoot1");
        this.shotTransform[1] = this.SearchTransform("shoot2");
        this.shotTransform[2] = this.SearchTransform("shoot3");
        this.shotTransform[3] = this.SearchTransform("shoot4");
        
        // 回転用ノード
        this.rotateNode = this.transform.FindChild("Yrotate");
        
        // 初期化
        this.animator = this.GetComponent<Animator>();
        this.Height = 1.5f;
        this.step = Step.Idle;
    }
    
    protected override void Update() {
        base.Update();
        
        // Once IsDead is true the step stays Dead, and the Dead case does nothing.
        if(this.step != Step.Dead && this.IsDead())
            this.step = Step.Dead;
        
        // Outside the Playing stage state, the turret returns to Idle every frame and drops its
        // target, lock-on effect, shoot flag, timer and shot count.
        if (!(Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStatePlaying)) {
			this.DestroyLockOnEffect();
            this.step = Step.Idle;
            this.targetPosition = null;
            this.animator.SetBool("isShoot",false);
            this.shotTimer = 0f;
            this.shotCount = 0;
            return;
        }
        
        switch(this.step)
        {
        case Step.Idle:
            // Idle takes two frames. One frame picks the target, and the next Idle frame moves to
            // Targetting. With no friend in range it keeps searching each frame.
            if (this.targetPosition == null) {
                // ターゲット選定
                List<Character> _list = new List<Character>();
                List<Character> _friends = Singleton<CharacterManager>.I.GetActiveFriends();
                foreach(Character _chara in _friends){
                    if(_chara.IsDead())
                        continue;
                    if(!_chara.IsTargetable)
                        continue;
                    
                    if(this.angleArea.IsInside(_chara)) {
                        _list.Add(_chara);
                    }
                }
                if (_list.Count > 0) {
					// Random.Range with ints excludes the upper bound. With 3 candidates, the
					// index is 0, 1 or 2.
					if ( _list.Count == 1 )
                    	this.targetPosition = _list[0].transform.position;
					else
						this.targetPosition = _list[Random.Range(0, _list.Count)].transform.position;

                    // An existing lock-on effect is reused and only moved to the new position.
                    if(this.lockOnEffect == null) {
                        this.lockOnEffect = Singleton<EffectManager>.I.Create(EffectManager.Effect.RockOn, this.targetPosition.Value, Quaternion.identity);
                    }
                    
                    Singleton<SoundManager>.I.PlaySE("rocket_LockOn",false);
                    this.lockOnEffect.Position = this.targetPosition.Value;
                }
            }
            else {
                // 発射開始モード
                this.step = Step.Targetting;
            }
            break;
            
        case Step.Targetting:
            // 狙い定め
            Vector3 _dir = this.targetPosition.Value - this.transform.position;
            _dir.y = 0;
            
            if (Vector3.Angle(this.rotateNode.forward, _dir) > 3.0f) {
                // Lerp uses DeltaTime3D as its fraction, so each frame closes that share of the
                // remaining turn. For example, 0.02 closes 2%, easing in until within 3°.
                this.rotateNode.rotation = Quaternion.Lerp(this.rotateNode.rotation, Quaternion.LookRotation(_dir), 1.0f * Singleton<TimeManager>.I.DeltaTime3D);
            }
            else {
                this.step = Step.Shoot;
                this.animator.SetBool("isShoot", true);
                this.shotTimer = 0f;
            }
            break;
            
        case Step.Shoot:
            // ミサイル発射
            
            this.shotTimer += Singleton<TimeManager>.I.DeltaTime3D;
            
            // ロケットランチャーは4発
            if(shotCount < 4)
            {
                // Delay before each shot, indexed by shotCount. The timer resets after every shot,
                // so shots land at 0.75, 1.00, 1.28 and 1.56 seconds after Shoot begins.
                float[] _interval = new float[]{
                    0.75f,
                    0.25f,
                    0.28f,
                    0.28f
                };
                // 慣らし以降は一定間隔
                if(shotTimer > _interval[shotCount]) {
                    this.shotTimer = 0f;
                    // The muzzle transform for the current shot is used both as the spawn point
                    // and as the last argument.
                    BulletController _bullet = Shoot(AttackTable.Datas[20007000].hitDatas[0],35,0,shotTransform[shotCount].position, shotTransform[shotCount].rotation, GetAttackValueFromGenerateData(150), 100, this.shotTransform[shotCount], false);
                    CurveBulletController _bullet3d = _bullet as CurveBulletController;
                    if(_bullet3d != null) {
                        // 正確に当てなくていいのでランダムにしよう
                        Vector3 _target = this.targetPosition.Value;
                        // 1発目は外さない
						if ( shotCount != 0 )
                        	_target += new Vector3(Random.Range(-0.2f, 0.2f),0,Random.Range(-0.2f, 0.2f));
                        _bullet3d.SetupEndPosition(_target,iTween.EaseType.easeInSine);
                    }
                    shotCount++;
                }
            }
            else {
                
                // ミサイルが飛んでいる途中で消えてるのでかくにん
                if(this.shotTimer > 5f) {
                    this.DestroyLockOnEffect();
                    this.shotCount = 0;
                    this.targetPosition = null;
                    this.animator.SetBool("isShoot",false);
                    this.step = Step.Idle;
                }
				// 打ち終わったらロックオンエフェクトは消す
				if ( bullets.Count == 0 )
				{
                    this.DestroyLockOnEffect();
				}
            }
            
            break;
            
        case Step.Damage:
            // アニメーション終了処理
            if (this.animator.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
            {
                this.step = Step.Idle;
            }
            break;
            
        case Step.Dead:
            // 死亡処理中
            break;
        }
    }
    
    private void DestroyLockOnEffect()
    {
        if(this.lockOnEffect != null)
        {
            Singleton<EffectManager>.I.Destroy(this.lockOnEffect, true);
            this.lockOnEffect = null;
        }
    }
    
    /// <summary>ダメージメソッド</summary>
    public override int Damage(DamageData damage) {
        // A dead turret takes no damage and returns 0 without calling the base class.
        if (IsDead())
            return 0;

        // Only critical hits interrupt the attack cycle. Other hits just go to base.Damage.
        if (damage.IsCritical) {
            // クリティカルで怯み
            this.DestroyLockOnEffect();
            this.shotCount = 0;
            this.targetPosition = null;
            this.animator.SetBool("isShoot", false);
            this.animator.SetTrigger("onDamage");
            this.step = Step.Damage;
        }
        
        return base.Damage(damage);
    }
    
    /// <summary>死亡処理</summary>
    public override void Death() {
        // Turret state and the animator are cleared before base.Death runs.
        this.DestroyLockOnEffect();
        this.shotCount = 0;
        this.targetPosition = null;
        this.animator.SetBool("isShoot", false);
        this.animator.SetTrigger("onDead");
        this.step = Step.Dead;
        
        base.Death();
    }
    
    /// <summary>初期HP値</summary>
    protected override int GetDefaultHP() {
        return 1000;
    }

    protected override void OnDestroy() {
        this.DestroyLockOnEffect();
        
        base.OnDestroy();
    }
    
    /// <summary>
    /// Only a Player attacker gains SP from damaging the turret.
    /// </summary>
    protected override void UpdatePlayerSp(DamageData damage, int damageValue)
    {
        Player p = damage.Attacker as Player;
        if(p != null)
            p.AddSpByHitDamage(damage, damageValue);
    }
}
