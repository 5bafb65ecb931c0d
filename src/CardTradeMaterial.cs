/// <summary>
/// カードトレードの素材1つ: a unit or an item, as type says.
/// </summary>
public class CardTradeMaterial
{
	public enum TypeIndex
	{
		Card,
		Item,
		None,
	}

	public TypeIndex type;
	public UnitModel.Param Unit;
	public ItemModel.Param Item;
}
