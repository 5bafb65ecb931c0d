// Part of the Unity engine stand-in: the frame loop that the host and the tests drive, and the scene's bookkeeping.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Host
{
	public static partial class EngineLoop
	{
		static readonly List<GameObject> s_SceneObjects = new List<GameObject>();
		static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		static readonly List<(Object target, float time)> s_PendingDestroys = new List<(Object, float)>();
		static readonly Dictionary<string, Type> s_TypesByName = new Dictionary<string, Type>();
		static float s_FixedAccumulator;
		static int s_AssemblyCount;

		// Set by Application.Quit; the host stops running frames once it is set.
		public static bool QuitRequested { get; internal set; }

		// Hooks other parts of the stand-in implement in their own part of this class.
		static partial void FixedStepHook();
		static partial void ResetHook();

		public static void Run(int frames, float deltaTime = 1f / 30f)
		{
			for (int i = 0; i < frames; i++) RunFrame(deltaTime);
		}

		// One engine frame: Start, FixedUpdate steps, Update, coroutines, LateUpdate, end-of-frame coroutines, Destroy.
		public static void RunFrame(float deltaTime = 1f / 30f)
		{
			Time.frameCount++;
			float scaledDelta = deltaTime * Time.timeScale;
			Time.deltaTime = scaledDelta;
			Time.time += scaledDelta;

			RunStarts();

			s_FixedAccumulator += scaledDelta;
			// Every whole fixed step held in the accumulator runs, however many there are, whereas
			// Unity first caps a frame's time at Time.maximumDeltaTime and so limits catch-up. For
			// example, with a timeScale of 1, 1/30 s frames and a fixedDeltaTime of 0.02, the
			// first frame runs one step and keeps 0.0133. The second frame reaches 0.0467 and runs
			// two steps, keeping 0.0067.
			while (Time.fixedDeltaTime > 0f && s_FixedAccumulator >= Time.fixedDeltaTime)
			{
				s_FixedAccumulator -= Time.fixedDeltaTime;
				Time.deltaTime = Time.fixedDeltaTime;
				SendToAll("FixedUpdate");
				FixedStepHook();
			}
			Time.deltaTime = scaledDelta;

			SendToAll("Update");
			Coroutine.Resume(Coroutine.Wait.NextFrame);
			SendToAll("LateUpdate");
			Coroutine.Resume(Coroutine.Wait.EndOfFrame);
			RunDestroys();
		}

		// Destroys every object, forgets every coroutine and loaded resource, and sets Time back to its start.
		public static void Reset()
		{
			foreach (GameObject gameObject in s_SceneObjects.ToArray())
			{
				if (gameObject.m_Destroyed || gameObject.transform.m_Parent != null) continue;
				try
				{
					gameObject.DestroyNow();
				}
				catch (Exception exception)
				{
					Debug.LogException(exception);
				}
			}
			s_SceneObjects.Clear();
			s_Behaviours.Clear();
			s_PendingDestroys.Clear();
			Coroutine.Clear();
			Resources.Clear();
			Time.Reset();
			s_FixedAccumulator = 0f;
			QuitRequested = false;
			ResetHook();
		}

		static void RunStarts()
		{
			for (int pass = 0; pass < 16; pass++)
			{
				MonoBehaviour[] pending = s_Behaviours.Where(behaviour => !behaviour.m_Started && behaviour.m_Awoken).ToArray();
				bool started = false;
				foreach (MonoBehaviour behaviour in pending)
				{
					if (behaviour.m_Started || !Object.IsAlive(behaviour) || !behaviour.isActiveAndEnabled) continue;
					behaviour.m_Started = true;
					started = true;
					behaviour.SendEngineMessage("Start");
				}
				if (!started) return;
			}
		}

		static void SendToAll(string methodName)
		{
			foreach (MonoBehaviour behaviour in s_Behaviours.ToArray())
			{
				if (behaviour.m_Started && Object.IsAlive(behaviour) && behaviour.isActiveAndEnabled && behaviour.HasMessage(methodName)) behaviour.SendEngineMessage(methodName);
			}
		}

		static void RunDestroys()
		{
			for (int pass = 0; pass < 16; pass++)
			{
				var due = s_PendingDestroys.Where(pending => pending.time <= Time.time).ToArray();
				if (due.Length == 0) return;
				s_PendingDestroys.RemoveAll(pending => pending.time <= Time.time);
				foreach (var pending in due)
				{
					if (Object.IsAlive(pending.target)) pending.target.DestroyNow();
				}
			}
		}

		internal static void QueueDestroy(Object target, float time) => s_PendingDestroys.Add((target, time));

		internal static void AddSceneObject(GameObject gameObject) => s_SceneObjects.Add(gameObject);

		internal static void RemoveSceneObject(GameObject gameObject) => s_SceneObjects.Remove(gameObject);

		internal static IEnumerable<GameObject> SceneObjects() => s_SceneObjects.Where(gameObject => !gameObject.m_Destroyed).ToArray();

		internal static void AddBehaviour(MonoBehaviour behaviour) => s_Behaviours.Add(behaviour);

		internal static void RemoveBehaviour(MonoBehaviour behaviour) => s_Behaviours.Remove(behaviour);

		// The class of that simple (or full) name among the loaded assemblies; components first.
		internal static Type FindType(string name)
		{
			Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
			if (assemblies.Length != s_AssemblyCount)
			{
				s_TypesByName.Clear();
				s_AssemblyCount = assemblies.Length;
			}
			if (s_TypesByName.TryGetValue(name, out Type found)) return found;
			var candidates = new List<Type>();
			foreach (Assembly assembly in assemblies)
			{
				Type[] types;
				try
				{
					types = assembly.GetTypes();
				}
				catch (ReflectionTypeLoadException exception)
				{
					types = exception.Types.Where(type => type != null).ToArray();
				}
				candidates.AddRange(types.Where(type => type.Name == name || type.FullName == name));
			}
			found = candidates.OrderBy(type => typeof(Component).IsAssignableFrom(type) ? 0 : 1).FirstOrDefault();
			s_TypesByName[name] = found;
			return found;
		}
	}
}
