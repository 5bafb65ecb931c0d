/// <summary>
/// Has no fields, so this guild list parameter carries no values.
/// </summary>
public class BoardGuildListSendParam
{
}
