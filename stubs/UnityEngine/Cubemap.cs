// Part of the Unity engine stand-in: a cube texture for reflections; it holds no pixels.
namespace UnityEngine
{
	public sealed class Cubemap : Texture
	{
	}
}
