/// <summary>
/// Request field naming the user to unfollow.
/// </summary>
public class FriendUnfollowSendParam
{
    public int friendUserId;
}
