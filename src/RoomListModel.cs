/*
 * Coop lobby search. RequestSearch and RequestSearchNear are request bodies whose static path
 * names their endpoint, and the near search adds an option string. result collects the lobbies in
 * a list that starts empty.
 */
using System.Collections.Generic;

public class RoomListModel : BaseModel
{
	public Param result = new Param();

	public class Param
	{
		public List<RoomModel.UserLobby> lobbies = new List<RoomModel.UserLobby>();
		public Param() { }
	}

	public class RequestSearch
	{
		public int questId;
		public static string path = "ajax/coop/search";
	}

	public class RequestSearchNear
	{
		public int questId;
		public string option;
		public static string path = "ajax/coop/searchnear";
	}
}
