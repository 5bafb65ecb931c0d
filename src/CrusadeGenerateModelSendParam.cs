/*
 * Holds the fields sent to start a crusade floor: quest token, event, floor, and the chosen user
 * card and weapon ids as strings.
 */
using System.Collections.Generic;

public class CrusadeGenerateModelSendParam
{
	public string questToken = string.Empty;
	public int eventId;
	public int floor;
	public List<string> userCardIds = new List<string>();
	public List<string> userWeaponIds = new List<string>();
}
