/*
 * The crusade's floor and point rewards.
 */
using System;
using System.Collections.Generic;

public class CrusadeRewardModel : BaseModel
{
	public static string URL = "ajax/crusade/rewardlist";

	public Param result = new Param();

	[Serializable]
	public class Param
	{
		/// <summary>
		/// Both lists hold the base RewardItem type rather than CrusadeRewardItem; the initializers
		/// make them empty, not null, before a reply fills them.
		/// </summary>
		public List<GlobalDataManager.RewardItem> floorRewards = new List<GlobalDataManager.RewardItem>();
		public List<GlobalDataManager.RewardItem> pointRewards = new List<GlobalDataManager.RewardItem>();
	}
}
