/// <summary>
/// Request body for creating an account, with email, password and its confirmation, plus a secret
/// question type and answer.
/// </summary>
public class RegistCreateWcatAccountSendParam
{
	public string email = string.Empty;				// メールアドレス.
	public string password = string.Empty;			// パスワード.
	public string confirmPassword = string.Empty;	// パスワード(確認用).
	public int secretQuestionType;					// 秘密の質問.
	public string secretQuestionAnswer = string.Empty;		// 秘密の質問の答え.
}
