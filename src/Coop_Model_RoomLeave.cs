/// <summary>
/// ルーム退出. from_user_id names the client that leaves.
/// </summary>
public class Coop_Model_RoomLeave : Coop_Model_Base
{
	public Coop_Model_RoomLeave()
	{
		packet_type = PACKET_TYPE.ROOM_LEAVE;
	}
}
