// Part of the Unity engine stand-in: scene render settings, kept and not drawn.
namespace UnityEngine
{
	public static class RenderSettings
	{
		public static bool fog { get; set; }
	}
}
