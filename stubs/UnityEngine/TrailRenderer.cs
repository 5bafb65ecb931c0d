// Part of the Unity engine stand-in: a trail behind a moving object (draws nothing).
namespace UnityEngine
{
	public class TrailRenderer : Renderer
	{
	}
}
