/*
 * Holds the guild ranking reply from URL: the event status and id, a banner, the time left, the
 * ranked guilds, the members of the user's own guild, the next total reward and the rule images.
 */
using System.Collections.Generic;
using System;

public class GuildRankingListModel : BaseModel
{
	public GuildRankingListModel.Param result = new GuildRankingListModel.Param();
	public static string URL = "ajax/guild/rankinglist";

	[Serializable]
	public class Param
	{
		public int eventStatus;
		public int rankingId;	// ランキングイベントのID
		public string bannerImg;	//バナー画像
		/// <summary>
		/// The remaining seconds arrive as a string, so they must be parsed before any arithmetic.
		/// </summary>
		public string remainTime;	// 次のイベント開始までの残り時間(秒)
		public List<GuildInfoModel.Param> guildList = new List<GuildInfoModel.Param>();	// ギルド情報リスト
		public List<UserGuildInfoModel.Param> userGuildList = new List<UserGuildInfoModel.Param>();	//自分の所属ギルドのメンバー情報リスト

		/** 合計報酬関連 */
		public NextTotalReward nextTotalReward = new NextTotalReward();
		public List<string> ruleImgList = new List<string>();

		[Serializable]
		public class NextTotalReward
		{
			public int currentPoint;	// 現在のイベント累計ポイント
			public int point;		// 累計ポイント数
			public int boxRarity;	// 宝箱表示レアリティ（1：木箱、2：銅箱、3：銀箱、4：金箱、5：プラチナ箱）
			public List<GlobalDataManager.Item> rewards = new List<GlobalDataManager.Item>();	// 累計報酬リスト
		}

		[Serializable]
		public class RewardItem
		{
			public int type;	// APIに定義しているAPIType
			public int num;		// 個数
			public int id;		// アイテムの場合は、テーブルID、ゲーム内通貨の場合は、0
		}
	}
}
