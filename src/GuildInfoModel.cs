/*
 * Describes one guild as sent by the server: its identity, level, join rules, flag parts, member
 * counts and event rankings, plus its country and the master user's info. GuildAcceptType names
 * the three values that acceptType holds.
 */
using System;

public class GuildInfoModel : BaseModel
{
	[Serializable]
	public class Param
	{
		public int id;	// ギルドID
		public string name;	// ギルドの名前
		public int level;	// ギルドのレベル
		public int exp;	// ギルドの経験値
		public string description;	// ギルドの説明文（詳細説明）
		public int acceptType;	// ギルドに加入するのに「『公開（0）』『承認（1）』『非公開（2）』」のどれかを取る
		public int needRank;	// ギルドに加入するのに必要なプレイヤーランク
		public int country;	// ギルドの国の国旗画像を取得するためのテーブルID
		public int flagColor;	// ギルドの国旗の色を取得するためのテーブルID
		public int flagDesign;	// ギルドの国旗のデザインを取得するためのテーブルID
		public int flagAccessory;	// ギルドの国旗の装飾を取得するためのテーブルID
		public int memberCount;	// ギルドの現在のメンバー数
		public int maxMemberCount;	// ギルドの現在のメンバー数上限
		public int minRank;	// ギルドに加入できる最低のランク
		public int isActive;	// アクティブメンバーがいるかどうか
		public int currentRanking;	// 現在のイベントでの順位
		public int currentRankingPoint;	// 現在のイベントでの順位ポイント
		public int previousRanking;	// 前回のイベントでの順位
		public int previousRankingPoint;	// 前回のイベントでの順位ポイント

		public CountryInfoModel countryInfo;

		public UserGuildInfoModel.Param masterUser;//ギルドのマスターユーザー情報を格納

		public bool IsValid
		{
			get
			{
				// A guild is valid only when its id is positive and its name is neither null nor
				// empty. An id of 0 fails even when a name is present.
				if (0 < this.id && false == string.IsNullOrEmpty(this.name)) return true;

				return false;
			}
		}
	}

	public enum GuildAcceptType
	{
		Public			= 0,	// 誰でも加入できる
		Approve		= 1,	// リーダー承認で加入できる
		Private		= 2,	// 加入出来ない
	}
}
