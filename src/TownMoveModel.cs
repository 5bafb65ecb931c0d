/*
 * Shapes for the building move call. The request names the building by ubId and gives its target
 * posX and posZ. The response returns the updated user status, cards, remaining building count and
 * the moved building's info.
 */
using System.Collections.Generic;

public class TownMoveModel : BaseModel
{
	public Param result = new Param();

	public class Param
	{
		public UserStatusModel.Param userStatus = new UserStatusModel.Param();
		public UserStatusModel.AddParameter addParameter = new UserStatusModel.AddParameter();
		public List<CardModel.Param> cards = new List<CardModel.Param>();
		public int buildingRestNum;
		public TownModel.BuiltBuildingInfo buildingInfo = new TownModel.BuiltBuildingInfo();
	}

	public class RequestMoveBuilding
	{
		public static string path = "ajax/city/move";
		public int bId = -1;
		public int bLevel = -1;
		public int ubId;
		public int posX;
		public int posZ;
		public int num;
	}
}
