/// <summary>
/// Request for disbanding a guild, naming it by id.
/// </summary>
public class GuildDisbandSendParam
{
	public int guildId;	// 解散するギルドのIDを格納してください
}
