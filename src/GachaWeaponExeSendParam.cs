/// <summary>
/// Request fields for a weapon gacha pull: the gacha id and the current jewel count.
/// </summary>
public class GachaWeaponExeSendParam
{
	public int gId;
	public int nowCrystal;	// ユーザーの現在のジュエル数
}
