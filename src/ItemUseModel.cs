/*
 * Pairs the ajax/item/useboost request, which names one item ID, with a result of user status and
 * items that stays null until assigned.
 */
using System;
using System.Collections.Generic;

public class ItemUseModel : BaseModel
{
	[System.Serializable]
	public class Param {
		public UserStatusModel.Param userStatus;
		public List<ItemModel.Param> items;
	}

	public class RequestUse {
		public static string URL = "ajax/item/useboost";
		public int iId;
	}

	/// <summary>
	/// パラメーター
	/// </summary>
	public Param result;
}
