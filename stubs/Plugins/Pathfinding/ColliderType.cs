// Stand-in for the A* Pathfinding Project's collision shape choice.
namespace Pathfinding
{
	public enum ColliderType
	{
		Capsule,
	}
}
