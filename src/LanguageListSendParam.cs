
/// <summary>
/// Empty send parameter for the language list; it carries no fields.
/// </summary>
public class LanguageListSendParam
{
	public LanguageListSendParam()
	{
	}
}
