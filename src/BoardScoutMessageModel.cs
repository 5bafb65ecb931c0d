/*
 * Reply model for the board scout URL; its result Param has no fields.
 */
using System;

public class BoardScoutMessageModel : BaseModel
{
	public static string URL = "ajax/board/scout";

	public Param result = new Param();

	[Serializable]
	public class Param
	{
	}
}
