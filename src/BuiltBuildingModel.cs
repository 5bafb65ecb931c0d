/*
 * Starting, levelling up or tearing down a building: the time the work started and the player's
 * status and items after paying for it.
 */
using System;
using System.Collections.Generic;

public class BuiltBuildingModel : BaseModel
{
	public Param result = new Param();

	/// <summary>
	/// The placed building as it now stands, with the player's status and items.
	/// </summary>
	[Serializable]
	public class Param : TownModel.BuiltBuildingInfo
	{
		public UserStatusModel.Param userStatus = new UserStatusModel.Param();
		public List<ItemModel.Param> items = new List<ItemModel.Param>();
		public List<AchievementModel.Param> achievements = new List<AchievementModel.Param>();
	}

	public class RequestBuiltBuilding
	{
		public static string path = "ajax/city/build";
		public int bId;
		public int posX;
		public int posZ;
	}

	public class RequestLevelupBuilding
	{
		public static string path = "ajax/city/levelup";
		public int ubId;
	}

	public class RequestDestroyBuilding
	{
		public static string path = "ajax/city/destroy";
		public int ubId;
	}
}
