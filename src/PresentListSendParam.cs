/// <summary>
/// Carries the page number requested from the present list.
/// </summary>
public class PresentListSendParam {
	public int page;
}
