/// <summary>
/// Master row for one rest bonus refill option, giving its crystal cost and refill amount.
/// </summary>
public class RestBonusRefillMaster
{
	public int id;               // 識別用ID
	public int crystalNum;       // 必要クリスタル
	public int refillNum;        // 回復する値（回復して良いゲージ分）

}
