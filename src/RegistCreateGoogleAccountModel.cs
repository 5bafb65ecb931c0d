/// <summary>
/// Fixed relative endpoint plus a user info result, created up front so it is non-null.
/// </summary>
public class RegistCreateGoogleAccountModel : BaseModel
{
	public static string URL = "ajax/regist/creategoogleaccount";

	public UserInfoModel.Param result = new UserInfoModel.Param();
}
