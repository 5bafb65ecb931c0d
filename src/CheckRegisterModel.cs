/*
 * Reply to the start-up account check: with a known session it carries the same player data as a
 * log-in, otherwise an error (ERR_AUTH_FAILED for a new player, ERR_BAN_USER, ERR_MAINTENANCE, ...).
 */
using System;
using System.Collections.Generic;

public class CheckRegisterModel : BaseModel
{
	public static string URL = "ajax/user/checkregist";

	public Param result = new Param();

	[Serializable]
	public class Param : RegistAuthWcatModel.Param
	{
		public bool recommendUpdate;
		public int SE_VOICES = 1;
		public List<AchievementModel.Param> achievements = new List<AchievementModel.Param>();
	}
}
