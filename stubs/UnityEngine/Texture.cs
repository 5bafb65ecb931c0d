// Part of the Unity engine stand-in: the base of the textures; a texture keeps its size and holds no pixels.
namespace UnityEngine
{
	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}
}
