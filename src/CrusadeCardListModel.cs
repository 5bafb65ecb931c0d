/*
 * The player's cards, deck and weapons in the crusade, and whether it can be played now.
 */
using System;
using System.Collections.Generic;

public class CrusadeCardListModel : BaseModel
{
	public static string URL = "ajax/crusade/cardlist";

	public Param result = new Param();

	[Serializable]
	public class Param
	{
		public List<CrusadeCardModel> crusadeCards = new List<CrusadeCardModel>();
		public List<CrusadeDeckModel> deck = new List<CrusadeDeckModel>();
		public List<CrusadeWeaponModel> crusadeWeapons = new List<CrusadeWeaponModel>();
		public int isOpenInGame;
	}
}
