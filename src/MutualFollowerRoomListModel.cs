/*
 * Response model for ajax/coop/publishlist holding lobbies, helper friends and a refresh interval
 * that defaults to 1.
 */
using System.Collections.Generic;

public class MutualFollowerRoomListModel : BaseModel {

	public class Param {
		public List<LobbyInfo> lobbies = new List<LobbyInfo>();
		public List<HelperInfo> friends = new List<HelperInfo>();
		public int refreshTime = 1;		// リストの再取得間隔（単位：分）
	}

	public static string URL = "ajax/coop/publishlist";

	public Param result = new Param();
}
