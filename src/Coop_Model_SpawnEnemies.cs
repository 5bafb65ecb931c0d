/// <summary>
/// 敵の出現
/// </summary>
public class Coop_Model_SpawnEnemies : Coop_Model_Base
{
	public Coop_Model_SpawnEnemies()
	{
		// Has no fields; the SPAWN_ENEMIES type is the whole message.
		packet_type = PACKET_TYPE.SPAWN_ENEMIES;
	}
}
