/*
 * A player as a guild member: the player's friend entry (info, status, leader unit) and the
 * membership itself (which guild, in which role).
 */
using System;

public class UserGuildInfoModel : BaseModel
{
	public enum UserGuildRole
	{
		Member = 0,
		SubMaster,
		Master,
	}

	[Serializable]
	public class GuildInfo
	{
		public int id;
		public int userId;
		public int role;		// UserGuildRole
	}

	[Serializable]
	public class Param : FriendInfo
	{
		public GuildInfo guildInfo = new GuildInfo();
	}

	public Param result = new Param();
}
