/*
 * Holds one page of follow or follower list results, with the page count measured from the current
 * page. RequestFriendList carries the page number and the two request paths that separate
 * following from followers.
 */
using System.Collections.Generic;
using System;

public class FriendModel : BaseModel
{
	[Serializable]
	public class Param
    {
		public int pageNumMax;	// 最大ページ数(現在から見て)
		public List<FriendInfo> friendInfoList = new List<FriendInfo>();
	}

	public FriendModel.Param result = new FriendModel.Param();

	/** @brief フォロー／フォロワーを区別するためのリクエストパラメータを寄せ書きしたクラスです。
	 *  パスとパラメータが入っています。
	 */
	public class RequestFriendList
	{
		public int page;	// ページ番号

		public static string followPath = "ajax/friend/followlist";
        public static string followerPath = "ajax/friend/followerlist";
	}
}
