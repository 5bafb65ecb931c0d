/// <summary>
/// ルーム状態の応答; status is the sender's client status.
/// </summary>
public class Coop_Model_RoomStatusResponse : Coop_Model_Base
{
	public int status;

	public Coop_Model_RoomStatusResponse()
	{
		packet_type = PACKET_TYPE.ROOM_STATUS_RESPONSE;
	}
}
