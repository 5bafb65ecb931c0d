using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ステージに置かれる物の基底. Characters and placement objects share the defence, the quest data
/// kept with the stage, the hit handling and the coop events.
/// </summary>
public class StageObject : MonoBehaviour
{
	/// <summary>
	/// 防御情報.
	/// </summary>
	public class Defence
	{
		public class WeaponAttribute
		{
			public int SlashBlock;
			public int BeatBlock;
			public int StabBlock;
			public int MagicBlock;
		}

		public class Attribute
		{
			public int FireBlock;
			public int WaterBlock;
			public int ThunderBlock;
			public int DarkBlock;
			public int LightBlock;
		}

		public class Invalid
		{
			public bool IsFireInvalid;
			public bool IsWaterInvalid;
			public bool IsThunderInvalid;
			public bool IsDarkInvalid;
			public bool IsLightInvalid;
		}

		public StageObject defencer;
		public int DefenseValue;
		public bool IsPreventStatusAilments;
		public WeaponAttribute WeaponAttributeBlock = new WeaponAttribute();
		public Attribute AttributeBlock = new Attribute();
		public Invalid ElementInvalid = new Invalid();
		public StatusAilments StatusAilmentsBlock = new StatusAilments();
	}

	/// <summary>
	/// クエスト中に保持される状態.
	/// </summary>
	public class QuestData
	{
		public int hp;
		public int maxHp;
		public int teamID;
		public string name;
	}

	public Defence defence = new Defence();
	public Transform myTransform;

	protected virtual void Awake()
	{
		myTransform = transform;
		defence.defencer = this;
	}

	protected virtual void Start()
	{
	}

	protected virtual void Update()
	{
	}

	protected virtual void LateUpdate()
	{
	}

	protected virtual void OnDestroy()
	{
	}

	protected virtual void OnTriggerEnter(Collider collider)
	{
	}

	public virtual void SetupQuestData(InGameManager.PlacementObject data)
	{
	}

	public virtual bool HandleCoopEvent(Coop_Model_Base model)
	{
		return false;
	}

	public virtual int Damage(DamageData damage)
	{
		return 0;
	}

	public virtual bool IsDead()
	{
		return false;
	}

	public virtual bool IsAlive()
	{
		return !IsDead();
	}

	public virtual bool IsEnemy()
	{
		return false;
	}

	public virtual bool IsTargetable
	{
		get { return IsAlive(); }
	}

	/// <summary>
	/// 攻撃を受けた結果で攻撃者のSPを増やす. Objects give no SP.
	/// </summary>
	protected virtual void UpdatePlayerSp(DamageData damage, int damageValue)
	{
	}
}
