/// <summary>
/// Request body for buying a refill, sending the option id and the crystal count shown.
/// </summary>
public class RestBonusRefillPurchaseSendParam
{
	public int id;               // 決済処理から飛んできたidをそのまま送る
	public int nowCrystal;       // 表示していたクリスタルの値
}
