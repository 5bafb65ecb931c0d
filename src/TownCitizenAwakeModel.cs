/*
 * Posts a card's ucId to the city evolution path and decodes the resulting card, an item list and
 * walk card info.
 */
using System.Collections.Generic;

public class TownCitizenAwakeModel : BaseModel {
	public TownCitizenAwakeModel.Param result = new TownCitizenAwakeModel.Param();
	public class Param {
		public CardModel.Param card;

		/// <summary>
		/// Starts empty, so the list is non-null even when no items come back.
		/// </summary>
		public List<ItemModel.Param> items = new List<ItemModel.Param>();

		public TownModel.WalkCardInfo walkCard;
	}

	public class RequestAwake {
		public static string path = "ajax/city/evolution";

		public string ucId;
	}
}
