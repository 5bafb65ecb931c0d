/*
 * A stand that follows its owner, plays animation clips and fires combo projectiles on the owner's
 * normal attacks. Setup builds one AttackData per combo step from the attack table, resolving up
 * to two projectile weapons per step. SetupStand then spawns the stand effect with its ShootPos
 * and animated child. PlayAttack or PlayForceAttack fires the current step through Attack, which
 * shoots the bullets, crossfades to the step's clip and advances nowCombo. Update waits until both
 * bullets are gone, then chains the next step or goes idle, and rebuilds the stand when it is
 * missing. In co-op the original owner broadcasts attack and crush packets.
 */
using System;
using System.Runtime.CompilerServices;
using Message;
using UnityEngine;

public class ShadowCloneStand : MonoBehaviour
{
	/// <summary>
	/// Per combo step, the hit data and projectile weapon for each of the two bullets the step can
	/// fire; either weapon may be null.
	/// </summary>
	private class AttackData
	{
		public AttackTable.HitData hitOne;

		public AttackTable.HitData hitTwo;

		public GlobalDataManager.ProjectileWeapon projectileWeaponOne;

		public GlobalDataManager.ProjectileWeapon projectileWeaponTwo;
	}

	private static readonly Vector3 INIT_POSITION = new Vector3(0f, 0f, 0f);

	private int id;

	private Character owner;

	private int effectId;

	private int finishEffectId;

	private int skillId;

	/// <summary>
	/// Set at the end of Setup so OnEnable and OnDisable do nothing before the stand has its data.
	/// </summary>
	private bool setupFlag;

	private Animation standAnimation;

	/// <summary>
	/// Clip names in the Animation's enumeration order: index 0 is idle, and index n + 1 is the
	/// attack of combo step n.
	/// </summary>
	private string[] animationClips;

	/// <summary>
	/// The last speed applied to all clips; Update compares it with the owner's attack speed.
	/// </summary>
	private float standSpeed;

	private ShadowCloneStand.AttackData[] attackData;

	private Transform shootPos;

	private BulletController bulletControllerOne;

	private BulletController bulletControllerTwo;

	/// <summary>
	/// Next combo step to fire; after a shot it is one past the step just fired.
	/// </summary>
	private int nowCombo;

	private int maxComboNum;

	/// <summary>
	/// True from a shot until both bullets are gone.
	/// </summary>
	private bool attackFlag;

	public EffectController standEffectController
	{
		get;
		private set;
	}

	public void Setup(int id, Character owner, int effectId, int finishEffectId, AttackTable.HitData hit)
	{
		this.id = id;
		this.owner = owner;
		this.effectId = effectId;
		this.finishEffectId = finishEffectId;
		this.skillId = -1;
		this.standSpeed = owner.AttackSpeedRate;
		int attackId = hit.attackId;
		AttackTable.Data data = AttackTable.Datas[attackId];
		// num2 is the combo length; step i reads hit entry i + 1, so 3 steps use entries 1 to 3.
		this.maxComboNum = hit.num2;
		this.attackData = new ShadowCloneStand.AttackData[this.maxComboNum];
		AttackTable.HitData hitData = null;
		for (int i = 0; i < this.maxComboNum; i++)
		{
			hitData = data.hitDatas[i + 1];
			this.attackData[i] = new ShadowCloneStand.AttackData();
			// num0 and num1 hold bullet ids that are looked up among the global projectile
			// weapons; 0 or less means no bullet.
			if (hitData.num0 > 0)
			{
				this.attackData[i].projectileWeaponOne = Singleton<GlobalDataManager>.I.projectileWeapons.Find((GlobalDataManager.ProjectileWeapon o) => o.burretId == hitData.num0);
			}
			if (hitData.num1 > 0)
			{
				this.attackData[i].projectileWeaponTwo = Singleton<GlobalDataManager>.I.projectileWeapons.Find((GlobalDataManager.ProjectileWeapon o) => o.burretId == hitData.num1);
			}
			if (this.attackData[i].projectileWeaponOne != null)
			{
				// A weapon with bursts takes the hit entry of its first burst's order id;
				// otherwise it takes the step's own entry.
				this.attackData[i].hitOne = ((this.attackData[i].projectileWeaponOne.Bursts.Count > 0) ? data.hitDatas[this.attackData[i].projectileWeaponOne.Bursts[0].OrderId] : hitData);
			}
			if (this.attackData[i].projectileWeaponTwo != null)
			{
				this.attackData[i].hitTwo = ((this.attackData[i].projectileWeaponTwo.Bursts.Count > 0) ? data.hitDatas[this.attackData[i].projectileWeaponTwo.Bursts[0].OrderId] : hitData);
			}
		}
		this.SetupStand();
		this.setupFlag = true;
	}

