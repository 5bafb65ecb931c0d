/*
 * A bullet variant of the orb that does not circle its owner and can damage again and again with a
 * cooldown. SendHitCollider forwards trigger events from the effect's hit_collider child, and
 * OnTriggerEnter and OnTriggerExit keep a list of contacts that passed the filters. Update counts
 * the cooldown down and fires OnBurst whenever the cooldown is zero and the list is not empty.
 * OnBurstDestory restarts the cooldown instead of destroying the bullet. IsSendPacket is off, so
 * no crush packets are sent.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Message;
using UnityEngine;

public class ShadowCloneRoundBullet : ShadowCloneRound
{
	/// <summary>
	/// Added to the hit_collider child so that the child's trigger events reach the bullet
	/// component on another GameObject.
	/// </summary>
	public class SendHitCollider : MonoBehaviour
	{
		protected ShadowCloneRoundBullet owner;

		public void Setup(ShadowCloneRoundBullet owner)
		{
			this.owner = owner;
		}

		protected virtual void OnTriggerEnter(Collider collider)
		{
			this.owner.OnTriggerEnter(collider);
		}

		protected virtual void OnTriggerExit(Collider collider)
		{
			this.owner.OnTriggerExit(collider);
		}
	}

	/// <summary>
	/// Seconds left before the next burst; 0 means ready.
	/// </summary>
	protected float hitIntervalCount;

	protected float hitIntervalMax;

	protected Transform rootTransform;

	protected int finishEffectId;

	protected ShadowCloneRoundBullet.SendHitCollider hitCollider;

	/// <summary>
	/// Contacts that passed the hit filters and have not exited yet, kept without duplicates.
	/// </summary>
	protected List<Collider> hitColliderList;

	public void Setup(int id, Character owner, EffectController effect, int burstEffectId, int finishEffect, float range, float interval, AttackTable.HitData hit)
	{
		this.id = id;
		this.owner = owner;
		this.effectController = effect;
		this.burstEffectId = burstEffectId;
		this.finishEffectId = finishEffect;
		this.range = range;
		this.IsSendPacket = false;
		this.hit = hit;
		this.InitTransform();
		this.skillId = -1;
		if (owner.EquipWeapon != null)
		{
			// Skill id built from the weapon type: type 3 gives 3 * 10 * 1000 + 100 = 30100.
			this.skillId = (int)owner.EquipWeapon.type * 10 * 1000 + 100;
		}
		this.hitIntervalCount = 0f;
		this.hitIntervalMax = interval;
		// The owner's Root transform, whose height the bullet follows.
		this.rootTransform = owner.SearchTransform("Root");
		Transform[] children = this.effectController.myTransform.GetComponentsInChildren<Transform>();
		for (int i = 0; i < children.Length; i++)
		{
			Transform child = children[i];
			// Every child named hit_collider gets a forwarder; the last one found is the one kept
			// in hitCollider.
			if (child.name == "hit_collider")
			{
				this.hitCollider = child.gameObject.AddComponent<ShadowCloneRoundBullet.SendHitCollider>();
				this.hitCollider.Setup(this);
			}
		}
		this.hitColliderList = new List<Collider>();
	}

	public override void OnBurstDestory()
	{
		if (this.hitCollider != null)
		{
			Singleton<EffectManager>.I.Create(this.burstEffectId, this.hitCollider.transform);
		}
		// Starts the cooldown instead of destroying, so the bullet can hit again after
		// hitIntervalMax seconds.
		this.hitIntervalCount = this.hitIntervalMax;
	}

	protected override AttackCollision CreateAttackColision()
	{
		int attackId = this.hit.attackId;
		int orderId = this.hit.orderId;
		AttackTable.Data data = AttackTable.Datas[attackId];
		AttackCollision attackCollision = AttackCollision.CreateAttackBoxCollision(this.owner, this.owner.gameObject, data, orderId, Vector3.zero, Vector3.zero, string.Empty, 0.1f);
		// Unlike the orb, this collision leaves isForcedCutSpAdd unset.
		attackCollision.skillId = this.skillId;
		return attackCollision;
	}

	protected override void Update()
	{
		if (0f < this.hitIntervalCount)
		{
			this.hitIntervalCount -= Singleton<TimeManager>.I.DeltaTime3D;
			if (this.hitIntervalCount <= 0f)
			{
				this.hitIntervalCount = 0f;
			}
		}
		// Drops contacts whose object is gone, inactive or dead, so stale entries don't keep the
		// bursts firing.
		this.hitColliderList.RemoveAll(delegate(Collider c)
		{
			StageObject stageObject = (c == null) ? null : c.GetComponent<StageObject>();
			return stageObject == null || !stageObject.gameObject.activeSelf || stageObject.IsDead();
		});
		if (this.hitIntervalCount <= 0f && this.hitColliderList.Count > 0)
		{
			this.OnBurst(this.CreateAttackColision());
		}
		if (this.rootTransform != null)
		{
			bool isReturning = false;
			// Only players can be returning; while returning, the height lock is skipped.
			if (this.owner as Player != null)
			{
				Player player = this.owner as Player;
				isReturning = player.IsReturning;
			}
			if (!isReturning)
			{
				Vector3 position = this.effectController.myTransform.position;
				// Only y is pinned to Root; x and z come from the effect's parenting to the owner.
				position.y = this.rootTransform.position.y;
				this.effectController.myTransform.position = position;
			}
		}
	}

	protected override void OnBurst(AttackCollision ac)
	{
		List<Character> charactersInside = base.GetCharactersInside(this.owner.TeamID, this.range);
		if (charactersInside != null)
		{
			using (List<Character>.Enumerator enumerator = charactersInside.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					Character character = enumerator.Current;
					character.BeHurt(character.gameObject, ac);
				}
			}
		}
		List<PlacementObject> placementObjectsInside = base.GetPlacementObjectsInside();
		if (placementObjectsInside != null)
		{
			using (List<PlacementObject>.Enumerator enumerator2 = placementObjectsInside.GetEnumerator())
			{
				while (enumerator2.MoveNext())
				{
					PlacementObject placementObject = enumerator2.Current;
					placementObject.BeHurt(ac);
				}
			}
		}
		// GetPlacementObjectsInside returns a list whenever a stage manager exists, so in play the
		// cooldown restarts after each burst even if nothing was in range.
		if (charactersInside != null || placementObjectsInside != null)
		{
			this.OnBurstDestory();
		}
	}

	protected bool IsBreakebleObject(PlacementObject hitObj)
	{
		// Unlike the base check, treasure boxes also count, and no relationship is tested here;
		// OnTriggerEnter tests it separately.
		return !(hitObj == null) && !hitObj.IsDead() && (hitObj is BreakableObjectBase || hitObj is TreasureBox);
	}

	protected override void OnTriggerEnter(Collider collider)
	{
		if (!this.IsHitCheck())
		{
			return;
		}
		bool isHit = false;
		Character hitCharacter = collider.GetComponent<Character>();
		if (hitCharacter != null && hitCharacter != this.owner)
		{
			if (hitCharacter.gameObject.layer == LayerMask.NameToLayer("CharacterIgnore") || hitCharacter.IsDead() || hitCharacter.Hp == 0 || !this.IsDamageableState(hitCharacter))
			{
				return;
			}
			if (this.hit.target == 0 || hitCharacter.IsMatchedRerationShip(this.owner as StageObject, Relationship.Type.Enemy))
			{
				isHit = true;
			}
		}
		else
		{
			PlacementObject placementObject = collider.GetComponent<PlacementObject>();
			if (this.IsBreakebleObject(placementObject))
			{
				AttackCollision attackCollision = this.CreateAttackColision();
				if (placementObject.IsValidAttackRelationship(attackCollision))
				{
					isHit = true;
				}
			}
			else
			{
				HitListener hitListener = collider.GetComponent<HitListener>();
				if (hitListener != null && (this.hit.target == 0 || this.hit.target == 5) && this.owner.TeamID == InGameManager.GetUserTeamId())
				{
					isHit = true;
				}
			}
		}
		// Only records the contact; the damage itself is dealt in Update once the cooldown allows.
		if (isHit && !this.hitColliderList.Contains(collider))
		{
			this.hitColliderList.Add(collider);
		}
	}

	protected virtual void OnTriggerExit(Collider collider)
	{
		if (this.hitColliderList.Contains(collider))
		{
			this.hitColliderList.Remove(collider);
		}
	}

	public virtual void PlayDestroyEffect()
	{
		// The finish effect appears only while the stage is playing and a hit collider was found.
		if (Singleton<StageManager>.IsValid() && Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStatePlaying && this.hitCollider != null)
		{
			Singleton<EffectManager>.I.Create(this.finishEffectId, this.hitCollider.transform);
		}
	}

	/// <summary>
	/// Left empty so the bullet does not orbit; Update is overridden as well, so the timer never
	/// advances.
	/// </summary>
	protected override void ApplyRorate(float dt)
	{
	}
}
