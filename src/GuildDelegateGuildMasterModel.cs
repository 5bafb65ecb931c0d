/*
 * Holds the reply to handing the guild master role to another member: a success value.
 */
using System;

public class GuildDelegateGuildMasterModel : BaseModel
{
	public GuildDelegateGuildMasterModel.Param result = new GuildDelegateGuildMasterModel.Param();
	public static string URL = "ajax/guild/delegatemaster";

	[Serializable]
	public class Param
	{
		public int success;
	}
}
