/*
 * An achievement the server reports as unlocked; the device's game service is told its id.
 */
using System;

public class AchievementModel : BaseModel
{
	[Serializable]
	public class Param
	{
		public string id = string.Empty;
	}

	public Param result = new Param();
}
