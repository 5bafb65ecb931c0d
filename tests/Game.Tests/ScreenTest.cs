using System;
using System.IO;
using UnityEngine.Host;

// Base of the tests that run the game against the API server stand-in: each test starts and ends on an empty
// scene with its own server, and errors holds what the engine stand-in logs to Console.Error meanwhile.
public abstract class ScreenTest : IDisposable
{
	protected readonly GameServerProcess server;
	protected readonly StringWriter errors = new StringWriter();
	readonly TextWriter m_ConsoleError = Console.Error;

	protected ScreenTest(string state = null)
	{
		server = new GameServerProcess(state);
		EngineLoop.Reset();
		Console.SetError(errors);
	}

	// Coming back from a quest sets the out-game scene's first screen to the area; the next test starts at the title.
	public virtual void Dispose()
	{
		EngineLoop.Reset();
		OutGameManager.m_DefaultScene = OutGameManager.Scene.Title;
		Console.SetError(m_ConsoleError);
		server.Dispose();
	}
}
