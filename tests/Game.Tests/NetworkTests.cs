using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

// Requests through the game's own callers, the real NetworkManager and the API server stand-in: the answer fills
// the caller's model, and a refused request reaches the caller's error dialog.
public class NetworkTests : ScreenTest
{
	[Fact]
	public void TapToStartRegistersTheNewPlayerAndFillsThePlayerFromTheAnswer()
	{
		UI_Title title = OutGameTests.OpenTitle();

		Assert.True(UICamera.Click(title.transform.Find("Button (btn_start)").gameObject));
		GlobalDataManager data = Singleton<GlobalDataManager>.I;
		Assert.True(OutGameTests.RunUntil(() => !string.IsNullOrEmpty(data.m_Account.token)));

		Assert.Equal(OutGameManager.Scene.StartupDownload, Singleton<OutGameManager>.I.GetCurrentScene());
		Assert.Contains(server.Requests, line => line.StartsWith("ajax/user/regist"));
		Assert.Equal(1, data.m_Player.info.id);
		Assert.Equal(1, data.m_Player.status.level);
		Assert.Single(data.m_Player.stockCards);
		Assert.False(string.IsNullOrEmpty(data.m_Account.userHash));
		// The session cookie the server handed out is kept as the account token.
		Assert.StartsWith("sid=", data.m_Account.token);
		Assert.False(Singleton<UIManager>.I.CommonUI.IsOpenDialog());
	}

	[Fact]
	public void AfterTheTutorialTheStartOpensTheAreaScreen()
	{
		UI_Title title = OutGameTests.OpenTitleAfterTutorial();

		Assert.True(UICamera.Click(title.transform.Find("Button (btn_start)").gameObject));
		Assert.True(OutGameTests.RunUntil(() => UnityEngine.Object.FindObjectOfType<UI_Area>() != null));
		UI_Area area = UnityEngine.Object.FindObjectOfType<UI_Area>();

		// The area's locations stand on the map once the opening is done.
		Assert.True(OutGameTests.RunUntil(() => area.m_MapInfo.m_3DRoot.GetComponentInChildren<UI_AreaLocation>() != null));
		Assert.True(area.gameObject.activeInHierarchy);

		// The first visit asks for the recommended graphics setting while the screen is held; once
		// answered, the rest of the chain runs and lets the map go.
		UI_Common common = Singleton<UIManager>.I.CommonUI;
		Assert.True(OutGameTests.RunUntil(() => common.IsOpenDialog()));
		GameObject overAll = area.transform.Find("m_OverAll").gameObject;
		Assert.True(overAll.activeSelf);
		Assert.True(UICamera.Click(common.CurrentDialog.transform.Find("Anchor/Button No").gameObject));
		Assert.True(OutGameTests.RunUntil(() => !overAll.activeSelf));
		Assert.True(Singleton<GlobalDataManager>.I.m_CommonSaveData.isGraphicsRecommended);
		Assert.False(common.IsOpenDialog());
	}

	[Fact]
	public void RefusedRegisterOpensTheRetryDialogAndNoResetsTheRegionAndGoesToFatal()
	{
		UI_Title title = OutGameTests.OpenTitle();
		GlobalDataManager data = Singleton<GlobalDataManager>.I;
		data.m_Account.region = -1;

		Assert.True(UICamera.Click(title.transform.Find("Button (btn_start)").gameObject));
		UI_Common common = Singleton<UIManager>.I.CommonUI;
		Assert.True(OutGameTests.RunUntil(() => common.IsOpenDialog()));

		// A retry question: Yes sends the register again, No gives up.
		Assert.True(common.CurrentDialog.transform.Find("Anchor/Button Yes").gameObject.activeSelf);
		Assert.True(string.IsNullOrEmpty(data.m_Account.token));
		Assert.True(UICamera.Click(common.CurrentDialog.transform.Find("Anchor/Button No").gameObject));
		Transform screens = Singleton<UIManager>.I.UIParent.transform;
		Assert.True(OutGameTests.RunUntil(() => screens.Find("UI_Fatal(Clone)") != null));
		Assert.Equal(OutGameManager.Scene.Fatal, Singleton<OutGameManager>.I.GetCurrentScene());
		Assert.True(title == null);
		Assert.Equal(0, data.m_Account.region);
	}
}

