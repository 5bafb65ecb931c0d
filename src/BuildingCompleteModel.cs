/*
 * Finishing a building's construction: the player's new status and bonuses, the cards its
 * rank-up opened and the buildings that became buildable.
 */
using System;
using System.Collections.Generic;

public class BuildingCompleteModel : BaseModel
{
	public Param result = new Param();

	/// <summary>
	/// A building kind that opened or grew: before is null for a new kind.
	/// </summary>
	[Serializable]
	public class OpenBuilding
	{
		[Serializable]
		public class State
		{
			public int level;
			public int num;
			public string modelId = string.Empty;
		}

		public int bId;
		public string name = string.Empty;
		public State before;
		public State after = new State();
	}

	[Serializable]
	public class Param
	{
		public UserStatusModel.Param userStatus = new UserStatusModel.Param();
		public UserStatusModel.AddParameter addParameter = new UserStatusModel.AddParameter();
		public UserStatusModel.BadgeParam badgeStatus = new UserStatusModel.BadgeParam();
		public int regionId;
		public List<CardModel.Param> cards = new List<CardModel.Param>();
		public List<OpenBuilding> openBuildList = new List<OpenBuilding>();
	}

	public class RequestCompleteBuilding
	{
		public static string path = "ajax/city/complete";
		public int ubId;
		public int bUseCrystal;
		public int nowCrystal;
	}
}
