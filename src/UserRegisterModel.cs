/*
 * Reply to registering a new player: the new account's data, as a log-in gives it. The session
 * cookie of the reply becomes the account's token.
 */
using System;

public class UserRegisterModel : BaseModel
{
	public static string URL = "ajax/user/regist";

	public Param result = new Param();

	[Serializable]
	public class Param : RegistAuthWcatModel.Param
	{
	}
}
