/*
 * Sends a user card id and a user accessory id to attach, and reads back the full deck list
 * result.
 */
using UnityEngine;
using System;
public class DeckUpdateAttachmentModel : BaseModel
{
	public static string URL = "ajax/deck/updateattachment";

	public Param result = new Param();

	[Serializable]
	public class Param: DeckAllListModel.Param
	{
		
	}
}

public class DeckUpdateAttachmentSendParam
{
	// ユーザーカードid
	public string ueid;
	// ユーザーアクセサリーid
	public string uaid;
}
