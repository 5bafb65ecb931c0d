/// <summary>
/// Resetting a forgotten password: the account's e-mail address and secret question answer prove
/// it, and newPassword replaces the password.
/// </summary>
public class RegistReminderWcatSendParam
{
	public static string URL = "ajax/regist/reminderwcat";

	public string email = string.Empty;				// メールアドレス.
	public int secretQuestionType;					// 秘密の質問.
	public string secretQuestionAnswer = string.Empty;		// 秘密の質問の答え.
	public string newPassword = string.Empty;		// 新しいパスワード.
}
