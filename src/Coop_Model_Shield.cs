/// <summary>
/// シールド
/// </summary>
public class Coop_Model_Shield : Coop_Model_Base
{
	/// <summary>
	/// The only payload is the single isShield flag.
	/// </summary>
	public bool isShield;

	public Coop_Model_Shield()
	{
		packet_type = PACKET_TYPE.SHIELD;
	}
}
