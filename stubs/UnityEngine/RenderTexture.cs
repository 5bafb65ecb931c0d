// Part of the Unity engine stand-in: a texture cameras render into; it keeps its size and format and holds no pixels.
namespace UnityEngine
{
	public class RenderTexture : Texture
	{
		public int depth;
		public RenderTextureFormat format;

		// A blank texture, as a prefab's empty slot gets.
		internal RenderTexture()
		{
		}

		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			this.width = width;
			this.height = height;
			this.depth = depth;
			this.format = format;
		}

		public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default)
		{
		}

		public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0, RenderTextureFormat format = RenderTextureFormat.Default)
		{
			return new RenderTexture(width, height, depthBuffer, format);
		}

		public static void ReleaseTemporary(RenderTexture temp)
		{
			if (temp != null) DestroyImmediate(temp);
		}

		// Frees the texture's pixels; the stand-in holds none.
		public void Release()
		{
		}
	}

	public enum RenderTextureFormat
	{
		ARGB32 = 0,
		Depth = 1,
		ARGBHalf = 2,
		Default = 7,
	}
}
