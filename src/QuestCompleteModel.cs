/*
 * Describes the server's answer to completing a quest, co-op run or crusade, together with the
 * endpoint chosen for that call. `Param` carries before/after user and card status, boost flags,
 * and a `ResultReward` tree of reward groups. Most nested members start as empty objects or lists,
 * so readers can walk them without null checks. `URL` picks the endpoint from the current manager
 * state at the moment it is read.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class QuestCompleteModel : BaseModel
{
	public enum ItemBoostTypeIndex
	{
		TYPE_0,
		TYPE_1_EXP,
		TYPE_1_MONEY,
		TYPE_1_SOUL,
		TYPE_2,
		TYPE_3
	}

	/// <summary>
	/// Accessory and Elite use 12 and 13 here, unlike the present codes, so convert values
	/// explicitly when moving between the two enums.
	/// </summary>
	public enum RewardTypeIndex
	{
		Card = 1,
		Gold = 2,
		Eather = 3,
		Mate = 4,
		Crystal = 5,
		Weapon = 6,
		Building = 7,
		Item = 8,
		Soul = 9,
		Exp = 10,
		Sum = 11,
		Accessory = 12,
		Elite = 13
	}

	[Serializable]
	public class Param : DeckAllListModel.Param
	{
		public class WcatDateTime
		{
			public string date;

			public int timezone_type;

			public string timezone;
		}

		public int boostType;

		public int campaignBoostKey;

		public bool ballotFlag;

		public int followNum;

		public int hasTownMissionClear;

		public bool isExploreOpen;

		public bool exploreTutorial;

		public int restBonusAdditionalPercentage;

		public UserStatus userStatus = new UserStatus();

		public List<UserCard> userCards = new List<UserCard>();

		public ResultReward retRewards = new ResultReward();

		public List<BuildingCompleteModel.OpenBuilding> openBuildList = new List<BuildingCompleteModel.OpenBuilding>();

		public BoostFlags boostFlag = new BoostFlags();

		public List<AchievementModel.Param> achievements = new List<AchievementModel.Param>();

		public WcatDateTime townMissionClearExpire = new WcatDateTime();

		public List<string> messages = new List<string>();

		/// <summary>
		/// Returns the same list instance as `messages`, so changes through either name show in
		/// both.
		/// </summary>
		public List<string> endingDialogs
		{
			get
			{
				return messages;
			}
		}

		/// <summary>
		/// Item and coop flags count when they are nonzero, even if negative, whereas the five
		/// flags below count only when positive.
		/// </summary>
		public bool IsItemBoosted()
		{
			return boostFlag.item != 0;
		}

		public bool IsCampaignBoosted()
		{
			return boostFlag.coop != 0;
		}

		/// <summary>
		/// Combines only the exp, money, soul, rune and love flags; item and coop boosts do not
		/// make this true.
		/// </summary>
		public bool IsBoosted()
		{
			return IsBoostedExp() || IsBoostedMoney() || IsBoostedSoul() || IsBoostedRuen() || IsBoostedLove();
		}

		public bool IsBoostedExp()
		{
			return boostFlag.exp > 0;
		}

		public bool IsBoostedMoney()
		{
			return boostFlag.money > 0;
		}

		public bool IsBoostedSoul()
		{
			return boostFlag.soul > 0;
		}

		public bool IsBoostedRuen()
		{
			return boostFlag.rune > 0;
		}

		public bool IsBoostedLove()
		{
			return boostFlag.love > 0;
		}

		/// <summary>
		/// True only for a positive percentage; 0 or a negative value means no rest bonus.
		/// </summary>
		public bool isRestBonus
		{
			get
			{
				return restBonusAdditionalPercentage > 0;
			}
		}
	}

	public enum CampaignBoosTypeIndex
	{
		NONE = 0,
		TYPE1 = 1,
		TYPE6 = 6
	}

	[Serializable]
	public class BoostFlags
	{
		public int exp;

		public int money;

		public int soul;

		public int rune;

		public int love;

		public int item;

		public int coop;
	}

	[Serializable]
	public class ExpInfo
	{
		public int expPrev;

		public int expNext;

		public int level;
	}

	[Serializable]
	public class LoveInfo
	{
		public int lovePrev;

		public int loveNext;

		public int loveLevel;
	}

	[Serializable]
	public class BpInfo
	{
		public int bpPrev;

		public int bpNext;

		public int bpLevel;

		public string bpName;
	}

	[Serializable]
	public class UserStatus
	{
		public UserStatusModel.Param before = new UserStatusModel.Param();

		public UserStatusModel.Param after = new UserStatusModel.Param();

		public List<ExpInfo> expInfos = new List<ExpInfo>();

		public List<BpInfo> bpInfos = new List<BpInfo>();
	}

	[Serializable]
	public class UserCard
	{
		public class Info
		{
			public string ucId = string.Empty;

			public int love;

			public int loveLevel;

			public int lovePrev;

			public int loveNext;

			public int level;

			public int exp;

			public int hp;

			public int sp;

			public int atk;

			public int def;

			public int hit;

			public int agi;
		}

		public Info before = new Info();

		public Info after = new Info();

		public List<ExpInfo> expInfos = new List<ExpInfo>();

		public List<LoveInfo> loveInfos = new List<LoveInfo>();
	}

	[Serializable]
	public class ResultReward
	{
		/// <summary>
		/// Starts null, unlike its sibling members, so it must be null-checked before use.
		/// </summary>
		public ExploreCompleteModel.ExploreReward exploreRewards;

		public SubMissionReward subMissionRewards = new SubMissionReward();

		public RewardInfo questRewards = new RewardInfo();

		public RewardInfo areaRewards = new RewardInfo();

		public RewardInfo firstMatchingRewards = new RewardInfo();

		public RewardInfo subMissionAllClearRewards = new RewardInfo();

		public RewardInfo multiplayRewards = new RewardInfo();

		public Drop drops = new Drop();

		public TimeAttackRewards timeAttackRewards = new TimeAttackRewards();

		public TowerAttackRewards towerAttackRewards = new TowerAttackRewards();

		public GuildRankingReward guildRankingRewards = new GuildRankingReward();

		public CrusadeReward crusadeRewards = new CrusadeReward();

		public EliteRankingReward eliteRankingRewards = new EliteRankingReward();
	}

	[Serializable]
	public class RewardInfo
	{
		public int getMoney;

		public int getAether;

		public int getCrystal;

		public int getElite;

		public List<CardModel.Param> getCards = new List<CardModel.Param>();

		public List<WeaponModel.Param> getWeapons = new List<WeaponModel.Param>();

		public List<AccessoryModel.Param> getAccessories = new List<AccessoryModel.Param>();

		public List<BuildingModel.Param> getOrnaments = new List<BuildingModel.Param>();

		public List<ItemModel.Param> getItems = new List<ItemModel.Param>();

		/// <summary>
		/// True when any currency amount is positive or any reward list has entries; negative
		/// amounts alone do not make it valid.
		/// </summary>
		public bool IsValid
		{
			get
			{
				return getMoney > 0 || getAether > 0 || getCrystal > 0 || getCards.Count > 0 || getWeapons.Count > 0 || getOrnaments.Count > 0 || getItems.Count > 0 || getAccessories.Count > 0 || getElite > 0;
			}
		}
	}

	[Serializable]
	public class SubMissionReward : RewardInfo
	{
		[Serializable]
		public class ClearIds
		{
			[Serializable]
			public class Info
			{
				/// <summary>
				/// Starts at -1 so an unsent slot reads as invalid; an id of 0 already counts as
				/// valid.
				/// </summary>
				public int id = -1;

				public int rewardType;

				public int rewardId;

				public int rewardNum;

				public int beforeStatus;

				public bool IsValid
				{
					get
					{
						return id >= 0;
					}
				}

				public RewardTypeIndex RewardType
				{
					get
					{
						return (RewardTypeIndex)rewardType;
					}
					set
					{
						rewardType = (int)value;
					}
				}
			}

			public Info idx1 = new Info();

			public Info idx2 = new Info();

			public Info idx3 = new Info();

			public Info idx4 = new Info();
		}

		public ClearIds clearIds = new ClearIds();

		/// <summary>
		/// Only the first three slots mark individual clears; `idx4` is read separately as the
		/// completion slot.
		/// </summary>
		public bool IsSubMissionClear
		{
			get
			{
				return clearIds.idx1.IsValid || clearIds.idx2.IsValid || clearIds.idx3.IsValid;
			}
		}

		public bool IsSubMissionComplete
		{
			get
			{
				return clearIds.idx4.IsValid;
			}
		}
	}

	[Serializable]
	public class Drop
	{
		public List<int> getItems = new List<int>();

		public List<string> getCards = new List<string>();

		public List<string> getWeapons = new List<string>();

		public List<string> getAccessories = new List<string>();

		public List<int> getOrnaments = new List<int>();
	}

	[Serializable]
	public class TimeAttackRewards
	{
		/// <summary>
		/// The ordinal runs from G = 0 up to SSS = 9; `getTimeAttackGrade` casts the raw int
		/// unchecked.
		/// </summary>
		public enum TimeAttackGrade
		{
			G,
			F,
			E,
			D,
			C,
			B,
			A,
			S,
			SS,
			SSS
		}

		[Serializable]
		public class Rewards
		{
			public int getMoney;

			public int getAether;

			public List<int> getItems = new List<int>();

			public List<string> getCards = new List<string>();

			public List<string> getWeapons = new List<string>();

			public List<string> getAccessories = new List<string>();

			public List<int> getOrnaments = new List<int>();
		}

		public int restTime;

		public int timeAttackGrade;

		public int isNewRecord;

		public Rewards rewards = new Rewards();

		public int getRestTime
		{
			get
			{
				return restTime;
			}
		}

		public TimeAttackGrade getTimeAttackGrade
		{
			get
			{
				return (TimeAttackGrade)timeAttackGrade;
			}
		}

		public int IsNewRecord
		{
			get
			{
				return isNewRecord;
			}
		}
	}

	public class TowerAttackRewards
	{
		public enum GradeType
		{
			G,
			F,
			E,
			D,
			C,
			B,
			A,
			S,
			SS,
			SSS
		}

		[Serializable]
		public class Rewards
		{
			public int getMoney;

			public int getAether;

			public List<int> getItems = new List<int>();

			public List<string> getCards = new List<string>();

			public List<string> getWeapons = new List<string>();

			public List<string> getAccessories = new List<string>();

			public List<int> getOrnaments = new List<int>();
		}

		public int clearFloor;

		public int totalFloor;

		public int allClear;

		public int restTime;

		public int grade;

		public Rewards rewards = new Rewards();
	}

	[Serializable]
	public class GuildRankingReward
	{
		public int beforePoint;

		public int afterPoint;

		public List<RewardInfo> totalGuildRankingRewards = new List<RewardInfo>();

		public List<int> rewardsPoints = new List<int>();

		public GuildRankingListModel.Param.NextTotalReward nextTotalReward = new GuildRankingListModel.Param.NextTotalReward();
	}

	[Serializable]
	public class CrusadeReward
	{
		public int beforePoint;

		public int afterPoint;

		public int beforeFloor;

		public int afterFloor;

		public List<RewardInfo> floorRewards = new List<RewardInfo>();

		public List<RewardInfo> pointRewards = new List<RewardInfo>();

		public CrusadeRewardItem nextPointReward = new CrusadeRewardItem();
	}

	[Serializable]
	public class EliteRankingReward
	{
		public int beforePoint;

		public int afterPoint;
	}

	public Param result = new Param();

	/// <summary>
	/// Co-op is tested before crusade, so a co-op session in crusade mode still gets the co-op
	/// endpoint; otherwise the quest endpoint is used.
	/// </summary>
	public static string URL
	{
		get
		{
			if (Singleton<CoopManager>.I.IsCoop)
			{
				return "ajax/coop/complete";
			}
			if (Singleton<InGameManager>.I.IsCrusade)
			{
				return "ajax/crusade/complete";
			}
			return "ajax/quest/complete";
		}
	}

	public QuestCompleteModel()
	{
	}
}
