/// <summary>
/// ファンネル分身の破壊
/// </summary>
public class Coop_Model_ShadowCloneFunnelCrush : Coop_Model_Base
{
	/// <summary>
	/// bodyId is the only field this packet adds to the base.
	/// </summary>
	public int bodyId;

	public Coop_Model_ShadowCloneFunnelCrush()
	{
		packet_type = PACKET_TYPE.SHADOW_CLONE_FUNNEL_CRUSH;
	}
}
