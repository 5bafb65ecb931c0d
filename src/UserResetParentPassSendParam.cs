/// <summary>
/// ペアレンツ管理パスワードリセットパラメーター
/// </summary>
public class UserResetParentPassSendParam
{
    /// <summary>パスワード</summary>
    public string password = string.Empty;
}
