/// <summary>
/// Holds one playerId string, which starts empty rather than null.
/// </summary>
public class RegistCheckGameCenterAccountSendParam
{
	public string playerId = string.Empty;
}
