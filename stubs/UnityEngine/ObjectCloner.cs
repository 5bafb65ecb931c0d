// Part of the Unity engine stand-in: Instantiate's deep copy of an object hierarchy, with references inside the copy remapped.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Host;

namespace UnityEngine
{
	static class ObjectCloner
	{
		const int MaximumDepth = 8;
		static readonly object s_Skip = new object();

		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (!Object.IsAlive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null)
			{
				// A data asset is copied by value: its serialized fields' lists and objects are its own.
				Object copy = original.CloneShallow();
				CopyFields(original, copy, new Dictionary<object, object>(ReferenceEqualityComparer.Instance) { [original] = copy }, 0);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var components = new List<(Component, Component)>();
			GameObject root = CopyHierarchy(source, null, map, components);
			foreach (var (from, to) in components)
			{
				CopyFields(from, to, map, 0);
			}
			root.name = source.name + "(Clone)";
			root.transform.localPosition = position ?? source.transform.position;
			root.transform.localRotation = rotation ?? source.transform.rotation;
			foreach (Transform transform in root.transform.Hierarchy())
			{
				GameObject gameObject = transform.gameObject;
				gameObject.m_InScene = true;
				EngineLoop.AddSceneObject(gameObject);
				foreach (Component component in gameObject.m_Components)
				{
					if (component is MonoBehaviour behaviour) EngineLoop.AddBehaviour(behaviour);
				}
			}
			root.Activate();
			return (Object)map[original];
		}

		static GameObject CopyHierarchy(GameObject source, GameObject parent, Dictionary<object, object> map, List<(Component, Component)> components)
		{
			var copy = new GameObject(source.name, false);
			copy.layer = source.layer;
			copy.m_ActiveSelf = source.m_ActiveSelf;
			map[source] = copy;
			map[source.transform] = copy.transform;
			copy.transform.localPosition = source.transform.localPosition;
			copy.transform.localRotation = source.transform.localRotation;
			copy.transform.localScale = source.transform.localScale;
			if (parent != null) copy.transform.SetParentRaw(parent.transform);
			foreach (Component component in source.m_Components)
			{
				if (component is Transform) continue;
				var clone = (Component)Activator.CreateInstance(component.GetType(), true);
				copy.Attach(clone);
				if (component is Behaviour behaviour) ((Behaviour)clone).m_Enabled = behaviour.m_Enabled;
				map[component] = clone;
				components.Add((component, clone));
			}
			foreach (Transform child in source.transform.m_Children)
			{
				CopyHierarchy(child.gameObject, copy, map, components);
			}
			return copy;
		}

		// The engine's own types (and the plug-in stand-ins) keep all their state; scripts keep their serialized fields.
		static bool IsStandIn(Type type) => type.Assembly == typeof(Object).Assembly || type.Assembly.GetName().Name == "Plugins";

		static bool IsCopied(FieldInfo field, bool standIn)
		{
			if (field.IsNotSerialized || typeof(Delegate).IsAssignableFrom(field.FieldType)) return false;
			if (standIn) return true;
			return !field.IsInitOnly && (field.IsPublic || field.IsDefined(typeof(SerializeField), false));
		}

		static void CopyFields(object from, object to, Dictionary<object, object> map, int depth)
		{
			for (Type type = from.GetType(); type != null && type != typeof(MonoBehaviour) && type != typeof(Behaviour) && type != typeof(Component) && type != typeof(Object) && type != typeof(object); type = type.BaseType)
			{
				bool standIn = IsStandIn(type);
				foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!IsCopied(field, standIn)) continue;
					object value = CopyValue(field.GetValue(from), map, depth, standIn);
					if (value != s_Skip) field.SetValue(to, value);
				}
			}
		}

		static object CopyValue(object value, Dictionary<object, object> map, int depth, bool standIn)
		{
			// A null field of a serializable class type stays null in the copy; Unity's serializer
			// would give the copy a new, default-built instance instead.
			if (value == null) return null;
			if (value is Object obj) return map.TryGetValue(obj, out object copy) ? copy : obj;
			Type type = value.GetType();
			if (type.IsPrimitive || type.IsEnum || type.IsValueType || value is string) return value;
			if (value is Delegate || depth >= MaximumDepth) return s_Skip;
			if (type.IsArray && type.GetArrayRank() == 1)
			{
				var array = (Array)value;
				Array copyArray = Array.CreateInstance(type.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
				{
					object element = CopyValue(array.GetValue(i), map, depth + 1, standIn);
					if (element != s_Skip) copyArray.SetValue(element, i);
				}
				return copyArray;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (IList)Activator.CreateInstance(type);
				foreach (object element in (IList)value)
				{
					object elementCopy = CopyValue(element, map, depth + 1, standIn);
					list.Add(elementCopy == s_Skip ? null : elementCopy);
				}
				return list;
			}
			if (standIn && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>))
			{
				var dictionary = (IDictionary)Activator.CreateInstance(type);
				foreach (DictionaryEntry entry in (IDictionary)value)
				{
					object entryCopy = CopyValue(entry.Value, map, depth + 1, standIn);
					dictionary[CopyValue(entry.Key, map, depth + 1, standIn)] = entryCopy == s_Skip ? null : entryCopy;
				}
				return dictionary;
			}
			bool fieldStandIn = IsStandIn(type);
			if (!fieldStandIn && (!type.IsSerializable || (type.Namespace ?? "").StartsWith("System"))) return s_Skip;
			// An instance reached through two fields maps to one shared copy here, and the copy
			// has the value's own runtime type. Unity's plain serialization copies such a class
			// inline for each field, by the field's declared type.
			if (map.TryGetValue(value, out object known)) return known;
			object instance = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(type, true)
				: RuntimeHelpers.GetUninitializedObject(type);
			map[value] = instance;
			CopyFields(value, instance, map, depth + 1);
			return instance;
		}
	}
}
