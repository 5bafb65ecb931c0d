/*
 * Response of the trade list call at URL: time text, trade events and the player's own counts of
 * required items, each typed through IconType.
 */
using System.Collections.Generic;

//交換所 交換会カテゴリ別リスト取得
public class TradeShopListModel : BaseModel
{
	public Param result = new Param();
	public static string URL = "ajax/city/shoptradelist";

	public class Param
	{
		//交換会残り時間情報
		public string timeInfo;	//新規実装
		//交換会情報
		public List<TradeShopListItemModel.Param> tradeShopItem = new List<TradeShopListItemModel.Param>();
		//自分の所持数 新規追加
		public List<TradeItemInfo> requirementMyItem = new List<TradeItemInfo>();
	}

	public class TradeItemInfo {
		public int id;
		public int type;
		public int num;

		/// <summary>
		/// Gives id only when the entry is an Item (type 8) and -1 otherwise, so type 8 with id 305
		/// gives 305 and type 2 gives -1.
		/// </summary>
		public int iId {
			get {
				switch (iconType) {
				case IconType.Item:
					return id;
				default:
					break;
				}
				return -1;
			}
		}

		/// <summary>
		/// Casts type straight to IconType with no range check, so values outside 1 to 10 pass
		/// through unchanged.
		/// </summary>
		public IconType iconType {
			get {
				return (IconType)type;
			}
			set {
				this.type = (int)value;
			}
		}

		public enum IconType
		{
			Card = 1,	//CardのID
			Gold,       // ゴールド
			Eather,     // エーテル
			Mate,       // 仲間ポイント
			Crystal,    // クリスタル
			Weapon,     // 武器
			Building,   // 建物
			Item,       // アイテム
			Soul,       // 魂
			Accessory,  // アクセサリー
		}
	}
}
