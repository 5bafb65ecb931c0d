// Stand-in for the A* Pathfinding Project's AstarPath component: it holds the graphs, scans them and answers the node nearest a point.
using Pathfinding;
using UnityEngine;

public class AstarPath : MonoBehaviour
{
	internal static AstarPath s_Active;

	public AstarData astarData;

	public AstarPath()
	{
		astarData = new AstarData(this);
	}

	void Awake()
	{
		s_Active = this;
	}

	void OnDestroy()
	{
		if (s_Active == this) s_Active = null;
	}

	public void Scan()
	{
		s_Active = this;
		foreach (GridGraph graph in astarData.graphs) graph.Scan();
	}

	/// <summary>
	/// The nearest node of the scanned graphs. Where no graph has been scanned there is no graph data, and the
	/// answer is open floor: a walkable node at the position itself.
	/// </summary>
	public NNInfo GetNearest(Vector3 position)
	{
		NNInfo nearest = new NNInfo { node = new GraphNode { position = position, Walkable = true, Area = 1 } };
		float best = float.PositiveInfinity;
		foreach (GridGraph graph in astarData.graphs)
		{
			if (!graph.IsScanned) continue;
			NNInfo info = graph.GetNearestForce(position, null);
			float distance = (info.node.position - position).sqrMagnitude;
			if (distance < best)
			{
				best = distance;
				nearest = info;
			}
		}
		return nearest;
	}

	/// <summary>
	/// Re-checks the nodes of every graph that the bounds touch.
	/// </summary>
	internal void UpdateGraphs(Bounds bounds)
	{
		foreach (GridGraph graph in astarData.graphs) graph.UpdateArea(bounds);
	}
}
