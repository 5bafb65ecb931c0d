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

	/// <summary>
	/// 協力プレイでの扱い. ORIGINAL is moved by this client, MIRROR and PUPPET copy another
	/// client's object, STANDALONE runs alone outside coop.
	/// </summary>
	public enum CoopModeType
	{
		NONE,
		ORIGINAL,
		MIRROR,
		PUPPET,
		STANDALONE,
	}

	public Defence defence = new Defence();
	public Transform myTransform;
	public CoopModeType CoopMode = CoopModeType.STANDALONE;
	public int TeamID;
	public int GroupID = -1;
	public float Height = 1f;
	public int AttackValue;
	public int Hit;
	public StageObject targetObject;
	public List<GameObject> bullets = new List<GameObject>();

	/// <summary>
	/// 落とすアイテム.
	/// </summary>
	protected List<Item> items = new List<Item>();

	public UI_Life hpBar;

	protected int hp;
	protected int maxHp;

	/// <summary>
	/// 付与中の状態. A status is a component and removes itself from the list when destroyed.
	/// </summary>
	protected List<CharacterStatus> statusList = new List<CharacterStatus>();

	public bool IsOriginal { get { return CoopMode == CoopModeType.ORIGINAL; } }
	public bool IsStandalone { get { return CoopMode == CoopModeType.STANDALONE; } }
	public bool IsMirror { get { return CoopMode == CoopModeType.MIRROR; } }
	public bool IsPuppet { get { return CoopMode == CoopModeType.PUPPET || CoopMode == CoopModeType.MIRROR; } }

	public StageObject TargetObject
	{
		get { return targetObject; }
		set { targetObject = value; }
	}

	public int Hp
	{
		get { return hp; }
		set { hp = Mathf.Clamp(value, 0, MaxHp); }
	}

	public virtual int MaxHp
	{
		get { return maxHp; }
		set { maxHp = value; }
	}

	public float HpRate
	{
		get { return MaxHp > 0 ? (float)Hp / (float)MaxHp : 0f; }
	}

	protected virtual void Awake()
	{
		myTransform = transform;
		defence.defencer = this;
		if (Singleton<StageManager>.IsValid())
		{
			Singleton<StageManager>.I.AddStageObject(this);
		}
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
		if (Singleton<StageManager>.IsValid())
		{
			Singleton<StageManager>.I.RemoveStageObject(this);
		}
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

	/// <summary>
	/// 状態の取得. A status kind is held by the component named after it (CharacterStatusPoison
	/// for Refer.Status.Poison).
	/// </summary>
	public CharacterStatus GetStatus(Refer.Status status)
	{
		System.Type type = GetStatusType(status);
		if (type == null)
		{
			return null;
		}
		return statusList.Find(s => s != null && type.IsInstanceOfType(s));
	}

	private static Dictionary<Refer.Status, System.Type> statusTypes = new Dictionary<Refer.Status, System.Type>();

	private static System.Type GetStatusType(Refer.Status status)
	{
		System.Type type;
		if (statusTypes.TryGetValue(status, out type) == false)
		{
			string name = status.ToString();
			switch (status)
			{
			case Refer.Status.TransAmSystem:
				name = "TransAm";
				break;
			case Refer.Status.PartySPRegen:
				name = "SpPartyRegen";
				break;
			}
			type = typeof(StageObject).Assembly.GetType("CharacterStatus" + name);
			statusTypes[status] = type;
		}
		return type;
	}

	public bool IsStealth()
	{
		return statusList.Exists(s => s is CharacterStatusStealth);
	}

	public bool IsChocolateCovered()
	{
		return GetStatus(Refer.Status.ChocolateCovered) != null;
	}

	public virtual bool IsMimicry(Character finder)
	{
		return false;
	}

	/// <summary>
	/// ヘイトを優先して集める対象か (a decoy).
	/// </summary>
	public virtual bool IsHighHateTarget()
	{
		return false;
	}

	/// <summary>
	/// ターゲット選択の補正. Added to the distance score; lower is chosen first.
	/// </summary>
	public virtual float GetPriorityScore()
	{
		return 0f;
	}

	public virtual Transform GetWeakPointTransform(StageObject attacker)
	{
		return myTransform;
	}

	public Transform GetWeakPointTransform()
	{
		return GetWeakPointTransform(null);
	}

	public virtual float GetWeakPointRadius()
	{
		return GetRadius();
	}

	/// <summary>
	/// 大きさ. The radius of the character controller or capsule, else 0.5.
	/// </summary>
	public virtual float GetRadius()
	{
		CharacterController cc = GetComponent<CharacterController>();
		if (cc != null)
		{
			return cc.radius * myTransform.localScale.x;
		}
		return 0.5f;
	}

	public virtual void SetupDefaultShader()
	{
	}

	/// <summary>
	/// 同じ関係か. Objects of the same team are friends.
	/// </summary>
	public bool IsMatchedRerationShip(StageObject other, Relationship.Type type)
	{
		return IsMatchedRerationShip(other, type, TeamID);
	}

	public static bool IsMatchedRerationShip(StageObject other, Relationship.Type type, int teamId)
	{
		if (other == null)
		{
			return false;
		}
		switch (type)
		{
		case Relationship.Type.Friend:
			return other.TeamID == teamId;
		case Relationship.Type.Enemy:
			return other.TeamID != teamId;
		default:
			return true;
		}
	}

	/// <summary>
	/// 弾を撃つ. The bullet of bulletId (Weapon/Prefabs/Bullet/wep_blt_ and its id) starts at
	/// position with the projectile weapon's data, carrying hitData with attackValue and hit;
	/// isPuppet marks a copy of another client's shot, which the bullet does not send again.
	/// </summary>
	public BulletController Shoot(AttackTable.HitData hitData, int bulletId, float speed, Vector3 position, Quaternion rotation, int attackValue, int hit, Transform startTransform, bool isPuppet = false)
	{
		GlobalDataManager.ProjectileWeapon weaponData = Singleton<GlobalDataManager>.I.projectileWeapons.Find(weapon => weapon.burretId == bulletId);
		if (weaponData == null)
		{
			return null;
		}
		GameObject obj = Instantiate(Resources.Load("Weapon/Prefabs/Bullet/wep_blt_" + bulletId.ToString("00000000")), position, rotation) as GameObject;
		if (obj == null)
		{
			return null;
		}
		BulletController bullet = obj.GetComponent<BulletController>();
		if (bullet == null)
		{
			Destroy(obj);
			return null;
		}
		bullet.Setup(weaponData, startTransform != null ? startTransform : myTransform);
		bullet.SetupShootAttackCollision(this, (float)weaponData.lifeTime, hitData, attackValue, hit);
		bullet.SetupBulletController(this, speed, attackValue, hitData);
		bullets.Add(obj);
		return bullet;
	}

	/// <summary>
	/// offset is in this object's space; a scale above 0 sizes the bullet.
	/// </summary>
	public BulletController Shoot(AttackTable.HitData hitData, int bulletId, float speed, float scale, string poolKey, Vector3 offset, int attackValue, int hit, bool isPuppet = false)
	{
		BulletController bullet = Shoot(hitData, bulletId, speed, myTransform.TransformPoint(offset), myTransform.rotation, attackValue, hit, myTransform, isPuppet);
		if (bullet != null && scale > 0f)
		{
			bullet.transform.localScale = Vector3.one * scale;
		}
		return bullet;
	}

	/// <summary>
	/// アイテムを落とす around this object; the stage keeps them until they are picked up.
	/// </summary>
	public void DropItems(Item[] dropItems)
	{
		GameObject prefab = Resources.Load("Common/Prefabs/DropItem") as GameObject;
		if (prefab == null)
		{
			return;
		}
		foreach (Item item in dropItems)
		{
			DropItem drop = Singleton<CachedObjectManager>.I.BorrowObject(prefab) as DropItem;
			if (drop == null)
			{
				continue;
			}
			drop.m_Item = item;
			drop.transform.position = GetCenterPosition();
			if (Singleton<StageManager>.IsValid())
			{
				Singleton<StageManager>.I.dropItems.Add(drop);
			}
		}
	}

	/// <summary>
	/// Adds an item when it has an id (cards, weapons, runes, decorations) or a number (gold, soul).
	/// </summary>
	protected void AddItem(Refer.ItemType type, int id, int num)
	{
		bool hasId = type == Refer.ItemType.Card || type == Refer.ItemType.Weapon || type == Refer.ItemType.Item || type == Refer.ItemType.TownDecoration;
		if ((hasId && id <= 0) || num <= 0)
		{
			return;
		}
		Item item = new Item();
		item.type = type;
		item.id = id;
		item.num = num;
		items.Add(item);
	}

	public Vector3 GetCenterPosition()
	{
		return myTransform.position + Vector3.up * (Height * 0.5f);
	}

	/// <summary>
	/// HPゲージ. Made under the HP bar layer of the UI, following this object.
	/// </summary>
	protected UI_Life CreateHpBar()
	{
		if (hpBar == null)
		{
			GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_Life")) as GameObject;
			if (obj == null)
			{
				return null;
			}
			if (Singleton<UIManager>.IsValid() && Singleton<UIManager>.I.UIHpBars != null)
			{
				obj.transform.parent = Singleton<UIManager>.I.UIHpBars.transform;
			}
			obj.transform.localScale = Vector3.one;
			hpBar = obj.GetComponent<UI_Life>();
			if (hpBar != null)
			{
				hpBar.parent = this;
			}
		}
		return hpBar;
	}

	public void SetupIcon(UI_Life.IconType iconType)
	{
		UI_Life bar = CreateHpBar();
		if (bar != null)
		{
			bar.SetupIcon(iconType);
		}
	}

	public Transform SearchTransform(string name)
	{
		return FindTransformInChildren(myTransform != null ? myTransform : transform, name);
	}

	/// <summary>
	/// 名前で子孫を探す (depth first, the root included).
	/// </summary>
	public static Transform FindTransformInChildren(Transform root, string name)
	{
		if (root.name == name)
		{
			return root;
		}
		for (int i = 0; i < root.childCount; ++i)
		{
			Transform found = FindTransformInChildren(root.GetChild(i), name);
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}

	public virtual bool IsAlive()
	{
		return !IsDead();
	}

	public virtual bool IsEnemy()
	{
		return false;
	}

	private bool isTargetable = true;

	public virtual bool IsTargetable
	{
		get { return isTargetable && IsAlive(); }
		set { isTargetable = value; }
	}

	/// <summary>
	/// 攻撃を受けた結果で攻撃者のSPを増やす. Objects give no SP.
	/// </summary>
	protected virtual void UpdatePlayerSp(DamageData damage, int damageValue)
	{
	}
}
