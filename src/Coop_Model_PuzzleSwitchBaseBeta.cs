/// <summary>
/// パズルスイッチβ
/// </summary>
public class Coop_Model_PuzzleSwitchBaseBeta : Coop_Model_Base
{
	public Coop_Model_PuzzleSwitchBaseBeta()
	{
		// Has no payload; only the SWITCHBASE_BETA type is sent.
		packet_type = PACKET_TYPE.SWITCHBASE_BETA;
	}
}
