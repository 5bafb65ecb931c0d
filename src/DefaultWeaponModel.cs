/*
 * Response for the default weapon call; it carries only a list of weapons.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DefaultWeaponModel : BaseModel
{
	public static string URL = "ajax/deck/defaultweapon";

	public Param result = new Param();

	[Serializable]
	public class Param
	{
		public List<WeaponModel.Param> weapons = new List<WeaponModel.Param>();
	}
}