// The API server stand-in run as the host runs it (dotnet GameServer.dll) on a free port of 127.0.0.1, with its
// own state file, and the game's data folder in a fresh place; stopped at the end. Requests holds the lines the
// server logs, one a request.
public sealed class GameServerProcess : IDisposable
{
	static string s_ServerDll;
	Process m_Process;
	readonly int m_Port;
	readonly string m_Folder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
	readonly List<string> m_Requests = new List<string>();

	// state: the server's state file to start from (a fresh server without it).
	public GameServerProcess(string state = null)
	{
		Directory.CreateDirectory(m_Folder);
		if (state != null) File.WriteAllText(Path.Combine(m_Folder, "state.json"), state);
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", Path.Combine(m_Folder, "data"));
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:" + port + "/");
		// NetworkManager reads the setting once per process: the server goes where the game looks.
		m_Port = new Uri(NetworkManager.APP_HOST).Port;
		Current = this;
		Start();
	}

	// The server of the running test.
	public static GameServerProcess Current { get; private set; }

	// Stops the server, lets edit change its state file, and starts it again where the game looks.
	public void Restart(Action<JsonObject> edit)
	{
		m_Process.Kill();
		m_Process.WaitForExit();
		string path = Path.Combine(m_Folder, "state.json");
		JsonObject state = JsonNode.Parse(File.ReadAllText(path)).AsObject();
		edit(state);
		File.WriteAllText(path, state.ToJsonString());
		Start();
	}

	void Start()
	{
		var info = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true };
		info.ArgumentList.Add(ServerDll());
		info.ArgumentList.Add(m_Port.ToString());
		info.Environment["GAME_SERVER_STATE"] = Path.Combine(m_Folder, "state.json");
		var listening = new ManualResetEventSlim();
		m_Process = Process.Start(info);
		m_Process.OutputDataReceived += (sender, line) =>
		{
			if (line.Data == null) return;
			lock (m_Requests) m_Requests.Add(line.Data);
			listening.Set();
		};
		m_Process.BeginOutputReadLine();
		Assert.True(listening.Wait(TimeSpan.FromSeconds(30)));
	}

	public List<string> Requests
	{
		get { lock (m_Requests) return new List<string>(m_Requests); }
	}

	// Another player's request straight to the server, its session kept by the client: the parsed answer.
	public static JsonObject Post(HttpClient client, string path, string body)
	{
		HttpResponseMessage response = client.PostAsync(NetworkManager.APP_HOST + path, new StringContent(body, Encoding.UTF8, "application/json")).Result;
		return JsonNode.Parse(response.Content.ReadAsStringAsync().Result).AsObject();
	}

	// GameServer.dll beside the tests, or else built from stubs/GameServer once.
	static string ServerDll([CallerFilePath] string thisFile = "")
	{
		string beside = Path.Combine(AppContext.BaseDirectory, "GameServer.dll");
		if (File.Exists(beside)) return beside;
		if (s_ServerDll != null) return s_ServerDll;
		string project = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(thisFile), "../../stubs/GameServer/GameServer.csproj"));
		string artifacts = Path.Combine(Path.GetTempPath(), "game-tests-server-" + Environment.ProcessId);
		var build = Process.Start(new ProcessStartInfo("dotnet", new[] { "build", project, "--artifacts-path", artifacts, "-nologo", "-v", "q" }) { RedirectStandardOutput = true });
		build.StandardOutput.ReadToEnd();
		build.WaitForExit();
		s_ServerDll = Path.Combine(artifacts, "bin", "GameServer", "debug", "GameServer.dll");
		return s_ServerDll;
	}

	public void Dispose()
	{
		if (!m_Process.HasExited) m_Process.Kill();
		m_Process.WaitForExit();
		m_Process.Dispose();
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", null);
		try
		{
			Directory.Delete(m_Folder, true);
		}
		catch (IOException)
		{
		}
	}
}
