/*
 * Holds the reply to creating a guild: the new crystal count, a success value and the new guild's
 * info.
 */
using System;

public class GuildCreateModel : BaseModel
{
	public GuildCreateModel.Param result = new GuildCreateModel.Param();
	public static string URL = "ajax/guild/create";


	[Serializable]
	public class Param
	{
		public int crystal;
		public int success;
		public GuildInfoModel.Param guildInfo = new GuildInfoModel.Param();

	}
}
