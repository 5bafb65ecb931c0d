/// <summary>
/// ペアレンツ管理 パスワード設定
/// </summary>
public class UserSetPasswordSendParam
{
    /// <summary>パスワード</summary>
    public string password = string.Empty;

    /// <summary>新パスワード</summary>
    public string newPassword = string.Empty;

    /// <summary>確認パスワード</summary>
    public string confirmPassword = string.Empty;
}
