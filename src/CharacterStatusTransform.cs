/*
 * A transformation buff that swaps the owner's visible meshes for alternate head2/body2 meshes. It
 * plays ground and special effects and gives a damage-rate bonus for up to three categories. Bonus
 * data is read from the attack's second hit row. Setup on an instance that is already playing only
 * refreshes the timer. OnDestroy reverses everything: it removes toon renderers, hides the
 * alternate meshes, reactivates the originals, destroys effects and plays a finish effect. The
 * stealth shader is reset around the mesh changes and re-applied afterward. The status is
 * destroyed only after its timer expires while the owner is idle.
 */
using UnityEngine;

public class CharacterStatusTransform : CharacterStatus
{
	private class BuffData
	{
		public int checkCategory1;

		public int checkCategory2;

		public int checkCategory3;

		public float upRate;
	}

	private CharacterStatusTransform.BuffData buffData = new CharacterStatusTransform.BuffData();

	private int buffEffectId;

	private int groundEffectId;

	private int finishEffectId;

	private int specialEffectId;

	private EffectController groundEffectCon;

	private EffectController specialEffectCon;

	private SkinnedMeshRenderer afterHeadMesh;

	private SkinnedMeshRenderer afterBodyMesh;

	private GameObject beforeObject;

	private GameObject beforeHeadObject;

	private GameObject beforeBodyObject;

	/// <summary>
	/// Set only at the end of a complete Setup; the early returns leave it false.
	/// </summary>
	private bool playFlag;

	public int SpecialAttackActionAddNum
	{
		get;
		private set;
	}

