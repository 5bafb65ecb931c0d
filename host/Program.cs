// The start: does the engine's part with the game's first scene. It creates the scene's root objects (the boot
// managers, as far as they are in the build, each a blank prefab carrying its script), enters the out-game scene
// as the first scene does, runs the given number of frames on the engine stand-in's frame loop, names the
// screens that are open and ends. Unless GAME_SERVER_URL points elsewhere, it starts the API server stand-in
// beside the game for the run. Usage: dotnet run --project host -- [frames]
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.Host;
using Debug = UnityEngine.Debug;

public static class Program
{
	// The first scene's root objects, in the order they wake.
	static readonly string[] SceneRoots =
	{
		"SceneManager", "GlobalDataManager", "NetworkManager", "MessageManager", "ResourceManager", "TimeManager",
		"SoundManager", "EffectManager", "GraphicsManager", "CutSceneManager", "CachedObjectManager",
		"NotificationManager", "NotifyBoardManager", "PurchaseListManager", "NativeReceiver", "ShopReceiver",
		"MaskManager", "CoopManager", "Gesture",
	};

	public static int Main(string[] args)
	{
		int frames = args.Length > 0 ? int.Parse(args[0]) : 300;
		Process server = Environment.GetEnvironmentVariable("GAME_SERVER_URL") == null ? StartServer() : null;
		Assembly game = Assembly.Load("Game");
		foreach (string name in SceneRoots)
		{
			if (game.GetType(name) == null && typeof(UICamera).Assembly.GetType(name) == null)
			{
				Debug.Log(name + " is not in the build yet");
				continue;
			}
			GameObject root = (GameObject)UnityEngine.Object.Instantiate(Resources.Load(name));
			root.name = name;
		}
		Type sceneManager = game.GetType("SceneManager");
		if (sceneManager != null)
		{
			sceneManager.GetMethod("ChangeScene").Invoke(null, new object[] { Enum.Parse(sceneManager.GetNestedType("Scene"), "OutGame") });
		}
		for (int frame = 0; frame < frames && !EngineLoop.QuitRequested; frame++)
		{
			EngineLoop.RunFrame();
		}
		Type screen = game.GetType("UIController");
		if (screen != null)
		{
			foreach (UnityEngine.Object open in UnityEngine.Object.FindObjectsOfType(screen))
			{
				Debug.Log("open: " + open.name);
			}
		}
		Debug.Log("ran " + frames + " frames");
		if (server != null && !server.HasExited)
		{
			server.Kill();
		}
		return 0;
	}

	// Starts stubs/GameServer (built beside the host) and waits until it listens.
	static Process StartServer()
	{
		var listening = new ManualResetEventSlim();
		var info = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "GameServer.dll")) { RedirectStandardOutput = true };
		Process server = Process.Start(info);
		server.OutputDataReceived += (sender, line) =>
		{
			if (line.Data == null) return;
			Console.WriteLine(line.Data);
			listening.Set();
		};
		server.BeginOutputReadLine();
		listening.Wait(TimeSpan.FromSeconds(20));
		return server;
	}
}
