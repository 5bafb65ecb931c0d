/// <summary>
/// Pairs a user weapon id string with a level count for enhancement.
/// </summary>
public class DeckCompoWeaponSendParam
{
	public string uwId = string.Empty;	// 強化する武器
	public int up;						// 上げるレベル数
}
