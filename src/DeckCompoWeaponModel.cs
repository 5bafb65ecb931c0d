/*
 * Enhancing a weapon: the weapon as it now stands, the money left and the player's status (its tutorial step).
 */
using System;

public class DeckCompoWeaponModel : BaseModel
{
	public static string URL = "ajax/deck/compoweapon";

	public Param result = new Param();

	[Serializable]
	public class Param
	{
		public WeaponModel.Param weapon = new WeaponModel.Param();
		public int money;
		public UserStatusModel.Param userStatus = new UserStatusModel.Param();
	}
}
