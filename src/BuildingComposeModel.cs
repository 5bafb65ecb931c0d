/*
 * Composing buildings: a base building takes placed and stored buildings of its kind as material
 * and levels up. The reply names the used materials, the building it became and the items after.
 */
using System;
using System.Collections.Generic;

public class BuildingComposeModel : BaseModel
{
	public static string path = "ajax/city/compose";

	public Param result = new Param();

	[Serializable]
	public class Param
	{
		public UserStatusModel.Param userStatus = new UserStatusModel.Param();
		public List<int> materialIds = new List<int>();
		public List<TownModel.MaterialInfo> subKeepBuildings = new List<TownModel.MaterialInfo>();
		public List<TownModel.BuiltBuildingInfo> addUserCityBuilding = new List<TownModel.BuiltBuildingInfo>();
		public List<ItemModel.Param> afterItems = new List<ItemModel.Param>();
	}

	public class RequestBuildingCompose
	{
		public int baseId;
		public int buildingId;
		public List<int> useKeepBuildingIds = new List<int>();
		public List<int> materialIds = new List<int>();
	}
}
