/*
 * Response of the scout request removal call, returning the party unread count and a list of board
 * messages, with URL naming the endpoint.
 */
using System;
using System.Collections.Generic;

using System.Collections.Generic;

public class RemovePartyMessageModel : BaseModel
{
	public Param result = new Param();
	
	public static string URL = "ajax/board/removescoutrequest";

	[Serializable]
	public class Param
	{
		public int partyUnreadCount;
		public List<BoardMessageModel.Param> messages = new List<BoardMessageModel.Param>();
	}
}
