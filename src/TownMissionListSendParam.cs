/// <summary>
/// Request fields for listing town missions: page, log mode and type.
/// </summary>
public class TownMissionListSendParam {
	public int page;

	public bool isLog;

	public int type;
}
