/// <summary>
/// 後退移動
/// </summary>
public class Coop_Model_CharacterMoveBack : Coop_Model_StatePacket
{
	/// <summary>
	/// Sets only the type tag; this packet has no converter attribute.
	/// </summary>
	public Coop_Model_CharacterMoveBack()
	{
		packet_type = PACKET_TYPE.CHARACTER_MOVE_BACK;
	}
}
