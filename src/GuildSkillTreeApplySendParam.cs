/*
 * Request fields: a board number, a number within it and a list of item ids.
 */
using System.Collections.Generic;

public class GuildSkillTreeApplySendParam
{
	public int boardNo;
	public int no;
	public List<string> itemIds = new List<string>();
}
