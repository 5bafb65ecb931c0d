public class RegistAuthWcatSendParam
{
	/// <summary>
	/// Every string starts empty rather than null, so unset fields go out as empty strings.
	/// </summary>
	public int region;							// リージョン.	// RegionCode
	public string email = string.Empty;			// メールアドレス.
	public string password = string.Empty;		// パスワード.
	public string uniqueId = string.Empty;		// 端末のユニークなID.
}
