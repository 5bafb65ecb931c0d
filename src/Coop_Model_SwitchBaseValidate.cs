/// <summary>
/// スイッチ有効
/// </summary>
public class Coop_Model_SwitchBaseValidate : Coop_Model_Base
{
	public Coop_Model_SwitchBaseValidate()
	{
		// Only the packet type is set here; no extra fields.
		packet_type = PACKET_TYPE.SWITCHBASE_VALIDATE;
	}
}
