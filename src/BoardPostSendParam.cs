/// <summary>
/// Carries the room type, the room id and the message text of a board post.
/// </summary>
public class BoardPostSendParam
{
	public int roomType;
	public int roomId;
	public string message = string.Empty;
}
