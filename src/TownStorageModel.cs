/*
 * Shapes for the keep call, which sends one building's ubId and gets back the user's status, added
 * parameters and cards in result.
 */
using System.Collections.Generic;

public class TownStorageModel : BaseModel
{
	public Param result = new Param();

	public class Param
	{
		public UserStatusModel.Param userStatus = new UserStatusModel.Param();
		public UserStatusModel.AddParameter addParameter = new UserStatusModel.AddParameter();
		public List<CardModel.Param> cards = new List<CardModel.Param>();
	}

	public class RequestStorageBuilding
	{
		public static string path = "ajax/city/keep";
		public int ubId;
	}
}
