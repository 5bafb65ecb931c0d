/*
 * Holds the reply describing one guild from URL: its base info, the event status and each member's
 * guild info.
 */
using System.Collections.Generic;
using System;

public class GuildShowModel : BaseModel
{
	public GuildShowModel.Param result = new GuildShowModel.Param();
	public static string URL = "ajax/guild/show";

	[Serializable]
	public class Param //結果
	{
		public GuildInfoModel.Param baseInfo;//ギルドの基本情報

		public int eventStatus;//イベント状態かどうか

		public List<UserGuildInfoModel.Param> userGuildList = new List<UserGuildInfoModel.Param>();//ギルドメンバー情報
	}
}
