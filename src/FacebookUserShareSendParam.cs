/// <summary>
/// Request fields for a Facebook share: the share type as an int and the result id.
/// </summary>
public class FacebookUserShareSendParam
{
	public int shareType;
	public int shareResultId;
}
