/// <summary>
/// SP回復
/// </summary>
public class Coop_Model_SpHeal : Coop_Model_Base
{
	public int hv;
	public bool idf;
	public int tt;
	/// <summary>
	/// The healer's stage object id, which ConvertToSpHealData turns back into an object.
	/// </summary>
	public int aid;
	public bool hr;

	public int HealValue { get { return hv; } set { hv = value; } }
	public bool IsDrawFont { get { return idf; } set { idf = value; } }
	/// <summary>
	/// Stored as an int; the getter casts it back without checking the range.
	/// </summary>
	public Refer.AttackTarget TargetType { get { return (Refer.AttackTarget)tt; } set { tt = (int)value; } }
	public bool HealReserves { get { return hr; } set { hr = value; } }

	public Coop_Model_SpHeal()
	{
		packet_type = PACKET_TYPE.SP_HEAL;
	}

	public Coop_Model_SpHeal(SpHealData heal, bool healReserves) : this()
	{
		HealValue = heal.HealValue;
		IsDrawFont = heal.IsDrawFont;
		TargetType = heal.TargetType;
		// The healer travels as an id, since the receiver resolves it again through StageManager.
		aid = Singleton<StageManager>.I.GetStageObjectId(heal.Attacker);
		HealReserves = healReserves;
	}

	/// <summary>
	/// SP回復データに変換する; the healer is found again by its stage object id.
	/// </summary>
	public SpHealData ConvertToSpHealData()
	{
		// HealReserves is not passed on, and the healer is whatever object the receiver finds at
		// aid.
		return new SpHealData(HealValue, IsDrawFont, TargetType, Singleton<StageManager>.I.GetStageObject(aid));
	}
}
