/*
 * Reply to registering the user's name: the user's info with the new name.
 */
public class UserSetNameModel : BaseModel
{
	public static string URL = "ajax/user/setname";

	public UserInfoModel.Param result = new UserInfoModel.Param();
}
