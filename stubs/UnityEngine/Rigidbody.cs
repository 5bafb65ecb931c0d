// Part of the Unity engine stand-in: a body moved each physics step by its velocity, forces and gravity; it rests on colliders it meets.
namespace UnityEngine
{
	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public float mass = 1f;
		public bool isKinematic;
		public bool useGravity = true;

		private Vector3 m_Force;
		private bool m_Sleeping;

		public void AddForce(Vector3 force)
		{
			m_Force += force;
			m_Sleeping = false;
		}

		public void Sleep() => m_Sleeping = true;
		public void WakeUp() => m_Sleeping = false;

		internal void Step(float deltaTime)
		{
			if (isKinematic || m_Sleeping || deltaTime <= 0f)
			{
				m_Force = Vector3.zero;
				return;
			}
			velocity += m_Force / Mathf.Max(mass, 1e-6f) * deltaTime;
			m_Force = Vector3.zero;
			if (useGravity) velocity += Physics.gravity * deltaTime;
			Vector3 motion = velocity * deltaTime;
			float distance = motion.magnitude;
			if (distance <= 0f) return;

			// The body is swept as the sphere around its colliders; a solid collider in the way stops
			// it there; the rest of the move and the velocity slide along the surface.
			Collider own = GetComponent<Collider>();
			if (own != null && own.IsLive && !own.isTrigger)
			{
				PhysicsShape shape = own.GetShape();
				Vector3 direction = motion / distance;
				if (Physics.SweepSolid(this, shape.boundCenter, shape.boundRadius, direction, distance, out RaycastHit hit))
				{
					Vector3 rest = direction * (distance - hit.distance);
					motion = direction * hit.distance + rest - hit.normal * Vector3.Dot(rest, hit.normal);
					float into = Vector3.Dot(velocity, hit.normal);
					if (into < 0f) velocity -= hit.normal * into;
				}
			}
			transform.position += motion;
		}
	}
}
