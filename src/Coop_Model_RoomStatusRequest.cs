/// <summary>
/// ルーム状態の問い合わせ
/// </summary>
public class Coop_Model_RoomStatusRequest : Coop_Model_Base
{
	public Coop_Model_RoomStatusRequest()
	{
		// Carries no data; the ROOM_STATUS_REQUEST type alone asks the question.
		packet_type = PACKET_TYPE.ROOM_STATUS_REQUEST;
	}
}
