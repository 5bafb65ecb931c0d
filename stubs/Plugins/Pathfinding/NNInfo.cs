// Stand-in for the A* Pathfinding Project's nearest-node answer.
namespace Pathfinding
{
	public struct NNInfo
	{
		public GraphNode node;
	}
}
