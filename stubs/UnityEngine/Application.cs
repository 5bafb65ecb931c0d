// Part of the Unity engine stand-in: the running application; its data lives under GAME_DATA_DIR (default ".run").
using System;
using System.IO;
using System.Reflection;
using UnityEngine.Host;

namespace UnityEngine
{
	public static class Application
	{
		public static bool isPlaying => true;

		public static int targetFrameRate { get; set; } = -1;

		public static string persistentDataPath => Folder("persistent");

		// The version of the program that runs the game.
		public static string version => (Assembly.GetEntryAssembly()?.GetName().Version ?? new Version(1, 0, 0)).ToString(3);

		// Asks the frame loop to stop; the host ends when it sees the request.
		public static void Quit() => EngineLoop.QuitRequested = true;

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
