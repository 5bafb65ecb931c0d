/// <summary>
/// Request fields naming the guild and the sub master to remove.
/// </summary>
public class GuildRemoveGuildSubMasterSendParam
{
	public int guildId;	//ギルド
	public int targetUserId;	// サブマスターを解任する対象ユーザーのIDを格納してください
}
