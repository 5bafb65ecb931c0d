/*
 * Describes one gacha as sent by the server: its price, pull count, banner and button images, link
 * target and the cards it advertises. Properties turn the raw ints into enums and build texture
 * paths and a news URL. Callers read those properties rather than the raw fields.
 */
using System.Collections.Generic;

public class GachaMaster
{
	public int id;			// ガチャID
	public int friendPoint;
	public int crystalNum;	// ジュエル価格
	public int weaponType;	// 装備ガチャ時は武器種
	public int level;		// 通常クレカガチャ時はユニットの最大レベル
	public int num;			// ガチャ回数
	public int linkType;
	public int chanceNum;
	public int chanceRarity;
	public int adPlacementType;

	public string name = string.Empty;			// ガチャ名
	public string description = string.Empty;
	public string bannerImg = string.Empty;		// ガチャバナー名
	public string linkUrl = string.Empty;
	public string buttonImg = string.Empty;

	public List<CardAd> cardAds = new List<CardAd>();

	/** url */
	public string PathBannerImg { get { return "TexturesDL/Gacha/Banner/" + this.bannerImg; } }

	/** url */
	public string PathButtonImg { get { return "TexturesDL/Gacha/Button/" + this.buttonImg; } }

	/** 連動先種類 */
	public LINK_TYPE LinkType { get { return (LINK_TYPE)this.linkType; } }

	/** リンク先URL */
	public string NewsLinkUrl { get { return ((string.IsNullOrEmpty(this.linkUrl)) ? GlobalDataManager.NotificationUrl_News : NetworkManager.APP_HOST + this.linkUrl); } }

	public enum LINK_TYPE
	{
		NONE		= 0,
		NEWS		= 1,
		EXE_GACHA	= 2,
		STORY		= 3,
	}

	/** 広告画像表示方法 */
	public enum AD_PLACEMENT_TYPE
	{
		Top				= 0,
		ImmediatelyAbove	= 1,
	}
	/// <summary>
	/// Only 0 maps to Top. Every other value, including values not defined in the enum, maps to
	/// ImmediatelyAbove.
	/// </summary>
	public AD_PLACEMENT_TYPE AdPlacementType { get { return ((adPlacementType == 0) ? GachaMaster.AD_PLACEMENT_TYPE.Top : GachaMaster.AD_PLACEMENT_TYPE.ImmediatelyAbove); } }

	public enum GACHA_INDEX
	{
		JUWEL_SINGLE	= 2,	// ジュエル1回引き
		TUTORIAL		= 100,	// チュートリアル1回引き
	}
	/// <summary>
	/// The cast accepts any id, so ids other than 2 and 100 give enum values with no name.
	/// </summary>
	public GACHA_INDEX Id { get { return (GACHA_INDEX)this.id; } }

	public class CardAd
	{
		public int cId;			/**< カードID */
		public int motionType;	/**< sprite */
		public int rar;			/**< レアリティ */
		public string preName;	/**< 職業系統名 */
		public string name;		/**< 名前 */
		public int maxHp;		/**< HP最大値 */
		public int maxSp;		/**< SP最大値 */
		public int maxAtk;		/**< 攻撃最大値 */
		public int maxDef;		/**< 防御最大値 */
		public int maxHit;		/**< 命中最大値 */
		public int maxAgi;		/**< 回避最大値 */
		public string as1Name;	/**< 必殺技名 */
		public string as2Name;	/**< 補助技名 */
		public string lsName;	/**< リーダースキル名 */


		/** 武器種別 */
		public Refer.WeaponType WeaponType()
		{
			// Takes the sixth digit from the right. For example, a cId of 1234567 gives 1234567 /
			// 100000 = 12, and 12 % 10 = 2.
			return (Refer.WeaponType)((this.cId / 100000) % 10);
		}
	}
}
