// Part of the Unity engine stand-in: the base of every engine object (identity, destroyed-is-null, Instantiate, Destroy, Find).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Host;

namespace UnityEngine
{
	public class Object
	{
		static int s_NextInstanceID;

		int m_InstanceID = ++s_NextInstanceID;
		string m_Name = "";
		internal bool m_Destroyed;

		public virtual string name
		{
			get => m_Name;
			set => m_Name = value;
		}

		public int GetInstanceID() => m_InstanceID;

		internal static bool IsAlive(Object obj) => !ReferenceEquals(obj, null) && !obj.m_Destroyed;

		public static implicit operator bool(Object exists) => IsAlive(exists);

		public static bool operator ==(Object x, Object y)
		{
			bool xAlive = IsAlive(x), yAlive = IsAlive(y);
			if (!xAlive || !yAlive) return xAlive == yAlive;
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y) => !(x == y);

		public override bool Equals(object other)
		{
			if (other is Object obj) return this == obj;
			return other == null && !IsAlive(this);
		}

		public override int GetHashCode() => m_InstanceID;

		public override string ToString() => IsAlive(this) ? $"{name} ({GetType().FullName})" : "null";

		public static Object Instantiate(Object original) => ObjectCloner.Clone(original, null, null);

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => ObjectCloner.Clone(original, position, rotation);

		public static T Instantiate<T>(T original) where T : Object => (T)ObjectCloner.Clone(original, null, null);

		internal Object CloneShallow()
		{
			Object copy = (Object)MemberwiseClone();
			copy.m_InstanceID = ++s_NextInstanceID;
			return copy;
		}

		public static void Destroy(Object obj) => Destroy(obj, 0f);

		public static void Destroy(Object obj, float t)
		{
			if (!IsAlive(obj)) return;
			EngineLoop.QueueDestroy(obj, Time.time + t);
		}

		public static void DestroyImmediate(Object obj)
		{
			if (!IsAlive(obj)) return;
			obj.DestroyNow();
		}

		internal virtual void DestroyNow()
		{
			m_Destroyed = true;
		}

		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectsOfType(typeof(T)).FirstOrDefault();

		public static Object[] FindObjectsOfType(Type type)
		{
			var found = new List<Object>();
			foreach (GameObject gameObject in EngineLoop.SceneObjects())
			{
				if (!gameObject.activeInHierarchy) continue;
				if (type.IsInstanceOfType(gameObject)) found.Add(gameObject);
				foreach (Component component in gameObject.m_Components)
				{
					if (type.IsInstanceOfType(component)) found.Add(component);
				}
			}
			var typed = (Object[])Array.CreateInstance(type, found.Count);
			found.CopyTo(typed);
			return typed;
		}

		public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
	}
}
