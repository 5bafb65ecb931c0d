// Part of the Unity engine stand-in: a running coroutine and the scheduler that resumes coroutines in the engine's order.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public sealed class Coroutine : YieldInstruction
	{
		internal enum Wait
		{
			None,
			NextFrame,
			Seconds,
			EndOfFrame,
			Condition,
			Routine,
		}

		static readonly List<Coroutine> s_Running = new List<Coroutine>();

		internal readonly MonoBehaviour m_Owner;
		internal readonly IEnumerator m_Routine;
		internal readonly string m_MethodName;
		internal bool m_Done;
		Wait m_Wait;
		int m_YieldFrame;
		float m_ResumeTime;
		object m_Condition;
		readonly List<Coroutine> m_Waiters = new List<Coroutine>();

		Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			m_Owner = owner;
			m_Routine = routine;
			m_MethodName = methodName;
		}

		internal static Coroutine Run(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			var coroutine = new Coroutine(owner, routine, methodName);
			s_Running.Add(coroutine);
			coroutine.Step();
			return coroutine;
		}

		// Runs the routine up to its next yield and notes what it waits for.
		void Step()
		{
			while (!m_Done)
			{
				if (!Object.IsAlive(m_Owner))
				{
					StopWhere(coroutine => coroutine == this);
					return;
				}
				object current;
				try
				{
					if (!m_Routine.MoveNext())
					{
						Finish();
						return;
					}
					current = m_Routine.Current;
				}
				catch (Exception exception)
				{
					Debug.LogException(exception);
					Finish();
					return;
				}
				if (m_Done) return;
				m_YieldFrame = Time.frameCount;
				switch (current)
				{
					case null:
						m_Wait = Wait.NextFrame;
						return;
					case WaitForSeconds wait:
						m_Wait = Wait.Seconds;
						m_ResumeTime = Time.time + wait.m_Seconds;
						return;
					case WaitForEndOfFrame _:
						m_Wait = Wait.EndOfFrame;
						return;
					case Coroutine awaited:
						if (Await(awaited)) return;
						continue;
					case IEnumerator nested:
						if (Await(Run(m_Owner, nested, null))) return;
						continue;
					default:
						// Any yielded object whose type has a public isDone property is polled
						// once a frame until that property reads true. Unity waits this way only
						// for its own kinds, such as AsyncOperation, and resumes after a single
						// frame for any other object.
						m_Wait = IsDoneProperty(current.GetType()) != null ? Wait.Condition : Wait.NextFrame;
						m_Condition = current;
						return;
				}
			}
		}

		bool Await(Coroutine awaited)
		{
			if (awaited == null || awaited.m_Done) return false;
			m_Wait = Wait.Routine;
			awaited.m_Waiters.Add(this);
			return true;
		}

		void Finish()
		{
			m_Done = true;
			s_Running.Remove(this);
			ResumeWaiters();
		}

		void ResumeWaiters()
		{
			foreach (Coroutine waiter in m_Waiters.ToArray())
			{
				if (waiter.m_Done || waiter.m_Wait != Wait.Routine) continue;
				waiter.m_Wait = Wait.None;
				waiter.Step();
			}
			m_Waiters.Clear();
		}

		internal static void StopWhere(Func<Coroutine, bool> match)
		{
			Coroutine[] stopped = s_Running.Where(match).ToArray();
			foreach (Coroutine coroutine in stopped)
			{
				coroutine.m_Done = true;
				s_Running.Remove(coroutine);
			}
			foreach (Coroutine coroutine in stopped)
			{
				coroutine.ResumeWaiters();
			}
		}

		static PropertyInfo IsDoneProperty(Type type) => type.GetProperty("isDone", BindingFlags.Instance | BindingFlags.Public);

		bool IsReady(Wait phase)
		{
			switch (phase)
			{
				case Wait.EndOfFrame:
					return m_Wait == phase;
				case Wait.NextFrame:
					if (Time.frameCount <= m_YieldFrame) return false;
					switch (m_Wait)
					{
						case Wait.NextFrame: return true;
						case Wait.Seconds: return Time.time >= m_ResumeTime;
						case Wait.Condition: return (bool)IsDoneProperty(m_Condition.GetType()).GetValue(m_Condition);
						default: return false;
					}
				default:
					return false;
			}
		}

		// Resumes, in start order, the coroutines whose wait ends in this phase of the frame.
		internal static void Resume(Wait phase)
		{
			foreach (Coroutine coroutine in s_Running.ToArray())
			{
				if (coroutine.m_Done || !coroutine.IsReady(phase)) continue;
				if (!Object.IsAlive(coroutine.m_Owner) || !coroutine.m_Owner.m_GameObject.activeInHierarchy) continue;
				coroutine.m_Wait = Wait.None;
				coroutine.Step();
			}
		}

		internal static void Clear() => s_Running.Clear();
	}
}
