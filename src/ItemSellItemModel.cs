/*
 * Response model for the ajax/item/sellitemcheckaddition path; its result starts with empty item
 * and achievement lists, so a freshly built result has no null lists.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemSellItemModel : BaseModel
{
	public class Param
	{
		/// アイテム売却でもらえるお金
		public int sellMoney;
		/// 全体配布演出用（売却後の所持金）
		public int money;
		/// 全体配布演出用（売却アイテム）
		public List<ItemModel.Param> items = new List<ItemModel.Param>();
		/// 全体配布演出用（達成した実績）
		public List<AchievementModel.Param> achievements = new List<AchievementModel.Param>();
	}

	public static string URL = "ajax/item/sellitemcheckaddition";

	public Param result = new Param();
}
