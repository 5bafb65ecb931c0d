/// <summary>
/// Response and request types for password changes, where result.success holds the outcome. Each
/// concrete request subclass supplies its own endpoint through GetUrl and shares the current, new
/// and confirmation password fields of the abstract base, so a caller can send either one through
/// the base type.
/// </summary>
public class RegisterChangePasswordModel : BaseModel
{
	public Param result = new Param();

	public class Param
	{
		public int success;
	}
	
	// URLは実装を共通化したかったので抽象クラスを挟んでみた
	public		abstract	class	RequestChangePassword
	{
		public		string	currentPassword;	// 現在のパスワード.
		public		string	newPassword;		// 新規パスワード.
		public		string	newPasswordConfirm;	// 新規パスワード(確認用).
		
		public abstract string GetUrl();
	}

	// Wcat認証時のパスワード変更リクエストデータ
	public		class	RequestWcatChangePassword	: RequestChangePassword
	{
		public	override		string		GetUrl()
		{
			return "ajax/regist/changepasswordwcat";
		}
	}

	// Google認証時のクレデンシャル変更リクエストデータ
	public		class	RequestGoogleChangePassword	: RequestChangePassword
	{
		public override string GetUrl()
		{
			return "ajax/regist/changepasswordgoogle";
		}
	}
}
