// Stand-in for the A* Pathfinding Project's grid collision settings: a capsule test for obstacles and a downward ray for the ground.
using UnityEngine;

namespace Pathfinding
{
	public class GraphCollision
	{
		public bool collisionCheck = true;
		public ColliderType type = ColliderType.Capsule;
		public float diameter = 1f;
		public LayerMask mask;
		public LayerMask heightMask;
		public float height = 2f;
		public float collisionOffset;
		public bool heightCheck = true;
		public float fromHeight = 100f;

		/// <summary>
		/// The ground under the point (the point itself where no ground is found) and whether a capsule standing there is clear.
		/// </summary>
		internal bool Check(Vector3 point, float nodeSize, Collider[] colliders, out Vector3 ground)
		{
			ground = point;
			if (heightCheck && Physics.Raycast(new Ray(point + Vector3.up * fromHeight, Vector3.down), out RaycastHit hit, fromHeight * 1.005f, heightMask))
			{
				ground = hit.point;
			}
			if (!collisionCheck) return true;
			float radius = diameter * nodeSize * 0.5f;
			Vector3 bottom = ground + Vector3.up * (collisionOffset + radius);
			Vector3 top = bottom + Vector3.up * Mathf.Max(height - 2f * radius, 0f);
			foreach (Collider collider in colliders)
			{
				if (collider == null || !collider.enabled || ((int)mask & (1 << collider.gameObject.layer)) == 0) continue;
				for (int i = 0; i <= 2; i++)
				{
					Vector3 sample = Vector3.Lerp(bottom, top, i * 0.5f);
					if ((collider.ClosestPointOnBounds(sample) - sample).sqrMagnitude <= radius * radius) return false;
				}
			}
			return true;
		}
	}
}