	public int GetActionSkillId()
	{
		return this.skillId;
	}

	public void PlayIdleAnimation()
	{
		if (this.standAnimation != null && !this.attackFlag && this.IsStand())
		{
			this.standAnimation.Play(this.animationClips[0]);
		}
	}

	public void PlayActionSkillAnimation(AttackTable.HitData hit)
	{
		this.skillId = hit.value;
		// Ids below 10000 get the weapon type prefixed, so type 2 and value 15 give 20015; with no
		// weapon or no value, the current action state's id is used.
		if (this.skillId < 10000)
		{
			if (this.owner.EquipWeapon != null && hit.value > 0)
			{
				this.skillId = (int)this.owner.EquipWeapon.type * 10000;
				this.skillId += hit.value;
			}
			else if (this.owner.StateContext.CurrentState != null && this.owner.StateContext.CurrentState is CharacterStateAction)
			{
				this.skillId = (this.owner.StateContext.CurrentState as CharacterStateAction).SkillId;
			}
		}
		if (this.skillId > 0)
		{
			bool hasClip = false;
			// Pads to eight digits, so 20015 becomes anm_00020015.
			string clipName = "anm_" + this.skillId.ToString("00000000");
			foreach (AnimationState animationState in this.standAnimation)
			{
				if (animationState.name == clipName)
				{
					hasClip = true;
					break;
				}
			}
			// A matching skill clip plays at normal speed and resets the combo; otherwise the
			// stand goes idle.
			if (hasClip)
			{
				this.SetStandMotionSpeed(1f);
				this.standAnimation.Play(clipName);
				this.attackFlag = false;
				this.nowCombo = 0;
			}
			else
			{
				this.PlayIdleAnimation();
			}
		}
	}

	private void SetupStand()
	{
		if (this.IsStand())
		{
			this.DestroyStand();
		}
		// Spawned under the owner with isManaged switched off; DestroyStand handles its removal.
		this.standEffectController = Singleton<EffectManager>.I.Create(this.effectId, this.owner.transform);
		this.standEffectController.isManaged = false;
		// ShootPos and majin are found by name; without majin no animation is bound.
		this.shootPos = this.standEffectController.transform.FindChild("ShootPos");
		Transform animationTransform = this.standEffectController.transform.FindChild("majin");
		if (animationTransform != null)
		{
			this.standAnimation = animationTransform.GetComponent<Animation>();
			this.animationClips = new string[this.standAnimation.GetClipCount()];
			int clipIndex = 0;
			foreach (AnimationState animationState in this.standAnimation)
			{
				this.animationClips[clipIndex] = animationState.clip.name;
				clipIndex++;
			}
			this.PlayIdleAnimation();
		}
		this.SetupFunnelTransform();
	}

	private void SetupFunnelTransform()
	{
		if (this.IsStand())
		{
			this.standEffectController.myTransform.parent = this.owner.transform;
			this.standEffectController.myTransform.localPosition = ShadowCloneStand.INIT_POSITION;
			this.standEffectController.myTransform.localRotation = Quaternion.identity;
		}
	}

	protected void OnEnable()
	{
		if (!this.setupFlag)
		{
			return;
		}
		this.SetupStand();
	}

	protected virtual void OnDisable()
	{
		if (!this.setupFlag)
		{
			return;
		}
		this.DestroyStand();
	}

	public void OnCompleteWarpEffect()
	{
		this.SetupStand();
	}

	public void PlayFinishEffect()
	{
		if (this.standEffectController != null)
		{
			Vector3 position = this.standEffectController.myTransform.position;
			Quaternion rotation = this.standEffectController.myTransform.rotation;
			Singleton<EffectManager>.I.Create(this.finishEffectId, position, rotation);
		}
	}

