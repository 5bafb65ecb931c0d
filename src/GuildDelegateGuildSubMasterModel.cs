/*
 * Holds the reply to making a member guild sub master, sent to URL: a success value.
 */
using System;

public class GuildDelegateGuildSubMasterModel : BaseModel
{
	public GuildDelegateGuildSubMasterModel.Param result = new GuildDelegateGuildSubMasterModel.Param();
	public static string URL = "ajax/guild/delegatesubmaster";

	[Serializable]
	public class Param
	{
		public int success;
	}
	
}
