// Part of the Unity engine stand-in: physics queries computed from the colliders' shapes, layer and pair ignores, and the per-frame step (bodies, trigger messages).
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);

		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

		private static readonly HashSet<(Collider, Collider)> s_IgnoredPairs = new HashSet<(Collider, Collider)>();
		private static readonly bool[,] s_IgnoredLayers = new bool[32, 32];
		private static HashSet<(Collider, Collider)> s_TriggerPairs = new HashSet<(Collider, Collider)>();

		public static bool Raycast(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) => Cast(ray, 0f, maxDistance, layerMask, out RaycastHit _);

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) => Raycast(new Ray(origin, direction), maxDistance, layerMask);

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) => Cast(ray, 0f, maxDistance, layerMask, out hitInfo);

		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) => CastAll(ray, 0f, maxDistance, layerMask).ToArray();

		public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) => Cast(ray, radius, maxDistance, layerMask, out hitInfo);

		public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return CastAll(new Ray(origin, direction), radius, maxDistance, layerMask).ToArray();
		}

		public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
		{
			if (ignore) s_IgnoredPairs.Add(Pair(collider1, collider2));
			else s_IgnoredPairs.Remove(Pair(collider1, collider2));
		}

		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
		{
			s_IgnoredLayers[layer1, layer2] = ignore;
			s_IgnoredLayers[layer2, layer1] = ignore;
		}

		private static (Collider, Collider) Pair(Collider first, Collider second)
		{
			return first.GetInstanceID() <= second.GetInstanceID() ? (first, second) : (second, first);
		}

		private static bool Cast(Ray ray, float radius, float maxDistance, int layerMask, out RaycastHit hitInfo)
		{
			hitInfo = default(RaycastHit);
			bool found = false;
			foreach (RaycastHit hit in CastAll(ray, radius, maxDistance, layerMask))
			{
				if (!found || hit.distance < hitInfo.distance) hitInfo = hit;
				found = true;
			}
			return found;
		}

		private static List<RaycastHit> CastAll(Ray ray, float radius, float maxDistance, int layerMask)
		{
			var hits = new List<RaycastHit>();
			foreach (Collider collider in Collider.LiveColliders())
			{
				if ((layerMask & (1 << collider.gameObject.layer)) == 0) continue;
				if (CastAgainst(collider, ray, radius, maxDistance, out RaycastHit hit)) hits.Add(hit);
			}
			return hits;
		}

		internal static bool CastAgainst(Collider collider, Ray ray, float radius, float maxDistance, out RaycastHit hit)
		{
			hit = default(RaycastHit);
			PhysicsShape shape = collider.GetShape();
			if (!shape.Sweep(ray.origin, ray.direction, radius, maxDistance, out float distance)) return false;
			Vector3 center = ray.GetPoint(distance);
			Vector3 point = radius > 0f ? shape.ClosestPoint(center) : center;
			hit = new RaycastHit { point = point, normal = radius > 0f ? (center - point).normalized : shape.Normal(point), distance = distance, collider = collider };
			return true;
		}

		// The first solid collider, not the body's own, met by a sphere moving from center; one already
		// touched counts when the move goes into it.
		internal static bool SweepSolid(Rigidbody body, Vector3 center, float radius, Vector3 direction, float distance, out RaycastHit hitInfo)
		{
			hitInfo = default(RaycastHit);
			bool found = false;
			foreach (Collider collider in Collider.LiveColliders())
			{
				if (collider.isTrigger || collider.attachedRigidbody == body) continue;
				PhysicsShape shape = collider.GetShape();
				RaycastHit hit;
				if (shape.Distance(center) <= radius + 1e-4f)
				{
					Vector3 point = shape.ClosestPoint(center);
					Vector3 normal = (center - point).sqrMagnitude > 1e-12f ? (center - point).normalized : -direction;
					if (Vector3.Dot(direction, normal) >= 0f) continue;
					hit = new RaycastHit { point = point, normal = normal, distance = 0f, collider = collider };
				}
				else if (!CastAgainst(collider, new Ray(center, direction), radius, distance, out hit))
				{
					continue;
				}
				if (!found || hit.distance < hitInfo.distance) hitInfo = hit;
				found = true;
			}
			return found;
		}

		// Forgets the ignores, the touching trigger pairs and a changed gravity.
		internal static void Reset()
		{
			gravity = new Vector3(0f, -9.81f, 0f);
			s_IgnoredPairs.Clear();
			System.Array.Clear(s_IgnoredLayers, 0, s_IgnoredLayers.Length);
			s_TriggerPairs = new HashSet<(Collider, Collider)>();
		}

		private static bool CanTouch(Collider first, Collider second)
		{
			// No Rigidbody is needed here: two colliders without bodies still pair when either is
			// a trigger, while Unity sends trigger messages only when at least one of the two has
			// a Rigidbody. Two solid colliders never pair, so no OnCollision message is ever sent;
			// Unity sends OnCollisionEnter, Stay and Exit between solid colliders when one has a
			// non-kinematic Rigidbody.
			if (!first.isTrigger && !second.isTrigger) return false;
			if (first.gameObject == second.gameObject) return false;
			if (s_IgnoredLayers[first.gameObject.layer, second.gameObject.layer]) return false;
			return !s_IgnoredPairs.Contains(Pair(first, second));
		}

		// Each fixed step: moves the bodies, then sends OnTriggerEnter, OnTriggerStay and OnTriggerExit
		// between the trigger pairs that began, go on or ended.
		internal static void Step()
		{
			foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>()) body.Step(Time.deltaTime);

			List<Collider> colliders = Collider.LiveColliders();
			var shapes = new List<PhysicsShape>(colliders.Count);
			foreach (Collider collider in colliders) shapes.Add(collider.GetShape());
			var touching = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < colliders.Count; i++)
			{
				for (int j = i + 1; j < colliders.Count; j++)
				{
					if (CanTouch(colliders[i], colliders[j]) && PhysicsShape.Overlap(shapes[i], shapes[j])) touching.Add(Pair(colliders[i], colliders[j]));
				}
			}
			HashSet<(Collider, Collider)> previous = s_TriggerPairs;
			s_TriggerPairs = touching;
			foreach ((Collider, Collider) pair in touching)
			{
				SendTrigger(previous.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter", pair);
			}
			foreach ((Collider, Collider) pair in previous)
			{
				if (!touching.Contains(pair) && pair.Item1.IsLive && pair.Item2.IsLive) SendTrigger("OnTriggerExit", pair);
			}
		}

		private static void SendTrigger(string message, (Collider, Collider) pair)
		{
			SendTrigger(message, pair.Item1, pair.Item2);
			SendTrigger(message, pair.Item2, pair.Item1);
		}

		private static void SendTrigger(string message, Collider receiver, Collider other)
		{
			if (!Object.IsAlive(receiver) || !Object.IsAlive(other) || receiver.gameObject == null) return;
			GameObject target = receiver.gameObject;
			target.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
			Rigidbody body = receiver.attachedRigidbody;
			if (body != null && body.gameObject != target && Object.IsAlive(target)) body.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
		}
	}
}
