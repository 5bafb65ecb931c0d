/*
 * The player's unlocked achievements, split into those already sent to the device's game service
 * and those not yet sent.
 */
using System;
using System.Collections.Generic;

public class AchievementListModel : BaseModel
{
	public static string URL = "ajax/achievement/list";

	public Param result = new Param();

	[Serializable]
	public class Param
	{
		public List<AchievementModel.Param> uploaded = new List<AchievementModel.Param>();
		public List<AchievementModel.Param> notUploaded = new List<AchievementModel.Param>();
	}
}
