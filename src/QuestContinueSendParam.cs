/// <summary>
/// Continue request body; `targetUserId` and `gameType` start at -1, and the token strings start
/// empty.
/// </summary>
public class QuestContinueSendParam
{
	public int nowCrystal;

	public string qt = string.Empty;

	public string ct = string.Empty;

	public int targetUserId = -1;

	public string targetCt = string.Empty;

	public int gameType = -1;
}
