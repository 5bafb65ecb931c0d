public class RestBonusStatus
{
	public int points;				// 現在の残り時間
	public int maxItems;			// 最大値
	/// <summary>
	/// Example: maxItems 5 and secondsPerItem 600 refill an empty gauge in 3000 seconds.
	/// </summary>
	public int secondsPerItem;		// 何秒で1回復するのか
}
