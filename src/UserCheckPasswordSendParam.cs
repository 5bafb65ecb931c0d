/// <summary>
/// ペアレンツ管理 パスワードチェック
/// </summary>
public class UserCheckPasswordSendParam
{
    /// <summary>パスワード</summary>
    public string password = string.Empty;
}
