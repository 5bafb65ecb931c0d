/*
 * The player's links to SNS accounts and the rewards offered for logging in with them.
 */
using System;
using System.Collections.Generic;

public class UserSnsInfoModel : BaseModel
{
	public static string URL = "ajax/user/snsinfo";

	public enum SNS_TYPE
	{
		NONE = 0,
		FACEBOOK,
	}

	/// <summary>
	/// A reward for logging in with an SNS account, shown as a present.
	/// </summary>
	[Serializable]
	public class SnsLoginReward : EliteReward
	{
	}

	[Serializable]
	public class SnsInfo
	{
		public int snsType;
		public SnsLoginReward[] rewards;

		public SNS_TYPE SnsType
		{
			get { return (SNS_TYPE)snsType; }
		}
	}

	[Serializable]
	public class Param
	{
		public List<SnsInfo> infoList = new List<SnsInfo>();
	}

	public Param result = new Param();
}
