/*
 * A barrier status that absorbs a set number of hits before ending, and can copy itself onto
 * allies. Setup chooses the effect, reads the hit count and, when partyFlag is true, spreads
 * copies to allies. The copies are made with partyFlag false, so they never spread again.
 * OnBarriered counts absorbed hits down and ends the status at zero. The per-frame Update is
 * emptied, so base per-frame work runs only when UpdateAlways is called.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterStatusStatusBarrier : CharacterStatus
{
	/// <summary>
	/// Hits left to absorb. It stays 0 when hit.Num0 is not positive, and in that case OnBarriered
	/// never ends the status.
	/// </summary>
	private int hitCount;

	public void Setup(Character owner, AttackTable.HitData hit, bool partyFlag)
	{
		if (owner == null) {
			return;
		}
		// This default effect is used unless hit.num2 is positive.
		int effectId = 3151;
		if (0 < hit.num2) {
			effectId = hit.num2;
		}
		base.Setup(owner, hit, effectId);
		this.statusId = 77;
		// The cast truncates, so a Num0 of 3.7 gives 3 hits.
		int absorbableHitCount = (int)hit.Num0;
		if (0 < absorbableHitCount) {
			this.hitCount = absorbableHitCount;
		}
		if (partyFlag) {
			this.SetupPartyMember(hit);
		}
	}

	public void OnBarriered()
	{
		// Worked case: with hitCount 2, the first call leaves 1 and the second leaves 0 and ends
		// the status. With 0 nothing happens, so an unlimited barrier is not ended here.
		if (0 < this.hitCount) {
			this.hitCount--;
			if (0 >= this.hitCount) {
				base.End();
			}
		}
	}

	protected override void Update()
	{
	}

	public void UpdateAlways()
	{
		base.Update();
	}

	protected override float GetEffectTime()
	{
		float effectTime = base.GetEffectTime();
		return this.owner.GetBuffTime(effectTime);
	}

	private void SetupPartyMember(AttackTable.HitData hit)
	{
		if (this.owner == null) {
			return;
		}
		if (this.owner.IsEnemy()) {
			return;
		}
		Player ownerPlayer = this.owner as Player;
		if (ownerPlayer == null) {
			return;
		}
		// Skips the owner and dead characters. Every other target gets its own barrier, built with
		// partyFlag false, and registered through SetStatusList.
		System.Action<Character> action = delegate(Character character)
		{
			if (character == this.owner) {
				return;
			}
			if (character.IsDead()) {
				return;
			}
			CharacterStatusStatusBarrier characterStatusStatusBarrier = character.SetupStatusBarrier(hit, false);
			character.SetStatusList(characterStatusStatusBarrier);
		};
		// In coop, only two-player coop shares the barrier. It goes to whichever list, party or
		// buddy, holds the owner.
		if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop) {
			if (Singleton<CoopManager>.I.IsCoop2p) {
				if (Singleton<InGameManager>.I.partyMembers.Exists(p => p == ownerPlayer)) {
					using (List<Player>.Enumerator partyEnumerator = Singleton<InGameManager>.I.partyMembers.GetEnumerator()) {
						while (partyEnumerator.MoveNext()) {
							Player partyMember = partyEnumerator.Current;
							action((Character)partyMember);
						}
					}
				} else {
					using (List<Player>.Enumerator buddyEnumerator = Singleton<InGameManager>.I.buddyMembers.GetEnumerator()) {
						while (buddyEnumerator.MoveNext()) {
							Player buddyMember = buddyEnumerator.Current;
							action((Character)buddyMember);
						}
					}
				}
			}
		} else {
			// Outside coop, a helper-owned barrier is not shared, and the helper is skipped as a
			// target.
			if (this.owner == Singleton<CharacterManager>.I.helper) {
				return;
			}
			List<Character> userPlayers = Singleton<CharacterManager>.I.GetUserPlayers();
			using (List<Character>.Enumerator userPlayerEnumerator = userPlayers.GetEnumerator()) {
				while (userPlayerEnumerator.MoveNext()) {
					Character userPlayer = userPlayerEnumerator.Current;
					if (!(userPlayer == Singleton<CharacterManager>.I.helper)) {
						action(userPlayer);
					}
				}
			}
		}
	}

	public override bool IsBad()
	{
		return false;
	}
}
