/// <summary>
/// Request fields naming the guild, the applicant and the approval decision.
/// </summary>
public class GuildApprovalJoinSendParam
{
	public int guildId;		// 加入申請があったギルド
	public int targetUserId;	// 加入申請があったユーザーのIDを格納してください
	public int isApprove;		// 「許可なら1」「拒否なら0」を格納してください
}
