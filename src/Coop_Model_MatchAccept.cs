/// <summary>
/// マッチ開始の承認
/// </summary>
public class Coop_Model_MatchAccept : Coop_Model_Base
{
	public Coop_Model_MatchAccept()
	{
		// Has no fields; the MATCH_START_ACCEPT type is the whole message.
		packet_type = PACKET_TYPE.MATCH_START_ACCEPT;
	}
}
