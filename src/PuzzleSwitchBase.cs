using UnityEngine;
public class PuzzleSwitchBase : PlacementObject
{
	public enum SymbolType { Alpha, Beta, Gamma, COUNT }
}
