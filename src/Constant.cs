/// <summary>
/// 定数.
/// </summary>
public static class Constant
{
	public static class Anime
	{
		/// <summary>
		/// 共通モーション番号 of the player actions.
		/// </summary>
		public enum CommonMotionType
		{
			WIN = 50,
			SWING = 51,
		}
	}

	/// <summary>
	/// アクセサリのレアリティ. From GOLD up a sale asks first (as the accessory result dialog does from 3).
	/// </summary>
	public enum AccessoryRarity
	{
		GOLD = 3,
	}
}
