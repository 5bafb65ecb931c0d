using UnityEngine;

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
}
