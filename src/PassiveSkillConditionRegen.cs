/*
 * Heals its character at fixed intervals while the character's HP meets a threshold condition, and
 * shows an effect for as long as the condition holds. Setup binds the character and the
 * description. Each frame, Update first re-evaluates the condition in Activate, which toggles the
 * effect when the state changes. Process then runs down the timer and heals. Disabling the
 * component stops the effect and clears the state, so re-enabling replays the effect if the
 * condition holds.
 */
using System;
using UnityEngine;


public class PassiveSkillConditionRegen : PassiveSKillComponent
{
	private	Character		character			= null;

	[SerializeField] private	Description			description			= null;

	[SerializeField] private	float				interval			= 0;
	/// <summary>
	/// Backing store for isEnabled, which holds the condition state from the last evaluation.
	/// </summary>
	[SerializeField] private	bool				effectEnable		= false;

	public	EffectController		effectController	{ get; private set; }
	public	bool					isEnabled
	{
		get { return effectEnable; }
		private set { effectEnable = value; }
	}

	public bool isEffectEnabled
	{
		get { return ( effectController != null && effectController.IsDestroyed == false ); }
	}

	public void Setup(Character character, PassiveSkillConditionRegen.Description description)
	{
		this.character		= character;
		this.description	= description;
	}

	protected override void Update()
	{
		if (character == null)
		{
			return;
		}
		if (Singleton<InGameManager>.IsValid() == false)
		{	// InGame外は無効
			return;
		}

		Activate();

		Process();
	}

	protected override void OnEnable()
	{
		
	}

	protected override void OnDisable()
	{
		StopEffect();

		this.isEnabled = false;
	}

	private void Activate()
	{
		bool	currentEnable	= false;
		// Despite its name, this is a threshold in HP, not current HP. A MaxHp of 1000 with a
		// conditionRate of 0.3 gives 300, so LESS holds at 300 HP or below.
		var		currentHp		= this.character.MaxHp * this.description.conditionRate;

		// NULL or any unlisted type leaves the condition false, which means no effect and no
		// healing.
		switch (this.description.conditionkType)
		{
			case ConditionType.LESS:		// HPが指定HP以下
			{
				if (this.character.Hp <= currentHp)
				{
					currentEnable = true;
				}
				break;
			}
			case ConditionType.GREATER:		// HPが指定HP以上
			{
				if (this.character.Hp >= currentHp)
				{
					currentEnable = true;
				}
				break;
			}
		}

		// The effect is started or stopped only when the state changes, not every frame.
		if (this.isEnabled != currentEnable)
		{
			if (currentEnable == true)
			{
				PlayEffect();
			}
			else
			{
				StopEffect();
			}

			this.isEnabled = currentEnable;
		}
	}

	private void Process()
	{
		if (this.isEnabled == false)
		{
			return;
		}
		// Puppets skip healing but still show the effect, because Activate has already run.
		if (this.character.IsPuppet)
		{
			return;
		}

		// The first countdown starts from the serialized interval, and each heal adds
		// description.interval back.
		float	deltaTime	= Singleton<TimeManager>.I.DeltaTime3D;

		this.interval -= deltaTime;
		// This is a loop rather than a single check, so one long frame can produce several heals.
		// With 0.5 seconds left, interval 2 and a 5-second step, the timer goes -4.5, -2.5, -0.5,
		// 1.5, giving three heals.
		while (this.interval <= 0)
		{
			var healValue = GetHealValue();
			var healData = new HealData(healValue, true, Refer.AttackTarget.Myself);
			this.character.Heal(healData);
			this.interval += this.description.interval;
		}
	}

	private int GetHealValue()
	{
		float	value			= 0;

		switch (this.description.valueType)
		{
			case Refer.ValueType.Value:
			{
				value = this.description.value;
				break;
			}
			case Refer.ValueType.Rate:
			{
				// Rate treats value as a percentage, so a MaxHp of 2000 with value 5 heals 100.
				value = this.character.MaxHp * (this.description.value / 100f);
				break;
			}
		}
		return Util.Ftoi(value);
	}

	private void PlayEffect()
	{
		if (0 < this.description.effect)
		{
			// Creates an effect only if none exists or the previous one was destroyed, which
			// prevents stacking duplicates.
			if (effectController == null || effectController.IsDestroyed)
			{
				var characterTransform = this.character.transform;
				this.effectController = Singleton<EffectManager>.I.Create(this.description.effect, characterTransform);	// Unit基底
				if (this.effectController != null)
				{
					this.effectController.Parent			= this.character.GetTargetCursorTransform();
					this.effectController.LocalPosition		= Vector3.zero;
					this.effectController.LocalScale		= Vector3.one * this.character.GetRadius();
					this.effectController.isDependScale		= false;
					this.effectController.isDependRotation	= false;
				}

				CharacterEffect.SyncRegenEffect(this.character);
			}
		}
	}

	private void StopEffect()
	{
		if (this.effectController != null)
		{
			// Only managed effects are handed back to the manager, and only while the manager
			// exists. The reference is dropped in every case.
			if (this.effectController.isManaged &&
				Singleton<EffectManager>.IsValid())
			{
				Singleton<EffectManager>.I.Destroy(this.effectController, immediate:true);
			}
			this.effectController = null;
		}
	}

	public enum ConditionType
	{
		NULL,
		LESS,		// 指定HP以下
		GREATER,	// 指定HP以上
	}

	[Serializable]
	public class Description
	{
		public ConditionType				conditionkType		= ConditionType.NULL;
		public float						conditionRate;
		public Refer.ValueType				valueType;
		public int							value;
		public EffectManager.Effect			effect;
		public float						interval			= 2.0f;
	}
}
