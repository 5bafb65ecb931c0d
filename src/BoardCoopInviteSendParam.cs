public class BoardCoopInviteSendParam
{
	public int roomType;
	public int roomId;
	public int lobbyId;
	public int questId;
	public int hard;
	public int gt;
}
