/*
 * Pairs a request path with a result whose nested Param holds a weapon list, initialized empty so
 * it starts non-null.
 */
using System.Collections.Generic;

public class WeaponUpdateFavoriteModel: BaseModel {

	public static string URL = "ajax/deck/updateweaponfavorite"; 

	public WeaponUpdateFavoriteModel.Param result = new WeaponUpdateFavoriteModel.Param(); 
	public WeaponUpdateFavoriteModel() {}

	public class Param {
		
		public List<WeaponModel.Param> weapons = new List<WeaponModel.Param>(); 

		public Param() {}
	}
}
