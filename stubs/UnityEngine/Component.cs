// Part of the Unity engine stand-in: the base of everything attached to a GameObject.
using System;

namespace UnityEngine
{
	/// <summary>
	/// This stub has no tag, CompareTag, SendMessageUpwards or BroadcastMessage, all of which
	/// Unity's Component offers.
	/// </summary>
	public class Component : Object
	{
		internal GameObject m_GameObject;

		public GameObject gameObject => m_GameObject;

		public Transform transform => m_GameObject?.m_Transform;

		public override string name
		{
			get => m_GameObject != null ? m_GameObject.name : base.name;
			set
			{
				if (m_GameObject != null) m_GameObject.name = value;
				else base.name = value;
			}
		}

		public Collider collider => m_GameObject.collider;
		public Renderer renderer => m_GameObject.renderer;
		public Rigidbody rigidbody => m_GameObject.rigidbody;
		public Camera camera => m_GameObject.camera;
		public Animation animation => m_GameObject.animation;

		public Component GetComponent(Type type) => m_GameObject.GetComponent(type);
		public T GetComponent<T>() => m_GameObject.GetComponent<T>();
		public Component GetComponent(string type) => m_GameObject.GetComponent(type);
		public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();
		public T GetComponentInChildren<T>() => m_GameObject.GetComponentInChildren<T>();
		public T[] GetComponentsInChildren<T>() => m_GameObject.GetComponentsInChildren<T>();
		public T[] GetComponentsInChildren<T>(bool includeInactive) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
		public T GetComponentInParent<T>() => m_GameObject.GetComponentInParent<T>();
		public void SendMessage(string methodName) => m_GameObject.SendMessage(methodName);
		public void SendMessage(string methodName, object value) => m_GameObject.SendMessage(methodName, value);
		public void SendMessage(string methodName, SendMessageOptions options) => m_GameObject.SendMessage(methodName, options);
		public void SendMessage(string methodName, object value, SendMessageOptions options) => m_GameObject.SendMessage(methodName, value, options);
		internal override void DestroyNow()
		{
			if (m_Destroyed) return;
			if (this is Transform)
			{
				Debug.LogError("Destroying the transform component is not permitted; destroy the GameObject instead.");
				return;
			}
			if (this is MonoBehaviour behaviour) behaviour.DestroyBehaviour();
			m_GameObject?.m_Components.Remove(this);
			m_Destroyed = true;
		}
	}

	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1,
	}
}
