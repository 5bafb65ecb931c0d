/// <summary>
/// Request field naming the friend user whose follow is deleted.
/// </summary>
public class FriendDeleteFollowSendParam
{
	public int friendUserId;
}
