/// <summary>
/// 大砲ワープ待機
/// </summary>
public class Coop_Model_CharacterStateStandbyCannonWarp : Coop_Model_StatePacket
{
	/// <summary>
	/// Only the packet type is set; the class declares no fields of its own.
	/// </summary>
	public Coop_Model_CharacterStateStandbyCannonWarp()
	{
		packet_type = PACKET_TYPE.CHARACTER_STANDBY_CANNON_WARP;
	}
}
