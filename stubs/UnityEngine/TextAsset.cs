// Part of the Unity engine stand-in: a text or data file among the game's resources (Resources.Load reads it).
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		public TextAsset()
		{
		}

		internal TextAsset(byte[] bytes)
		{
			this.bytes = bytes;
		}

		public byte[] bytes { get; } = new byte[0];

		public string text => Encoding.UTF8.GetString(bytes);
	}
}
