/*
 * Fetches one page of town friends; pageNumMax gives the page bound for further requests, and
 * friendInfoList starts empty rather than null.
 */
using System;
using System.Collections.Generic;

public class TownFriendModel : BaseModel {
	public TownFriendModel.Param result = new TownFriendModel.Param();
	[Serializable]
	public class Param
	{
		public int pageNumMax;

		public List<FriendInfo> friendInfoList = new List<FriendInfo>();
	}

	public class RequestFriendList {
		public static string path = "ajax/city/friendlist";

		public int page;
	}
}
