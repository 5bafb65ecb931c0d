/// <summary>
/// Request fields naming the guild and the member who becomes master.
/// </summary>
public class GuildDelegateGuildMasterSendParam
{
	public int	guildId;
	public int	targetUserId;
}
