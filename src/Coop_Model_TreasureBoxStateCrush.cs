/// <summary>
/// 宝箱の破壊
/// </summary>
public class Coop_Model_TreasureBoxStateCrush : Coop_Model_StatePacket
{
	/// <summary>
	/// It has no StatePacket attribute, so ToState finds no converter for it and returns null.
	/// </summary>
	public Coop_Model_TreasureBoxStateCrush()
	{
		packet_type = PACKET_TYPE.TREASUREBOX_CRUSH;
	}
}
