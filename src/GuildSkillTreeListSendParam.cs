
	/// <summary>
	/// Holds the single boardNo value sent with a guild skill tree list request.
	/// </summary>
	public class GuildSkillTreeListSendParam
	{
		public int boardNo;
	}
