// Part of the Unity engine stand-in: script components; engine messages by name and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Host;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		static readonly Dictionary<(Type, string, int), MethodInfo> s_Methods = new Dictionary<(Type, string, int), MethodInfo>();

		internal bool m_Awoken;
		internal bool m_Started;
		bool m_OnEnableSent;
		bool m_OnDestroySent;

		internal void AwakeAndEnable()
		{
			if (!m_Awoken)
			{
				m_Awoken = true;
				SendEngineMessage("Awake");
			}
			if (m_Enabled && !m_OnEnableSent && IsAlive(this) && m_GameObject.activeInHierarchy)
			{
				m_OnEnableSent = true;
				SendEngineMessage("OnEnable");
			}
		}

		internal void DisableForDeactivation()
		{
			if (m_OnEnableSent)
			{
				m_OnEnableSent = false;
				SendEngineMessage("OnDisable");
			}
			Coroutine.StopWhere(coroutine => coroutine.m_Owner == this);
		}

		internal override void OnEnabledChanged()
		{
			if (m_GameObject == null || !m_GameObject.m_InScene || !m_Awoken || !m_GameObject.activeInHierarchy) return;
			if (m_Enabled && !m_OnEnableSent)
			{
				m_OnEnableSent = true;
				SendEngineMessage("OnEnable");
			}
			else if (!m_Enabled && m_OnEnableSent)
			{
				m_OnEnableSent = false;
				SendEngineMessage("OnDisable");
			}
		}

		internal void SendDestroyMessages()
		{
			if (m_OnEnableSent)
			{
				m_OnEnableSent = false;
				SendEngineMessage("OnDisable");
			}
			if (m_Awoken && !m_OnDestroySent)
			{
				m_OnDestroySent = true;
				SendEngineMessage("OnDestroy");
			}
		}

		internal void DestroyBehaviour()
		{
			if (m_Destroyed) return;
			SendDestroyMessages();
			m_Destroyed = true;
			Coroutine.StopWhere(coroutine => coroutine.m_Owner == this);
			EngineLoop.RemoveBehaviour(this);
		}

		internal static MethodInfo FindMethod(Type type, string methodName, int parameterCount)
		{
			var key = (type, methodName, parameterCount);
			if (s_Methods.TryGetValue(key, out MethodInfo found)) return found;
			for (Type current = type; current != null && current != typeof(MonoBehaviour) && found == null; current = current.BaseType)
			{
				found = current.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(method => method.Name == methodName && method.GetParameters().Length == parameterCount && !method.IsGenericMethodDefinition);
			}
			s_Methods[key] = found;
			return found;
		}

		internal bool HasMessage(string methodName) => FindMethod(GetType(), methodName, 0) != null;

		// Calls a message method the engine sends (Awake, Start, Update, ...); exceptions are logged as the engine does.
		internal void SendEngineMessage(string methodName, params object[] arguments)
		{
			MethodInfo method = FindMethod(GetType(), methodName, arguments.Length);
			if (method != null) Call(method, arguments);
		}

		object Call(MethodInfo method, object[] arguments)
		{
			try
			{
				object result = method.Invoke(this, arguments);
				// Here every message method that returns an IEnumerator is started as a coroutine,
				// Awake and Update included; Unity does this only for some messages, such as
				// Start, and not for Awake or Update.
				if (result is IEnumerator routine && IsAlive(this)) return StartCoroutine(routine);
				return result;
			}
			catch (TargetInvocationException exception)
			{
				Debug.LogException(exception.InnerException ?? exception);
				return null;
			}
		}

		internal bool ReceiveMessage(string methodName, object value)
		{
			MethodInfo method = FindMethod(GetType(), methodName, 1) ?? FindMethod(GetType(), methodName, 0);
			if (method == null) return false;
			object[] arguments = Array.Empty<object>();
			if (method.GetParameters().Length == 1)
			{
				Type parameterType = method.GetParameters()[0].ParameterType;
				arguments = new[] { value == null && parameterType.IsValueType ? Activator.CreateInstance(parameterType) : value };
			}
			Call(method, arguments);
			return true;
		}

		public Coroutine StartCoroutine(IEnumerator routine) => StartCoroutine(routine, null);

		public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);

		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo method = FindMethod(GetType(), methodName, 1) ?? FindMethod(GetType(), methodName, 0);
			if (method == null)
			{
				Debug.LogError($"Coroutine '{methodName}' couldn't be started!");
				return null;
			}
			object[] arguments = method.GetParameters().Length == 1 ? new[] { value } : Array.Empty<object>();
			var routine = (IEnumerator)method.Invoke(this, arguments);
			return StartCoroutine(routine, methodName);
		}

		Coroutine StartCoroutine(IEnumerator routine, string methodName)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (!m_GameObject.activeInHierarchy)
			{
				Debug.LogError($"Coroutine couldn't be started because the game object '{name}' is inactive!");
				return null;
			}
			return Coroutine.Run(this, routine, methodName);
		}

		public void StopCoroutine(string methodName) => Coroutine.StopWhere(coroutine => coroutine.m_Owner == this && coroutine.m_MethodName == methodName);

		public void StopCoroutine(IEnumerator routine) => Coroutine.StopWhere(coroutine => coroutine.m_Owner == this && coroutine.m_Routine == routine);

		public void StopCoroutine(Coroutine routine) => Coroutine.StopWhere(coroutine => coroutine == routine);

		public void StopAllCoroutines() => Coroutine.StopWhere(coroutine => coroutine.m_Owner == this);
	}
}
