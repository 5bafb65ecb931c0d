/// <summary>
/// ターゲット
/// </summary>
public class Coop_Model_Target : Coop_Model_Base
{
	public Coop_Model_Target()
	{
		packet_type = PACKET_TYPE.TARGET;
	}
}
