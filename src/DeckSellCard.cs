/*
 * Request and response for selling cards. The response extends the deck list result with the sale
 * amount and money, and the request holds up to ten user card ids in fixed slots that default to
 * "-1".
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DeckSellCardModel : BaseModel
{
	public static string URL = "ajax/deck/sellcard";

	public Param result = new Param();

	[Serializable]
	public class Param : DeckAllListModel.Param
	{
		public int sell;
		public int money;
	}
}

public class DeckSellCardSendParam
{
	// 売却するカードのカードid
	public string ucid0 = (-1).ToString();
	// 売却するカードのカードid
	public string ucid1 = (-1).ToString();
	// 売却するカードのカードid
	public string ucid2 = (-1).ToString();
	// 売却するカードのカードid
	public string ucid3 = (-1).ToString();
	// 売却するカードのカードid
	public string ucid4 = (-1).ToString();
	// 売却するカードのカードid
	public string ucid5 = (-1).ToString();
	// 売却するカードのカードid
	public string ucid6 = (-1).ToString();
	// 売却するカードのカードid
	public string ucid7 = (-1).ToString();
	// 売却するカードのカードid
	public string ucid8 = (-1).ToString();
	// 売却するカードのカードid
	public string ucid9 = (-1).ToString();

	/// <summary>
	/// Fills ucid0–ucid9 from the units in list order. Slots past the list length keep their
	/// previous value, and an eleventh unit is never sent.
	/// </summary>
	public void SetUcIds(List<UnitModel.Param> units)
	{
		var count = units.Count;
		if (count > 0) { ucid0 = units[0].ucId; };
		if (count > 1) { ucid1 = units[1].ucId; };
		if (count > 2) { ucid2 = units[2].ucId; };
		if (count > 3) { ucid3 = units[3].ucId; };
		if (count > 4) { ucid4 = units[4].ucId; };
		if (count > 5) { ucid5 = units[5].ucId; };
		if (count > 6) { ucid6 = units[6].ucId; };
		if (count > 7) { ucid7 = units[7].ucId; };
		if (count > 8) { ucid8 = units[8].ucId; };
		if (count > 9) { ucid9 = units[9].ucId; };
	}
}
