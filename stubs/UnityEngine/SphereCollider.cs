// Part of the Unity engine stand-in: a sphere collider, centre in the object's local space.
namespace UnityEngine
{
	public class SphereCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;

		internal override PhysicsShape GetShape() => PhysicsShape.Sphere(transform.TransformPoint(center), radius * MaxScale(transform.lossyScale));
	}
}
