/// <summary>
/// 整数値
/// </summary>
public class Coop_Model_Integer : Coop_Model_Base
{
	public Coop_Model_Integer()
	{
		packet_type = PACKET_TYPE.INTEGER;
	}
}
