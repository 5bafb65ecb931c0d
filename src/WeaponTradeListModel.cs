/*
 * Wraps a weapon trade list response holding a material count and a list of weapons, with a static
 * path for the request.
 */
using System;
using System.Collections.Generic;

public class WeaponTradeListModel : BaseModel
{
	[Serializable]
	public class Param
	{
		public int materialCnt;
		public List<WeaponModel.Param> tradeList = new List<WeaponModel.Param>();
		public Param()
		{
		}
	}
	public WeaponTradeListModel.Param result = new WeaponTradeListModel.Param();
	public static string URL = "ajax/deck/weapontradelist";
}
