/*
 * Holds the player's full state: user info and status, guild bonuses, owned cards, weapons,
 * accessories and items, decks, town, the current explore and crusade lists. RefreshDecks links
 * each deck unit to matching owned records by ID, and GetHeroUnit reads unit.Card, which
 * RefreshDecks fills in.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class PlayerModel : BaseModel
{

	[System.Serializable]
	public class Param
	{
		/// <summary>
		/// The IsEnable properties only forward flags from status, so they reflect whatever status
		/// object is currently assigned.
		/// </summary>
		public bool IsEnableWeaponSkill {
			get{ return status.isWeaponSkillOpen; }
		}

		public bool IsEnableWeaponTrade {
			get{ return status.isWeaponTradeOpen; }
		}

		public bool IsEnableCardTrade {
			get{ return status.isCardTradeOpen; }
		}

		//アクセサリー
		public bool IsEnableAccessory {
			get{ return status.isAccessoryOpen; }
		}

		public void RefreshDecks()
		{
			// For every unit, takes the first owned card, weapon and accessory whose ID matches;
			// with no match the reference becomes null, so an item gone from stock also clears the
			// unit's link.
			foreach(DeckModel.Param deck in decks)
			{
				foreach( UnitModel.Param unit in deck.units )
				{
					// 自分の所持カードから一致するものを検索
					var cards = stockCards.Where( c=>c.ucId == unit.ucId );
					unit.Card = cards.FirstOrDefault();
					// 自分の所持武器から一致するものを検索
					var weapons = stockWeapons.Where( w=>w.uwId == unit.UwId );
					unit.Weapon = weapons.FirstOrDefault();
					// 自分の所持アクセサリーから一致するものを検索
					var accessories = stockAccessories.Where( a=>a.uaId == unit.uaId );
					unit.Accessory = accessories.FirstOrDefault();
					unit.TownParam = unit.TownParam;
				}
			}
		}

		/// <summary>
		/// 現在開いているデッキを取得
		/// </summary>
		/// <returns></returns>
		public DeckModel.Param CurrentDeck
		{
			// During an explore quest, returns the global explore deck without looking at decks;
			// otherwise indexes decks by deckNo from the global player's status, not this Param's
			// own status, so deckNo must be below decks.Count.
			get {
				// エクスプロールクエストの時だけ、すでに読み込んでいるexploreParamのデッキ情報を返す
				if (Singleton<GlobalDataManager>.I.isExploreQuest) {
					return Singleton<GlobalDataManager>.I.m_ExploreDeckForQuest;
				}

				if (decks == null || decks.Count <= 0) {
					return null;
				}
				int deckNo = Singleton<GlobalDataManager>.I.m_Player.status.deckNo;
				return decks[ deckNo ];
			}
		}

		/// <summary>
		/// ヒーローを取得する
		/// </summary>
		/// <returns>ヒーローユニット</returns>
		public UnitModel.Param GetHeroUnit()
		{
			// Returns the first unit, in deck order, whose card has heroFlag 1; each unit's Card
			// must already be set before this is called.
			foreach(DeckModel.Param d in decks)
			{
				UnitModel.Param hero = d.units.Find (o => 1 == o.Card.heroFlag);
				if( hero != null ) return hero;
			}

			return null;
		}


		/// <summary>
		/// プレイヤーステータス
		/// </summary>
		public UserInfoModel.Param info = new UserInfoModel.Param();

		/// <summary>
		/// プレイヤーステータス
		/// </summary>
		public UserStatusModel.Param status = new UserStatusModel.Param();

		public UserStatusModel.BadgeParam badgeStatus = new UserStatusModel.BadgeParam();

		public UserStatusModel.AddParameter addParameter 	= new UserStatusModel.AddParameter();

		///<summary>稼働ギルドボーナス</summary>
		public UserStatusModel.GuildAddParam guildAddParam 	= new UserStatusModel.GuildAddParam();

		///<summary>稼働ギルドボーナス(クエスト専用)</summary>
		public UserStatusModel.GuildAddQuestBonus guildAddQuestBonus 	= new UserStatusModel.GuildAddQuestBonus();

		/// <summary>
		/// 所持カードリスト
		/// </summary>
		public List<CardModel.Param> stockCards = new List<CardModel.Param>();

		/// <summary>
		/// 所持武器リスト
		/// </summary>
		public List<WeaponModel.Param> stockWeapons = new List<WeaponModel.Param>();

		/// <summary>
		/// 所持アクセサリーリスト
		/// </summary>
		public List<AccessoryModel.Param> stockAccessories = new List<AccessoryModel.Param>();

		/// <summary>
		/// 所持アイテムリスト
		/// </summary>
		public List<ItemModel.Param> stockItems = new List<ItemModel.Param>();

		/// <summary>
		/// デッキリスト
		/// </summary>
		public List<DeckModel.Param> decks = new List<DeckModel.Param>();

		public TownModel.Param town = new TownModel.Param();

		/// <summary>
		/// 出撃中のデッキデータ
		/// </summary>
		public ExploreModel.Param currentExplore = new ExploreModel.Param ();

        public List<CrusadeCardModel> crusadeCards = new List<CrusadeCardModel>();

        public List<CrusadeDeckModel> crusadeDeck= new List<CrusadeDeckModel>();

        public List<CrusadeWeaponModel> crusadeWeapons = new List<CrusadeWeaponModel>();


		/// <summary>
		/// 特定のアイテムの所持数を取得
		/// </summary>
		public int GetStockItemNum(int iId) {
			
			// Returns num from the first stock entry with the given iId, or 0 when none matches;
			// duplicate entries are not summed.
			int value = 0;

			foreach (ItemModel.Param item in stockItems)
			{
				if (item.iId == iId) {
					
					value = item.num;
					break;
				}
			}

			return value;

		}
	}

	public Param result;
}
