/// <summary>
/// Request fields for a gacha pull: the gacha id and the user's current jewel count.
/// </summary>
public class GachaExeSendParam
{
	public int id;
	public int nowCrystal;	// ユーザーの現在のジュエル数
}
