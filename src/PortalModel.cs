/*
 * Definitions of the co-op portal's quests.
 */
public class PortalModel : BaseModel
{
	/// <summary>
	/// A sub-mission's state as a quest's smNStatus holds it, the same numbers as
	/// QuestModel.Param.Status (Normal and ClearedComplete).
	/// </summary>
	public enum SubMissionStatusType
	{
		UNCLEARED = 2,
		CLEARED = 4,
	}
}
