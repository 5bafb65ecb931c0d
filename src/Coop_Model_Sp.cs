/// <summary>
/// SPの増減; SP is added to the receiving player's SP.
/// </summary>
public class Coop_Model_Sp : Coop_Model_Base
{
	public int SP;

	public Coop_Model_Sp()
	{
		packet_type = PACKET_TYPE.SP;
	}

	public Coop_Model_Sp(int sp) : this()
	{
		SP = sp;
	}
}
