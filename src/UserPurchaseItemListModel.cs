/*
 * The crystal shop's products: store product id, name, price as the store shows it, the crystals a
 * purchase gives and whether the player may buy it now.
 */
using System;
using System.Collections.Generic;

public class UserPurchaseItemListModel : BaseModel
{
	public static string URL = "ajax/user/purchaseitemlist";

	public Param result = new Param();

	[Serializable]
	public class Param
	{
		[Serializable]
		public class Info
		{
			public string productId = string.Empty;
			public string name = string.Empty;
			public string priceText = string.Empty;
			public string subText = string.Empty;
			public string iconImg = string.Empty;
			public double price;
			public string currencyCode = string.Empty;
			public int crystalNum;
			public int isPurchase;
		}

		public List<Info> shopList = new List<Info>();
	}
}
