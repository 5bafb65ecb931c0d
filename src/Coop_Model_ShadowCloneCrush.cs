/// <summary>
/// 分身の破壊
/// </summary>
public class Coop_Model_ShadowCloneCrush : Coop_Model_Base
{
	/// <summary>
	/// The only payload is bodyId, besides the type tag.
	/// </summary>
	public int bodyId;

	public Coop_Model_ShadowCloneCrush()
	{
		packet_type = PACKET_TYPE.SHADOW_CLONE_CRUSH;
	}
}
