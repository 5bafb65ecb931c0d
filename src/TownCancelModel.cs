/// <summary>
/// Posts a building's ubId to the city cancel path and decodes the updated user status and
/// addMoney.
/// </summary>
public class TownCancelModel : BaseModel {
	public TownCancelModel.Param result = new TownCancelModel.Param();
	public class Param {
		public UserStatusModel.Param userStatus;

		public int addMoney;
	}

	public class RequestCancel {
		public static string path = "ajax/city/cancel";

		public int ubId;
	}
}
