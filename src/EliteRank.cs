/// <summary>
/// エリートランク. The numbers are the ranks that UI_FaceIcon.SetElite gives a frame: copper, silver,
/// gold and diamond; 0 has no frame.
/// </summary>
public enum EliteRank
{
	None = 0,
	Copper,
	Silver,
	Gold,
	Diamond,
}
