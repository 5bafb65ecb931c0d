/// <summary>
/// Request field: the guild where the activity took place.
/// </summary>
public class GuildActivitySendParam
{
	public int guildId;	//ギルド活動したギルドID
}
