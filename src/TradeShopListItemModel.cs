/*
 * Describes one trade event from the trade list, with its required items and its start and end
 * times, and builds its image path.
 */
using System.Collections.Generic;

public class TradeShopListItemModel : BaseModel
{
	public Param result = new Param();
	public class Param
	{
		//交換会ID
		public int id;
		//リスト画像URL
		public string itemImage = string.Empty;

		//リスト表示テキスト
		public string itemTitle = string.Empty;
		public string itemDescription = string.Empty;
		//交換に必要なアイテム
		public List<TradeShopListModel.TradeItemInfo> requirement = new List<TradeShopListModel.TradeItemInfo>();
		//交換期間
		public WcatDateTime tradeStartTime = new WcatDateTime();
		public WcatDateTime tradeEndTime = new WcatDateTime();

		public class WcatDateTime
		{
			public string date;
			public int timezone_type;
			public string timezone;
		}
	}

	/// <summary>
	/// Puts itemImage into a fixed folder pattern, so "abc" gives "TexturesDL/TradeShop/abc.png"; a
	/// null name leaves the slot empty.
	/// </summary>
	public static string GetImagePath(string itemImage) {
		return string.Format("TexturesDL/TradeShop/{0}.png", itemImage);
	}
}
