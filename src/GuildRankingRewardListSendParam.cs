/// <summary>
/// Request field: the ranking event whose rewards are listed.
/// </summary>
public class GuildRankingRewardListSendParam
{
	public int	rankingId;
}
