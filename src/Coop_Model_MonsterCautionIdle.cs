/// <summary>
/// 警戒待機
/// </summary>
public class Coop_Model_MonsterCautionIdle : Coop_Model_StatePacket
{
	public Coop_Model_MonsterCautionIdle()
	{
		// Sets only the type tag; this class declares no StatePacket attribute or Converter.
		packet_type = PACKET_TYPE.MONSTER_CAUTION_IDLE;
	}
}
