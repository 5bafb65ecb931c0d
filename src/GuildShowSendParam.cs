/// <summary>
/// Request field: the guild to show.
/// </summary>
public class GuildShowSendParam
{
	public int guildId;	// ギルドID
}
