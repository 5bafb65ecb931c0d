/// <summary>
/// マッチ開始の確認. The owner asks the guests to accept the start.
/// </summary>
public class Coop_Model_MatchConfirm : Coop_Model_Base
{
	public Coop_Model_MatchConfirm()
	{
		packet_type = PACKET_TYPE.MATCH_START_CONFIRM;
	}
}
