/*
 * The player's changing state from the server: level, experience and battle points, money,
 * crystals and souls, deck and list limits, open features, boosts, the rest bonus, town mission
 * flags and the unread badges; plus the stat bonuses that buildings and the guild add.
 */
using System;
using System.Collections.Generic;

public class UserStatusModel : BaseModel
{
	/// <summary>
	/// One running boost. The end time comes from the server as UTC; a boost counts while it has
	/// not passed.
	/// </summary>
	[Serializable]
	public class BoostElement
	{
		public int itemId;
		public int boostRatio;
		public string endDate = string.Empty;

		public DateTime BoostEndDate
		{
			get
			{
				DateTime date;
				if (DateTime.TryParse(endDate, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AdjustToUniversal | System.Globalization.DateTimeStyles.AssumeUniversal, out date))
				{
					return date;
				}
				return DateTime.MinValue;
			}
		}

		public bool ValidateWithDateTime()
		{
			return boostRatio > 0 && DateTime.UtcNow < BoostEndDate;
		}
	}

	[Serializable]
	public class BoostInfo
	{
		public BoostElement exp = new BoostElement();
		public BoostElement money = new BoostElement();
		public BoostElement soul = new BoostElement();
		public BoostElement rune = new BoostElement();
		public BoostElement love = new BoostElement();

		public bool IsBoosted()
		{
			return exp.ValidateWithDateTime() || money.ValidateWithDateTime() || soul.ValidateWithDateTime() || rune.ValidateWithDateTime() || love.ValidateWithDateTime();
		}

		public bool ValidateWithDateTime()
		{
			return IsBoosted();
		}

		/// <summary>
		/// True when a boost from another item is running, which using itemId would replace.
		/// </summary>
		public bool IsOverwriteItemId(int itemId)
		{
			foreach (BoostElement element in new BoostElement[] { exp, money, soul, rune, love })
			{
				if (element.ValidateWithDateTime() && element.itemId != itemId)
				{
					return true;
				}
			}
			return false;
		}
	}

	[Serializable]
	public class AchievementCount
	{
		public int daily;
		public int quest;
		public int town;

		public int getAllCount()
		{
			return daily + quest + town;
		}
	}

	[Serializable]
	public class ChatUnreadCount
	{
		public int guild;
		public int party;

		public int getAllCount()
		{
			return guild + party;
		}
	}

	[Serializable]
	public class BadgeParam
	{
		public AchievementCount achievementCount = new AchievementCount();
		public ChatUnreadCount chatUnreadCount = new ChatUnreadCount();
	}

	[Serializable]
	public class AddParamTribe
	{
		public int tribeType;
		public float hpUp;
		public float spUp;
		public float atkUp;
		public float defUp;
		public float hitUp;
		public float agiUp;
	}

	/// <summary>
	/// What the player's buildings add: list limits, production caps and per-weapon stat rates.
	/// </summary>
	[Serializable]
	public class AddParameter
	{
		public int hp;
		public int sp;
		public int atk;
		public int def;
		public int hit;

		public int costUp;
		public int weaponUp;
		public int followUp;
		public int loveUp;
		public int addTotalMoneyMax;
		public int addTotalSoulMax;

		public float swordHpUp, swordSpUp, swordAtkUp, swordDefUp, swordHitUp;
		public float axeHpUp, axeSpUp, axeAtkUp, axeDefUp, axeHitUp;
		public float bowHpUp, bowSpUp, bowAtkUp, bowDefUp, bowHitUp;
		public float rodHpUp, rodSpUp, rodAtkUp, rodDefUp, rodHitUp;
		public float gloveHpUp, gloveSpUp, gloveAtkUp, gloveDefUp, gloveHitUp;
		public float spearHpUp, spearSpUp, spearAtkUp, spearDefUp, spearHitUp;
		public float wswordHpUp, wswordSpUp, wswordAtkUp, wswordDefUp, wswordHitUp;
		public float riderHpUp, riderSpUp, riderAtkUp, riderDefUp, riderHitUp;

		public List<AddParamTribe> addTribe = new List<AddParamTribe>();
	}

	/// <summary>
	/// Stat rates in percent that the guild's skill tree adds.
	/// </summary>
	[Serializable]
	public class GuildAddParam
	{
		public int hp;
		public int sp;
		public int atk;
		public int def;
		public int hit;
		public int agi;
	}

	/// <summary>
	/// Quest reward rates in percent that the guild's skill tree adds; love is a flat bonus.
	/// </summary>
	[Serializable]
	public class GuildAddQuestBonus
	{
		public int bp;
		public int soul;
		public int money;
		public int exp;
		public int love;
	}

	[Serializable]
	public class Param
	{
		public int level;
		public int exp;
		public int expPrev;
		public int expNext;
		public int bp;
		public int bpLevel;
		public string bpName = string.Empty;

		public int gold;

		/// <summary>
		/// The gold under the name the town's compose and the status screen read.
		/// </summary>
		public int money
		{
			get { return gold; }
			set { gold = value; }
		}

		public int crystal;
		public int soul;

		public int deckNo;
		public int maxCost;
		public int maxWeapon;
		public int maxFollow;
		public int presentNum;
		public int noReadNum;

		public int guildId;
		public bool isJoinGuild;

		public bool isWeaponSkillOpen;
		public bool isWeaponTradeOpen;
		public bool isCardTradeOpen;
		public bool isAccessoryOpen;
		public int riderLanceUnlocked;
		public bool bulkdownload;

		public BoostInfo boostInfo = new BoostInfo();

		public int restBonusPoints;
		public int restBonusCurrentItems;
		public int restBonusMaxItem;
		public int restBonusSecondsPerItem;
		public int restBonusSecondsUntilNext;

		public int hasTownMission;
		public int hasTownMissionNew;
		public int hasTownMissionClear;
		public string townMissionAccessToken = string.Empty;
		public TownMissionListModel.Param.WcatDateTime townMissionNewExpire = new TownMissionListModel.Param.WcatDateTime();
		public TownMissionListModel.Param.WcatDateTime townMissionClearExpire = new TownMissionListModel.Param.WcatDateTime();

		/// <summary>
		/// The player's tutorial step, sent with every status; outside the tutorial when absent.
		/// </summary>
		public Tutorial tutorial = new Tutorial();

		public bool IsUnlockedRiderLance
		{
			get { return riderLanceUnlocked == 1; }
		}

		/// <summary>
		/// The largest tribe id in the tribe master.
		/// </summary>
		public int GetMaxTribeID
		{
			get
			{
				int max = 0;
				foreach (TribeMasterModel.TribeParam tribe in Singleton<GlobalDataManager>.I.m_TribeMaster.tribeArr)
				{
					max = Math.Max(max, tribe.id);
				}
				return max;
			}
		}

		/// <summary>
		/// How far the experience has come from this level's start to the next, 0 to 1.
		/// </summary>
		public float ExpProgress01
		{
			get
			{
				if (expNext <= expPrev)
				{
					return 1.0f;
				}
				return Math.Max(0.0f, Math.Min(1.0f, (float)(exp - expPrev) / (expNext - expPrev)));
			}
		}
	}

	public Param result = new Param();
}
