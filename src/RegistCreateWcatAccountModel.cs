/// <summary>
/// Endpoint string plus a user info result object created at construction.
/// </summary>
public class RegistCreateWcatAccountModel : BaseModel
{
	public static string URL = "ajax/regist/createwcataccount";

	public UserInfoModel.Param result = new UserInfoModel.Param();
}
