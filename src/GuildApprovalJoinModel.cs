/*
 * Holds the reply to approving or refusing a guild join request: a success value.
 */
using System;

public class GuildApprovalJoinModel : BaseModel
{
	public GuildApprovalJoinModel.Param result = new GuildApprovalJoinModel.Param();
	public static string URL = "ajax/guild/approvaljoin";

	[Serializable]
	public class Param
	{
		public int success;
	}
}
