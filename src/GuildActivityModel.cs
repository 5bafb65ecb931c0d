/*
 * Holds the reply to a guild coop activity request sent to URL: a success value.
 */
using System;

public class GuildActivityModel : BaseModel
{
	public GuildActivityModel.Param result = new GuildActivityModel.Param();
	public static string URL = "ajax/guild/coopactivity";


	[Serializable]
	public class Param
	{
		public int success;
	}
	
}
