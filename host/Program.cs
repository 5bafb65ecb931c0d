// The start: does the engine's part with the game's first scene. It creates the scene's root objects (the boot
// managers, as far as they are in the build, each a blank prefab carrying its script), enters the out-game scene
// as the first scene does, runs the given number of frames on the engine stand-in's frame loop and ends.
// Usage: dotnet run --project host -- [frames]
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.Host;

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
		Debug.Log("ran " + frames + " frames");
		return 0;
	}
}
