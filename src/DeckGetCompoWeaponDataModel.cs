/*
 * What a weapon becomes at its next levels: the stats and cost per level, for the enhance screen's
 * preview.
 */
using System;
using System.Collections.Generic;

public class DeckGetCompoWeaponDataModel : BaseModel
{
	public static string URL = "ajax/deck/getcompoweapondata";

	[Serializable]
	public class NextLevelParam
	{
		public int level;
		public int cMoney;
		public int atk;
		public int def;
		public int hit;
		public int agi;
	}

	[Serializable]
	public class Param
	{
		public List<NextLevelParam> compoWeapons = new List<NextLevelParam>();
	}

	public Param result = new Param();
}
