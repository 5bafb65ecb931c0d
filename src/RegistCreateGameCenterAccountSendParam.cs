/// <summary>
/// Holds one playerId string, which starts as empty so it is not null.
/// </summary>
public class RegistCreateGameCenterAccountSendParam
{
	public string playerId = string.Empty;
}
