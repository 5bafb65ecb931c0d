/// <summary>
/// パズルスイッチα
/// </summary>
public class Coop_Model_PuzzleSwitchBaseAlpha : Coop_Model_Base
{
	public Coop_Model_PuzzleSwitchBaseAlpha()
	{
		// Has no fields; the SWITCHBASE_ALPHA type is the whole message.
		packet_type = PACKET_TYPE.SWITCHBASE_ALPHA;
	}
}
