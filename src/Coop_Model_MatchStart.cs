/// <summary>
/// マッチ開始
/// </summary>
public class Coop_Model_MatchStart : Coop_Model_Base
{
	public Coop_Model_MatchStart()
	{
		// Has no payload; the MATCH_START type alone carries the meaning.
		packet_type = PACKET_TYPE.MATCH_START;
	}
}
