/*
 * Request and response for a user card's detail. The request names the card by npc and user card
 * id. The response carries text, cvName, an ls group with four numbers, and two numbered as
 * groups.
 */
using UnityEngine;
using System;

public class DeckUserCardDetailModel : BaseModel
{
	public static string URL = "ajax/deck/usercarddetail";

	public Param result = new Param();

	[Serializable]
	public class Param
	{
		public CardDetail cardDetail = new CardDetail();
	}

	[Serializable]
	public class CardDetail
	{
		public int cId;

		public string text = string.Empty;

		public string cvName = string.Empty;

		public int lsId;
		public int lsNum1;
		public int lsNum2;
		public int lsNum3;
		public int lsNum4;
		public string lsName = string.Empty;
		public string lsDesc = string.Empty;

		/// <summary>
		/// Defaults to -1, unlike the other numeric fields, which default to 0.
		/// </summary>
		public int asId1 = -1;
		public int asSp1;
		public float asRange1;
		public int asCancel1;
		public int asRecast1;
		public int asHitFlg1;
		public string asDesc1 = string.Empty;

		public int asId2 = -1;
		public int asSp2;
		public float asRange2;
		public int asCancel2;
		public int asRecast2;
		public int asHitFlg2;
		public string asDesc2 = string.Empty;
	}
}

public class DeckUserCardDetailSendParam
{
	// カードnpc
	public int npc;
	// ユーザーカードid
	public string ucId = (0).ToString();
}
