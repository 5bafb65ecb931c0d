/*
 * Holds a player's friend and follower limits and current counts, as PlayerInfo entries in
 * PlayerModel's result list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Friend
{
	public class PlayerModel : BaseModel
	{
		public Param result;
		
		public class Param
		{
			public List<PlayerInfo> player_info;
		}

	}

	[SerializeField]
	public class PlayerInfo
	{
		public int MaxFollowingNumber;	// フレンド最大所持数
		public int MaxFollowerNumber;	// フォロワー最大所持数
		public int NowFollowingNumber;	// フレンド所持数
		public int NowFollowerNumberl;	// フォロワー所持数
	}
}
