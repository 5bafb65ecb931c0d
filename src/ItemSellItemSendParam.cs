/*
 * Carries an item ID, the count to sell and the currently held count.
 */
using UnityEngine;

public class ItemSellItemSendParam
{
	public int iId;
	public int sellNum;
	public int nowNum;
}
