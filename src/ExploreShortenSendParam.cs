/// <summary>
/// Request fields for the explore shorten call: dn plus two crystal counts.
/// </summary>
public class ExploreShortenSendParam
{
	public int dn;
	public int useCrystal;
	public int nowCrystal;
}
