using UnityEngine;
using UnityEngine.Host;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Base of the tests that run the engine stand-in: each test starts and ends on an empty scene.
public abstract class EngineTest : System.IDisposable
{
	protected EngineTest() { EngineLoop.Reset(); }
	public void Dispose() { EngineLoop.Reset(); }

	// A manager as the scene holds it, switched off so that only the code under test runs it.
	protected static T Manager<T>() where T : MonoBehaviour
	{
		T m = new GameObject(typeof(T).Name).AddComponent<T>();
		m.enabled = false;
		return m;
	}
}
