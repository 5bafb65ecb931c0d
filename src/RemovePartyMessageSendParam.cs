/// <summary>
/// Request body for removing a party scout request, with the sender and the target id.
/// </summary>
public class RemovePartyMessageSendParam
{
	public int userId;		// 送信者のユーザ
	public int targetUser;	// 削除対象の募集id
}
