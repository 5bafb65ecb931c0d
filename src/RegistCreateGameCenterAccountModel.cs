/// <summary>
/// Pairs a fixed relative endpoint with a user info result that is created up front.
/// </summary>
public class RegistCreateGameCenterAccountModel : BaseModel
{
	public static string URL = "ajax/regist/creategamecenteraccount";

	public UserInfoModel.Param result = new UserInfoModel.Param();
}
