/// <summary>
/// 状態異常の終了
/// </summary>
public class Coop_Model_StatusEnd : Coop_Model_Base
{
	public int statusId;

	public Coop_Model_StatusEnd()
	{
		packet_type = PACKET_TYPE.STATUS_END;
	}

	/// <summary>
	/// Chains to the parameterless constructor first, so packet_type is set before statusId is
	/// stored.
	/// </summary>
	public Coop_Model_StatusEnd(int statusId) : this()
	{
		this.statusId = statusId;
	}
}
