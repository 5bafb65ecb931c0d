/*
 * Response model for the weapon material list call, plus two request parameter classes; an unset
 * weapon id defaults to -1 and the level defaults to 1.
 */
using UnityEngine;
using System.Collections.Generic;

public class DeckGetCompoWeaponDataListModel : BaseModel
{
	public static string URL = "ajax/deck/getcompoweapondatalist";

	public Param result = new Param();

	public class Param
	{
		public List<DeckGetCompoWeaponDataModel.NextLevelParam> compoWeapons;
	}
}

public class DeckGetCompoWeaponDataSendParam
{
	// 素材化対象の装備品ID
	public int wId = -1;
	// 武器レベル
	public int level = 1;
}

public class DeckGetCompoWeaponDataListSendParam
{
	// 素材化対象の武器ID
	public int wId = -1;
}
