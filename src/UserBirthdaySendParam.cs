/// <summary>
/// 誕生日登録
/// </summary>
public class UserBirthdaySendParam
{
	/// <summary>年</summary>
	public int year;

	/// <summary>月</summary>
	public int month;
}
