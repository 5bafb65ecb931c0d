/// <summary>
/// Holds a single event id as the crusade reset request's parameter.
/// </summary>
public class CrusadeResetSendModel
{
	public int eventId;
}
