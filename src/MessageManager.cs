/*
 * Answers the game's common message texts by id. This build ships no message table, so the
 * text of an id is the id's own name.
 */
using Message;

public class MessageManager : Singleton<MessageManager>
{
	public string GetMessage(Common_msg id)
	{
		return id.ToString();
	}
}
