/*
 * The day's log-in rewards: the daily bonus, the log-in stamp card, a running campaign's bonuses
 * and the present count after they were sent to the present box.
 */
using System;
using System.Collections.Generic;

public class DailyBonusModel : BaseModel
{
	public static string URL = "ajax/user/dailybonus";

	[Serializable]
	public class LoginBonusInfo
	{
		public int type;			// LoginStampModel.LoginStampInfo.TypeIndex
		public int iId;
		public int num;
		public string name = string.Empty;
	}

	[Serializable]
	public class GetBonus
	{
		public List<LoginBonusInfo> bonusList = new List<LoginBonusInfo>();
	}

	[Serializable]
	public class CampaignBonusInfo
	{
		public string name = string.Empty;
	}

	[Serializable]
	public class CampaignBonus
	{
		public string campaignComment = string.Empty;
		public List<CampaignBonusInfo> getCampaignBonus = new List<CampaignBonusInfo>();
	}

	[Serializable]
	public class Param
	{
		/// <summary>
		/// Null when there is nothing to show; so are loginStamp and campaignBonus.
		/// </summary>
		public GetBonus loginBonus;
		public LoginStampModel.Param loginStamp;
		public CampaignBonus campaignBonus;
		public int presentNum;
	}

	public Param result = new Param();
}
