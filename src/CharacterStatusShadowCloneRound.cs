/*
 * Keeps a ring of up to six clone mines spaced evenly around the owner while this status lasts.
 * Setup first tears down any existing mines, then creates one mine per slot. Each mine gets its
 * own effect, a burst effect id and a starting angle. Warp callbacks are passed on to every live
 * mine. DestroyMine and OnDestroy empty the slots, either by letting a mine burst or by removing
 * its component.
 */
using UnityEngine;

public class CharacterStatusShadowCloneRound : CharacterStatus {
	protected const int MAX_CLONE = 6;

	protected int mineEffectId;
	protected int burstEffectId;

	protected float mineEffectTime;

	protected int mineNum;

	/// <summary>
	/// Slot per clone id; a null entry means that slot has no live mine, which is what DestroyMine
	/// and the warp loops test.
	/// </summary>
	protected ShadowCloneRound[] shadowCloneMine = new ShadowCloneRound[MAX_CLONE];

	public override void Setup(Character owner, AttackTable.HitData hit) {
		mineEffectId = (hit.Num0 <= 0) ? 0 : (int)hit.Num0;
		burstEffectId = mineEffectId + 1;
		mineEffectTime = (int)hit.Num1;
		mineNum = hit.num2;
		// Clamps the requested count to the array size, e.g. num2 = 8 gives six mines.
		if (MAX_CLONE < mineNum) {
			mineNum = MAX_CLONE;
		}

		base.Setup(owner, hit, 0);
		statusId = 74;

		// Clears every slot without a packet before rebuilding, so reapplying the status replaces
		// the ring rather than adding to it.
		AllDestroyMine(false);

		float setAngle = 0;
		// Even spacing: four mines give 90 degrees, placed at 0, 90, 180 and 270; with zero mines
		// the loop body never runs.
		float addAngle = 360f / mineNum;
		for (int i = 0; i < mineNum; i++) {
			if (shadowCloneMine[i] == null) {
				EffectController effect = CreateEffect(mineEffectId);
				ShadowCloneRound mine = effect.gameObject.AddComponent<ShadowCloneRound>();
				mine.Setup(i, owner, effect, burstEffectId, hit, setAngle);
				setAngle += addAngle;
				shadowCloneMine[i] = mine;
			}
		}
	}

	public override void OnCompleteWarpEffect() {
		base.OnCompleteWarpEffect();
		for (int i = 0; i < mineNum; i++) {
			if (shadowCloneMine[i] != null) {
				shadowCloneMine[i].OnCompleteWarpEffect();
			}
		}
	}

	public override void OnStartCannonWarp() {
		base.OnStartCannonWarp();
		for (int i = 0; i < mineNum; i++) {
			if (shadowCloneMine[i] != null) {
				shadowCloneMine[i].OnStartCannonWarp();
			}
		}
	}

	public override void OnCompleteCannonWarp() {
		base.OnCompleteCannonWarp();
		for (int i = 0; i < mineNum; i++) {
			if (shadowCloneMine[i] != null) {
				shadowCloneMine[i].OnCompleteCannonWarp();
			}
		}
	}

	protected override float GetDefaultTime() {
		return mineEffectTime;
	}

	protected override float GetEffectTime() {
		float time = GetDefaultTime();
		return owner.GetBuffTime(time);
	}

	public override bool IsBad() {
		return false;
	}

	protected override void OnDestroy() {
		base.OnDestroy();

		AllDestroyMine();
	}

	/// <summary>
	/// Ids outside 0..5 or empty slots are ignored; the send flag is stored on the mine before it
	/// goes, then the slot is cleared either way.
	/// </summary>
	public virtual void DestroyMine(int id, bool isBurst = false, bool isChase = false,  bool isSend = true) {
		if (id < 0 || MAX_CLONE <= id || shadowCloneMine[id] == null) {
			return;
		}

		shadowCloneMine[id].IsSendPacket = isSend;
		if (isBurst) {
			shadowCloneMine[id].OnBurstDestory();
		} else {
			Destroy(shadowCloneMine[id]);
		}
		shadowCloneMine[id] = null;
	}

	protected EffectController CreateEffect(int effectId)
	{
		EffectController effect = Singleton<EffectManager>.I.Create(effectId, owner.transform);
		// Marks the effect as unmanaged, since its lifetime is tied to the mine component added to
		// it.
		effect.isManaged = false;
		return effect;
	}

	protected void AllDestroyMine(bool isSend = true) {
		for (int id = 0; id < MAX_CLONE; id++) {
			DestroyMine(id, false, false, isSend);
		}
	}
}
