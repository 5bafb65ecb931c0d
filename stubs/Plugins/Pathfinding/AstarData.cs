// Stand-in for the A* Pathfinding Project's graph store: the graphs of one AstarPath.
using System;
using System.Collections.Generic;

namespace Pathfinding
{
	public class AstarData
	{
		readonly AstarPath m_Owner;

		public GridGraph[] graphs = new GridGraph[0];
		public GridGraph gridGraph;

		public AstarData(AstarPath owner)
		{
			m_Owner = owner;
		}

		public GridGraph AddGraph(Type type)
		{
			GridGraph graph = (GridGraph)Activator.CreateInstance(type);
			graph.active = m_Owner;
			List<GridGraph> list = new List<GridGraph>(graphs);
			list.Add(graph);
			graphs = list.ToArray();
			return graph;
		}
	}
}
