/*
 * Reply model for the board coop invite URL; its result Param has no fields.
 */
using System;

public class BoardCoopInviteModel : BaseModel
{
	public static string URL = "ajax/board/coopinvite";

	public Param result = new Param();

	[Serializable]
	public class Param
	{
	}
}
