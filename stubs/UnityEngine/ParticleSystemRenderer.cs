// Part of the Unity engine stand-in: the renderer of a particle system (draws nothing).
namespace UnityEngine
{
	public class ParticleSystemRenderer : Renderer
	{
	}
}
