/*
 * Reply for the guild board list. It carries the guild id, that guild's messages and the unread
 * counts of the guild and party boards.
 */
using System;
using System.Collections.Generic;

public class BoardGuildListModel : BaseModel
{
	public static string URL = "ajax/board/guildlist";

	public Param result = new Param();

	[Serializable]
	public class Param
	{
		public int guildId;
		public List<BoardMessageModel.Param> messages = new List<BoardMessageModel.Param>();
		public int guildUnreadCount;
		public int partyUnreadCount;
	}
}
