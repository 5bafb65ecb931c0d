/// <summary>
/// Carries the room type, the room id and a fromTime value for a board list.
/// </summary>
public class BoardListSendParam
{
	public int roomType;
	public int roomId;
	public long fromTime;
}
