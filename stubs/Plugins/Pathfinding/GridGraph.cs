// Stand-in for the A* Pathfinding Project's grid graph: width by depth nodes of nodeSize around center, each placed on the ground, blocked by obstacles, linked to its neighbours within maxClimb and numbered by connected area.
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
	public class GridGraph
	{
		public class TextureData
		{
			public enum ChannelUse
			{
				None,
				Penalty,
			}

			public bool enabled;
			public Texture2D source;
			public ChannelUse[] channels = new ChannelUse[3];
			public float[] factors = new float[3];

			/// <summary>
			/// The stand-in's textures hold no pixels, so the texture adds no penalty.
			/// </summary>
			public void Initialize()
			{
			}
		}

		public AstarPath active;
		public float nodeSize = 1f;
		public int width;
		public int depth;
		public Vector3 center;
		public int erodeIterations;
		public float maxClimb = 0.4f;
		public NumNeighbours neighbours = NumNeighbours.Eight;
		public bool cutCorners = true;
		public uint initialPenalty;
		public GraphCollision collision = new GraphCollision();
		public TextureData textureData = new TextureData();

		GraphNode[] m_Nodes;

		internal bool IsScanned => m_Nodes != null;
		int m_Width;
		int m_Depth;
		Vector3 m_Origin;

		static readonly int[] s_OffsetX = { 1, 0, -1, 0, 1, -1, -1, 1 };
		static readonly int[] s_OffsetZ = { 0, 1, 0, -1, 1, 1, -1, -1 };

		/// <summary>
		/// Takes width and depth as the node counts: the grid then spans nodeSize times each around center.
		/// </summary>
		public void UpdateSizeFromWidthDepth()
		{
			m_Width = Mathf.Max(width, 1);
			m_Depth = Mathf.Max(depth, 1);
			m_Origin = center - new Vector3(m_Width * nodeSize * 0.5f, 0f, m_Depth * nodeSize * 0.5f);
		}

		/// <summary>
		/// The node whose cell holds the position, or the nearest edge node. Before a scan there is no graph data,
		/// and the answer is open floor: a walkable node at the position itself.
		/// </summary>
		public NNInfo GetNearestForce(Vector3 position, NNConstraint constraint)
		{
			NNInfo info = new NNInfo();
			if (m_Nodes == null)
			{
				info.node = new GraphNode { position = position, Walkable = true, Area = 1 };
				return info;
			}
			int x = Mathf.Clamp((int)Mathf.Floor((position.x - m_Origin.x) / nodeSize), 0, m_Width - 1);
			int z = Mathf.Clamp((int)Mathf.Floor((position.z - m_Origin.z) / nodeSize), 0, m_Depth - 1);
			info.node = m_Nodes[z * m_Width + x];
			return info;
		}

		internal void Scan()
		{
			UpdateSizeFromWidthDepth();
			m_Nodes = new GraphNode[m_Width * m_Depth];
			Collider[] colliders = Object.FindObjectsOfType<Collider>();
			for (int z = 0; z < m_Depth; z++)
			{
				for (int x = 0; x < m_Width; x++)
				{
					GraphNode node = new GraphNode();
					m_Nodes[z * m_Width + x] = node;
					CheckNode(node, x, z, colliders);
				}
			}
			FloodAreas();
		}

		/// <summary>
		/// Re-checks the nodes that the bounds, grown by the collision capsule, cover and renumbers the areas.
		/// </summary>
		internal void UpdateArea(Bounds bounds)
		{
			if (m_Nodes == null) return;
			float margin = collision.diameter * nodeSize * 0.5f + nodeSize;
			int minX = Mathf.Clamp((int)Mathf.Floor((bounds.min.x - margin - m_Origin.x) / nodeSize), 0, m_Width - 1);
			int maxX = Mathf.Clamp((int)Mathf.Floor((bounds.max.x + margin - m_Origin.x) / nodeSize), 0, m_Width - 1);
			int minZ = Mathf.Clamp((int)Mathf.Floor((bounds.min.z - margin - m_Origin.z) / nodeSize), 0, m_Depth - 1);
			int maxZ = Mathf.Clamp((int)Mathf.Floor((bounds.max.z + margin - m_Origin.z) / nodeSize), 0, m_Depth - 1);
			Collider[] colliders = Object.FindObjectsOfType<Collider>();
			for (int z = minZ; z <= maxZ; z++)
			{
				for (int x = minX; x <= maxX; x++) CheckNode(m_Nodes[z * m_Width + x], x, z, colliders);
			}
			FloodAreas();
		}

		void CheckNode(GraphNode node, int x, int z, Collider[] colliders)
		{
			Vector3 point = m_Origin + new Vector3((x + 0.5f) * nodeSize, 0f, (z + 0.5f) * nodeSize);
			node.Walkable = collision.Check(point, nodeSize, colliders, out Vector3 ground);
			node.position = ground;
			node.Penalty = initialPenalty;
		}

		/// <summary>
		/// Numbers the walkable nodes by the connected area they belong to, from 1; blocked nodes get 0.
		/// </summary>
		void FloodAreas()
		{
			foreach (GraphNode node in m_Nodes) node.Area = 0;
			uint area = 0;
			Stack<int> open = new Stack<int>();
			for (int start = 0; start < m_Nodes.Length; start++)
			{
				if (!m_Nodes[start].Walkable || m_Nodes[start].Area != 0) continue;
				area++;
				m_Nodes[start].Area = area;
				open.Push(start);
				while (open.Count > 0)
				{
					int index = open.Pop();
					int x = index % m_Width;
					int z = index / m_Width;
					int count = neighbours == NumNeighbours.Eight ? 8 : 4;
					for (int i = 0; i < count; i++)
					{
						int next = Neighbour(x, z, i);
						if (next < 0 || m_Nodes[next].Area != 0) continue;
						m_Nodes[next].Area = area;
						open.Push(next);
					}
				}
			}
		}

		/// <summary>
		/// The index of the neighbour in direction i that the node at x, z links to, or -1. A diagonal link
		/// needs both side neighbours free unless cutCorners is set.
		/// </summary>
		int Neighbour(int x, int z, int i)
		{
			int nx = x + s_OffsetX[i];
			int nz = z + s_OffsetZ[i];
			if (nx < 0 || nz < 0 || nx >= m_Width || nz >= m_Depth) return -1;
			GraphNode from = m_Nodes[z * m_Width + x];
			GraphNode to = m_Nodes[nz * m_Width + nx];
			if (!to.Walkable || Mathf.Abs(to.position.y - from.position.y) > maxClimb) return -1;
			if (i >= 4 && !cutCorners)
			{
				if (!m_Nodes[z * m_Width + nx].Walkable || !m_Nodes[nz * m_Width + x].Walkable) return -1;
			}
			return nz * m_Width + nx;
		}
	}
}
