/*
 * The player's whole stock: cards, weapons, accessories, items and decks. Log-in replies and the
 * deck calls that change the stock extend its Param.
 */
using System;
using System.Collections.Generic;

public class DeckAllListModel : BaseModel
{
	public static string URL = "ajax/deck/alllist";

	public Param result = new Param();

	[Serializable]
	public class Param
	{
		public List<CardModel.Param> cards = new List<CardModel.Param>();
		public List<WeaponModel.Param> weapons = new List<WeaponModel.Param>();
		public List<AccessoryModel.Param> accessories = new List<AccessoryModel.Param>();
		public List<ItemModel.Param> items = new List<ItemModel.Param>();
		public List<DeckModel.Param> decks = new List<DeckModel.Param>();
	}
}
