/// <summary>
/// ルーム参加. The joining client greets the room; from_user_id names it.
/// </summary>
public class Coop_Model_RoomJoin : Coop_Model_Base
{
	public Coop_Model_RoomJoin()
	{
		packet_type = PACKET_TYPE.ROOM_JOIN;
	}
}
