using UnityEngine;
using System.Collections.Generic;

public class ShadowCloneFunnel : MonoBehaviour
{
	protected int id;
	protected int maxId;
	protected Character owner;
	private int effectId;
	private Vector3 effectPosition;
	protected GlobalDataManager.ProjectileWeapon projectileWeapon;
	protected AttackTable.HitData hit;
	/// <summary>
	/// Keeps OnEnable and OnDisable from touching the effect before Setup has run.
	/// </summary>
	private bool setupFlag = false;

	public EffectController effectController { get; private set; }

	protected BulletController bulletController;
	protected bool attackFlag = false;

	/// <summary>
	/// Setup
	/// </summary>
	/// <param name="id">Identifier.</param>
	/// <param name="maxId">Max identifier.</param>
	/// <param name="owner">Owner.</param>
	/// <param name="effectId">Effect identifier.</param>
	/// <param name="effectPosition">Effect position.</param>
	/// <param name="projectileWeapon">Projectile weapon.</param>
	/// <param name="hit">Hit.</param>
	public virtual void Setup(int id, int maxId, Character owner, int effectId, Vector3 effectPosition, GlobalDataManager.ProjectileWeapon projectileWeapon, AttackTable.HitData hit)
	{
		this.id = id;
		this.maxId = maxId;
		this.owner = owner;
		this.effectId = effectId;
		this.effectPosition = effectPosition;
		this.projectileWeapon = projectileWeapon;
		this.hit = hit;
		setupFlag = true;
		SetupFunnel();
	}

	protected virtual void SetupFunnel()
	{
		// The old effect is removed first, so a funnel never holds more than one effect.
		if(FunnelExists())
		{
			DestroyFunnel();
		}
		effectController = Singleton<EffectManager>.I.Create(effectId, owner.transform);
		effectController.isManaged = false;
		SetupFunnelTransform();
	}

	private void SetupFunnelTransform()
	{
		if(FunnelExists())
		{
			effectController.myTransform.parent = owner.transform;
			effectController.myTransform.localPosition = effectPosition;
			effectController.myTransform.localRotation = Quaternion.identity;
		}
	}


	/// <summary>
	/// Raises the enable event.
	/// </summary>
	protected void OnEnable()
	{
		if(!setupFlag)
		{
			return;
		}
		SetupFunnel();
	}

	/// <summary>
	/// Raises the disable event.
	/// </summary>
	protected virtual void OnDisable()
	{
		if(!setupFlag)
		{
			return;
		}
		DestroyFunnel();
	}

	/// <summary>
	/// ワープ終了時
	/// </summary>
	public void OnCompleteWarpEffect()
	{
		// Rebuilds the effect after a warp.
		SetupFunnel();
	}

	/// <summary>
	/// Raises the destroy event.
	/// </summary>
	protected virtual void OnDestroy()
	{
		DestroyFunnel();

		// コープマルチ
		if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop && owner.IsOriginal)
		{
			Coop_Model_ShadowCloneFunnelCrush data = new Coop_Model_ShadowCloneFunnelCrush();
			data.bodyId = id;

			data.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(owner);
			Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_ShadowCloneFunnelCrush>(data);
		}
	}

	protected virtual void Update()
	{
		// A destroyed bullet compares equal to null, which ends the attack phase.
		if(attackFlag && bulletController == null)
		{
			attackFlag = false;
		}
		// The effect is regrown only when not attacking and not warping. Without a StageManager it
		// is never regrown here.
		if(!FunnelExists() && !attackFlag && Singleton<StageManager>.IsValid() && !Singleton<StageManager>.I.IsDuringWarp)
		{
			SetupFunnel();
		}
	}

	/// <summary>
	/// Determines whether the specified attack type is attack skill type.
	/// </summary>
	/// <returns><c>true</c> if the specified attack type is attack skill type; otherwise, <c>false</c>.</returns>
	/// <param name="skillType">Skill type.</param>
	public bool IsAttackSkillType(CharacterStateAction.SKILL_TYPE skillType)
	{
		// Only a character action skill triggers a funnel attack.
		switch (skillType)
		{
		case CharacterStateAction.SKILL_TYPE.CHARA_ACTION_SKIL:
			return true;
		}
		return false;
	}

	/// <summary>
	/// Attack the specified skillId and skillType.
	/// </summary>
	/// <param name="skillId">Skill identifier.</param>
	/// <param name="skillType">Skill type.</param>
	public virtual void Attack(int skillId, CharacterStateAction.SKILL_TYPE skillType)
	{
		if(projectileWeapon == null)
		{
			return;
		}
		
		if(!IsAttackSkillType(skillType))
		{
			return;
		}
		if(!FunnelExists())
		{
			return;
		}
		if(attackFlag)
		{
			return;
		}

		int AttackValue = owner.GetAttackValue(hit);
		BulletController bc = owner.Shoot(hit, projectileWeapon.burretId, 0, 0, null, effectController.myTransform.localPosition, AttackValue, owner.Hit);
		if(bc != null)
		{
			if(bc.attackCollision != null)
			{
				bc.attackCollision.skillId = skillId;
				// Clone shots add no SP unless the player info allows it.
				if(!Singleton<GlobalDataManager>.I.m_Player.info.IsShadowCloneGainSP) {
					bc.attackCollision.isForcedCutSpAdd = true;
				}
			}
			List<int> burstIndexs = new List<int>();
			// Bursts are split evenly across maxId funnels, with id from 0 to maxId-1. For
			// example, 10 bursts with maxId 3 gives 3 each and id 2 takes 6, 7 and 8, leaving
			// index 9 unused. A maxId of 0 throws DivideByZeroException.
			int burstCount = bc.weaponData.Bursts.Count / maxId;
			int burstOffset = burstCount * id;
			for(int i = 0; i < burstCount; i++)
			{
				burstIndexs.Add(burstOffset + i);
			}
			bc.burstIndexs = burstIndexs;
			bc.burstSpeed = owner.AttackSpeedRate;
			bc.burstTransformParent = owner.myTransform;
			bc.burstTransformPosition = effectController.transform.localPosition;
			bc.acTransformPosition = Vector3.forward * bc.weaponData.burstRange;
			bc.Burst(null);
			bulletController = bc;
		}
		// The effect is removed even when Shoot returns null. In that case Update clears
		// attackFlag on the next frame.
		DestroyFunnel();
		attackFlag = true;
	}

	/// <summary>
	/// Destroies the funnel.
	/// </summary>
	protected void DestroyFunnel()
	{
		if(effectController != null)
		{
			if(Singleton<EffectManager>.IsValid())
			{
				Singleton<EffectManager>.I.Destroy(effectController);
			}
			else
			{
				GameObject.Destroy(effectController.gameObject);
			}
			effectController = null;
		}
	}

	/// <summary>
	/// Funnels the exists.
	/// </summary>
	/// <returns><c>true</c>, if exists was funneled, <c>false</c> otherwise.</returns>
	protected bool FunnelExists()
	{
		return effectController != null;
	}
}
