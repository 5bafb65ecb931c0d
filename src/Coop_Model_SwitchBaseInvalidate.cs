/// <summary>
/// スイッチ無効
/// </summary>
public class Coop_Model_SwitchBaseInvalidate : Coop_Model_Base
{
	public Coop_Model_SwitchBaseInvalidate()
	{
		// Sets the packet type only; no payload of its own.
		packet_type = PACKET_TYPE.SWITCHBASE_INVALIDATE;
	}
}
