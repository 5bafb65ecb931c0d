/*
 * The SpDamageData constructor copies the value, font flag, target type and attacker position into
 * short fields, and ConvertToSpDamageData rebuilds the data from those four. The reserve flag
 * travels alongside but is left out of the rebuilt data.
 */
using UnityEngine;

/// <summary>
/// SPダメージ
/// </summary>
public class Coop_Model_SpDamage : Coop_Model_Base
{
	public int dv;
	public bool idf;
	public int tt;
	public Vector3 ap;
	public bool dr;

	public int DamageValue { get { return dv; } set { dv = value; } }
	public bool IsDrawFont { get { return idf; } set { idf = value; } }
	/// <summary>
	/// The target type is stored as its int in tt, and the getter casts it back with no range
	/// check.
	/// </summary>
	public Refer.AttackTarget TargetType { get { return (Refer.AttackTarget)tt; } set { tt = (int)value; } }
	public bool DamageReserves { get { return dr; } set { dr = value; } }

	public Coop_Model_SpDamage()
	{
		packet_type = PACKET_TYPE.SP_DAMAGE;
	}

	public Coop_Model_SpDamage(SpDamageData damage, bool damageReserves) : this()
	{
		DamageValue = damage.DamageValue;
		IsDrawFont = damage.IsDrawFont;
		TargetType = damage.TargetType;
		ap = damage.AttackerPosition;
		// Taken as a separate argument, not from the damage data.
		DamageReserves = damageReserves;
	}

	/// <summary>
	/// SPダメージデータに変換する
	/// </summary>
	public SpDamageData ConvertToSpDamageData()
	{
		return new SpDamageData(DamageValue, IsDrawFont, TargetType, ap);
	}
}
