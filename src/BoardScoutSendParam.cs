/// <summary>
/// Carries the scout message text, the target user's id and the guild id.
/// </summary>
public class BoardScoutSendParam
{
	public string message = string.Empty;
	public int targetUser;
	public int guildId;
}
