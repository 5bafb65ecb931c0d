/*
 * Holds the guild search reply from URL: the event status and the list of matching guilds.
 */
using System.Collections.Generic;
using System;

public class GuildSearchModel : BaseModel
{
	public GuildSearchModel.Param result = new GuildSearchModel.Param();
	public static string URL = "ajax/guild/search";

	[Serializable]
	public class Param
	{
		public int eventStatus;
		public List<GuildInfoModel.Param> guildList = new List<GuildInfoModel.Param>();
	}
}
