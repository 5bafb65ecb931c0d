/*
 * Drives an enemy with a timed fire aura that turns fire element damage into healing and hits back
 * at close attackers. Start binds the isFlameSkin and isFlameSkinCount AI parameters and resolves
 * the aura's attack data from an enemy skill slot. A mode change to 1 starts the aura for 30
 * seconds, and Update counts it down and ends it. FlameSkinEnd sets the count parameter to 15,
 * which Update then counts down to 0.
 */
using UnityEngine;
using AISystem;

public class Monster_1014 : MiddleMonster
{
	/// <summary>
	/// Enemy skill slot that holds the aura skill; the skill's first attack id supplies the attack
	/// data for the counter hit.
	/// </summary>
	const int ENEMY_SKILLID_FLAMESKIN = 6;
	const int MODEID_FLAMESKIN_START = 1;
	/// <summary>
	/// Aura length, and the value the count parameter restarts from when the aura ends, both in
	/// seconds of DeltaTime3D.
	/// </summary>
	const float FLAME_SKIN_ACTIVE_TIME_MAX = 30;
	const float FLAME_SKIN_COUNT_MAX = 15;
	
	int flameSkinSkillId = 0;
	AttackTable.Data flameSkinAttackTable;

	AIRuntimeController aiRuntimeController;
	BoolParameter isFlameSkinParameter;
	bool isFlameSkinValue;
	/// <summary>
	/// Setting the property also writes the AI parameter when one is bound, so the AI sees every
	/// change.
	/// </summary>
	bool isFlameSkin
	{
		get
		{
			return isFlameSkinValue;
		}
		set
		{
			isFlameSkinValue = value;
			if (null != isFlameSkinParameter)
			{
				isFlameSkinParameter.Value = isFlameSkinValue;
			}
		}
	}
	
	EffectController flameSkinEffect;
	/// <summary>
	/// Seconds left on the active aura.
	/// </summary>
	float isFlameSkinActiveTime = 0.0f;
	FloatParameter isFlameSkinCountParameter;

	protected override void Awake()
	{
		base.Awake();
	}

	protected override void Start()
	{
		base.Start();

#region AI初期設定
		EnemyAIController enemyAIController = this.controller as EnemyAIController;
		if (null != enemyAIController)
		{
			this.aiRuntimeController = enemyAIController.aiRuntimeController;
			if (null != this.aiRuntimeController)
			{
				this.isFlameSkinParameter = (BoolParameter)this.aiRuntimeController.controller.GetParameter("isFlameSkin");
				this.isFlameSkin = false;
				
				this.isFlameSkinCountParameter = (FloatParameter)this.aiRuntimeController.controller.GetParameter("isFlameSkinCount");
				if (null != this.isFlameSkinCountParameter)
				{
					this.isFlameSkinCountParameter.Value = 0.0f;
				}
			}
		}
#endregion
		
		flameSkinSkillId = GetEnemySkillId(ENEMY_SKILLID_FLAMESKIN);
		// The skill's first attack id picks the AttackTable entry used by every counter hit.
		int enemySkillAttackId = ActionSkillTable.Datas[flameSkinSkillId].attackIds[0];
		flameSkinAttackTable = AttackTable.Datas[enemySkillAttackId];
	}
	
	protected override void Update ()
	{
		base.Update();
		
		// AIの更新に対応
		if (null == this.aiRuntimeController)
		{
			EnemyAIController enemyAIController = this.controller as EnemyAIController;
			if (null != enemyAIController)
			{
				this.aiRuntimeController = enemyAIController.aiRuntimeController;
				if (null != this.aiRuntimeController)
				{
					this.isFlameSkinParameter = (BoolParameter)this.aiRuntimeController.controller.GetParameter("isFlameSkin");
					this.isFlameSkin = false;
					
					this.isFlameSkinCountParameter = (FloatParameter)this.aiRuntimeController.controller.GetParameter("isFlameSkinCount");
					if (null != this.isFlameSkinCountParameter)
					{
						this.isFlameSkinCountParameter.Value = 0.0f;
					}
					
					// AIが初期化されたので、一度解除
					this.ReleaseAllCatchCharacter(false);
					
					SetShowRender(true);
					SetHitMode(true);
					// FlameSkinEnd here also sets the count parameter to 15, so a late AI setup
					// starts with a full count.
					this.FlameSkinEnd();
					
					// アクション初期化
					this.Idle(false);
				}
			}
		}
		
		if (this.isFlameSkin)
		{
			// 炎威解除判定
			this.isFlameSkinActiveTime -= Singleton<TimeManager>.I.DeltaTime3D;
			// The aura ends once its time reaches 0 or below.
			if (this.isFlameSkinActiveTime <= 0.0f)
			{
				this.FlameSkinEnd();
			}
		}

		if (null != this.isFlameSkinCountParameter)
		{
			// The count is reduced only while above 0 and is clamped at 0. For example, 0.1 minus
			// a 0.3 step gives 0.
			if (this.isFlameSkinCountParameter.Value > 0.0f)
			{
				this.isFlameSkinCountParameter.Value -= Singleton<TimeManager>.I.DeltaTime3D;
				if (this.isFlameSkinCountParameter.Value < 0.0f)
				{
					this.isFlameSkinCountParameter.Value = 0.0f;
				}
			}
		}
	}
	
