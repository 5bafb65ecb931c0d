/// <summary>
/// Holds the fields sent to register a player: device id, referral source, language and region.
/// </summary>
public class UserRegisterSendParam
{
	public string d = string.Empty;				// 端末ID.
	public string fromCode = string.Empty;		// 流入元.
	public string fromParam = string.Empty;
	public string fromAffiliate = string.Empty;
	public int languageId;
	public int region;
}
