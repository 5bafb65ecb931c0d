/*
 * Building or levelling up at once with crystals: the placed building as it now stands and the
 * crystals left.
 */
using System;

public class BuiltBUildingCrystalModel : BaseModel
{
	public Param result = new Param();

	[Serializable]
	public class Param
	{
		public TownModel.BuiltBuildingInfo userCityBuilding = new TownModel.BuiltBuildingInfo();
		public int crystal;
	}

	public class RequestBuildComplete
	{
		public static string path = "ajax/city/buildcrystal";
		public int bId;
		public int posX;
		public int posZ;
		public int nowCrystal;
	}

	public class RequestLevelupComplete
	{
		public static string path = "ajax/city/levelupcrystal";
		public int ubId;
		public int nowCrystal;
	}
}
