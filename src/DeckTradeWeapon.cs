/*
 * Request and response for trading weapons for a target weapon. wId names the weapon wanted and
 * uwid0–uwid9 hold the material user weapon ids; the response returns the received weapon and the
 * updated weapon list.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DeckTradeWeaponModel : BaseModel
{
	public static string URL = "ajax/deck/exeweapontrade";

	public Param result = new Param();

	[Serializable]
	public class Param
	{
		public WeaponModel.Param tradeWeapon;

		public List<WeaponModel.Param> weapons = new List<WeaponModel.Param>();
	}
}

public class DeckTradeWeaponSendParam
{
	// 交換後の武器ID
	public string wId = (-1).ToString();
	// 交換に使用する武器のユーザーウェポンid
	public string uwid0 = (-1).ToString();
	// 交換に使用する武器のユーザーウェポンid
	public string uwid1 = (-1).ToString();
	// 交換に使用する武器のユーザーウェポンid
	public string uwid2 = (-1).ToString();
	// 交換に使用する武器のユーザーウェポンid
	public string uwid3 = (-1).ToString();
	// 交換に使用する武器のユーザーウェポンid
	public string uwid4 = (-1).ToString();
	// 交換に使用する武器のユーザーウェポンid
	public string uwid5 = (-1).ToString();
	// 交換に使用する武器のユーザーウェポンid
	public string uwid6 = (-1).ToString();
	// 交換に使用する武器のユーザーウェポンid
	public string uwid7 = (-1).ToString();
	// 交換に使用する武器のユーザーウェポンid
	public string uwid8 = (-1).ToString();
	// 交換に使用する武器のユーザーウェポンid
	public string uwid9 = (-1).ToString();

	/// <summary>
	/// Assigns weapons[i].uwId to slot i for every i below both ten and the list length. wId is
	/// never set here, so it must be assigned separately or it goes out as "-1".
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
