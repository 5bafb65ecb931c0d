// Part of the Unity engine stand-in: shaders by name and global shader values; nothing is compiled or drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Shader : Object
	{
		private static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
		private static readonly Dictionary<string, object> s_Globals = new Dictionary<string, object>();

		// A blank shader, as a prefab's empty slot gets.
		private Shader()
		{
		}

		private Shader(string name)
		{
			this.name = name;
		}

		public static Shader Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			if (!s_Shaders.TryGetValue(name, out Shader shader))
			{
				shader = new Shader(name);
				s_Shaders[name] = shader;
			}
			return shader;
		}

		public static void SetGlobalVector(string propertyName, Vector4 vector) => s_Globals[propertyName] = vector;
		public static void SetGlobalColor(string propertyName, Color color) => s_Globals[propertyName] = color;
	}
}
