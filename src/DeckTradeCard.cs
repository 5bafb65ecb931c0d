/*
 * Request and response for the card trade call. The request names the target card id, up to ten
 * material cards and up to ten material items, each in a fixed slot that defaults to "-1";
 * SetupMaterialIds fills these slots from lists. The response returns decks, cards, weapons, items
 * and the card received.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DeckTradeCardModel : BaseModel
{
	public static string URL = "ajax/deck/execardtrade";

	public Param result = new Param();

	[Serializable]
	public class Param
	{
		public List<DeckModel.Param> decks = new List<DeckModel.Param>();

		public List<CardModel.Param> cards = new List<CardModel.Param>();
		public List<WeaponModel.Param> weapons = new List<WeaponModel.Param>();
		public List<ItemModel.Param> items = new List<ItemModel.Param>();
		public CardModel.Param tradeCard = new CardModel.Param();
	}
}

public class DeckTradeCardSendParam
{
	// 交換後のカードid
	public string cId = (-1).ToString();
	// カード交換に使用するカードのカードid
	public string ucid0 = (-1).ToString();
	// カード交換に使用するカードのカードid
	public string ucid1 = (-1).ToString();
	// カード交換に使用するカードのカードid
	public string ucid2 = (-1).ToString();
	// カード交換に使用するカードのカードid
	public string ucid3 = (-1).ToString();
	// カード交換に使用するカードのカードid
	public string ucid4 = (-1).ToString();
	// カード交換に使用するカードのカードid
	public string ucid5 = (-1).ToString();
	// カード交換に使用するカードのカードid
	public string ucid6 = (-1).ToString();
	// カード交換に使用するカードのカードid
	public string ucid7 = (-1).ToString();
	// カード交換に使用するカードのカードid
	public string ucid8 = (-1).ToString();
	// カード交換に使用するカードのカードid
	public string ucid9 = (-1).ToString();
	// カード交換に使用するアイテムのユーザーアイテムid
	public string iid0 = (-1).ToString();
	// カード交換に使用するアイテムのユーザーアイテムid
	public string iid1 = (-1).ToString();
	// カード交換に使用するアイテムのユーザーアイテムid
	public string iid2 = (-1).ToString();
	// カード交換に使用するアイテムのユーザーアイテムid
	public string iid3 = (-1).ToString();
	// カード交換に使用するアイテムのユーザーアイテムid
	public string iid4 = (-1).ToString();
	// カード交換に使用するアイテムのユーザーアイテムid
	public string iid5 = (-1).ToString();
	// カード交換に使用するアイテムのユーザーアイテムid
	public string iid6 = (-1).ToString();
	// カード交換に使用するアイテムのユーザーアイテムid
	public string iid7 = (-1).ToString();
	// カード交換に使用するアイテムのユーザーアイテムid
	public string iid8 = (-1).ToString();
	// カード交換に使用するアイテムのユーザーアイテムid
	public string iid9 = (-1).ToString();

	/// <summary>
	/// Fills the card slots from units[i].Card.ucId and the item slots from items[i].iId, turning
	/// each value into text with ToString. The two lists are handled independently, so any mix of
	/// counts works, and only the first ten of each are sent. cId is not set here.
	/// </summary>
	public void SetupMaterialIds(List<UnitModel.Param> units, List<ItemModel.Param> items)
	{
		// An empty unit list leaves every ucid slot at "-1".
		if (units.Count > 0)
		{
			var count = units.Count;
			// Example: two units fill ucid0 and ucid1, and ucid2–ucid9 stay "-1".
			if (count > 0) { ucid0 = units[0].Card.ucId.ToString(); };
			if (count > 1) { ucid1 = units[1].Card.ucId.ToString(); };
			if (count > 2) { ucid2 = units[2].Card.ucId.ToString(); };
			if (count > 3) { ucid3 = units[3].Card.ucId.ToString(); };
			if (count > 4) { ucid4 = units[4].Card.ucId.ToString(); };
			if (count > 5) { ucid5 = units[5].Card.ucId.ToString(); };
			if (count > 6) { ucid6 = units[6].Card.ucId.ToString(); };
			if (count > 7) { ucid7 = units[7].Card.ucId.ToString(); };
			if (count > 8) { ucid8 = units[8].Card.ucId.ToString(); };
			if (count > 9) { ucid9 = units[9].Card.ucId.ToString(); };
		}
		// Item slots are filled apart from card slots, so a trade that uses only items sends every
		// ucid slot as "-1".
		if (items.Count > 0)
		{
			var count = items.Count;
			// Example: one item fills iid0, and iid1–iid9 keep their earlier values.
			if (count > 0) { iid0 = items[0].iId.ToString(); };
			if (count > 1) { iid1 = items[1].iId.ToString(); };
			if (count > 2) { iid2 = items[2].iId.ToString(); };
			if (count > 3) { iid3 = items[3].iId.ToString(); };
			if (count > 4) { iid4 = items[4].iId.ToString(); };
			if (count > 5) { iid5 = items[5].iId.ToString(); };
			if (count > 6) { iid6 = items[6].iId.ToString(); };
			if (count > 7) { iid7 = items[7].iId.ToString(); };
			if (count > 8) { iid8 = items[8].iId.ToString(); };
			if (count > 9) { iid9 = items[9].iId.ToString(); };
		}
	}
}
