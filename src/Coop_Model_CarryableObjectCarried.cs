/// <summary>
/// 運搬物を運ぶ; touchPlayerId is the carrier's stage object id.
/// </summary>
public class Coop_Model_CarryableObjectCarried : Coop_Model_StatePacket
{
	public int touchPlayerId;

	public Coop_Model_CarryableObjectCarried()
	{
		packet_type = PACKET_TYPE.CARRYABLE_OBJECT_CARRIED;
	}
}
