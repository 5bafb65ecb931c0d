/*
 * Reply to setting the parental lock password; success or an error is all it carries.
 */
using System;

public class UserSetPasswordModel : BaseModel
{
	public static string URL = "ajax/user/setpassword";

	public Param result = new Param();

	[Serializable]
	public class Param
	{
	}
}
