/*
 * Holds the reply to editing a guild: a success value and the guild's updated info.
 */
using System;

public class GuildEditModel : BaseModel
{
	public GuildEditModel.Param result = new GuildEditModel.Param();
	public static string URL = "ajax/guild/edit";


	[Serializable]
	public class Param
	{
		public int success;
		public GuildInfoModel.Param guildInfo = new GuildInfoModel.Param();
	}
}
