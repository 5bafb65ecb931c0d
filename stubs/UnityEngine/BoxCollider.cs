// Part of the Unity engine stand-in: a box collider, centre and size in the object's local space.
namespace UnityEngine
{
	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		internal override PhysicsShape GetShape()
		{
			Vector3 scale = AbsScale(transform.lossyScale);
			return PhysicsShape.Box(transform.TransformPoint(center), transform.rotation, Vector3.Scale(size * 0.5f, scale));
		}
	}
}
