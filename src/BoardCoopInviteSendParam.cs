/// <summary>
/// Carries the fields of a board coop invite: room, lobby, quest, hard and gt.
/// </summary>
public class BoardCoopInviteSendParam
{
	public int roomType;
	public int roomId;
	public string lobbyId;
	public int questId;
	public int hard;
	public int gt;
}
