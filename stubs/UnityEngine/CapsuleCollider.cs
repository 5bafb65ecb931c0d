// Part of the Unity engine stand-in: a capsule collider along the local X, Y or Z axis (direction 0, 1, 2).
namespace UnityEngine
{
	public class CapsuleCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
		public float height = 2f;
		public int direction = 1;

		internal override PhysicsShape GetShape() => CapsuleShape(transform, center, radius, height, direction);

		/// <summary>
		/// Unity's CapsuleCollider has no such helper; this stub's CharacterController also uses
		/// it, with direction 1.
		/// </summary>
		internal static PhysicsShape CapsuleShape(Transform transform, Vector3 center, float radius, float height, int direction)
		{
			Vector3 scale = AbsScale(transform.lossyScale);
			Vector3 axis = direction == 0 ? Vector3.right : direction == 2 ? Vector3.forward : Vector3.up;
			float axisScale = scale[direction == 0 ? 0 : direction == 2 ? 2 : 1];
			float sideScale = direction == 0 ? Mathf.Max(scale.y, scale.z) : direction == 2 ? Mathf.Max(scale.x, scale.y) : Mathf.Max(scale.x, scale.z);
			float worldRadius = radius * sideScale;
			float halfCore = Mathf.Max(0f, height * axisScale * 0.5f - worldRadius);
			Vector3 worldCenter = transform.TransformPoint(center);
			Vector3 worldAxis = transform.rotation * axis;
			return PhysicsShape.Capsule(worldCenter - worldAxis * halfCore, worldCenter + worldAxis * halfCore, worldRadius);
		}
	}
}
