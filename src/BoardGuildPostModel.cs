/*
 * Reply for a guild board post. It carries the board's messages and the unread counts of the guild
 * and party boards.
 */
using System;
using System.Collections.Generic;

public class BoardGuildPostModel : BaseModel
{
	public static string URL = "ajax/board/guildpost";

	public Param result = new Param();

	[Serializable]
	public class Param
	{
		public List<BoardMessageModel.Param> messages = new List<BoardMessageModel.Param>();
		public int guildUnreadCount;
		public int partyUnreadCount;
	}
}
