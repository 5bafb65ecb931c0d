// Part of the Unity engine stand-in: the scene's lightmaps, kept and not drawn.
namespace UnityEngine
{
	public static class LightmapSettings
	{
		public static LightmapData[] lightmaps { get; set; } = new LightmapData[0];
	}

	public sealed class LightmapData
	{
		public Texture2D lightmapFar;
		public Texture2D lightmapNear;
	}
}
