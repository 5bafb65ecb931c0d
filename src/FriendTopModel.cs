/*
 * Holds the friend top reply from URL: current and maximum follow and follower counts.
 */
using System;

public class FriendTopModel : BaseModel
{
	[Serializable]
	public class Param
	{
		public int followNum;
		public int followMaxNum;
		public int followerNum;
		public int followerMaxNum;
	}

	public FriendTopModel.Param result = new FriendTopModel.Param();
	public static string URL = "ajax/friend/top";
}
