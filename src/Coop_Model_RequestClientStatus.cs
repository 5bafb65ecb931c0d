/// <summary>
/// クライアント状態の要求
/// </summary>
public class Coop_Model_RequestClientStatus : Coop_Model_Base
{
	public Coop_Model_RequestClientStatus()
	{
		// Has no fields; the REQUEST_CLIENT_STATE type is the whole request.
		packet_type = PACKET_TYPE.REQUEST_CLIENT_STATE;
	}
}
