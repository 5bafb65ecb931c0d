/*
 * Holds the reply to removing a guild sub master through URL: a success value.
 */
using System;

public class GuildRemoveGuildSubMasterModel : BaseModel
{
	public GuildRemoveGuildSubMasterModel.Param result = new GuildRemoveGuildSubMasterModel.Param();
	public static string URL = "ajax/guild/removesubmaster";

	[Serializable]
	public class Param
	{
		public int success;
	}
}
