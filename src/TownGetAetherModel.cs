/// <summary>
/// Posts an id to the city aether path and decodes the amount of aether added.
/// </summary>
public class TownGetAetherModel : BaseModel {
	public TownGetAetherModel.Param result = new TownGetAetherModel.Param();
	public class Param {
		public int addAether;
	}

	public class RequestGetGold {
		public static string path = "ajax/city/aether";

		public int id;
	}
}
