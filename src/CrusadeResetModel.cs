/*
 * Starting the crusade again from the first floor; success or an error is all it carries.
 */
using System;

public class CrusadeResetModel : BaseModel
{
	public static string URL = "ajax/crusade/reset";

	public Param result = new Param();

	[Serializable]
	public class Param
	{
	}
}
