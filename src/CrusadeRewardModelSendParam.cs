/// <summary>
/// Carries only the event id for a crusade reward list request.
/// </summary>
public class CrusadeRewardModelSendParam
{
	public int eventId;
}
