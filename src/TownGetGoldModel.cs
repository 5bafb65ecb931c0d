/// <summary>
/// Posts one building's ubId to the city money path and decodes the updated user status and money
/// added.
/// </summary>
public class TownGetGoldModel : BaseModel {
	public TownGetGoldModel.Param result = new TownGetGoldModel.Param();
	public class Param {
		public UserStatusModel.Param userStatus;

		public int addMoney;
	}

	public class RequestGetGold {
		public static string path = "ajax/city/money";

		public int ubId;
	}
}
