/// <summary>
/// ダウン
/// </summary>
public class Coop_Model_MonsterDown : Coop_Model_StatePacket
{
	public Coop_Model_MonsterDown()
	{
		// Sets only the type tag; unlike the mapped packets, this class declares no Converter.
		packet_type = PACKET_TYPE.MONSTER_DOWN;
	}
}
