/// <summary>
/// Request body for the quest list call, where wid and aid default to 1.
/// </summary>
public class QuestListSendParam
{
	public int hard;
	public int wid = 1;
	public int aid = 1;

	/// <summary>
	/// 町クエ限定復活の呼び出しに使うアクセストークン.
	/// </summary>
	public string townMissionAccessToken = string.Empty;
}
