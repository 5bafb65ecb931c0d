// Part of the Unity engine stand-in: a skinned mesh renderer; keeps its local bounds and draws nothing.
namespace UnityEngine
{
	public class SkinnedMeshRenderer : Renderer
	{
		public Bounds localBounds;
	}
}
