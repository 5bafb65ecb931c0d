// Stand-in for the A* Pathfinding Project's grid connection count.
namespace Pathfinding
{
	public enum NumNeighbours
	{
		Four,
		Eight,
	}
}
