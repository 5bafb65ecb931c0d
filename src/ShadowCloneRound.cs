/*
 * A shadow-clone orb that circles its owner and bursts when its trigger meets a valid target.
 * Setup takes the burst radius from the given hit data, then swaps in the attack's hit entry with
 * order 1 for the damage itself. Update advances a timer, and ApplyRorate turns that timer into an
 * orbit angle around the owner. OnTriggerEnter filters contacts, OnBurst hurts opposing characters
 * within range, and OnBurstDestory spawns the burst effect and destroys the orb. In co-op the
 * original owner broadcasts crush packets on burst and on destroy.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Message;
using UnityEngine;

public class ShadowCloneRound : MonoBehaviour
{
	/// <summary>
	/// Body id carried in crush packets.
	/// </summary>
	protected int id;

	protected int skillId;

	protected EffectController effectController;

	protected int burstEffectId;

	protected float range;

	protected Character owner;

	/// <summary>
	/// Seconds of 3D time since creation; drives the orbit angle.
	/// </summary>
	private float timer;

	protected float defaultAngle;

	protected AttackTable.HitData hit = new AttackTable.HitData();

	/// <summary>
	/// Orbit speed in degrees per second; at 40 the orb laps the owner in 9 seconds.
	/// </summary>
	protected float speed = 40f;

	/// <summary>
	/// Current orbit radius; 0 means not yet placed, so the first ApplyRorate snaps to the target
	/// instead of easing toward it.
	/// </summary>
	private float nowDistance;

	/// <summary>
	/// Target orbit radius, overridden each frame for monster owners.
	/// </summary>
	private float scale = 0.75f;

	public bool IsSendPacket
	{
		get;
		set;
	}

	public void Setup(int id, Character owner, EffectController effect, int burstEffectId, AttackTable.HitData hit, float rot)
	{
		this.id = id;
		this.owner = owner;
		this.burstEffectId = burstEffectId;
		this.effectController = effect;
		this.defaultAngle = rot;
		// hit.value is read as hundredths, so a value of 250 gives a radius of 2.5; this reads the
		// incoming hit before it is replaced below.
		this.range = (float)hit.value * 0.01f;
		this.IsSendPacket = true;
		this.InitTransform();
		// Stays -1 unless the owner is in an action state.
		this.skillId = -1;
		if (owner.StateContext.CurrentState != null && owner.StateContext.CurrentState is CharacterStateAction)
		{
			this.skillId = (owner.StateContext.CurrentState as CharacterStateAction).SkillId;
		}
		int attackId = hit.attackId;
		int orderId = 1;
		AttackTable.Data data = AttackTable.Datas[attackId];
		this.hit = data.hitDatas[orderId];
	}

	public virtual void OnBurstDestory()
	{
		Singleton<EffectManager>.I.Create(this.burstEffectId, base.transform);
		// Unity carries out Destroy at the end of the frame, so the burst packet below is still
		// sent from this live instance.
		UnityEngine.Object.Destroy(base.gameObject);
		this.SendPacket(true, false);
	}

	public virtual void OnCompleteWarpEffect()
	{
		this.InitTransform();
	}

	public virtual void OnStartCannonWarp()
	{
		this.effectController.enabled = false;
		this.effectController.gameObject.SetActive(false);
	}

	public virtual void OnCompleteCannonWarp()
	{
		this.effectController.PlayDefault();
		this.InitTransform();
	}

	protected List<PlacementObject> GetPlacementObjectsInside()
	{
		// Returns null when there is no stage manager; otherwise returns a list, possibly empty,
		// of placement objects within range.
		if (Singleton<StageManager>.IsValid())
		{
			List<PlacementObject> list = new List<PlacementObject>();
			using (List<StageObject>.Enumerator enumerator = Singleton<StageManager>.I.stageObjects.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					StageObject stageObject = enumerator.Current;
					PlacementObject placementObject = stageObject as PlacementObject;
					if (!(placementObject == null) && this.IsInside(placementObject, this.range))
					{
						list.Add(placementObject);
					}
				}
			}
			return list;
		}
		return null;
	}

	protected List<Character> GetCharactersInside(int teamId, float searchRange)
	{
		// Picks the side opposite teamId: a non-user team targets user players, and the user team
		// targets enemies.
		List<Character> list = (teamId != InGameManager.GetUserTeamId()) ? Singleton<CharacterManager>.I.GetUserPlayers() : Singleton<CharacterManager>.I.GetEnemies();
		if (list == null)
		{
			return null;
		}
		// A range that isn't positive yields null, which OnBurst treats as nothing to hit.
		if (0f < this.range)
		{
			list = list.FindAll((Character o) => this.IsInside(o, searchRange));
			return list;
		}
		return null;
	}

	protected bool IsInside(StageObject chara, float radius)
	{
		if (chara == null || chara.IsDead() || chara.gameObject == null || !chara.gameObject.activeInHierarchy)
		{
			return false;
		}
		// Distance is measured on the horizontal plane to the target's weak point, and the
		// weak-point radius widens the reach; with radius 2.5 and weak radius 0.5 the reach is 3,
		// so an offset of (2, 0, 2), squared length 8, is inside 9.
		Vector3 offset = chara.GetWeakPointTransform(null).position - base.transform.position;
		offset.y = 0f;
		float reach = radius + chara.GetWeakPointRadius();
		if (offset.sqrMagnitude < reach * reach)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// False for no-damage characters, characters without a current state, characters in state 14,
	/// and action states flagged no-damage.
	/// </summary>
	protected bool IsDamageableState(Character hitCharacter)
	{
		if (hitCharacter.IsNoDamage)
		{
			return false;
		}
		IStateContext stateContext = hitCharacter.StateContext;
		if (stateContext == null || stateContext.CurrentState == null)
		{
			return false;
		}
		if (stateContext.CurrentState.GetID() == 14)
		{
			return false;
		}
		CharacterStateAction characterStateAction = stateContext.CurrentState as CharacterStateAction;
		return characterStateAction == null || !characterStateAction.IsNoDamage;
	}

	protected virtual bool IsHitCheck()
	{
		// Hits count only while the stage is playing or there is no stage manager, never on a
		// co-op puppet, never while the owner predates, and only while the orb still has its
		// effect.
		if (Singleton<StageManager>.IsValid() && !(Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStatePlaying))
		{
			return false;
		}
		if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop && this.owner.IsPuppet)
		{
			return false;
		}
		if (this.owner.StateContext.CurrentState is CharacterStatePredation)
		{
			return false;
		}
		if (this.effectController == null)
		{
			return false;
		}
		return true;
	}

	protected virtual void OnTriggerEnter(Collider collider)
	{
		if (!this.IsHitCheck())
		{
			return;
		}
		AttackCollision attackCollision = this.CreateAttackColision();
		Character hitCharacter = collider.GetComponent<Character>();
		if (hitCharacter != null && hitCharacter != this.owner)
		{
			if (hitCharacter.gameObject.layer == LayerMask.NameToLayer("CharacterIgnore") || hitCharacter.IsDead() || hitCharacter.Hp == 0 || !this.IsDamageableState(hitCharacter))
			{
				return;
			}
			// Target 0 bursts on any character that passes the filters; other targets need the
			// character to be an enemy of the owner.
			if (this.hit.target == 0 || hitCharacter.IsMatchedRerationShip(this.owner as StageObject, Relationship.Type.Enemy))
			{
				this.OnBurst(attackCollision);
			}
		}
		else
		{
			HitListener hitListener = collider.GetComponent<HitListener>();
			// A non-character contact bursts only on a hit listener, only for targets 0 or 5, and
			// only for an orb owned by the user's team.
			if (hitListener != null && (this.hit.target == 0 || this.hit.target == 5) && this.owner.TeamID == InGameManager.GetUserTeamId())
			{
				this.OnBurst(attackCollision);
			}
		}
	}

	protected virtual void Update()
	{
		float deltaTime3D = Singleton<TimeManager>.I.DeltaTime3D;
		this.timer += deltaTime3D;
		this.ApplyRorate(deltaTime3D);
	}

	protected virtual void InitTransform()
	{
		if (this.effectController != null)
		{
			// Reparenting to the owner and clearing the local rotation resets the orb after a
			// warp; ApplyRorate(0) then places it at once without advancing the easing.
			this.effectController.myTransform.parent = this.owner.transform;
			this.effectController.myTransform.localRotation = Quaternion.identity;
			this.ApplyRorate(0f);
		}
	}

	protected virtual void OnBurst(AttackCollision ac)
	{
		List<Character> charactersInside = this.GetCharactersInside(this.owner.TeamID, this.range);
		// The orb is destroyed whenever a list comes back, even an empty one; a null list leaves
		// it alive.
		if (charactersInside != null)
		{
			foreach (Character character in charactersInside)
			{
				character.BeHurt(character.gameObject, ac);
			}
			this.OnBurstDestory();
		}
	}

	protected void SendPacket(bool isBurst, bool isChase = false)
	{
		if (!this.IsSendPacket)
		{
			return;
		}
		// Only the original owner in co-op broadcasts, and only while IsSendPacket is set.
		if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop && this.owner.IsOriginal)
		{
			Coop_Model_ShadowCloneRoundCrush model = new Coop_Model_ShadowCloneRoundCrush();
			model.bodyId = this.id;
			model.isBurst = isBurst;
			model.isChase = isChase;
			model.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this.owner);
			Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_ShadowCloneRoundCrush>(model, true, null);
		}
	}

	protected virtual bool IsBreakebleObject(PlacementObject hitObj, AttackCollision ac)
	{
		return !(hitObj == null) && !hitObj.IsDead() && hitObj is BreakableObjectBase && hitObj.IsValidAttackRelationship(ac);
	}

	protected virtual void ApplyRorate(float dt)
	{
		Monster monster = this.owner as Monster;
		if (null != monster)
		{
			// Monster owners orbit at 1.5 times their stage scale, so scale 2 gives a radius of 3.
			this.scale = monster.stageEnemyData.param.scale * 1.5f;
		}
		float targetDistance = this.scale;
		if (this.nowDistance == 0f)
		{
			this.nowDistance = targetDistance;
		}
		else
		{
			// Eases toward the target radius at 5 per second, so a dt of 0.1 closes half the gap.
			this.nowDistance = Mathf.Lerp(this.nowDistance, targetDistance, 5f * dt);
		}
		// Offsets from the owner by a forward vector of the current radius, rotated about Y by
		// defaultAngle + timer * speed; with 90 and a timer of 2 the angle is 170 degrees.
		this.effectController.myTransform.position = this.owner.myTransform.position + Quaternion.AngleAxis(this.defaultAngle + this.timer * this.speed, Vector3.up) * (Vector3.forward * this.nowDistance);
	}

	protected virtual AttackCollision CreateAttackColision()
	{
		int attackId = this.hit.attackId;
		int orderId = this.hit.orderId;
		AttackTable.Data data = AttackTable.Datas[attackId];
		AttackCollision attackCollision = AttackCollision.CreateAttackBoxCollision(this.owner, this.owner.gameObject, data, orderId, Vector3.zero, Vector3.zero, string.Empty, 0.1f);
		// Every orb hit is flagged with isForcedCutSpAdd.
		attackCollision.isForcedCutSpAdd = true;
		attackCollision.skillId = this.skillId;
		return attackCollision;
	}

	private void OnDestroy()
	{
		this.DestroyEffect();
		// Sends a non-burst packet so peers drop their copy even when the orb ends without
		// bursting.
		this.SendPacket(false, false);
	}

	protected virtual void DestroyEffect()
	{
		if (this.effectController != null)
		{
			if (Singleton<EffectManager>.IsValid())
			{
				Singleton<EffectManager>.I.Destroy(this.effectController, true);
			}
			else
			{
				UnityEngine.Object.Destroy(this.effectController.gameObject);
			}
			this.effectController = null;
		}
	}
}
