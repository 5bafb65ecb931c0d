// Part of the Unity engine stand-in: scene objects holding components, activation and the Find family.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Host;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal Transform m_Transform;
		internal bool m_ActiveSelf = true;
		// false for prefabs (Resources.Load) and for copies still being built by Instantiate
		internal bool m_InScene;

		/// <summary>
		/// A plain field that takes any int. Unity's layer setter accepts only 0 to 31 and logs an
		/// error for anything else.
		/// </summary>
		public int layer;
		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, true)
		{
		}

		public GameObject(string name, params Type[] components) : this(name, true)
		{
			foreach (Type type in components) AddComponent(type);
		}

		internal GameObject(string name, bool inScene)
		{
			this.name = name;
			m_Transform = new Transform();
			m_Transform.m_GameObject = this;
			m_Components.Add(m_Transform);
			m_InScene = inScene;
			if (inScene) EngineLoop.AddSceneObject(this);
		}

		public GameObject gameObject => this;

		public Transform transform => m_Transform;

		public Collider collider => GetComponent<Collider>();
		public Renderer renderer => GetComponent<Renderer>();
		public Rigidbody rigidbody => GetComponent<Rigidbody>();
		public Camera camera => GetComponent<Camera>();
		public Animation animation => GetComponent<Animation>();

		public bool activeSelf => m_ActiveSelf;

		public bool activeInHierarchy
		{
			get
			{
				for (Transform current = m_Transform; current != null; current = current.m_Parent)
				{
					if (!current.m_GameObject.m_ActiveSelf) return false;
				}
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value) return;
			bool wasActive = activeInHierarchy;
			m_ActiveSelf = value;
			bool nowActive = activeInHierarchy;
			if (!m_InScene || wasActive == nowActive) return;
			if (nowActive) Activate();
			else Deactivate();
		}

		// Awake and OnEnable down the hierarchy, as the engine does when an object becomes active.
		internal void Activate()
		{
			if (!m_InScene || !activeInHierarchy) return;
			foreach (Component component in m_Components.ToArray())
			{
				if (component is MonoBehaviour behaviour && component.m_GameObject == this && activeInHierarchy) behaviour.AwakeAndEnable();
			}
			foreach (Transform child in m_Transform.m_Children.ToArray())
			{
				if (child.m_GameObject.m_ActiveSelf) child.m_GameObject.Activate();
			}
		}

		internal void Deactivate()
		{
			if (!m_InScene) return;
			foreach (Component component in m_Components.ToArray())
			{
				if (component is MonoBehaviour behaviour) behaviour.DisableForDeactivation();
			}
			foreach (Transform child in m_Transform.m_Children.ToArray())
			{
				if (child.m_GameObject.m_ActiveSelf) child.m_GameObject.Deactivate();
			}
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component AddComponent(string className)
		{
			Type type = EngineLoop.FindType(className);
			return type != null && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract ? AddComponent(type) : null;
		}

		public Component AddComponent(Type componentType)
		{
			if (componentType == typeof(Transform)) return m_Transform;
			var component = (Component)Activator.CreateInstance(componentType, true);
			component.name = name;
			Attach(component);
			if (m_InScene && component is MonoBehaviour behaviour)
			{
				EngineLoop.AddBehaviour(behaviour);
				if (activeInHierarchy) behaviour.AwakeAndEnable();
			}
			return component;
		}

		internal void Attach(Component component)
		{
			component.m_GameObject = this;
			m_Components.Add(component);
		}

		public Component GetComponent(Type type) => m_Components.FirstOrDefault(type.IsInstanceOfType);

		public T GetComponent<T>() => (T)(object)m_Components.FirstOrDefault(component => component is T);

		public Component GetComponent(string type)
		{
			return m_Components.FirstOrDefault(component => component.GetType().Name == type || component.GetType().FullName == type);
		}

		public T[] GetComponents<T>() => m_Components.OfType<T>().ToArray();

		public T GetComponentInChildren<T>() => GetComponentsInChildren<T>(false).FirstOrDefault();

		public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var found = new List<T>();
			CollectInChildren(found, includeInactive);
			return found.ToArray();
		}

		void CollectInChildren<T>(List<T> found, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) return;
			found.AddRange(m_Components.OfType<T>());
			foreach (Transform child in m_Transform.m_Children)
			{
				child.m_GameObject.CollectInChildren(found, includeInactive);
			}
		}

		public T GetComponentInParent<T>()
		{
			for (Transform current = m_Transform; current != null; current = current.m_Parent)
			{
				if (!current.m_GameObject.activeInHierarchy) continue;
				T found = current.m_GameObject.GetComponent<T>();
				if (found != null) return found;
			}
			return default;
		}

		public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);

		public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);

		public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = Deliver(methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver) Debug.LogError($"SendMessage {methodName} has no receiver!");
		}

		bool Deliver(string methodName, object value)
		{
			bool received = false;
			if (!activeInHierarchy) return false;
			foreach (Component component in m_Components.ToArray())
			{
				if (component is MonoBehaviour behaviour && IsAlive(behaviour)) received |= behaviour.ReceiveMessage(methodName, value);
			}
			return received;
		}

		public static GameObject Find(string name)
		{
			if (name.Contains('/'))
			{
				string[] path = name.TrimStart('/').Split('/', 2);
				foreach (GameObject root in EngineLoop.SceneObjects())
				{
					if (root.m_Transform.m_Parent != null || root.name != path[0] || !root.activeInHierarchy) continue;
					Transform found = path.Length > 1 ? root.m_Transform.Find(path[1]) : root.m_Transform;
					if (found != null && found.m_GameObject.activeInHierarchy) return found.m_GameObject;
				}
				return null;
			}
			return EngineLoop.SceneObjects().FirstOrDefault(gameObject => gameObject.name == name && gameObject.activeInHierarchy);
		}

		internal override void DestroyNow()
		{
			if (m_Destroyed) return;
			if (m_InScene && activeInHierarchy) Deactivate();
			// Every script of the hierarchy hears OnDestroy while the rest of the hierarchy still stands.
			SendDestroyMessages();
			DestroyHierarchy();
			m_Transform.SetParentRaw(null);
		}

		void SendDestroyMessages()
		{
			foreach (Transform child in m_Transform.m_Children.ToArray())
			{
				child.m_GameObject.SendDestroyMessages();
			}
			foreach (Component component in m_Components.ToArray())
			{
				if (component is MonoBehaviour behaviour && !behaviour.m_Destroyed) behaviour.SendDestroyMessages();
			}
		}

		void DestroyHierarchy()
		{
			foreach (Transform child in m_Transform.m_Children.ToArray())
			{
				child.m_GameObject.DestroyHierarchy();
			}
			foreach (Component component in m_Components.ToArray())
			{
				if (component is MonoBehaviour behaviour) behaviour.DestroyBehaviour();
				component.m_Destroyed = true;
			}
			m_Destroyed = true;
			EngineLoop.RemoveSceneObject(this);
		}
	}
}
