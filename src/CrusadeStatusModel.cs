/*
 * The running crusade event: its times and texts, the player's floor and points, the boss, the SP
 * rates and floors per difficulty and the floor rewards.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class CrusadeStatusModel
{
	[Serializable]
	public class EventInfo
	{
		public string infoTitle = string.Empty;
		public string infoMessage = string.Empty;
		public string endDate = string.Empty;		// UTC
		public string resetDate = string.Empty;		// UTC; a reset is allowed from then on
		public int isOpen;

		public bool IsOpenCrusade
		{
			// Open needs the flag to equal 1 and an end time still ahead; an unparsable endDate
			// yields MinValue, so the event reads as closed.
			get { return isOpen == 1 && TimeSpan.Zero < RemainingEndTime; }
		}

		public TimeSpan RemainingEndTime
		{
			// Computed against UtcNow on each read, so it shrinks over time and turns negative
			// once the end has passed.
			get { return ParseDate(endDate) - DateTime.UtcNow; }
		}

		public TimeSpan RemainingResetTime
		{
			get { return ParseDate(resetDate) - DateTime.UtcNow; }
		}

		public bool CanReset
		{
			// True once resetDate has passed; an unparsable resetDate falls back to MinValue,
			// which allows reset at once.
			get { return RemainingResetTime <= TimeSpan.Zero; }
		}

		private static DateTime ParseDate(string date)
		{
			DateTime parsed;
			// AssumeUniversal reads a date without a zone as UTC and AdjustToUniversal keeps the
			// result in UTC, matching the UtcNow it is compared with.
			if (DateTime.TryParse(date, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AdjustToUniversal | System.Globalization.DateTimeStyles.AssumeUniversal, out parsed))
			{
				return parsed;
			}
			// On failure it returns MinValue instead of throwing, so the remaining times become
			// large negative spans.
			return DateTime.MinValue;
		}
	}

	[Serializable]
	public class UserStatus
	{
		public int floor;
		public int maxFloor;
		public int point;
		public int maxPoint;
		public int totalPoint;
	}

	[Serializable]
	public class BossMonster
	{
		public string name = string.Empty;
		public int level;
		public int hp;
		public int maxHp;
		public List<CrusadeBosssInfo> infos = new List<CrusadeBosssInfo>();
	}

	[Serializable]
	public class SpRegenRate
	{
		public float normal = 1.0f;
		public float hard = 1.0f;
		public float nightmare = 1.0f;
	}

	[Serializable]
	public class EventFloors
	{
		public int hard;
		public int nightmare;
	}

	[Serializable]
	public class Rewards
	{
		public List<CrusadeRewardItem> rewardFloorPresents = new List<CrusadeRewardItem>();
	}

	public int eventId;
	public int rankingId;
	public EventInfo eventInfo = new EventInfo();
	public UserStatus userStatus = new UserStatus();
	public BossMonster bossMonster = new BossMonster();
	public SpRegenRate spRegenRate = new SpRegenRate();
	public EventFloors eventFloors = new EventFloors();
	public Rewards rewards = new Rewards();
}
