/*
 * A card's state in the running crusade: the HP and SP it has left and whether it fell or was used.
 */
using System;

[Serializable]
public class CrusadeCardModel
{
	public string userCardId = 0.ToString();
	public int cardId;
	public int hp;
	public int sp;
	public bool isDead;
	public bool isUsed;

	public ulong UserCardId
	{
		get { return ulong.Parse(userCardId); }
	}

	public int CardId
	{
		get { return cardId; }
	}
}
