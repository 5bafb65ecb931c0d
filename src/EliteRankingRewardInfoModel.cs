/*
 * Response for the reward info call, listing each elite rank with its threshold and rewards.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EliteRankingRewardInfoModel : BaseModel
{
	public static string URL = "ajax/user/eliterankingrewardinfo";

	public Param result = new Param();

	[Serializable]
	public class Param
	{
		public List<EliteRewardRank> rewardRanks = new List<EliteRewardRank>();
	}
}
