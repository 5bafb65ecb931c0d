/*
 * Holds the retire response's user status and chooses the retire endpoint from the coop and
 * crusade flags.
 */
using System;

public class QuestRetireModel : BaseModel
{
	[Serializable]
	public class Param
	{
		public UserStatusModel.Param userStatus = new UserStatusModel.Param();
	}

	public QuestRetireModel.Param result = new QuestRetireModel.Param();

	public static string URL
	{
		get
		{
			// Coop is checked first, so when both flags are set, the coop endpoint wins over
			// crusade.
			if (Singleton<CoopManager>.I.IsCoop)
			{
				return "ajax/coop/retire";
			}
			return (!Singleton<InGameManager>.I.IsCrusade) ? "ajax/quest/retire" : "ajax/crusade/retire";
		}
	}
}
