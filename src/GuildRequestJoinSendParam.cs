/// <summary>
/// Request fields: the guild to join and a message for its leader.
/// </summary>
public class GuildRequestJoinSendParam
{
	public int guildId;		//ギルドID
	public string message;	//ギルド加入申し込み時にギルドリーダーに送るメッセージ
}
