/*
 * One slot of the crusade deck.
 */
using System;

[Serializable]
public class CrusadeDeckModel
{
	public string userCardId = 0.ToString();
	public string cardId = 0.ToString();
	public int orderNo;

	public ulong UserCardId
	{
		// Parsed on every read from the string field; a non-numeric id makes the parse throw.
		get { return ulong.Parse(userCardId); }
		set { userCardId = value.ToString(); }
	}

	public int CardId
	{
		get { return int.Parse(cardId); }
		// Setters store decimal strings that the getters parse back.
		set { cardId = value.ToString(); }
	}
}
