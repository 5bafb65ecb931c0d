/// <summary>
/// ユーザー名登録
/// </summary>
public class UserSetNameSendParam
{
	/// <summary>ユーザー名</summary>
	public string name = string.Empty;
}
