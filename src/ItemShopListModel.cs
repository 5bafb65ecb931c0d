using System.Collections.Generic;
using UnityEngine;

public class ItemShopListModel : BaseModel {

	public class Param {
		/// <summary>
		/// アイテム倉庫ID
		/// </summary>
		public int sId;			/// アイテム倉庫ID
		/// <summary>
		/// アイテムID
		/// </summary>
		public int iId;			/// アイテムID
		/// <summary>
		/// 価格(水晶)
		/// </summary>
		public int crystal;		/// 価格(水晶)
		/// <summary>
		/// アイテム名
		/// </summary>
		public string iName;
		/// <summary>
		/// アイテム説明文
		/// </summary>
		public string itext;
	}

	public static string URL = "ajax/item/itemshoplist";

	/// <summary>
	/// The reply's result is a bare list of shop entries, not a wrapper object; it starts empty.
	/// </summary>
	public List<Param> result = new List<Param>();

}
