/// <summary>
/// Request fields naming the guild and the member made sub master.
/// </summary>
public class GuildDelegateGuildSubMasterSendParam
{
	public int	guildId;
	public int	targetUserId;
}
