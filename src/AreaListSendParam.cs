/// <summary>
/// Carries one public integer, wid, and has an empty constructor.
/// </summary>
public class AreaListSendParam
{
	public int wid;
	public AreaListSendParam()
	{
	}
}
