/// <summary>
/// 破壊可能な出現物の待機
/// </summary>
public class Coop_Model_BrekableSpawnObjectWaiting : Coop_Model_StatePacket
{
	/// <summary>
	/// Only sets the packet type; the class adds no fields to its base.
	/// </summary>
	public Coop_Model_BrekableSpawnObjectWaiting()
	{
		packet_type = PACKET_TYPE.BREAKABLE_WAITING;
	}
}
