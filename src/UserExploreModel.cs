/*
 * One of the player's explore decks on its way: which explore, which deck, its state and when it
 * started and ends, and the quest waiting at the explore's map.
 */
using System;

public class UserExploreModel : BaseModel
{
	[Serializable]
	public class Param
	{
		public enum Status
		{
			Standby = 0,
			Progress,
			Complete,
			MapKeep,
			End,
		}

		public int exploreId;
		public int deckNo;
		public int status;
		public string startDate = string.Empty;
		public string endDate = string.Empty;
		public DeckModel.Param deck = new DeckModel.Param();
		public int questId;
		public QuestModel.Param questInfo;
		public LocationModel.Param locInfo;

		public Status CurrentStatus
		{
			get { return (Status)status; }
			set { status = (int)value; }
		}

		/// <summary>
		/// Time left until endDate (UTC); negative once it has passed.
		/// </summary>
		public TimeSpan GetRestTime()
		{
			return ParseDate(endDate) - DateTime.UtcNow;
		}

		/// <summary>
		/// Share of the whole run still left, 1 at the start down to 0 at the end.
		/// </summary>
		public float GetRestTimeRatio()
		{
			double total = (ParseDate(endDate) - ParseDate(startDate)).TotalSeconds;
			if (total <= 0)
			{
				return 0.0f;
			}
			return (float)Math.Max(0.0, Math.Min(1.0, GetRestTime().TotalSeconds / total));
		}

		private static DateTime ParseDate(string date)
		{
			return DateTime.Parse(date, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AdjustToUniversal | System.Globalization.DateTimeStyles.AssumeUniversal);
		}
	}

	public Param result = new Param();
}
