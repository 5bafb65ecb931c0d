/*
 * Holds the reply to a gacha pull. Requests go to URL for normal pulls, MAP_URL for map pulls, or
 * TUTORIAL_REPULL_URL for tutorial re-pulls. The result carries the new crystal count, the units,
 * cards and weapons gained, present items and order entries, the remaining re-pull count, and the
 * updated decks and user status.
 */
using System.Collections.Generic;
using System;

public class GachaExeModel : BaseModel
{
	public GachaExeModel.Param result = new GachaExeModel.Param();
	public static string URL = "ajax/gacha/exe";
	public static string MAP_URL = "ajax/gacha/mapexe";
	public static string TUTORIAL_REPULL_URL = "ajax/gacha/tutorialgacharepullexe";// リオラ討伐チュートリアル：再引き用ガチャ引く
	/// <summary>
	/// This value marks an unlimited count. Because it is negative, it cannot clash with a real
	/// remaining number of pulls.
	/// </summary>
	public static int TUTORIAL_REPULL_INFINITE = -10000;// 引ける回数無制限を表す番号


	[Serializable]
	public class Param
	{
		public int crystal;
		public int presentNum;	// プレゼント
		public int repullNum;	// 再度引く残り回数

		public List<UnitModel.Param> units = new List<UnitModel.Param>();
		public List<CardModel.Param> userCards = new List<CardModel.Param>();
		public List<WeaponModel.Param> userWeapons = new List<WeaponModel.Param>();
		public List<PresentItem> presentItems = new List<PresentItem>();
		public List<OrderItem> order = new List<OrderItem>();
		public List<DeckModel.Param> decks = new List<DeckModel.Param>();
		public UserStatusModel.Param userStatus = new UserStatusModel.Param();
	}

	public class PresentItem
	{
		public int iId;			// アイテムID
		public string name;		// 名前
		public int rar;			// レアリティ
		public int price;		// 買取価格
		public string text;		// 説明
	}

	public class OrderItem
	{
		public int cId;			// カードID
		public int iId;			// アイテムID
		public int specialPointNum;	// アイテムの個数
		public CardModel.Param card;
	}
}
