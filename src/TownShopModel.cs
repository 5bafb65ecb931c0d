/*
 * Receives the list of building ids returned by the city shop list call.
 */
using System.Collections.Generic;

public class TownShopModel : BaseModel
{
	public Param result = new Param();
	public static string path = "ajax/city/shoplist";

	public class Param
	{
		public List<int> bIds = new List<int>();
	}
}
