/// <summary>
/// Request body for Google auth registration, carrying the region, account, account token, password
/// and device unique id, with each string defaulting to empty.
/// </summary>
public class RegistAuthGoolgeSendParam
{
    public int region;			// リージョン	// RegionCode
	public string account = string.Empty;		// Googleからもらえるアカウント名（メールアドレス）
	public string accountKey = string.Empty;	// Googleからもらえるauthトークン
	public string password = string.Empty;		// wcatのメールアドレス認証のパスワード
	public string uniqueId = string.Empty;		// 端末の固有id
}
