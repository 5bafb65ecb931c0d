/*
 * Request and response for the weapon evolve call: the request carries the source weapon's user id
 * as text, and the response returns money, the evolved weapon, and updated item, achievement and
 * weapon lists.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DeckEvolveWeaponModel : BaseModel
{
	public static string URL = "ajax/deck/evolveweapon";

	public Param result = new Param();

	[Serializable]
	public class Param
	{
		public int money;

		public WeaponModel.Param weapon = new WeaponModel.Param();
		public List<ItemModel.Param> items = new List<ItemModel.Param>();
		public List<AchievementModel.Param> achievements = new List<AchievementModel.Param>();
		public List<WeaponModel.Param> weapons = new List<WeaponModel.Param>();
	}
}

public class DeckEvolveWeaponSendParam
{
	// 進化元武器ユーザーID
	public string uwId = (-1).ToString();
}
