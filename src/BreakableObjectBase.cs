/*
 * Defines a breakable placement object that goes down to one valid hit. Hits that arrive as a
 * collider or as an attack collision both go to one handler, which applies the damage. On death
 * the break effect plays and the object enters a crush state. That state makes the object
 * untargetable and can disable its collider and update the grid obstacle. It then plays the break
 * animation and sound and shrinks the object away. The state ends only once the shrink tween calls
 * back.
 */
using UnityEngine;

// 破壊できるオブジェクト.
public abstract class BreakableObjectBase : PlacementObject
{
	/// <summary>
	/// Set only by OnCompleteScale. It is what the crush state's IsEnd reports.
	/// </summary>
	public bool isBreaked = false;
	public Animator animator = null;
	public DynamicGridObstacle dgo = null;
	
	/// 破壊エフェクト再生.
	public abstract void PlayBreakEffect();
	/// 破壊SE再生.
	public abstract void PlayBreakSE();
	
	/// コライダーを破壊するかどうか.
	public bool isColliderBreak = true;
	
	/// 拡縮破棄演出の再生.
	public bool isPlayScaleDestroyEffect = true;
	
	protected override void Awake() 
	{
		base.Awake();
	}
	
	// Use this for initialization
	protected override void Start() 
	{
		base.Start();
		
		// コンポーネント取得.
		animator = GetComponent<Animator>();
		dgo = GetComponent<DynamicGridObstacle>();
	}
	
	/// <summary>
	/// With 1 HP, any hit that deals at least 1 damage is enough to destroy the object.
	/// </summary>
	protected override int GetDefaultHP()
	{
		// 壊れるので１回で消滅するよ.
		return 1;
	}
	
	// Update is called once per frame
	protected override void Update() 
	{
		base.Update();
		
	}

	// 当たり判定にダメージ処理.
	protected override void HitReaction(Collider collider)
	{
		// Both HitReaction overloads end in HitReaction_Impl. The collider overload first looks up
		// the collider's AttackCollision.
		AttackCollision ac = collider.gameObject.GetComponent<AttackCollision>();
		HitReaction_Impl(ac);
	}
	
	
	protected override void HitReaction(AttackCollision ac)
	{
		HitReaction_Impl(ac);
	}
	
	private void HitReaction_Impl(AttackCollision ac)
	{
		// Self hits and attacks that fail the relationship check are dropped before anything plays
		// or any damage is applied.
		if (ac.Attacker == this) {
			return;
		}
		if (!IsValidAttackRelationship(ac)) {
			return;
		}
		
		// 破壊できたよ.
		if (bwg != null)
			bwg.Play();

		// bwg.Play above still runs when the object is already dead. Only the damage steps are
		// skipped.
		if (IsDead())
			return;

		DamageData data = CreateDamageData(gameObject, ac, false);
		// With Hp at 1, an attack flagged to ignore damage is still given a DamageValue of 1, so
		// it can break the object.
		if (data.IsIgnoreDamage && Hp == 1)
			data.DamageValue = 1;
		Damage(data);

		OnDamageReaction(data);
	}
	
	// 死亡.
	public override void Death()
	{
		PlayBreakEffect();

		// skip stays -1 unless the config's IsRenderingAll is true, in which case 111 is used. The
		// value goes unchanged to base.Death along with a new crush state.
		int skip = -1;

		if(Singleton<GlobalDataManager>.I.m_Config.IsRenderingAll==true){
			skip = 111;
		}

		base.Death(skip,new BreakableObjectStateCrush(this));
	}

	
	// ドロップを設定.
	protected override void SetupItems()
	{
		// Calls the two-argument overload with zeros. After that, HP drops are added only when a
		// local character exists.
		SetupItems(0, 0);
		
		if (Singleton<CharacterManager>.I.myChara == null) {
			return;
		}
		
		// 自分のMAXHPの100％より１回復につき３％追加.
		// 最低１は稼ぐよ.
		int hpTotal = Singleton<CharacterManager>.I.myChara.MaxHp / 100;
		// Integer division gives MaxHp 250 → 2 and MaxHp 80 → 0, which this line raises to 1.
		if (hpTotal <= 0) { hpTotal = 1; }
		
		// Random.Range on ints excludes its upper bound, so the second argument is 3, 4 or 5.
		items.AddRange(CreateHpDropItems(hpTotal, Random.Range(3, 6)));
	}
	
	
	// OnCompleteでスケールが戻された〜
	private void OnCompleteScale()
	{
		isBreaked = true;
	}
	
	public override Vector3 GetWeakPointPosition(StageObject attacker)
	{
		// Raises the base weak point by 0.5 units along world up.
		return base.GetWeakPointPosition(attacker) + Vector3.up * 0.5F;
	}
	
	
	/// 破壊時ステート.
	public class BreakableObjectStateCrush : PlacementObjectStateCrush
	{
		public BreakableObjectStateCrush(PlacementObject p) : base(p) {}

		public override void OnEnter(IState prev_state)
		{
			base.OnEnter(prev_state);
		}

		public override void Start()
		{
			base.Start();
			
			// 無敵に.
			owner.IsTargetable = false;
			
			BreakableObjectBase bob = owner as BreakableObjectBase;
			if (bob == null) {
				return;
			}
			
			// UpdateBounds runs before the collider is disabled. DoUpdateGraphs runs later, after
			// the animation and sound have started.
			if (bob.isColliderBreak) {
				if (bob.dgo != null) {
					bob.dgo.UpdateBounds();
				}
				bob.collider.enabled = false;
			}
			
			// アニメーションをば.
			if (bob.animation != null) {
				bob.animation.Play("BREAK");
				bob.animation.PlayQueued("BREAK_IDLE");
			}
			if (bob.animator != null) {
				bob.animator.SetBool("isDead", true);
				bob.animator.SetTrigger("onDead");
			}
			
			// サウンド再生.
			bob.PlayBreakSE();

			// DynamicGraphコンポーネントつけてあるオブジェクトはDynamicGraphObstacleも.
			if (bob.isColliderBreak) {
				if (bob.dgo != null) {
					bob.dgo.DoUpdateGraphs();
				}
			}
			
			// 拡縮破棄の演出
			if (bob.isPlayScaleDestroyEffect) {
				// After a 1 second delay, the object shrinks to zero over 0.5 seconds. iTween then
				// sends OnCompleteScale to bob's game object.
				iTween.ScaleTo(bob.gameObject,
				iTween.Hash("scale", Vector3.zero, "delay", 1.0F, "time", 0.5F, "islocal", true,
				            "oncomplete", "OnCompleteScale",
				            "easetype", iTween.EaseType.easeInBack));
				
				isIgnoreScaleDestroyEffect = true;
			}
		}

		public override bool IsEnd()
		{
			// Turns true once OnCompleteScale has run. If the scale tween is never started,
			// nothing shown here sets it.
			return ((BreakableObjectBase)owner).isBreaked;
		}
	}
}
