/// <summary>
/// Carries the guild ID and the target user ID for a guild withdrawal.
/// </summary>
public class GuildWithdrawSendParam {
	public int guildId;
	public int targetUserId;
}
