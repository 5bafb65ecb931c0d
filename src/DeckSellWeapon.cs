/*
 * Request and response for selling weapons: up to ten user weapon ids go out in fixed slots, and
 * the sale money, current money and weapon list come back.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DeckSellWeaponModel : BaseModel
{
	public static string URL = "ajax/deck/sellweapon";

	public Param result = new Param();

	[Serializable]
	public class Param
	{
		public int sellMoney;
		public int money;

		public List<WeaponModel.Param> weapons = new List<WeaponModel.Param>();
	}
}

public class DeckSellWeaponSendParam
{
	// 売却する武器のユーザーウェポンid
	public string uwid0 = (-1).ToString();
	// 売却する武器のユーザーウェポンid
	public string uwid1 = (-1).ToString();
	// 売却する武器のユーザーウェポンid
	public string uwid2 = (-1).ToString();
	// 売却する武器のユーザーウェポンid
	public string uwid3 = (-1).ToString();
	// 売却する武器のユーザーウェポンid
	public string uwid4 = (-1).ToString();
	// 売却する武器のユーザーウェポンid
	public string uwid5 = (-1).ToString();
	// 売却する武器のユーザーウェポンid
	public string uwid6 = (-1).ToString();
	// 売却する武器のユーザーウェポンid
	public string uwid7 = (-1).ToString();
	// 売却する武器のユーザーウェポンid
	public string uwid8 = (-1).ToString();
	// 売却する武器のユーザーウェポンid
	public string uwid9 = (-1).ToString();

	/// <summary>
	/// Copies the uwId of weapons[0..9] into the matching slot. A shorter list leaves the later
	/// slots at "-1", and extra weapons are dropped. Example: a list of twelve fills all ten slots
	/// and leaves out the last two.
	/// </summary>
	public void SetMaterialUwIds(List<WeaponModel.Param> weapons)
	{
		var count = weapons.Count;
		if (count > 0) { uwid0 = weapons[0].uwId; };
		if (count > 1) { uwid1 = weapons[1].uwId; };
		if (count > 2) { uwid2 = weapons[2].uwId; };
		if (count > 3) { uwid3 = weapons[3].uwId; };
		if (count > 4) { uwid4 = weapons[4].uwId; };
		if (count > 5) { uwid5 = weapons[5].uwId; };
		if (count > 6) { uwid6 = weapons[6].uwId; };
		if (count > 7) { uwid7 = weapons[7].uwId; };
		if (count > 8) { uwid8 = weapons[8].uwId; };
		if (count > 9) { uwid9 = weapons[9].uwId; };
	}
}
