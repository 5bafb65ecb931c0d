/*
 * Holds the reply to a weapon gacha pull. Requests go to URL for normal pulls or MAP_URL for map
 * pulls. The result carries the new crystal count, present numbers, the weapons gained, and the
 * updated decks and user status.
 */
using System.Collections.Generic;
using System;

public class GachaWeaponExeModel : BaseModel
{
	public GachaWeaponExeModel.Param result = new GachaWeaponExeModel.Param();
	public static string URL = "ajax/gacha/weaponexe";
	public static string MAP_URL = "ajax/gacha/mapweaponexe";


	[Serializable]
	public class Param
	{
		public int crystal;
		public int presentNum;
		public int presentCnt;
		public List<WeaponModel.Param> weapons = new List<WeaponModel.Param>();
		public List<DeckModel.Param> decks = new List<DeckModel.Param>();
		public UserStatusModel.Param userStatus = new UserStatusModel.Param();
	}
}
