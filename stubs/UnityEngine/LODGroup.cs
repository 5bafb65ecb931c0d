// Part of the Unity engine stand-in: level-of-detail groups; a forced level is kept (nothing is drawn).
namespace UnityEngine
{
	public class LODGroup : Component
	{
		internal int m_ForcedLevel = -1;

		// -1 hands the choice back to the engine.
		public void ForceLOD(int index) => m_ForcedLevel = index;
	}
}
