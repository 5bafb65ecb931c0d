/*
 * Reply to turning the purchase stopper off; success or an error is all it carries.
 */
using System;

public class UserResetStopperModel : BaseModel
{
	public static string URL = "ajax/user/resetstopper";

	public Param result = new Param();

	[Serializable]
	public class Param
	{
	}
}
