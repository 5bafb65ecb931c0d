/// <summary>
/// ルームから外す; accessId names the client that is sent away.
/// </summary>
public class Coop_Model_RoomKick : Coop_Model_Base
{
	public string accessId;

	public Coop_Model_RoomKick()
	{
		packet_type = PACKET_TYPE.ROOM_KICK;
	}
}
