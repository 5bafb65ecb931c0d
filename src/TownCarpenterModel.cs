/// <summary>
/// Posts the current carpenter and crystal counts to the carpenter path and decodes the new
/// carpenter count, crystals and crystals spent on carpenters.
/// </summary>
public class TownCarpenterModel : BaseModel {
	public TownCarpenterModel.Param result = new TownCarpenterModel.Param();
	public class Param {
		public int carpenterNum;

		public int crystal;

		public int crystalForCarpenter;
	}

	public class RequestAddCarpenter {
		public static string path = "ajax/city/carpenter";

		public int nowCarpenterNum;

		public int nowCrystal;
	}
}
