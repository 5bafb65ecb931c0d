/*
 * Describes one exploration: its texts, duration, paired ad id and value fields, status,
 * difficulty and reward item ids. IsNew turns the integer flag into a bool.
 */
using System.Collections.Generic;

public class ExploreModel : BaseModel
{
	public Param result = new Param();

	public class Param
	{
		public enum OpenStatus
		{
			Close,
			Open,
		}
		public int id;
		public string name = string.Empty;
		public string limit = string.Empty;
		public string recoText = string.Empty;
		public string description = string.Empty;
		public string requester = string.Empty;
		public string duration;
		public int adWeId1;
		public int adWeValue1;
		public int adWeId2;
		public int adWeValue2;
		public int adTrId1;
		public int adTrValue1;
		public int adTrId2;
		public int adTrValue2;
		public int adPeId1;
		public int adPeId2;
		public int adPeValue1;
		public int adPeValue2;
		public int status;
		public int difficulty;
		public List<int> rewardItems = new List<int>();
		public int isNew;

		/// <summary>
		/// Only exactly 1 counts as new; any other value, including 2, reads false.
		/// </summary>
		public bool IsNew { get { return this.isNew == 1; } }
	}
}
