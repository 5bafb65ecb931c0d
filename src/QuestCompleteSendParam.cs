/*
 * Builds the request body sent when a quest finishes, copied mostly from an
 * `InGameManager.Result`. The constructor unwraps each `XorInt` list into plain ints and casts the
 * counters to int. It fills the leader-skill and crusade fields only when the matching mode is
 * active. Fields it does not assign keep their defaults unless set afterwards.
 */
using System.Collections.Generic;

public class QuestCompleteSendParam
{
	public int gold;

	public int soul;

	public int totalDamageCount;

	public int totalDamageAmount;

	public int totalDamageCountFromPlacementObject;

	public int totalDeadCount;

	public int totalReviveCount;

	public int totalHelperDeadCount;

	public int totalBadStatusCount;

	public int totalActionSkillUseCount;

	public int totalAllAttackUseCount;

	public int totalUseActionSkillNum;

	public int totalUseHealActionSkillNum;

	public bool isDestroyBossAtActionSkill;

	public bool isDestroyBossAtAllAttack;

	public int maxChainNum;

	public int routeId;

	public int playingTime;

	public int restTime;

	public int questGameType;

	public int clearFloor;

	public string qt = string.Empty;

	public List<int> cardIds = new List<int>();

	public List<int> weaponIds = new List<int>();

	public List<int> ornamentIds = new List<int>();

	public List<int> itemIds = new List<int>();

	public List<int> destroyEnemyIds = new List<int>();

	public List<int> destroyObjectIds = new List<int>();

	public List<int> openTreasureIds = new List<int>();

	public int gt;

	public int lsId;

	public int lscId;

	public int crusadeEventId;

	public int crusadePoint;

	public int crusadeFloor;

	public List<string> crusadeUserCardIds = new List<string>();

	public List<int> crusadeCardHps = new List<int>();

	public List<int> crusadeCardSps = new List<int>();

	public QuestCompleteSendParam()
	{
	}

	/// <summary>
	/// Among others, `totalActionSkillUseCount`, `totalAllAttackUseCount`, the two boss flags,
	/// `qt`, `gt` and the crusade card lists are not assigned here and keep their initial values.
	/// </summary>
	public QuestCompleteSendParam(InGameManager.Result result)
	{
		gold = (int)result.gold;
		soul = (int)result.soul;
		// `ConvertAll` makes a new list of the unwrapped values, so later changes to the result
		// lists do not reach this object.
		cardIds = result.cardIds.ConvertAll((XorInt val) => val.value);
		weaponIds = result.weaponIds.ConvertAll((XorInt val) => val.value);
		ornamentIds = result.ornamentIds.ConvertAll((XorInt val) => val.value);
		itemIds = result.itemIds.ConvertAll((XorInt val) => val.value);
		destroyEnemyIds = new List<int>(result.destroyEnemyIds.ConvertAll((XorInt val) => val.value));
		destroyObjectIds = new List<int>(result.destroyObjectIds.ConvertAll((XorInt val) => val.value));
		openTreasureIds = new List<int>(result.openTreasureIds.ConvertAll((XorInt val) => val.value));
		totalDamageCount = (int)result.TotalDamageNum;
		totalDamageAmount = (int)result.TotalDamageAmount;
		totalDamageCountFromPlacementObject = (int)result.TotalDamageNumFromPlacementObject;
		totalDeadCount = (int)result.TotalDeadNum;
		totalReviveCount = (int)result.TotalReviveNum;
		totalHelperDeadCount = (int)result.TotalHelperDeadNum;
		totalBadStatusCount = (int)result.TotalBadStatusNum;
		totalUseActionSkillNum = (int)result.TotalUseActionSkillNum;
		totalUseHealActionSkillNum = (int)result.TotalUseHealActionSkillNum;
		maxChainNum = (int)result.MaxChainNum;
		routeId = (int)result.RouteId;
		playingTime = (int)result.PlayingTime;
		restTime = (int)result.RestTime;
		questGameType = (int)result.QuestGameType;
		clearFloor = (int)result.ClearFloorNum;
		// `IsValid()` is checked before `.I` so that a missing `CoopManager` leaves `lsId` and
		// `lscId` at 0 instead of being accessed.
		if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop)
		{
			lsId = Singleton<InGameManager>.I.CoopLeaderSkillId;
			lscId = Singleton<InGameManager>.I.CoopLeaderSkillCardId;
		}
		// Outside crusade mode, the three crusade fields stay 0.
		if (Singleton<InGameManager>.I.IsCrusade)
		{
			crusadeEventId = (int)result.crusadeEventId;
			crusadePoint = (int)result.crusadePoint;
			crusadeFloor = result.crusadeFloor;
		}
	}
}
