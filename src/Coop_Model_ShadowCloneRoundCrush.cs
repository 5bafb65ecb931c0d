/// <summary>
/// 周回分身の破壊
/// </summary>
public class Coop_Model_ShadowCloneRoundCrush : Coop_Model_Base
{
	/// <summary>
	/// bodyId and the two flags are the only fields this packet adds to the base.
	/// </summary>
	public int bodyId;
	public bool isBurst;
	public bool isChase;

	public Coop_Model_ShadowCloneRoundCrush()
	{
		packet_type = PACKET_TYPE.SHADOW_CLONE_ROUND_CRUSH;
	}
}
