// Stand-in for the A* Pathfinding Project's nearest-node constraint; the callers set no limits, so any node qualifies.
namespace Pathfinding
{
	public class NNConstraint
	{
	}
}
