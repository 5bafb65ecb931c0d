/// <summary>
/// Has no fields, so this party list parameter carries no values.
/// </summary>
public class BoardPartyListSendParam
{
}
