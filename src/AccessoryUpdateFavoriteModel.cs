/*
 * Reply to the accessory favourite update call at URL; its result lists the accessories as
 * AccessoryModel.Param entries.
 */
using System.Collections.Generic;

public class AccessoryUpdateFavoriteModel: BaseModel {

	/// <summary>
	/// A relative path, like the other models' URLs.
	/// </summary>
	public static string URL = "ajax/deck/updateaccessoryfavorite";

	public AccessoryUpdateFavoriteModel.Param result = new AccessoryUpdateFavoriteModel.Param();
	public AccessoryUpdateFavoriteModel() {}

	public class Param {

		public List<AccessoryModel.Param> accessories = new List<AccessoryModel.Param>();

		public Param() {}
	}
}
