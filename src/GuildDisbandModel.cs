/*
 * Holds the reply to disbanding a guild through URL: a success value.
 */
using System;

public class GuildDisbandModel : BaseModel
{
	public GuildDisbandModel.Param result = new GuildDisbandModel.Param();
	public static string URL = "ajax/guild/disband";

	[Serializable]
	public class Param
	{
		public int success;
	}
	
}