	private void OnDestroy()
	{
		this.DestroyStand();
		// Crush packets carry combo 0; attack packets carry the step that was fired.
		if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop && this.owner.IsOriginal)
		{
			Coop_Model_ShadowCloneStandCrush model = new Coop_Model_ShadowCloneStandCrush();
			model.bodyId = this.id;
			model.type = Coop_Model_ShadowCloneStandCrush.Type.Crush;
			model.comboNum = 0;
			model.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this.owner);
			Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_ShadowCloneStandCrush>(model, true, null);
		}
	}

	private void Update()
	{
		if (this.attackFlag)
		{
			// Both bullets have ended, so the step is over.
			if (this.bulletControllerOne == null && this.bulletControllerTwo == null)
			{
				this.attackFlag = false;
				UserController userController = this.owner.controller as UserController;
				// Chains the next step while the user keeps a normal attack going in an action
				// state, wrapping past the last step back to 0.
				if (userController != null && userController.NormalAttackIndex >= 1 && this.owner.StateContext.CurrentState is CharacterStateAction)
				{
					if (this.nowCombo >= this.maxComboNum)
					{
						this.nowCombo = 0;
					}
					this.PlayAttack(CharacterStateAction.SKILL_TYPE.NONE);
				}
				else
				{
					this.PlayIdleAnimation();
					this.nowCombo = 0;
				}
			}
		}
		else if (this.owner.StateContext.CurrentState != null && !(this.owner.StateContext.CurrentState is CharacterStateAction) && this.standSpeed != this.owner.AttackSpeedRate)
		{
			this.SetStandMotionSpeed(this.owner.AttackSpeedRate);
		}
		// Being launched ends the stand: it plays the finish effect and removes the owner's stand
		// status.
		if (this.owner.StateContext.CurrentState != null && (this.owner.StateContext.CurrentState is CharacterStateDamageUpper || this.owner.StateContext.CurrentState is CharacterStateDamageBlast))
		{
			this.PlayFinishEffect();
			this.owner.RemoveStatus(Refer.Status.ShadowCloneStand);
		}
		// Recreates a missing stand once no attack is running and no warp is in progress.
		if (!this.IsStand() && !this.attackFlag && Singleton<StageManager>.IsValid() && !Singleton<StageManager>.I.IsDuringWarp)
		{
			this.SetupStand();
		}
	}

	public bool IsStandAttack(int attackId, int orderId)
	{
		if (!this.attackFlag && this.nowCombo <= 0)
		{
			return false;
		}
		// nowCombo was advanced after firing, so the step whose bullets are live is nowCombo - 1.
		int firedStep = this.nowCombo - 1;
		// Matches either live bullet by attack id and by the order id it reports: its first
		// burst's order, or else step + 1.
		return (this.bulletControllerOne != null && this.attackData[firedStep].hitOne.attackId == attackId && ((this.attackData[firedStep].projectileWeaponOne.Bursts.Count > 0) ? this.attackData[firedStep].projectileWeaponOne.Bursts[0].OrderId : (firedStep + 1)) == orderId) || (this.bulletControllerTwo != null && this.attackData[firedStep].hitTwo.attackId == attackId && ((this.attackData[firedStep].projectileWeaponTwo.Bursts.Count > 0) ? this.attackData[firedStep].projectileWeaponTwo.Bursts[0].OrderId : (firedStep + 1)) == orderId);
	}

	public void PlayForceAttack(int comboNum)
	{
		// Skips PlayAttack's checks and fires the given step directly.
		this.nowCombo = comboNum;
		this.Attack();
	}

	public void PlayAttack(CharacterStateAction.SKILL_TYPE skillType = CharacterStateAction.SKILL_TYPE.NONE)
	{
		// Fires only when there are no live bullets, no skill type, a stand present and no attack
		// running.
		if (this.bulletControllerOne != null || this.bulletControllerTwo != null)
		{
			return;
		}
		if (skillType != CharacterStateAction.SKILL_TYPE.NONE)
		{
			return;
		}
		if (!this.IsStand())
		{
			return;
		}
		if (this.attackFlag)
		{
			return;
		}
		this.Attack();
	}

	private void Attack()
	{
		// Wraps so that a step past the end starts again at 0.
		if (this.nowCombo >= this.maxComboNum)
		{
			this.nowCombo = 0;
		}
		float atkSpeed = this.owner.AttackSpeedRate;
		if (this.attackData[this.nowCombo].projectileWeaponOne != null)
		{
			int burretId = this.attackData[this.nowCombo].projectileWeaponOne.burretId;
			int attackValue = this.owner.GetAttackValue(this.attackData[this.nowCombo].hitOne);
			this.bulletControllerOne = this.owner.Shoot(this.attackData[this.nowCombo].hitOne, burretId, 0f, 0f, null, this.shootPos.localPosition, attackValue, this.owner.Hit, false);
			// When the player info doesn't allow shadow clones to gain SP, the bullet's collision
			// is flagged with isForcedCutSpAdd.
			if (!Singleton<GlobalDataManager>.I.m_Player.info.IsShadowCloneGainSP)
			{
				this.bulletControllerOne.attackCollision.isForcedCutSpAdd = true;
			}
			this.bulletControllerOne.burstSpeed = atkSpeed;
			this.bulletControllerOne.burstTransformParent = this.owner.myTransform;
			this.bulletControllerOne.burstTransformPosition = this.standEffectController.transform.localPosition;
			// burstRange packs an offset: the thousands part minus 100, over 10, is x, and the
			// last three digits minus 100, over 10, are z; 110150 gives x = (110.15 - 100) / 10 =
			// 1.015 and z = (150 - 100) / 10 = 5, and below 1000 x is 0.
			float burstOffsetX = (this.bulletControllerOne.weaponData.burstRange >= 1000f) ? ((this.bulletControllerOne.weaponData.burstRange / 1000f - 100f) / 10f) : 0f;
			float burstOffsetZ = ((this.bulletControllerOne.weaponData.burstRange % 1000f - 100f) / 10f);
			this.bulletControllerOne.acTransformPosition = new Vector3(burstOffsetX, 0f, burstOffsetZ);
		}
		if (this.attackData[this.nowCombo].projectileWeaponTwo != null)
		{
			int burretId2 = this.attackData[this.nowCombo].projectileWeaponTwo.burretId;
			int attackValue2 = this.owner.GetAttackValue(this.attackData[this.nowCombo].hitTwo);
			this.bulletControllerTwo = this.owner.Shoot(this.attackData[this.nowCombo].hitTwo, burretId2, 0f, 0f, null, this.shootPos.localPosition, attackValue2, this.owner.Hit, false);
			if (!Singleton<GlobalDataManager>.I.m_Player.info.IsShadowCloneGainSP)
			{
				this.bulletControllerTwo.attackCollision.isForcedCutSpAdd = true;
			}
			this.bulletControllerTwo.burstSpeed = atkSpeed;
			this.bulletControllerTwo.burstTransformParent = this.owner.myTransform;
			this.bulletControllerTwo.burstTransformPosition = this.standEffectController.transform.localPosition;
			float burstOffsetX = (this.bulletControllerTwo.weaponData.burstRange >= 1000f) ? ((this.bulletControllerTwo.weaponData.burstRange / 1000f - 100f) / 10f) : 0f;
			float burstOffsetZ = ((this.bulletControllerTwo.weaponData.burstRange % 1000f - 100f) / 10f);
			this.bulletControllerTwo.acTransformPosition = new Vector3(burstOffsetX, 0f, burstOffsetZ);
		}
		if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop && this.owner.IsOriginal)
		{
			Coop_Model_ShadowCloneStandCrush model = new Coop_Model_ShadowCloneStandCrush();
			model.bodyId = this.id;
			model.type = Coop_Model_ShadowCloneStandCrush.Type.Attack;
			// The step number is sent before it is advanced below.
			model.comboNum = this.nowCombo;
			model.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this.owner);
			Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_ShadowCloneStandCrush>(model, true, null);
		}
		this.SetStandMotionSpeed(atkSpeed);
		// Clip nowCombo + 1 is this step's attack because index 0 is idle.
		this.standAnimation.CrossFade(this.animationClips[this.nowCombo + 1]);
		this.nowCombo++;
		this.attackFlag = true;
	}

	private void SetStandMotionSpeed(float atkSpeed)
	{
		// Recording the speed lets Update's change check compare against what the clips actually
		// use.
		this.standSpeed = atkSpeed;
		foreach (AnimationState animationState in this.standAnimation)
		{
			animationState.speed = this.standSpeed;
		}
	}

	private void DestroyStand()
	{
		if (this.standEffectController != null)
		{
			if (Singleton<EffectManager>.IsValid())
			{
				Singleton<EffectManager>.I.Destroy(this.standEffectController, true);
			}
			else
			{
				UnityEngine.Object.Destroy(this.standEffectController.gameObject);
			}
			// IsStand reads this reference, so clearing it lets Update rebuild the stand.
			this.standEffectController = null;
		}
	}

	private bool IsStand()
	{
		return this.standEffectController != null;
	}
}
