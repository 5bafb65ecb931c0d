/// <summary>
/// 状態異常
/// </summary>
public class Coop_Model_Status : Coop_Model_Base
{
	public Coop_Model_Status()
	{
		packet_type = PACKET_TYPE.STATUS;
	}
}
