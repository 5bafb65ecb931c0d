/// <summary>
/// ダイアログの種類と結果. Result is None while a dialog has no answer yet.
/// </summary>
public static class Dialog
{
	public enum Type
	{
		OK,
		YesNo,
	}

	public enum Result
	{
		None,
		Yes,
		No,
	}
}
