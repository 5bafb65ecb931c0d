/// <summary>
/// 復活
/// </summary>
public class Coop_Model_CharacterStateResurrection : Coop_Model_StatePacket
{
	/// <summary>
	/// Sets only the packet type; there is no converter attribute.
	/// </summary>
	public Coop_Model_CharacterStateResurrection()
	{
		packet_type = PACKET_TYPE.CHARACTER_RESURRECTION;
	}
}
