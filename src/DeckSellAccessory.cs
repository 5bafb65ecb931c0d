/*
 * Builds the accessory sell request as ten fixed slots and reads back the sale money, the current
 * money and the accessory list. SetMaterialUaIds fills the slots in list order, and any slot it
 * does not touch keeps "-1".
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DeckSellAccessoryModel : BaseModel
{
	public static string URL = "ajax/deck/sellaccessory";

	public Param result = new Param();

	[Serializable]
	public class Param
	{
		public int sellMoney;
		public int money;

		public List<AccessoryModel.Param> accessories = new List<AccessoryModel.Param>();
	}
}

public class DeckSellAccessorySendParam
{
	// 売却するオーナメントid
	public string uaid0 = (-1).ToString();
	// 売却するオーナメントid
	public string uaid1 = (-1).ToString();
	// 売却するオーナメントid
	public string uaid2 = (-1).ToString();
	// 売却するオーナメントid
	public string uaid3 = (-1).ToString();
	// 売却するオーナメントid
	public string uaid4 = (-1).ToString();
	// 売却するオーナメントid
	public string uaid5 = (-1).ToString();
	// 売却するオーナメントid
	public string uaid6 = (-1).ToString();
	// 売却するオーナメントid
	public string uaid7 = (-1).ToString();
	// 売却するオーナメントid
	public string uaid8 = (-1).ToString();
	// 売却するオーナメントid
	public string uaid9 = (-1).ToString();

    /// <summary>
    /// Copies the uaId of the first ten accessories into uaid0–uaid9 by position. Accessories past
    /// the tenth are ignored, and an empty list leaves every slot at "-1". Example: three
    /// accessories fill uaid0–uaid2.
    /// </summary>
    public void SetMaterialUaIds(List<AccessoryModel.Param> accessories)
    {
		var count = accessories.Count;
		if (count > 0) { uaid0 = accessories[0].uaId; };
		if (count > 1) { uaid1 = accessories[1].uaId; };
		if (count > 2) { uaid2 = accessories[2].uaId; };
		if (count > 3) { uaid3 = accessories[3].uaId; };
		if (count > 4) { uaid4 = accessories[4].uaId; };
		if (count > 5) { uaid5 = accessories[5].uaId; };
		if (count > 6) { uaid6 = accessories[6].uaId; };
		if (count > 7) { uaid7 = accessories[7].uaId; };
		if (count > 8) { uaid8 = accessories[8].uaId; };
		if (count > 9) { uaid9 = accessories[9].uaId; };
    }
}
