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
}
