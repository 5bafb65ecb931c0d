// Part of the Unity engine stand-in: position, rotation and scale of an object and its place in the hierarchy.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform m_Parent;
		internal readonly List<Transform> m_Children = new List<Transform>();
		Vector3 m_LocalPosition = Vector3.zero;
		Quaternion m_LocalRotation = Quaternion.identity;
		Vector3 m_LocalScale = Vector3.one;

		internal Transform()
		{
		}

		public Vector3 localPosition
		{
			get => m_LocalPosition;
			set => m_LocalPosition = value;
		}

		public Quaternion localRotation
		{
			get => m_LocalRotation;
			set => m_LocalRotation = Quaternion.Normalize(value);
		}

		public Vector3 localScale
		{
			get => m_LocalScale;
			set => m_LocalScale = value;
		}

		public Vector3 position
		{
			get => m_Parent != null ? m_Parent.TransformPoint(m_LocalPosition) : m_LocalPosition;
			set => m_LocalPosition = m_Parent != null ? m_Parent.InverseTransformPoint(value) : value;
		}

		public Quaternion rotation
		{
			get => m_Parent != null ? m_Parent.rotation * m_LocalRotation : m_LocalRotation;
			set => localRotation = m_Parent != null ? Quaternion.Inverse(m_Parent.rotation) * value : value;
		}

		public Vector3 eulerAngles
		{
			get => rotation.eulerAngles;
			set => rotation = Quaternion.Euler(value);
		}

		public Vector3 localEulerAngles
		{
			get => m_LocalRotation.eulerAngles;
			set => localRotation = Quaternion.Euler(value);
		}

		/// <summary>
		/// Multiplies the scales up the parent chain axis by axis and ignores every rotation. Unity
		/// derives lossyScale from the full world matrix, so the two differ under a rotated parent
		/// with non-uniform scale.
		/// </summary>
		public Vector3 lossyScale => m_Parent != null ? Vector3.Scale(m_Parent.lossyScale, m_LocalScale) : m_LocalScale;

		public Vector3 right
		{
			get => rotation * Vector3.right;
			set => rotation = Quaternion.FromToRotation(Vector3.right, value);
		}

		public Vector3 up
		{
			get => rotation * Vector3.up;
			set => rotation = Quaternion.FromToRotation(Vector3.up, value);
		}

		public Vector3 forward
		{
			get => rotation * Vector3.forward;
			set => rotation = Quaternion.LookRotation(value);
		}

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 local = Matrix4x4.TRS(m_LocalPosition, m_LocalRotation, m_LocalScale);
				return m_Parent != null ? m_Parent.localToWorldMatrix * local : local;
			}
		}

		public Matrix4x4 worldToLocalMatrix
		{
			get
			{
				Vector3 inverseScale = new Vector3(Divide(1f, m_LocalScale.x), Divide(1f, m_LocalScale.y), Divide(1f, m_LocalScale.z));
				Matrix4x4 local = Matrix4x4.Scale(inverseScale) * Matrix4x4.Rotate(Quaternion.Inverse(m_LocalRotation)) * Matrix4x4.Translate(-m_LocalPosition);
				return m_Parent != null ? local * m_Parent.worldToLocalMatrix : local;
			}
		}

		public Transform parent
		{
			get => m_Parent;
			set => SetParent(value, true);
		}

		public Transform root
		{
			get
			{
				Transform current = this;
				while (current.m_Parent != null) current = current.m_Parent;
				return current;
			}
		}

		public int childCount => m_Children.Count;

		public void SetParent(Transform parent) => SetParent(parent, true);

		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if (parent == m_Parent) return;
			for (Transform ancestor = parent; ancestor != null; ancestor = ancestor.m_Parent)
			{
				if (ancestor == this) return;
			}
			bool wasActive = gameObject.activeInHierarchy;
			Vector3 worldPosition = position, worldScale = lossyScale;
			Quaternion worldRotation = rotation;
			SetParentRaw(parent);
			if (worldPositionStays)
			{
				position = worldPosition;
				rotation = worldRotation;
				Vector3 parentScale = parent != null ? parent.lossyScale : Vector3.one;
				m_LocalScale = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
			}
			bool nowActive = gameObject.activeInHierarchy;
			if (wasActive != nowActive)
			{
				if (nowActive) gameObject.Activate();
				else gameObject.Deactivate();
			}
		}

		static float Divide(float value, float by) => by != 0f ? value / by : value;

		internal void SetParentRaw(Transform parent)
		{
			m_Parent?.m_Children.Remove(this);
			m_Parent = parent;
			parent?.m_Children.Add(this);
		}

		/// <summary>
		/// An index out of range throws the list's ArgumentOutOfRangeException in this stub, while
		/// Unity throws a UnityException.
		/// </summary>
		public Transform GetChild(int index) => m_Children[index];

		// Finds a descendant by name, or by a path of names joined with '/'.
		public Transform Find(string name)
		{
			Transform current = this;
			foreach (string part in name.Split('/'))
			{
				if (part.Length == 0) continue;
				current = current.m_Children.FirstOrDefault(child => child.gameObject.name == part);
				if (current == null) return null;
			}
			return current;
		}

		public Transform FindChild(string name) => Find(name);

		internal IEnumerable<Transform> Hierarchy()
		{
			yield return this;
			foreach (Transform child in m_Children.ToArray())
			{
				foreach (Transform descendant in child.Hierarchy()) yield return descendant;
			}
		}

		public IEnumerator GetEnumerator() => m_Children.ToArray().GetEnumerator();

		public Vector3 TransformPoint(Vector3 position)
		{
			Vector3 local = m_LocalPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, position);
			return m_Parent != null ? m_Parent.TransformPoint(local) : local;
		}

		public Vector3 InverseTransformPoint(Vector3 position)
		{
			Vector3 inParent = m_Parent != null ? m_Parent.InverseTransformPoint(position) : position;
			Vector3 unrotated = Quaternion.Inverse(m_LocalRotation) * (inParent - m_LocalPosition);
			return new Vector3(Divide(unrotated.x, m_LocalScale.x), Divide(unrotated.y, m_LocalScale.y), Divide(unrotated.z, m_LocalScale.z));
		}

		public Vector3 TransformDirection(Vector3 direction) => rotation * direction;

		public void Rotate(Vector3 eulerAngles) => localRotation = m_LocalRotation * Quaternion.Euler(eulerAngles);

		public void Rotate(float xAngle, float yAngle, float zAngle) => Rotate(new Vector3(xAngle, yAngle, zAngle));

		public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);

		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 direction = worldPosition - position;
			if (direction.sqrMagnitude > 0f) rotation = Quaternion.LookRotation(direction, worldUp);
		}
	}
}
