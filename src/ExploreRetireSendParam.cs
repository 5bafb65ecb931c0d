/// <summary>
/// Request body for the cancel call, naming only the deck number.
/// </summary>
public class ExploreRetireSendParam
{
	// デッキナンバー
	public int dn;
}
