/// <summary>
/// Carries the message text of a guild board post; it starts empty.
/// </summary>
public class BoardGuildPostSendParam
{
	public string message = string.Empty;
}
