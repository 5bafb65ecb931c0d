/*
 * Reply for a board list. It carries the room id, a timestamp, the room's messages, and the unread
 * counts of the guild and party boards.
 */
using System;
using System.Collections.Generic;

public class BoardListModel : BaseModel
{
	public static string URL = "ajax/board/list";

	public Param result = new Param();

	[Serializable]
	public class Param
	{
		public int roomId;
		public long timestamp;
		public List<BoardMessageModel.Param> messages = new List<BoardMessageModel.Param>();
		public int guildUnreadCount;
		public int partyUnreadCount;
	}
}
