/*
 * Reply to turning the purchase stopper on; success or an error is all it carries.
 */
using System;

public class UserSetStopperModel : BaseModel
{
	public static string URL = "ajax/user/setstopper";

	public Param result = new Param();

	[Serializable]
	public class Param
	{
	}
}
