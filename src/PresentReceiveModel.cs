/*
 * Receiving presents: how many were taken, what they added to the stock and the player's status
 * after.
 */
using System;
using System.Collections.Generic;

public class PresentReceiveModel : BaseModel
{
	public static string URL = "ajax/present/receive";

	public Param result = new Param();

	[Serializable]
	public class Param
	{
		public int receivePresentNum;
		public UserStatusModel.Param userStatus = new UserStatusModel.Param();
		public List<CardModel.Param> userCards = new List<CardModel.Param>();
		public List<WeaponModel.Param> userWeapons = new List<WeaponModel.Param>();
		public List<AccessoryModel.Param> userAccessories = new List<AccessoryModel.Param>();
		public List<UnitModel.Param> units = new List<UnitModel.Param>();
	}
}
