/// <summary>
/// SPダメージの分配; oldPlayerSlotNo is the slot of the player the damage was taken from.
/// </summary>
public class Coop_Model_SpDistribute : Coop_Model_Base
{
	public int dv;
	public bool idf;
	public int oldPlayerSlotNo;

	public int DamageValue { get { return dv; } set { dv = value; } }
	public bool IsDrawFont { get { return idf; } set { idf = value; } }

	public Coop_Model_SpDistribute()
	{
		packet_type = PACKET_TYPE.SP_DISTRIBUTE;
	}

	/// <summary>
	/// SPダメージデータに変換する
	/// </summary>
	public SpDamageData ConvertToSpDamageData()
	{
		return new SpDamageData(DamageValue, IsDrawFont);
	}
}