	public override void PlayMotionRun()
	{
		// Running is played as walking.
		this.PlayMotionWalk();
	}

	void SetStateCautionIdle()
	{
		MonsterStateCautionIdle state = new MonsterStateCautionIdle(this, 2.0f, 2.5f, 1.0f, 1.5f, false);
		this.StateContext.SetState(state, true);
	}
	
	public override void PlayWalkStealthily(bool isRight)
	{
		// Right plays RunStealthily and left plays WalkStealthily.
		if (isRight)
		{
			currentAnimationName = GetMotionName((int)Refer.MotionKind.RunStealthily);
		}
		else
		{
			currentAnimationName = GetMotionName((int)Refer.MotionKind.WalkStealthily);
		}
		Motion.CrossFade(animation, currentAnimationName, -1);
	}
	
	/// <summary>
	/// Fire element damage is removed before the base evaluation and healed instead, then written
	/// back so the caller sees the original value. For example, a hit with 120 fire element damage
	/// is evaluated with 0 element damage, heals 120 and leaves ElementDamageValue at 120.
	/// </summary>
	protected override int EvaluateDamageData(DamageData damage)
	{
		int fireDamageValue = 0;
		if (damage.Element == Refer.ElementType.Fire)
		{
			fireDamageValue = damage.ElementDamageValue;
			// ダメージを消す
			damage.ElementDamageValue = 0;
		}
		
		// ここからダメージ処理
		int ret = base.EvaluateDamageData(damage);
		
		// 回復処理
		if (damage.Element == Refer.ElementType.Fire && 0 < fireDamageValue)
		{
			this.EvaluateHeal(fireDamageValue, true);
			// ダメージを戻す
			damage.ElementDamageValue = fireDamageValue;
		}
		
		// 炎威受け時カウンターダメージ
		if (this.isFlameSkin && !damage.IsProjectileWeapon && !damage.IsBow && !IsActionSkill(damage.SkillId) && damage.Attacker is Character)
		{
			Character characterAttacker = damage.Attacker as Character;
			if (characterAttacker.IsOriginal || characterAttacker.IsStandalone)
			{
				this.BurningCounter(characterAttacker, damage.AttackerPosition);
			}
		}
		
		// Refreshes the HP slider and shows the bar after every evaluated hit, whether it healed
		// or damaged.
		this.SetHpSlider();

		this.hpBar.DispOn(3);

		return ret;
	}

	/// <summary>
	/// Death and destruction both end the aura, which stops its effect and sets the count
	/// parameter.
	/// </summary>
	public override void Death()
	{
		this.FlameSkinEnd();
	
		base.Death();
	}
	
	protected override void OnDestroy()
	{
		this.FlameSkinEnd();

		base.OnDestroy();
	}

	/// <summary>
	/// Builds a box attack on the attacker's object from the aura's attack data and applies it to
	/// the attacker directly; nothing happens without a valid InGameManager.
	/// </summary>
	void BurningCounter(Character attacker, Vector3 attackerPosition)
	{
		if (!Singleton<InGameManager>.IsValid())
		{
			return;
		}
		
		GameObject targetObject = attacker.gameObject;
		AttackCollision atkColl = AttackCollision.CreateAttackBoxCollision(this, targetObject, this.flameSkinAttackTable, 0, Vector3.zero, Vector3.zero, string.Empty, 1.0f);
		attacker.BeHurt(targetObject, atkColl);
	}

	public void ModeChange(int mode)
	{
		// Unlike the three-part enemy's mode changes, this always installs the state, with the
		// aura skill id as the action.
		MonsterStateModeChange state = new MonsterStateModeChange(this);
		state.Setup(mode, flameSkinSkillId, 0.0f);
		this.StateContext.SetState(state, true);
	}

	public override void OnModeChange(int id)
	{
		// Only mode 1 starts the aura; other ids do nothing here.
		if (id == 1)
		{
			FlameSkinShoot();
		}
	}
	
	/// <summary>
	/// Restarts the 30-second timer and replaces any running effect, so a second start refreshes
	/// the aura instead of stacking a second effect.
	/// </summary>
	void FlameSkinShoot()
	{
		this.isFlameSkin = true;
		this.isFlameSkinActiveTime = FLAME_SKIN_ACTIVE_TIME_MAX;

		StopEffect(this.flameSkinEffect);
		this.flameSkinEffect = PlayEffect(2598, "Root", Vector3.up * 0.5f);
		if (null != this.flameSkinEffect)
		{
			this.flameSkinEffect.LocalPosition = Vector3.up * 0.5f;
			// The effect takes the enemy's local scale.
			this.flameSkinEffect.LocalScale = myTransform.localScale;
			this.flameSkinEffect.PlayDefault();
		}
	}
	
	void FlameSkinEnd()
	{
		this.isFlameSkin = false;
		this.isFlameSkinActiveTime = 0.0f;
		if (null != this.isFlameSkinCountParameter)
		{
			this.isFlameSkinCountParameter.Value = FLAME_SKIN_COUNT_MAX;
		}

		StopEffect(this.flameSkinEffect);
	}
	
	protected override Vector3 GetHealFontPosition()
	{
		// Heal numbers appear slightly right of and above the base position.
		Vector3 pos = base.GetHealFontPosition();
		pos.x += 0.05f;
		pos.y += 0.15f;
		return pos;
	}
}
