using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 状態異常耐性. Each value is a block rate in percent against one ailment; knockBack holds one
/// rate per KnockBackType step.
/// </summary>
public class StatusAilments
{
	public enum KnockBackType
	{
		BendBackward,
		KnockBack,
		Blast,
	}

	public int faint;
	public int flame;
	public int slow;
	public int shock;
	public int poison;
	public int dark;
	public int freeze;
	public int sleep;
	public int confusion;
	public int conversion;
	public int chocolateCovered;
	public int skillBan;
	public int spPoison;
	public int[] knockBack = new int[3];

	/// <summary>
	/// 耐性の上昇: each ailment that took hold raises the block against the next one of its kind.
	/// </summary>
	private Dictionary<Refer.Status, int> harding = new Dictionary<Refer.Status, int>();

	public StatusAilments()
	{
	}

	public StatusAilments(StatusAilments source)
	{
		faint = source.faint;
		flame = source.flame;
		slow = source.slow;
		shock = source.shock;
		poison = source.poison;
		dark = source.dark;
		freeze = source.freeze;
		sleep = source.sleep;
		confusion = source.confusion;
		conversion = source.conversion;
		chocolateCovered = source.chocolateCovered;
		skillBan = source.skillBan;
		spPoison = source.spPoison;
		knockBack = (int[])source.knockBack.Clone();
	}

	public int GetHarding(Refer.Status status)
	{
		int value;
		harding.TryGetValue(status, out value);
		return value;
	}

	public void AddHarding(Refer.Status status, int value)
	{
		harding[status] = GetHarding(status) + value;
	}

	public void ResetHarding(Refer.Status status)
	{
		harding.Remove(status);
	}
}
