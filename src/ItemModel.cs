using System;

public class ItemModel : BaseModel
{

	[System.Serializable]
	public class Param
	{
		public int iId;
		public int rar;
		public int num;
		public string name = string.Empty;
		public string text = string.Empty;
        public int price;

		/// <summary>
		/// The NonSerialized fields below are skipped by Unity serialization, but clone still
		/// copies them.
		/// </summary>
		[System.NonSerialized]
		public int itemType;					///< アイテムのタイプ（上級アイテム交換所で使用）

		[System.NonSerialized]
		public int cId;							///< アイテムのカテゴリID（アイテム倉庫で使用）

		[System.NonSerialized]
		public string cName;					///< アイテムのカテゴリ名（アイテム倉庫で使用）

		[System.NonSerialized]
		public int cGroup;						///< カテゴリのグループ

		[System.NonSerialized]
		public int dEffect;						///< 表示エフェクト

		[System.NonSerialized]
		public int viewType;					///< ショップでの表示タイプ

        // アイテム倉庫で使用
		public string desc  {
			get{ return text; }
		}

		/// <summary>
		/// These getters cast the raw ints unchecked; unlisted values become unnamed enum values.
		/// </summary>
		public ItemType ItemType_ {
			get{return (ItemType)itemType;}
		}

		public CategoryGroup CategoryGroup_ {
			get{return (CategoryGroup)cGroup;}
		}

		public ItemDisplayEffect ItemDisplayEffect_ {
			get{return (ItemDisplayEffect)dEffect;}
		}

		/// <summary>
		/// ItemSellViewType has no 0 member, so an unset viewType maps to no named value.
		/// </summary>
		public ItemSellViewType ItemSellViewType_ {
			get{return (ItemSellViewType)viewType;}
		}

        /// <summary>
        /// Values jump from 2 to 91; keep the server's numbers when adding groups.
        /// </summary>
        public enum CategoryGroup {
            None = 0,           // 低品質素材
            Rune = 1,           // ルーンの結晶
            Consumption = 2,    // コインと宝箱
            Event = 91,         // イベント用
            Special = 92,       // 表示特殊素材
        }

		public enum ItemDisplayEffect {
			None = 0,
			Normal = 1,
			High = 2,
			Star = 3,
		}

		public enum ItemSellViewType {
			Texture = 1,
			Model3D = 2
		}

		public enum ItemType {
			None,			///< 上記以外
			Rune,			///< ルーン
			Exceed,			///< 上級素材
			Boost_1,		///< 経験値ブースト1
			Boost_2,		///< 経験値ブースト2
			Boost_3,		///< 経験値ブースト3
			EventRune		///< 虹ルーン
    	}

		/// <summary>
		/// クローン
		/// </summary>
		/// <param name="org">Org.</param>
		public void clone(Param org) {
			// clone copies every field one by one; a new field must be added here too, or copies
			// lose it.
			this.iId = org.iId;
			this.rar = org.rar;
    		this.num = org.num;
			this.name = org.name;
			this.text = org.text;
			this.price = org.price;
			this.itemType = org.itemType;
            this.cId = org.cId;
            this.cName = org.cName;
            this.cGroup = org.cGroup;
			this.dEffect = org.dEffect;
			this.viewType = org.viewType;
		}

		/// <summary>
		/// アイテムイメージ画像のパスを取得
		/// </summary>
		/// <returns>The image path.</returns>
		public string GetImagePath() {
            // The instance helpers forward to the static path builders using this item's iId.
            return ItemModel.GetImagePath(this.iId);
        }

		/// <summary>
		/// ローディングアイテム画像のパスを取得
		/// </summary>
		/// <returns>The image path.</returns>
		public string GetLargeImagePath() {
            return ItemModel.GetLargeImagePath(this.iId);
		}

		/// <summary>
		/// 3Dモデルのパスを取得
		/// </summary>
		/// <returns>The image path.</returns>
        public string GetModelPath() {
            return ItemModel.GetModelPath(this.iId);
		}

	}

	/// <summary>
	/// アイテムImage画像の取得
	/// </summary>
	/// <returns>The image path.</returns>
	/// <param name="iId">アイテムのID</param>
	public static string GetImagePath(int iId) {
		// D6 zero-pads to six digits: iId 42 gives item_000042.png; larger ids keep all their
		// digits.
		return string.Format("Item/Images/item_{0:D6}.png", iId);
	}

	/// <summary>
	/// アイテムImage大画像の取得
	/// </summary>
	/// <returns>The image path.</returns>
	/// <param name="iId">アイテムのID</param>
	public static string GetLargeImagePath(int iId) {
        return string.Format("Item/Images/item_{0:D6}_l.png", iId);
    }

	/// <summary>
	/// アイテムの3Dモデルを取得
	/// </summary>
	/// <returns>The image path.</returns>
	/// <param name="iId">アイテムのID</param>
	public static string GetModelPath(int iId) {
		return string.Format("Item/Prefabs/item_{0:D6}.prefab", iId);
	}

	/// <summary>
	/// パラメーター
	/// </summary>
	public Param result;
}
