/*
 * Holds the user's own guild reply from URL: the guild's details, the user's member info, the
 * jewel cost to create a guild, the country choices with a default, and the guild skill tree and
 * quest bonuses.
 */
using System.Collections.Generic;
using System;

public class GuildShowMyGuildModel : BaseModel
{
	public GuildShowMyGuildModel.Param result = new GuildShowMyGuildModel.Param();
	public static string URL = "ajax/guild/showmyguild";

	[Serializable]
	public class Param
	{
		public GuildShowModel.Param guildInfo;//ギルドの情報
		public UserGuildInfoModel.Param myUserGuild;//自身のギルドユーザー情報

		public int jewelNumForCreate;//ギルドを作るのに必要なジュエル数

		public int countryDefaultValue;//国旗初期値
		public List<CountryInfoModel> countryInfoList = new List<CountryInfoModel>();

		public UserStatusModel.GuildAddParam guildAddParam = new UserStatusModel.GuildAddParam();			// ギルドスキルツリーボーナス
		public UserStatusModel.GuildAddQuestBonus guildAddQuestBonus = new UserStatusModel.GuildAddQuestBonus();	// ギルドクエスト達成ボーナス
	}
}
