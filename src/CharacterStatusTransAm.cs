/*
 * A timed power-up that periodically damages its own owner. Setup takes a tick interval from num1
 * and per-tick damage as num2 percent of MaxHp, with a minimum of 1. The base timer is disabled
 * (UpdateTimer is empty and effect time is 0), so the status ends only after a damage tick lands.
 * Update advances through the four enum effects as bou passes 50%, 75% and 95% of the interval.
 * End also ends the owner's AtkUpTimes and Absorption statuses.
 */
using UnityEngine;

public class CharacterStatusTransAm : CharacterStatusSpaceTimeEffectBase
{
	public enum TransAmEffectId
	{
		firstEffect = 3671,
		secondEffect,
		thirdEffect,
		lastEffect
	}

	private int effectId;

	private float intervalTime;

	private int poisonDamageValue;

	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		// Starts at firstEffect before base.Setup runs.
		this.effectId = 3671;
		this.intervalTime = hit.num1;
		// Example: MaxHp 2000 and num2 5 give a rate of 0.05 and 100 damage. The Max below keeps
		// damage at least 1.
		float poisonDamageRate = (float)hit.num2 * 0.01f;
		this.poisonDamageValue = Util.Ftoi((float)owner.MaxHp * poisonDamageRate);
		this.poisonDamageValue = Mathf.Max(1, this.poisonDamageValue);
		base.Setup(owner, hit, this.effectId);
		this.statusId = 79;
		this.bou = 0f;
	}

	protected override void UpdateTimer()
	{
	}

	protected override float GetEffectTime()
	{
		return 0f;
	}

	public override bool IsBad()
	{
		return false;
	}

	protected override void PlayEffect(int id)
	{
		if (this.owner == null) {
			return;
		}
		if (!base.gameObject.activeInHierarchy) {
			return;
		}
		// Creates from the effectId field, not the id argument, and only when no live effect
		// exists.
		if (this.effect == null || this.effect.IsDestroyed) {
			Transform statusTransform = this.owner.statusTransform;
			this.effect = Singleton<EffectManager>.I.Create(this.effectId, statusTransform);
			if (this.effect != null) {
				this.effect.Parent = statusTransform;
				this.effect.LocalPosition = Vector3.zero;
				this.effect.LocalScale = Vector3.one;
				this.effect.isDependRotation = false;
				this.effect.isDependPosition = true;
			}
		}
	}

	protected override void Update()
	{
		float spaceTime = this.GetSpaceTime();
		// With an interval of 10, the effect changes when bou passes 5, 7.5 and 9.5. Each step
		// also requires the previous id, so stages advance one at a time and never go back.
		if (this.bou > spaceTime * 0.5f && this.effectId == 3671) {
			this.ChangeEffect(3672);
		} else if (this.bou > spaceTime * 0.75f && this.effectId == 3672) {
			this.ChangeEffect(3673);
		} else if (this.bou > spaceTime * 0.95f && this.effectId == 3673) {
			this.ChangeEffect(3674);
		}
		base.Update();
	}

	protected override void OnOverSpaceTime()
	{
		// In coop, only one copy deals the damage. Standalone owners are handled on the room
		// owner; puppets and mirrors skip.
		if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop) {
			if (this.owner.IsStandalone && !Singleton<CoopManager>.I.IsRoomOwner()) {
				return;
			}
			if (this.owner.IsPuppet || this.owner.IsMirror) {
				return;
			}
		}
		// Ends only when the damage actually landed (result > 0).
		if (this.IsDamagedState() && this.SlipActionDamage()) {
			this.bou = 0f;
			this.End();
		}
	}

	protected override void OnSlipAction()
	{
		this.SlipActionDamage();
	}

	protected override DamageData CreateDamageData()
	{
		AttackCollision.Attack attack = new AttackCollision.Attack();
		attack.AttackValue = this.poisonDamageValue;
		DamageData damageData = new DamageData();
		damageData.Setup(attack, null, -1, this.owner.defence, null, false, true, false, DamageFont.ColorType.ToUser, true);
		return damageData;
	}

	protected override float GetSpaceTime()
	{
		return this.intervalTime;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
	}

	public override void End()
	{
		if (this.owner != null) {
			CharacterStatusAtkUpTimes characterStatusAtkUpTimes = this.owner.GetStatus(Refer.Status.AtkUpTimes) as CharacterStatusAtkUpTimes;
			if (characterStatusAtkUpTimes != null) {
				characterStatusAtkUpTimes.End();
			}
			CharacterStatusAbsorption characterStatusAbsorption = this.owner.GetStatus(Refer.Status.Absorption) as CharacterStatusAbsorption;
			if (characterStatusAbsorption != null) {
				characterStatusAbsorption.End();
			}
		}
		base.End();
	}

	private void ChangeEffect(int effectId)
	{
		this.effectId = effectId;
		// Destroying the current effect lets PlayEffect's check create one with the new id.
		this.DestoryEffect();
		this.PlayEffect(this.effectId);
	}

	private bool SlipActionDamage()
	{
		return this.owner.Damage(this.CreateDamageData()) > 0;
	}
}
