/// <summary>
/// 状態の切り替え of the monsters that change mode.
/// </summary>
public static class StatusDelegate
{
	public enum mode
	{
		DEFAULT,
		CHANGE,
		BAD_STATUS,
	}
}
