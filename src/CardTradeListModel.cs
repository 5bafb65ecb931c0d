/*
 * The card trade master: the cards that can be had, how many material cards a trade takes and the
 * items that count as material.
 */
using System;
using System.Collections.Generic;

public class CardTradeListModel : BaseModel
{
	public static string URL = "ajax/deck/cardtradelist";

	public Param result = new Param();

	[Serializable]
	public class Param
	{
		public List<CardModel.Param> tradeList = new List<CardModel.Param>();
		public int materialCnt;
		public List<int> materialItemIds = new List<int>();
		public string description = string.Empty;
	}
}
