/// <summary>
/// 拾えるアイテム. What a DropItem carries and InGameManager.CatchItem adds to the result: gold,
/// soul, a card, weapon, rune or decoration id, or HP and SP to recover.
/// </summary>
public class Item
{
	public Refer.ItemType type = Refer.ItemType.None;
	public string name;
	public int id;
	public int num;
	public int target;
}
