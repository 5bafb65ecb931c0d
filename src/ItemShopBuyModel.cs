using System.Collections.Generic;

public class ItemShopBuyModel : BaseModel
{
	/// <summary>
	/// items has no initializer, unlike most lists here, so it stays null unless the reply sets it.
	/// </summary>
	public class Param
	{
		/// <summary>
		/// （購入後の）水晶の数
		/// </summary>
		public int crystal;		/// クリスタル
		/// <summary>
		/// 購入したアイテムリスト
		/// </summary>
		public List<ItemModel.Param> items;		/// 獲得アイテムリスト
	}


	public class RequestItemBuy
	{
		public static string URL = "ajax/item/buyitembycrystal";

		public int sId;
		/// <summary>
		/// 購入数
		/// </summary>
		public int num;
		/// <summary>
		/// （現在の）水晶の数
		/// </summary>
		public int nowCrystal;
	}

	/// <summary>
	/// パラメーター
	/// </summary>
	public Param result = new Param();
}
