// Part of the Unity engine stand-in: the frame loop's calls into physics and the engine's other services.
namespace UnityEngine.Host
{
	public static partial class EngineLoop
	{
		static partial void FixedStepHook() => Physics.Step();

		static partial void ResetHook()
		{
			Physics.Reset();
			Input.Reset();
		}
	}
}
