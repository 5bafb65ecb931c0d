using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 攻撃判定. A trigger collider that hurts each character it touches once, with the attack values
/// of its attacker and one hit of an attack; it removes itself when its life time is over.
/// </summary>
public class AttackCollision : MonoBehaviour
{
	/// <summary>
	/// 攻撃値.
	/// </summary>
	public class Attack
	{
		public int AttackValue;
		public int ElementAttackValue;
		public Refer.ElementType Element;
		public Refer.WeaponAttribute WeaponAttribute;
		public int CriticalRate;
		public float SkillDamageUpRate;
		public float ActionUpRateToTheEnd;
		public bool IsFlying;
		public bool IsSurehit;
		public bool IsIgnoreDamage;
	}

	public Attack attack = new Attack();
	public AttackTable.HitData hit;
	public int skillId = -1;
	public ActionObjectTable aot;
	public bool isForcedCutSpAdd;
	public bool isStatusKnockBack = true;
	public bool isDistanceAttenator;
	public bool isBurstCenterAttacker = true;
	public bool isLifeTimeEndDestroy = true;
	public float lifeTime = -1f;
	public System.Action onLifeTimeEnd;

	private StageObject attacker;
	private List<StageObject> hitObjects = new List<StageObject>();

	public StageObject Attacker
	{
		get { return attacker; }
	}

	/// <summary>
	/// 箱型の攻撃判定を作る. The box is a child of parent (or of its bone boneName) and carries hit
	/// hitIndex of attack.
	/// </summary>
	public static AttackCollision CreateAttackBoxCollision(StageObject attacker, GameObject parent, AttackTable.Data attack, int hitIndex = 0,
		Vector3 center = default(Vector3), Vector3 size = default(Vector3), string boneName = "", float lifeTime = 0.1f)
	{
		Transform parentTransform = parent.transform;
		if (string.IsNullOrEmpty(boneName) == false)
		{
			Transform bone = parentTransform.Find(boneName);
			if (bone != null)
			{
				parentTransform = bone;
			}
		}
		GameObject obj = new GameObject("AttackCollision");
		obj.transform.parent = parentTransform;
		obj.transform.localPosition = center;
		obj.transform.localRotation = Quaternion.identity;
		BoxCollider box = obj.AddComponent<BoxCollider>();
		box.isTrigger = true;
		box.size = (size == Vector3.zero) ? Vector3.one : size;

		AttackCollision collision = obj.AddComponent<AttackCollision>();
		collision.SetupAttacker(attacker);
		// A field's own attack (ground damage) has no attacker and takes its values from the hit.
		if (attacker != null)
		{
			collision.SetCollisionData(1f, attacker.AttackValue, attacker.Hit);
		}
		if (attack != null && hitIndex >= 0 && hitIndex < attack.hitDatas.Count)
		{
			collision.hit = attack.hitDatas[hitIndex];
		}
		collision.lifeTime = lifeTime;
		return collision;
	}

	public void SetupAttacker(StageObject attacker)
	{
		this.attacker = attacker;
		hitObjects.Clear();
	}

	/// <summary>
	/// The collision ends after lifeTime; hitValue is the attacker's critical rate in percent.
	/// </summary>
	public void SetCollisionData(float lifeTime, int attackValue, int hitValue)
	{
		this.lifeTime = lifeTime;
		attack.AttackValue = attackValue;
		attack.CriticalRate = hitValue;
		Character chara = attacker as Character;
		if (chara != null && chara.EquipWeapon != null)
		{
			attack.WeaponAttribute = (chara.EquipWeapon.param != null) ? chara.EquipWeapon.param.WeaponAttribute : Refer.WeaponAttribute.None;
			attack.Element = chara.EquipWeapon.Element;
			attack.ElementAttackValue = chara.EquipWeapon.ElementAttack;
		}
	}

	/// <summary>
	/// 箱の当たり判定: the box gets center and size and the collision ends after lifeTime.
	/// </summary>
	public void SetCollisionData(float lifeTime, Vector3 center, Vector3 size, int attackValue, int hitValue)
	{
		BoxCollider box = GetComponent<BoxCollider>();
		if (box == null)
		{
			box = gameObject.AddComponent<BoxCollider>();
			box.isTrigger = true;
		}
		box.center = center;
		box.size = size;
		SetCollisionData(lifeTime, attackValue, hitValue);
	}

	/// <summary>
	/// 球の当たり判定: the sphere gets center and radius and the collision ends after lifeTime.
	/// </summary>
	public void SetCollisionData(float lifeTime, Vector3 center, float radius, int attackValue, int hitValue)
	{
		SphereCollider sphere = GetComponent<SphereCollider>();
		if (sphere == null)
		{
			sphere = gameObject.AddComponent<SphereCollider>();
			sphere.isTrigger = true;
		}
		sphere.center = center;
		sphere.radius = radius;
		SetCollisionData(lifeTime, attackValue, hitValue);
	}

	public DamageData CreateDamageData(StageObject.Defence defence, bool isBackAttack = false)
	{
		DamageData damage = new DamageData();
		bool toUser = attacker != null && attacker.IsEnemy();
		damage.Setup(attack, hit, skillId, defence, attacker, isBackAttack, false, false,
			toUser ? DamageFont.ColorType.ToUser : DamageFont.ColorType.ToEnemy, attack.IsSurehit);
		damage.IsForcedCutSpAdd = isForcedCutSpAdd;
		return damage;
	}

	/// <summary>
	/// A collision added to an area's object ends alone; one on its own object ends with it.
	/// </summary>
	public void Release()
	{
		if (GetComponent<AngleArea>() != null)
		{
			Destroy(this);
			return;
		}
		Destroy(gameObject);
	}

	void Update()
	{
		if (lifeTime < 0f)
		{
			return;
		}
		lifeTime -= Time.deltaTime;
		if (lifeTime <= 0f)
		{
			lifeTime = -1f;
			if (onLifeTimeEnd != null)
			{
				onLifeTimeEnd();
			}
			if (isLifeTimeEndDestroy)
			{
				Release();
			}
		}
	}

	void OnTriggerEnter(Collider other)
	{
		if (hit == null && attack.AttackValue <= 0)
		{
			return;
		}
		// A character's attack hurts the other team's characters only (the action layers' rule).
		Character chara = other.GetComponentInParent<Character>();
		if (chara == null || chara == attacker || hitObjects.Contains(chara) || (attacker is Character && attacker.TeamID == chara.TeamID))
		{
			return;
		}
		hitObjects.Add(chara);
		chara.BeHurt(other.gameObject, this);
	}
}