	public int SpecialAttackMotionAddNum
	{
		get;
		private set;
	}

	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		if (this.playFlag) {
			this.timer = this.GetEffectTime();
			return;
		}
		this.SpecialAttackActionAddNum = hit.statVal1;
		this.SpecialAttackMotionAddNum = hit.statVal2;
		// Three consecutive ids come from num0: for example, 100 gives ground 100, buff 101 and
		// finish 102.
		this.groundEffectId = hit.num0;
		this.buffEffectId = hit.num0 + 1;
		this.finishEffectId = hit.num0 + 2;
		this.specialEffectId = hit.num2;
		int attackId = hit.attackId;
		// Always index 1 of the attack's rows, whatever hit.orderId is.
		int orderId = 1;
		AttackTable.Data data = AttackTable.Datas[attackId];
		AttackTable.HitData hitData = data.hitDatas[orderId];
		// value is a percentage, so 30 gives 0.3.
		this.buffData.upRate = hitData.value * 0.01f;
		this.buffData.checkCategory1 = hitData.num0;
		this.buffData.checkCategory2 = hitData.num1;
		this.buffData.checkCategory3 = hitData.num2;
		base.Setup(owner, hit, this.buffEffectId);
		this.statusId = 73;
		bool wasStealthActive = false;
		// The stealth shader is reset before the meshes change and restored on the later exits.
		if (owner.IsActiveStealthShader) {
			owner.ResetStealthShader();
			wasStealthActive = true;
		}
		GameObject meshObject = owner.transform.Find("head2").gameObject;
		if (meshObject == null) {
			return;
		}
		this.afterHeadMesh = meshObject.GetComponent<SkinnedMeshRenderer>();
		if (this.afterHeadMesh == null) {
			if (wasStealthActive) {
				owner.SetupStealthShader();
			}
			return;
		}
		// head2 is activated only after its renderer is confirmed. If body2 has no renderer, head2
		// is hidden again.
		meshObject.SetActive(true);
		meshObject = owner.transform.Find("body2").gameObject;
		if (meshObject == null) {
			return;
		}
		this.afterBodyMesh = meshObject.GetComponent<SkinnedMeshRenderer>();
		if (this.afterBodyMesh == null) {
			this.afterHeadMesh.gameObject.SetActive(false);
			if (wasStealthActive) {
				owner.SetupStealthShader();
			}
			return;
		}
		meshObject.SetActive(true);
		// Hides either the single combined mesh or the separate head and body objects. OnDestroy
		// reactivates whichever was stored.
		Transform combinedMeshTransform = owner.transform.Find("CombinedSkinnedMesh");
		if (combinedMeshTransform == null) {
			this.beforeHeadObject = owner.transform.Find("head").gameObject;
			this.beforeBodyObject = owner.transform.Find("body").gameObject;
			this.beforeHeadObject.SetActive(false);
			this.beforeBodyObject.SetActive(false);
		} else {
			this.beforeObject = combinedMeshTransform.gameObject;
			this.beforeObject.SetActive(false);
		}
		bool isToonRendererAdded = false;
		// Only toon-material meshes join ToonRenderers. In that case SetupDefaultShader runs
		// again.
		if (Singleton<GraphicsManager>.I.IsToonRenderesMaterial(this.afterHeadMesh.sharedMaterial)) {
			owner.ToonRenderers.Add(this.afterHeadMesh);
			isToonRendererAdded = true;
		}
		if (Singleton<GraphicsManager>.I.IsToonRenderesMaterial(this.afterBodyMesh.sharedMaterial)) {
			owner.ToonRenderers.Add(this.afterBodyMesh);
			isToonRendererAdded = true;
		}
		this.PlayGroundEffect();
		this.PlaySpecialEffect();
		if (isToonRendererAdded) {
			owner.SetupDefaultShader();
		}
		if (wasStealthActive) {
			owner.SetupStealthShader();
		}
		this.playFlag = true;
	}

	private void PlayGroundEffect()
	{
		if (!base.gameObject.activeInHierarchy) {
			return;
		}
		if (this.groundEffectCon == null || this.groundEffectCon.IsDestroyed) {
			Transform tfParent = this.owner.transform;
			this.groundEffectCon = Singleton<EffectManager>.I.Create(this.groundEffectId, tfParent);
			if (this.groundEffectCon != null) {
				// Created under the owner, then re-parented to the target cursor and scaled by the
				// radius: a radius of 2 gives scale 2.
				this.groundEffectCon.Parent = this.owner.GetTargetCursorTransform();
				this.groundEffectCon.LocalScale = Vector3.one * this.owner.GetRadius();
				this.groundEffectCon.isDependScale = false;
				this.groundEffectCon.isDependRotation = false;
			}
		}
	}

	private void PlaySpecialEffect()
	{
		if (!base.gameObject.activeInHierarchy) {
			return;
		}
		Transform statusTransform = this.owner.statusTransform;
		if (this.specialEffectCon == null || this.specialEffectCon.IsDestroyed) {
			this.specialEffectCon = Singleton<EffectManager>.I.Create(this.specialEffectId, statusTransform);
			if (this.specialEffectCon != null) {
				this.specialEffectCon.Parent = statusTransform;
				this.specialEffectCon.LocalPosition = Vector3.zero;
				this.specialEffectCon.LocalRotation = Quaternion.identity;
				this.specialEffectCon.LocalScale = Vector3.one;
			}
		}
	}

	public float GetRate(int category)
	{
		// Example: categories 1, 2 and 3 with upRate 0.2 and BuffBoostRate 0.1 give 0.3 for
		// category 2 and 0 for category 4.
		if (this.buffData.checkCategory1 == category || this.buffData.checkCategory2 == category || this.buffData.checkCategory3 == category) {
			return this.buffData.upRate + this.owner.BuffBoostRate;
		}
		return 0f;
	}

	public override bool IsBad()
	{
		return false;
	}

	protected override void UpdateTimer()
	{
		// After expiry the status lingers until the owner's state is IDLE. An expiry during an
		// attack waits until the attack ends.
		this.timer -= Singleton<TimeManager>.I.DeltaTime3D;
		Character.StateID stateID = (Character.StateID)this.owner.StateContext.CurrentState.GetID();
		if (this.timer <= 0f && stateID == Character.StateID.IDLE) {
			UnityEngine.Object.Destroy(this);
		}
	}

	protected override float GetEffectTime()
	{
		float effectTime = base.GetEffectTime();
		return this.owner.GetBuffTime(effectTime);
	}

	protected override void OnEnable()
	{
		// Ids are 0 before the first Setup, so nothing is created then.
		if (0 < this.specialEffectId) {
			this.PlaySpecialEffect();
		}
		if (0 < this.groundEffectId) {
			this.PlayGroundEffect();
		}
		base.OnEnable();
	}

	protected override void OnDestroy()
	{
		bool wasStealthActive = false;
		// Mirrors Setup: stealth is reset here and re-applied below.
		if (this.owner.IsActiveStealthShader) {
			this.owner.ResetStealthShader();
			wasStealthActive = true;
		}
		if (this.afterHeadMesh != null) {
			this.owner.ToonRenderers.Remove(this.afterHeadMesh);
			this.afterHeadMesh.gameObject.SetActive(false);
			this.afterHeadMesh = null;
		}
		if (this.afterBodyMesh != null) {
			this.owner.ToonRenderers.Remove(this.afterBodyMesh);
			this.afterBodyMesh.gameObject.SetActive(false);
			this.afterBodyMesh = null;
		}
		if (this.beforeObject != null) {
			this.beforeObject.SetActive(true);
			this.beforeObject = null;
		} else {
			if (this.beforeHeadObject != null) {
				this.beforeHeadObject.SetActive(true);
				this.beforeHeadObject = null;
			}
			if (this.beforeBodyObject != null) {
				this.beforeBodyObject.SetActive(true);
				this.beforeBodyObject = null;
			}
		}
		if (this.groundEffectCon != null) {
			// Only managed effects are destroyed through the manager; the reference is cleared
			// either way.
			if (this.groundEffectCon.isManaged && Singleton<EffectManager>.IsValid()) {
				Singleton<EffectManager>.I.Destroy(this.groundEffectCon, true);
			}
			this.groundEffectCon = null;
		}
		if (this.specialEffectCon != null) {
			if (this.specialEffectCon.isManaged && Singleton<EffectManager>.IsValid()) {
				Singleton<EffectManager>.I.Destroy(this.specialEffectCon, true);
			}
			this.specialEffectCon = null;
		}
		if (wasStealthActive) {
			this.owner.SetupStealthShader();
		}
		if (Singleton<EffectManager>.IsValid() && 0 < this.finishEffectId) {
			Singleton<EffectManager>.I.Create(this.finishEffectId, this.owner.transform);
		}
		// Cleared so that a later Setup runs the full transformation again.
		this.playFlag = false;
		base.OnDestroy();
	}
}
