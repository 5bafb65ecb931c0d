/// <summary>
/// 破壊可能な出現物の出現
/// </summary>
public class Coop_Model_BreakableSpawnObjectSpawn : Coop_Model_StatePacket
{
	/// <summary>
	/// Only sets the packet type; this packet declares no fields of its own.
	/// </summary>
	public Coop_Model_BreakableSpawnObjectSpawn()
	{
		packet_type = PACKET_TYPE.BREAKABLE_SPAWN;
	}
}
