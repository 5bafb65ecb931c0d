/*
 * Sends a user card id and a user weapon id to equip, and reads back the full deck list result.
 */
using UnityEngine;
using System;
public class DeckUpdateEquipmentModel : BaseModel
{
	public static string URL = "ajax/deck/updateequipment";

	public Param result = new Param();

	[Serializable]
	public class Param : DeckAllListModel.Param
	{
		public UserStatusModel.Param userStatus = new UserStatusModel.Param();
	}
}

public class DeckUpdateEquipmentSendParam
{
	// ユーザーカードid
	public string ueid;
	// ユーザーウェポンid
	public string uwid;
}
