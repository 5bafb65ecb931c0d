/// <summary>
/// 大砲ワープ
/// </summary>
public class Coop_Model_CharacterStateCannonWarp : Coop_Model_StatePacket
{
	/// <summary>
	/// Sets only the type tag; the class declares no fields.
	/// </summary>
	public Coop_Model_CharacterStateCannonWarp()
	{
		packet_type = PACKET_TYPE.CHARACTER_CANNON_WARP;
	}
}
