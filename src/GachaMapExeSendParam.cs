/// <summary>
/// Request fields for a map gacha pull: the location gacha id, a hard flag and the current jewels.
/// </summary>
public class GachaMapExeSendParam
{
	public int locationGachaId;
	public int isHard;
	public int nowCrystal;	// ユーザーの現在のジュエル数

}
