/*
 * Response for the elite ranking reward call: a present count, a received flag and the list of
 * rewards.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EliteRankingRewardModel : BaseModel
{
	public static string URL = "ajax/user/eliterankingreward";

	public Param result = new Param();

	[Serializable]
	public class Param
	{
		public int presentNum;

		public bool receiveReward;

		public List<EliteReward> rewards = new List<EliteReward>();
	}
}
