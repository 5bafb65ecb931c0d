/*
 * Holds the guild ranking reward reply from URL: rewards for rank ranges and rewards for
 * accumulated points. Each reward has a box rarity and an item list.
 */
using System.Collections.Generic;
using System;

public class GuildRankingRewardListModel : BaseModel
{
	public GuildRankingRewardListModel.Param result = new GuildRankingRewardListModel.Param();
	public static string URL = "ajax/guild/rankingrewardlist";

	[Serializable]
	public class Param
	{
		public List<RankingReward> rankingRewardList = new List<RankingReward>();
		public List<TotalReward> totalRewardList = new List<TotalReward>();


		[Serializable]
		public class RankingReward
		{
			public int fromRank;	// 報酬が始まる順位
			public int toRank;		// 報酬が終わる順位
			public int boxRarity;	// 宝箱表示レアリティ（1：木箱、2：銅箱、3：銀箱、4：金箱、5：プラチナ箱）
			public List<GlobalDataManager.Item> rewards = new List<GlobalDataManager.Item>();	// 累計報酬リスト
		}

		[Serializable]
		public class TotalReward
		{
			public int point;	// ポイント数
			public string rewardName;
			public int loop;
			public int loopPoint;
			public int boxRarity;	// 宝箱表示レアリティ（1：木箱、2：銅箱、3：銀箱、4：金箱、5：プラチナ箱）
			public List<GlobalDataManager.Item> rewards = new List<GlobalDataManager.Item>();	// 累計報酬リスト
		}

		/// <summary>
		/// Has the same shape as the RewardItem nested in GuildRankingListModel.Param.
		/// </summary>
		[Serializable]
		public class RewardItem
		{
			public int type;	// APIに定義しているAPIType
			public int num;		// 個数
			public int id;		// アイテムの場合は、テーブルID、ゲーム内通貨の場合は、0
		}
	}
}
