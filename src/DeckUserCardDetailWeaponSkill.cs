/*
 * Response for card detail with weapon skills. It reuses the card detail shape and adds four
 * numbered ws groups, each with id, sp, range, cancel, recast, hit flag and description. The
 * request extends the card detail request with a weapon id and an accessory id.
 */
using UnityEngine;
using System;

public class DeckUserCardDetailWeaponSkillModel : BaseModel
{
	public static string URL = "ajax/deck/usercarddetailweaponskill";

	public Param result = new Param();

	[Serializable]
	public class Param
	{
		public DeckUserCardDetailModel.CardDetail cardDetail = new DeckUserCardDetailModel.CardDetail();

		public WeaponDetail weaponDetail = new WeaponDetail();
	}

	[Serializable]
	public class WeaponDetail
	{
		/// <summary>
		/// Unlike asId in the card detail, these ids default to 0, not -1.
		/// </summary>
		public int wsId1;
		public int wsSp1;
		public float wsRange1;
		public int wsCancel1;
		public int wsRecast1;
		public int wsHitFlg1;
		public string wsDesc1 = string.Empty;

		public int wsId2;
		public int wsSp2;
		public float wsRange2;
		public int wsCancel2;
		public int wsRecast2;
		public int wsHitFlg2;
		public string wsDesc2 = string.Empty;

		public int wsId3;
		public int wsSp3;
		public float wsRange3;
		public int wsCancel3;
		public int wsRecast3;
		public int wsHitFlg3;
		public string wsDesc3 = string.Empty;

		public int wsId4;
		public int wsSp4;
		public float wsRange4;
		public int wsCancel4;
		public int wsRecast4;
		public int wsHitFlg4;
		public string wsDesc4 = string.Empty;
	}
}

public class DeckUserCardDetailWeaponSkillSendParam : DeckUserCardDetailSendParam
{
	// 武器id
	public int wId;
	// アクセサリーid
	public int aId;
}
