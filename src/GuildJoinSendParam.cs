/// <summary>
/// Request field: the guild to join.
/// </summary>
public class GuildJoinSendParam
{
	public int guildId;
}
