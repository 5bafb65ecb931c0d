/// <summary>
/// パペット化
/// </summary>
public class Coop_Model_PlayerPuppet : Coop_Model_Base
{
	public Coop_Model_PlayerPuppet()
	{
		// Carries no data; the PLAYER_PUPPET type alone is the signal.
		packet_type = PACKET_TYPE.PLAYER_PUPPET;
	}
}
