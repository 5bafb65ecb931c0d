// Part of the Unity engine stand-in: the running application; its data lives under GAME_DATA_DIR (default ".run").
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		public static bool isPlaying => true;

		public static int targetFrameRate { get; set; } = -1;

		public static string persistentDataPath => Folder("persistent");

		internal static string Folder(string name)
		{
			string root = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
			if (string.IsNullOrEmpty(root)) root = Path.Combine(Directory.GetCurrentDirectory(), ".run");
			string folder = Path.GetFullPath(Path.Combine(root, name));
			Directory.CreateDirectory(folder);
			return folder;
		}
	}
}
