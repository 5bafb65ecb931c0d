/// <summary>
/// 爆弾の破壊通知; shooterId is the shooter's stage object id.
/// </summary>
public class Coop_Model_PumpkinBomCrush : Coop_Model_Base
{
	public int bodyId;
	public int shooterId;
	public int bulletId;

	public Coop_Model_PumpkinBomCrush()
	{
		packet_type = PACKET_TYPE.PUMPKINBOM_CRUSH;
	}
}
