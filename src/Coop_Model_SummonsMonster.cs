/// <summary>
/// 召喚モンスター
/// </summary>
public class Coop_Model_SummonsMonster : Coop_Model_Base
{
	public Coop_Model_SummonsMonster()
	{
		// A bare constructor; the class defines nothing beyond its packet type.
		packet_type = PACKET_TYPE.SUMMONS_MONSTER;
	}
}
