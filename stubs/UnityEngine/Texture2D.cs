// Part of the Unity engine stand-in: a 2D texture; it keeps its size and holds no pixels.
namespace UnityEngine
{
	public class Texture2D : Texture
	{
		// A blank texture, as a prefab's empty slot gets.
		internal Texture2D()
		{
		}

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}
	}
}
