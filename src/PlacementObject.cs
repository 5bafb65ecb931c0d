using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// ステージに配置されるギミックの基底. A placed object keeps its quest data in baseData, runs a
/// state context, is hit by the attack collisions that enter its trigger, and drops its items
/// when it is broken.
/// </summary>
public class PlacementObject : StageObject
{
	public enum StateID
	{
		NONE,
		IDLE,
		CRUSH,
		Max,
	}

	/// <summary>
	/// マップに配置された配置オブジェクト. objectId is the spawn id within the stage; typeId packs
	/// the table and the entry of the placement object master (table * 10000 + entry).
	/// </summary>
	[Serializable]
	public class SaveData
	{
		public string name = string.Empty;
		public int objectId;
		public int typeId;
		public int eventId = -1;
		public Vector3 position = Vector3.zero;
		public Quaternion rotation = Quaternion.identity;
		public Vector3 scale = Vector3.one;

		public int GetTypeId()
		{
			return typeId;
		}

		public void SetParam(PlacementObject obj)
		{
			name = obj.name;
			objectId = obj.objectId;
			typeId = obj.typeId;
			eventId = obj.EventID;
			position = obj.myTransform.position;
			rotation = obj.myTransform.rotation;
			scale = obj.myTransform.localScale;
		}
	}

	/// <summary>
	/// 待機.
	/// </summary>
	public class PlacementObjectStateIdle : StateBase<PlacementObject>
	{
		public PlacementObjectStateIdle(PlacementObject p) : base(p)
		{
		}

		public override int GetID()
		{
			return (int)StateID.IDLE;
		}
	}

	/// <summary>
	/// 破壊. The object stops being a target; once IsEnd answers true it is taken off the stage,
	/// shrinking away first unless the state plays its own destroy effect.
	/// </summary>
	public class PlacementObjectStateCrush : StateBase<PlacementObject>
	{
		protected bool isIgnoreScaleDestroyEffect = false;

		private bool isDestroyed = false;

		public PlacementObjectStateCrush(PlacementObject p) : base(p)
		{
		}

		public override int GetID()
		{
			return (int)StateID.CRUSH;
		}

		public override void Start()
		{
			owner.IsTargetable = false;
			owner.IsAttackable = false;
		}

		public virtual bool IsEnd()
		{
			return true;
		}

