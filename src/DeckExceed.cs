/*
 * Request and response for the exceed call: the request names a user card and an exceed type, and
 * the response returns the card and the items.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DeckExceedModel : BaseModel
{
	public static string URL = "ajax/deck/exceed";

	public Param result = new Param();

	[Serializable]
	public class Param
	{
		public CardModel.Param card;
		public List<ItemModel.Param> items = new List<ItemModel.Param>();
	}
}

public class DeckExceedSendParam
{
	// 経験値を上げるカード
	public string ucId;
	// 0: 経験値 1: ビルド進化（エッセンスを使用した際に生えているツノ）２：友愛（エッセンスを使用した際にハートが出るやつ）
	public int exceedType;
}
