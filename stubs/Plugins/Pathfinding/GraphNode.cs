// Stand-in for the A* Pathfinding Project's graph node: its place, walkability, penalty and connected area.
using UnityEngine;

public class GraphNode
{
	public Vector3 position;
	public bool Walkable;
	public uint Penalty;
	public uint Area;
}
