/// <summary>
/// Three string fields, account, accountKey and password, each starting empty rather than null.
/// </summary>
public class RegistCreateGoogleAccountSendParam
{
	public string account = string.Empty;

	public string accountKey = string.Empty;

	public string password = string.Empty;
}
