// Part of the Unity engine stand-in: the base of the colliders; its world-space shape feeds Physics.
using System.Collections.Generic;

namespace UnityEngine
{
	public abstract class Collider : Component
	{
		// Every collider made, so that queries need not walk the scene.
		private static readonly List<Collider> s_Colliders = new List<Collider>();

		public bool enabled = true;
		public bool isTrigger;

		protected Collider()
		{
			s_Colliders.Add(this);
		}

		public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

		public Bounds bounds => GetShape().bounds;

		public Vector3 ClosestPointOnBounds(Vector3 position)
		{
			Bounds box = bounds;
			return Vector3.Min(Vector3.Max(position, box.min), box.max);
		}

		// Whether the collider takes part in queries and triggers now: enabled, in the scene (not a
		// prefab) and active.
		internal bool IsLive => Object.IsAlive(this) && enabled && gameObject != null && gameObject.m_InScene && gameObject.activeInHierarchy;

		internal static List<Collider> LiveColliders()
		{
			s_Colliders.RemoveAll(collider => !Object.IsAlive(collider));
			return s_Colliders.FindAll(collider => collider.IsLive);
		}

		internal abstract PhysicsShape GetShape();

		// The largest scale across the given axes, as the engine swells round shapes.
		internal static float MaxScale(Vector3 scale) => Mathf.Max(Mathf.Abs(scale.x), Mathf.Max(Mathf.Abs(scale.y), Mathf.Abs(scale.z)));

		internal static Vector3 AbsScale(Vector3 scale) => new Vector3(Mathf.Abs(scale.x), Mathf.Abs(scale.y), Mathf.Abs(scale.z));
	}
}
