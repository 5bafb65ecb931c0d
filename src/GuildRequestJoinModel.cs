/*
 * Holds the reply to a guild join request sent to URL: a success value.
 */
using System;

public class GuildRequestJoinModel : BaseModel
{
	public GuildRequestJoinModel.Param result = new GuildRequestJoinModel.Param();
	public static string URL = "ajax/guild/requestjoin";

	[Serializable]
	public class Param
	{
		public int success;
	}
}
