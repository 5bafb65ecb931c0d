/*
 * Turns a round clone into a homing launcher that fires once. Setup stores the projectile weapon,
 * bullet speed and search range, and sets the chase flag; while that flag is set, Update and
 * OnTriggerEnter defer to the base class. Shoot fires one bullet through the owner, clears the
 * flag, sends the co-op packet and destroys this object.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShadowCloneChase : ShadowCloneRound
{
	GlobalDataManager.ProjectileWeapon projectileWeapon = null;
	BulletController bulletController = null;
	float bulletSpeed;
	float searchRange;
	
	/// <summary>
	/// 変則的な動きをするかどうか
	/// </summary>
	/// <value><c>true</c> if is chese check; otherwise, <c>false</c>.</value>
	public bool IsCheseCheck{get;set;}
	
	public void Setup(int id, Character owner, EffectController effect, int burstEffectId, AttackTable.HitData hit, float rot, float spd, GlobalDataManager.ProjectileWeapon projectileWeapon)
	{
		this.projectileWeapon = projectileWeapon;
		Setup(id, owner, effect, burstEffectId, hit, rot);
		this.bulletSpeed = spd;
		range = projectileWeapon.burstRange;
		
		// ただのTargetBulletの場合
		Player p = owner as Player;
		// Players search within their sensor radius, and other owners use twice the burst range,
		// so a burst range of 5 gives 10.
		if(p != null)
		{
			this.searchRange = owner.GetSensorRadius();
		} else{
			this.searchRange = range * 2f;
		}

		IsCheseCheck = true;
		speed = 80;
	}
	
	public bool IsInsideEnemy()
	{
		List<Character> list = GetCharactersInside(owner.TeamID, searchRange);

		if (list != null && list.Count > 0)
		{
			return true;
		} else
		{
			return false;
		}
	}

	
	/// <summary>
	/// Shooting
	/// </summary>
	/// <param name="isForce">If set to <c>true</c> is force.</param>
	public new BulletController Shoot(bool isForce = false)
	{
		if(Singleton<StageManager>.I.GetStageStateId() != StageManager.StateID.Playing)
		{
			return null;
		}
		if(projectileWeapon == null)
		{
			return null;
		}
		if(bulletController != null)
		{
			return null;
		}
		
		if(IsCheseCheck == false){
			return null;
		}
		
		// Unless isForce is set, the base hit check must pass.
		if(!isForce)
		{
			if(IsHitCheck() == false)
			{
				return null;
			}
		}
		// No shot is fired while the owner is in the Land or Cliff state.
		if(owner.StateContext.CurrentState.GetID() == (int)Character.StateID.Land ||
			owner.StateContext.CurrentState.GetID() == (int)Character.StateID.Cliff)
		{
			return null;
		}

		int AttackValue = owner.GetAttackValue(hit);
		bulletController = owner.Shoot(hit, projectileWeapon.burretId, bulletSpeed, 0, null, effectController.myTransform.localPosition, AttackValue, owner.Hit);
		if(bulletController == null)
		{
			return null;
		}

		bulletController.SkillId = skillId;

		// Clearing the flag blocks further shots and stops the base chase and trigger logic until
		// the deferred Destroy takes effect.
		IsCheseCheck = false;

		// coop serv : send funnel attack
		SendPacket(false,true);

		Destroy(gameObject);
		
		return bulletController;
	}


	/// <summary>
	/// Raises the trigger enter event.
	/// </summary>
	/// <param name="collider">Collider.</param>
	protected override void OnTriggerEnter(Collider collider)
	{
		if(IsCheseCheck){
			base.OnTriggerEnter(collider);
		}
	}
	
	protected override void Update ()
	{
		if(IsCheseCheck)
		{
			// 追尾
			base.Update();
		}
	}
}
