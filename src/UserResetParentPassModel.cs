/*
 * Reply to removing the parental lock; success or an error is all it carries.
 */
using System;

public class UserResetParentPassModel : BaseModel
{
	public static string URL = "ajax/user/resetparentpass";

	public Param result = new Param();

	[Serializable]
	public class Param
	{
	}
}
