/// <summary>
/// Something that hands out one reward (a present, a town mission reward, an elite or SNS
/// reward): its kind, the id of what it gives under that kind (-1 for the other kinds), how many
/// and how rare, so one icon can show any of them.
/// </summary>
public interface IPresentItemInfo
{
	ulong Id { get; }

	PresentModel.Param.TypeIndex PresentType { get; }

	int Num { get; }

	int Rarity { get; }

	int cId { get; }

	int wId { get; }

	int iId { get; }

	int aId { get; }

	string buildingModelId { get; }

	int Level { get; }
}
