/// <summary>
/// パペット化の準備
/// </summary>
public class Coop_Model_PlayerPrePuppet : Coop_Model_Base
{
	public Coop_Model_PlayerPrePuppet()
	{
		// Has no fields; the PLAYER_PRE_PUPPET type is the whole message.
		packet_type = PACKET_TYPE.PLAYER_PRE_PUPPET;
	}
}