		public override IState Update()
		{
			if (!isDestroyed && IsEnd())
			{
				isDestroyed = true;
				if (!isIgnoreScaleDestroyEffect)
				{
					iTween.ScaleTo(owner.gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.5f, "islocal", true));
				}
				owner.DestroyDelay(isIgnoreScaleDestroyEffect ? 0f : 0.5f);
			}
			return this;
		}
	}

	public int objectId;
	public int typeId;
	public int EventID = -1;

	/// <summary>
	/// クエスト中のデータ (InGameManager.PlacementObject, Door, Switch, ...).
	/// </summary>
	public InGameManager.Data baseData;

	public IStateContext StateContext { get; set; }

	/// <summary>
	/// 攻撃を受け付けるか.
	/// </summary>
	public bool IsAttackable { get; set; }

	/// <summary>
	/// 分身を倒す攻撃か.
	/// </summary>
	public bool DoesKillShadowClone { get; set; }

	/// <summary>
	/// 分身に当たって分身を消すか.
	/// </summary>
	public virtual bool IsHitShadowClone
	{
		get { return true; }
	}

	/// <summary>
	/// 当たったときに再生するアニメーション.
	/// </summary>
	public Animation bwg;

	private bool isDeathCalled = false;

	/// <summary>
	/// 破壊目標か: a target (target flag 1 of the generate data) of a stage that is not a defence
	/// stage.
	/// </summary>
	public bool IsBreakTarget
	{
		get { return IsTarget && !IsDefenceStage(); }
	}

	/// <summary>
	/// 防衛目標か: a target of a defence stage (the stage event is a QuestAISystemStageEvent).
	/// </summary>
	public bool IsDefenceTarget
	{
		get { return IsTarget && IsDefenceStage(); }
	}

	private bool IsTarget
	{
		get
		{
			QuestGenerateModel.Stage.PlacementObject data = GenerateData;
			return data != null && data.target == 1;
		}
	}

	private static bool IsDefenceStage()
	{
		if (!Singleton<StageManager>.IsValid() || Singleton<StageManager>.I.CurrentStage == null || Singleton<StageManager>.I.CurrentStage.data == null)
		{
			return false;
		}
		string ev = Singleton<StageManager>.I.CurrentStage.data.ev;
		return !string.IsNullOrEmpty(ev) && Enum.IsDefined(typeof(Refer.QuestAISystemStageEvent), ev);
	}

	protected QuestGenerateModel.Stage.PlacementObject GenerateData
	{
		get
		{
			InGameManager.PlacementObject data = baseData as InGameManager.PlacementObject;
			return data != null ? data.generateData : null;
		}
	}

	protected override void Awake()
	{
		base.Awake();
		IsAttackable = true;
		DoesKillShadowClone = true;
		StateContext = new StateContext<PlacementObject>();
		MaxHp = GetDefaultHP();
		Hp = MaxHp;
	}

	protected override void Start()
	{
		base.Start();
		if (StateContext.CurrentState == null)
		{
			StateContext.SetState(new PlacementObjectStateIdle(this), false);
		}
		if (IsDispInMiniMap() && Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.InGameUI != null && Singleton<InGameManager>.I.InGameUI.MiniMap != null)
		{
			Singleton<InGameManager>.I.InGameUI.MiniMap.AddPlacementObject(this);
		}
		if (Singleton<StageManager>.IsValid())
		{
			Singleton<StageManager>.I.AddStageObject(this);
		}
	}

	protected override void Update()
	{
		base.Update();
		StateContext.Update();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.InGameUI != null && Singleton<InGameManager>.I.InGameUI.MiniMap != null)
		{
			Singleton<InGameManager>.I.InGameUI.MiniMap.RemovePlacement(this);
		}
		if (Singleton<StageManager>.IsValid())
		{
			Singleton<StageManager>.I.RemoveStageObject(this);
		}
	}

	protected virtual void OnDrawGizmos()
	{
		StateContext.OnDrawGizmos();
	}

	/// <summary>
	/// クエストデータの設定. HP, attack and defence come from the generate data when there is
	/// one, otherwise the object keeps its default HP.
	/// </summary>
	public override void SetupQuestData(InGameManager.PlacementObject data)
	{
		baseData = data;
		if (data == null)
		{
			return;
		}
		if (data.mapData != null)
		{
			objectId = data.mapData.objectId;
			typeId = data.mapData.typeId;
		}
		QuestGenerateModel.Stage.PlacementObject generate = data.generateData;
		if (generate != null && generate.hp > 0)
		{
			MaxHp = generate.hp;
			Hp = generate.hp;
			AttackValue = generate.atk;
			defence.DefenseValue = generate.def;
		}
		data.questData.hp = Hp;
		data.questData.maxHp = MaxHp;
		if (IsBreakTarget)
		{
			SetupIcon(UI_Life.IconType.DestroyObject);
		}
		else if (IsDefenceTarget)
		{
			SetupIcon(UI_Life.IconType.DeffenceObject);
		}
	}

	/// <summary>
	/// 触れられたか. Set by the kinds that react to a touch, for the doors and events that wait on
	/// it.
	/// </summary>
	public bool IsTouchTrigger { get; protected set; }

	/// <summary>
	/// 攻撃力: atk of the generate data when it is set, otherwise defaultValue.
	/// </summary>
	protected int GetAttackValueFromGenerateData(int defaultValue)
	{
		QuestGenerateModel.Stage.PlacementObject data = GenerateData;
		if (data == null || data.atk <= 0)
		{
			return defaultValue;
		}
		return data.atk;
	}

	protected virtual int GetDefaultHP()
	{
		return 1;
	}

	public virtual bool IsDispInMiniMap()
	{
		return false;
	}

	/// <summary>
	/// 飛行中のキャラクターには当たらない攻撃か.
	/// </summary>
	public virtual bool IsDisableFlying()
	{
		return false;
	}

	public virtual AttackTable.Data getAttackTableData()
	{
		return null;
	}

	public virtual void OnHitAttack(StageObject other)
	{
	}

	public virtual Vector3 GetWeakPointPosition(StageObject attacker)
	{
		return GetWeakPointTransform(attacker).position;
	}

	public virtual void SetupHpBar()
	{
		CreateHpBar();
	}

	/// <summary>
	/// 影. A blob shadow of radius under the object, from the common shadow prefab.
	/// </summary>
	protected GameObject SetupShadow(float radius)
	{
		GameObject shadow = Instantiate(Resources.Load("Common/Prefabs/Shadow")) as GameObject;
		if (shadow == null)
		{
			return null;
		}
		shadow.transform.parent = myTransform;
		shadow.transform.localPosition = Vector3.zero;
		shadow.transform.localScale = Vector3.one * radius;
		return shadow;
	}

	/// <summary>
	/// 弾を撃つ. The bullet of bulletId starts at position and rotation (under parent when
	/// isChild), flies at speed and carries hit with attackValue and hitValue.
	/// </summary>
	protected BulletController Shoot(AttackTable.HitData hit, int bulletId, float speed, Vector3 position, Quaternion rotation, int attackValue, int hitValue, Transform parent, bool isChild)
	{
		GlobalDataManager.ProjectileWeapon weapon = Singleton<GlobalDataManager>.I.projectileWeapons.Find(o => o.burretId == bulletId);
		GameObject obj = Instantiate(Resources.Load("WeaponBullet/Prefabs/" + bulletId), position, rotation) as GameObject;
		if (isChild)
		{
			obj.transform.parent = parent;
		}
		BulletController bullet = obj.GetComponent<BulletController>();
		if (bullet == null)
		{
			bullet = obj.AddComponent<BulletController>();
		}
		if (weapon != null)
		{
			bullet.Setup(weapon, parent);
		}
		bullet.SetupBulletController(this, speed, attackValue, hit);
		bullet.SetupShootAttackCollision(this, weapon != null ? (float)weapon.lifeTime : -1f, hit, attackValue, hitValue);
		bullets.Add(obj);
		return bullet;
	}

	#region Damage

	/// <summary>
	/// 攻撃判定が入ってきた.
	/// </summary>
	protected override void OnTriggerEnter(Collider collider)
	{
		base.OnTriggerEnter(collider);
		if (!IsAttackable)
		{
			return;
		}
		if (collider.gameObject.GetComponent<AttackCollision>() == null)
		{
			return;
		}
		HitReaction(collider);
	}

	protected virtual void HitReaction(Collider collider)
	{
		HitReaction(collider.gameObject.GetComponent<AttackCollision>());
	}

	protected virtual void HitReaction(AttackCollision ac)
	{
		if (ac == null || ac.Attacker == this)
		{
			return;
		}
		if (!IsValidAttackRelationship(ac) || IsDead())
		{
			return;
		}
		DamageData data = CreateDamageData(gameObject, ac, false);
		Damage(data);
		OnDamageReaction(data);
	}

	/// <summary>
	/// 攻撃を受ける (an attack that reaches the object without its trigger, as a burst).
	/// </summary>
	public void BeHurt(AttackCollision ac)
	{
		HitReaction(ac);
	}

	/// <summary>
	/// 壊せる攻撃か: attacks of the user side break placed objects.
	/// </summary>
	public virtual bool IsValidAttackRelationship(AttackCollision ac)
	{
		return ac != null && ac.Attacker != null && !(ac.Attacker is PlacementObject) && !ac.Attacker.IsEnemy();
	}

	protected virtual DamageData CreateDamageData(GameObject hitObj, AttackCollision ac, bool isBackAttack)
	{
		DamageData damage = ac.CreateDamageData(defence, isBackAttack);
		damage.HitObjName = hitObj != null ? hitObj.name : string.Empty;
		return damage;
	}

	public override int Damage(DamageData damage)
	{
		if (IsDead())
		{
			return 0;
		}
		// A hit always takes at least 1 unless it is ignored or a barrier; an ignored hit takes only
		// the values it carries.
		int damageValue = Mathf.Max(0, damage.DamageValue + damage.ElementDamageValue);
		if (!damage.IsIgnoreDamage && !damage.IsBarrier && damageValue <= 0)
		{
			damageValue = 1;
		}
		Hp -= damageValue;
		InGameManager.Data data = baseData;
		if (data != null)
		{
			data.questData.hp = Hp;
		}
		if (Hp <= 0)
		{
			Death();
		}
		return damageValue;
	}

	protected virtual void OnDamageReaction(DamageData damage)
	{
		if (hpBar != null && !IsDead())
		{
			hpBar.fillAmount = HpRate;
			hpBar.DispOn(3f);
		}
	}

	public override bool IsDead()
	{
		return Hp <= 0;
	}

	/// <summary>
	/// 死亡. Breaks the object with the plain crush state.
	/// </summary>
	public virtual void Death()
	{
		Death(-1, new PlacementObjectStateCrush(this));
	}

	/// <summary>
	/// 破壊: the items drop, the A* graphs around the object are updated when graphsUpdateRadius is
	/// positive, and crushState takes over until the object is removed.
	/// </summary>
	public void Death(int graphsUpdateRadius, IState crushState, bool isRequiredSync = false)
	{
		if (isDeathCalled)
		{
			return;
		}
		isDeathCalled = true;
		Hp = 0;
		if (baseData != null)
		{
			baseData.questData.hp = 0;
		}
		IsTargetable = false;

		SetupItems();
		DropItems(items.ToArray());
		items.Clear();

		if (graphsUpdateRadius > 0 && Singleton<PathFindingManager>.I.IsAstarValid)
		{
			foreach (DynamicGridObstacle dgo in GetComponentsInChildren<DynamicGridObstacle>())
			{
				dgo.DoUpdateGraphs();
			}
		}

		StateContext.SetState(crushState, isRequiredSync);
	}

	public void DestroyDelay(float delay)
	{
		if (Singleton<StageManager>.IsValid())
		{
			Singleton<StageManager>.I.RemoveStageObject(this);
		}
		Destroy(gameObject, delay);
	}

	#endregion Damage

	#region Drop

	/// <summary>
	/// 落とすアイテムを決める. By default the drops of the generate data.
	/// </summary>
	protected virtual void SetupItems()
	{
		SetupItems(0, 0);
	}

	/// <summary>
	/// gold and soul, then the card, weapon, rune and decoration of the generate data.
	/// </summary>
	protected void SetupItems(int gold, int soul)
	{
		items.Clear();
		AddItem(Refer.ItemType.Gold, 0, gold);
		AddItem(Refer.ItemType.Soul, 0, soul);
		QuestGenerateModel.Stage.PlacementObject data = GenerateData;
		if (data == null)
		{
			return;
		}
		for (int i = 0; i < data.cardNum; ++i)
		{
			AddItem(Refer.ItemType.Card, data.cardId, 1);
		}
		AddItem(Refer.ItemType.Weapon, data.weaponId, 1);
		AddItem(Refer.ItemType.Item, data.itemId, 1);
		AddItem(Refer.ItemType.TownDecoration, data.ornamentId, 1);
	}

	/// <summary>
	/// HP回復アイテム. total is shared out among count spheres, each worth at least 1.
	/// </summary>
	protected List<Item> CreateHpDropItems(int total, int count)
	{
		return CreateRecoverItems(Refer.ItemType.Hp, total, count, 0);
	}

	/// <summary>
	/// SP回復アイテム for target (who InGameManager.CureSp heals).
	/// </summary>
	protected List<Item> CreateSpDropItems(int total, int count, Refer.AttackTarget target)
	{
		return CreateRecoverItems(Refer.ItemType.Sp, total, count, (int)target);
	}

	private static List<Item> CreateRecoverItems(Refer.ItemType type, int total, int count, int target)
	{
		List<Item> list = new List<Item>();
		if (count <= 0)
		{
			return list;
		}
		int each = Mathf.Max(1, total / count);
		for (int i = 0; i < count; ++i)
		{
			Item item = new Item();
			item.type = type;
			item.num = each;
			item.target = target;
			list.Add(item);
		}
		return list;
	}

	#endregion Drop

	#region Score

	/// <summary>
	/// タイムアタックで加算される秒数 (scoreVal1 of the generate data).
	/// </summary>
	protected int GetTimeAttackScoreValue()
	{
		QuestGenerateModel.Stage.PlacementObject data = GenerateData;
		return data != null ? data.scoreVal1 : 0;
	}

	/// <summary>
	/// 塔攻略で加算される秒数 (scoreVal1_2 of the generate data).
	/// </summary>
	protected int GetTowerAttackScoreValue()
	{
		QuestGenerateModel.Stage.PlacementObject data = GenerateData;
		return data != null ? data.scoreVal1_2 : 0;
	}

	protected void DropTimeAttackScore(int score, Vector3 position)
	{
		Singleton<InGameManager>.I.QuestGameRestTime += score;
		Singleton<InGameManager>.I.InGameUI.PlayTimeAttackScoreTime(score, position);
	}

	protected void DropTowerAttackScore(int score, Vector3 position)
	{
		if (!Singleton<InGameManager>.I.HasTowerAttackTimeLimit)
		{
			return;
		}
		Singleton<InGameManager>.I.QuestGameRestTime += score;
		Singleton<InGameManager>.I.InGameUI.PlayTowerAttackScoreTime(score, position);
	}

	#endregion Score
}
