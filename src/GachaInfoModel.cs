/*
 * Holds the gacha list reply from URL: each gacha's master data, the badge status and a terms
 * string.
 */
using System.Collections.Generic;
using System;

public class GachaInfoModel : BaseModel
{
	public GachaInfoModel.Param result = new GachaInfoModel.Param();
	public static string URL = "ajax/gacha/info";


	[Serializable]
	public class Param
	{
		public List<GachaMaster> gachaMasterList = new List<GachaMaster>();
		public UserStatusModel.BadgeParam badgeStatus = new UserStatusModel.BadgeParam();
		public string termsRune = string.Empty;
	}
}
