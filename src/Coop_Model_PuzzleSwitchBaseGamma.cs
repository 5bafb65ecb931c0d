/// <summary>
/// パズルスイッチγ
/// </summary>
public class Coop_Model_PuzzleSwitchBaseGamma : Coop_Model_Base
{
	public Coop_Model_PuzzleSwitchBaseGamma()
	{
		// Carries no data; the SWITCHBASE_GAMMA type is the signal.
		packet_type = PACKET_TYPE.SWITCHBASE_GAMMA;
	}
}
