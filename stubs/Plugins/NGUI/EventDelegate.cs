// Part of the NGUI stand-in: a method of a behaviour, named in a prefab or in code, called when an event happens.
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

public class EventDelegate
{
	const BindingFlags MethodFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

	[SerializeField] MonoBehaviour m_Target;
	[SerializeField] string m_MethodName;

	public EventDelegate()
	{
	}

	public EventDelegate(MonoBehaviour target, string methodName)
	{
		m_Target = target;
		m_MethodName = methodName;
	}

	// Calls the parameterless method of that name, looked up on the target's class and its bases.
	public bool Execute()
	{
		if (m_Target == null || string.IsNullOrEmpty(m_MethodName)) return false;
		for (System.Type type = m_Target.GetType(); type != null; type = type.BaseType)
		{
			MethodInfo method = type.GetMethod(m_MethodName, MethodFlags | BindingFlags.DeclaredOnly, null, System.Type.EmptyTypes, null);
			if (method == null) continue;
			try
			{
				method.Invoke(m_Target, null);
			}
			catch (TargetInvocationException exception)
			{
				ExceptionDispatchInfo.Capture(exception.InnerException).Throw();
			}
			return true;
		}
		Debug.LogError("EventDelegate: " + m_Target.GetType().Name + " has no method " + m_MethodName + "()");
		return false;
	}

	// Runs every delegate of the list; delegates may add to or remove from the list while it runs.
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		foreach (EventDelegate eventDelegate in list.ToArray())
		{
			if (eventDelegate != null) eventDelegate.Execute();
		}
	}
}
