/*
 * Makes a funnel fire on its own at the owner's target instead of when a skill is used. Update
 * rebuilds the funnel effect when it is missing, then counts down a half-second timer and starts a
 * shot coroutine. While that coroutine aims, plays two shot clips, fires one bullet and returns to
 * the loop clip, attackFlag holds the timer. Disabling or destroying the funnel stops the
 * coroutine and clears the flag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ShadowCloneFunnelAuto : ShadowCloneFunnel
{
	const float shootInterval = 0.5f;

	int skillId;
	Animation anim;

	string shootAnimName1;
	string shootAnimName2;
	string loopAnimName;
	Coroutine shotRoutine;
	Vector3 targetPos;

	float shootTimer;

	public override void Setup(int id, int maxId, Character owner, int effectId, Vector3 effectPosition, GlobalDataManager.ProjectileWeapon projectileWeapon, AttackTable.HitData hit)
	{
		// base.Setup calls the overridden SetupFunnel, which finds anim, so it has to run before
		// the animation states are read.
		base.Setup(id, maxId, owner, effectId, effectPosition, projectileWeapon, hit);
		skillId = owner.GetNormalAttackSkillId(0);

		int animCount = 0;
		// Clips are taken in order: the first is the loop and the second and third are the two
		// shot clips. Any missing clip leaves its name null.
		foreach(AnimationState animState in anim)
		{
			if(animCount == 0)
			{
				loopAnimName = animState.name;
			}
			else if(animCount == 1)
			{
				shootAnimName1 = animState.name;
			}
			else if(animCount == 2)
			{
				shootAnimName2 = animState.name;
			}
			animCount++;
		}

		shootTimer = shootInterval;
	}

	protected override void SetupFunnel()
	{
		base.SetupFunnel();
		anim = effectController.gameObject.GetComponentInChildren<Animation>();
	}

	/// <summary>
	/// Skill-triggered attacks are ignored; shots come only from the timer in Update.
	/// </summary>
	public override void Attack(int skillId, CharacterStateAction.SKILL_TYPE skillType)
	{
	}

	public void PlayShootMotion()
	{
		shotRoutine = StartCoroutine(PlayShootMotion_Impl());
	}

	private IEnumerator PlayShootMotion_Impl()
	{
		// With no animation or no target, nothing runs and attackFlag stays clear.
		if(anim == null || owner.TargetObject == null)
		{
			yield break;
		}

		attackFlag = true;
		anim.wrapMode = WrapMode.Once;
		Motion.Play(anim, shootAnimName1);
		LookAtTarget();
		while(anim.IsPlaying(shootAnimName1))
		{
			yield return new WaitForEndOfFrame();
		}
		// Aims again after the first clip and records targetPos, which ShootBullet uses to point
		// the bullet.
		LookAtTarget();
		anim.wrapMode = WrapMode.Once;
		Motion.Play(anim, shootAnimName2);
		ShootBullet();
		while(anim.IsPlaying(shootAnimName2))
		{
			yield return new WaitForEndOfFrame();
		}
		anim.wrapMode = WrapMode.Loop;
		Motion.Play(anim, loopAnimName);
		attackFlag = false;

		if(effectController != null)
		{
			effectController.myTransform.localRotation = Quaternion.identity;
		}
	}
	
	private void LookAtTarget()
	{
		if(effectController != null && owner.TargetObject != null)
		{
			effectController.myTransform.LookAt(owner.TargetObject.transform.position);
			targetPos = owner.TargetObject.transform.position;
		}
	}

	
	private void ShootBullet()
	{
		if(projectileWeapon == null)
		{
			return;
		}
		if(!FunnelExists())
		{
			return;
		}
		if(bulletController != null)
		{
			return;
		}

		Player p = owner as Player;
		if(p != null && p.IsReturning)
		{
			return;
		}

		int AttackValue = owner.GetAttackValue(hit);
		// Fires at speed 10, and only when no earlier bullet is held in bulletController.
		BulletController bc = owner.Shoot(hit, projectileWeapon.burretId, 10, 0, null, effectController.myTransform.localPosition, AttackValue, owner.Hit);
		if(bc != null)
		{
			shootTimer = shootInterval;
			bc.myTransform.LookAt(targetPos);
			bc.SkillId = skillId;
			if(bc.attackCollision != null)
			{
				bc.attackCollision.skillId = skillId;
			}
			bulletController = bc;
		}
	}

	protected override void Update()
	{
		if(!FunnelExists() && !attackFlag && Singleton<StageManager>.IsValid() && !Singleton<StageManager>.I.IsDuringWarp)
		{
			SetupFunnel();
		}
		if(attackFlag)
		{
			return;
		}

		shootTimer -= Singleton<TimeManager>.I.DeltaTime3D;
		// A placement-object target never triggers a shot, and the timer keeps falling below zero
		// until a valid target appears.
		if(shootTimer <= 0 && owner.TargetObject != null && !(owner.TargetObject is PlacementObject))
		{
			PlayShootMotion();
			shootTimer = shootInterval;
		}
	}

	/// <summary>
	/// Raises the disable event.
	/// </summary>
	protected override void OnDisable()
	{
		base.OnDisable();
		StopShotRoutine();
	}

	/// <summary>
	/// Raises the destroy event.
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();
		StopShotRoutine();
	}

	private void StopShotRoutine()
	{
		if(shotRoutine != null)
		{
			StopCoroutine(shotRoutine);
			// Clearing the flag lets Update resume the timer after an interrupted shot.
			attackFlag = false;
		}
	}
}
