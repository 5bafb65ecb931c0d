using System;
using System.Net.Http;
using System.Reflection;
using System.Text.Json.Nodes;
using System.Threading;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

// The start as host/Program.cs does it: the boot managers from their prefabs, then the out-game scene, whose
// OutGameManager walks its states (Init → ServerSelect → Exec) to the default scene, the title.
public class OutGameTests : ScreenTest
{
	static readonly string[] BootManagers =
	{
		"SceneManager", "GlobalDataManager", "NetworkManager", "MessageManager", "ResourceManager", "TimeManager",
		"SoundManager", "EffectManager", "GraphicsManager", "CutSceneManager", "CachedObjectManager",
		"NotificationManager", "NotifyBoardManager", "PurchaseListManager", "NativeReceiver", "ShopReceiver", "MaskManager",
		"CoopManager", "Gesture",
	};

	// Creates the first scene's boot objects and enters the out-game scene.
	internal static void Boot()
	{
		foreach (string name in BootManagers)
		{
			((GameObject)UnityEngine.Object.Instantiate(Resources.Load(name))).name = name;
		}
		SceneManager.ChangeScene(SceneManager.Scene.OutGame);
	}

	// Runs frames, giving the server's answers time to come in, until done holds (or 600 frames pass).
	internal static bool RunUntil(Func<bool> done)
	{
		for (int i = 0; i < 600 && !done(); i++)
		{
			EngineLoop.RunFrame();
			Thread.Sleep(5);
		}
		return done();
	}

	internal static UI_Title OpenTitle()
	{
		Boot();
		return WaitForTitle();
	}

	// Runs frames until the title screen stands with its start button.
	static UI_Title WaitForTitle()
	{
		Assert.True(RunUntil(() => UnityEngine.Object.FindObjectOfType<UI_Title>() != null
			&& UnityEngine.Object.FindObjectOfType<UI_Title>().transform.Find("Button (btn_start)").gameObject.activeSelf));
		return UnityEngine.Object.FindObjectOfType<UI_Title>();
	}

	// The title of a player that has passed the tutorial with a new player's resources: registered, put outside the
	// tutorial in the server's state file, its account on the device. NotTutorial, not Complete: Complete carries not
	// all of the later tutorials' end flags (town, guild, boost), which NotTutorial reads as all set.
	// edit, if given, then sets the player up further.
	internal static UI_Title OpenTitleAfterTutorial(Action<JsonNode> edit = null)
	{
		return OpenTitleOf(WithTheDrawnSword(user =>
		{
			user["userStatus"]["tutorial"]["step"] = (int)Tutorial.Step.NotTutorial;
			edit?.Invoke(user);
		}));
	}

	// The edit, then the hero given the sword drawn at the tutorial's gacha (uwId "1"): the server's default sword with that id.
	internal static Action<JsonNode> WithTheDrawnSword(Action<JsonNode> edit)
	{
		JsonNode sword;
		using (var client = new HttpClient())
		{
			sword = GameServerProcess.Post(client, "ajax/deck/defaultweapon", "{}")["result"]["weapons"][0].DeepClone();
		}
		sword["uwId"] = "1";
		return user =>
		{
			edit(user);
			user["weapons"].AsArray().Add(sword);
			user["decks"][0]["units"][0]["uwId"] = "1";
		};
	}

	// The title of a player registered with a new player's resources, whose state in the server's file edit sets.
	internal static UI_Title OpenTitleOf(Action<JsonNode> edit)
	{
		using (var handler = new HttpClientHandler())
		using (var client = new HttpClient(handler))
		{
			JsonObject answer = GameServerProcess.Post(client, "ajax/user/regist", "{}");
			string session = handler.CookieContainer.GetCookies(new Uri(NetworkManager.APP_HOST))["sid"].Value;
			GameServerProcess.Current.Restart(state => edit(state["users"][answer["result"]["userId"].ToString()]));
			SaveData.SetData(SaveData.Key.Account, new GlobalDataManager.Account { token = "sid=" + session, userHash = (string)answer["result"]["uh"] });
			SaveData.Save();
		}
		return OpenTitle();
	}

	// Taps to start after the tutorial and answers the area screen's first question (the graphics setting): the
	// area screen stands with its menus.
	internal static UI_Area OpenArea(Action<JsonNode> edit = null)
	{
		return EnterArea(OpenTitleAfterTutorial(edit));
	}

	internal static UI_Area EnterArea(UI_Title title)
	{
		Assert.True(UICamera.Click(title.transform.Find("Button (btn_start)").gameObject));
		UI_Common common = Singleton<UIManager>.I.CommonUI;
		Assert.True(RunUntil(() => UnityEngine.Object.FindObjectOfType<UI_Area>() != null && common.IsOpenDialog()));
		UI_Area area = UnityEngine.Object.FindObjectOfType<UI_Area>();
		Assert.True(UICamera.Click(common.CurrentDialog.transform.Find("Anchor/Button No").gameObject));
		Assert.True(RunUntil(() => !area.transform.Find("m_OverAll").gameObject.activeSelf && !Singleton<OutGameManager>.I.IsChangingScene()));
		return area;
	}

	[Fact]
	public void StartWalksTheOutGameStatesToTheTitleScreen()
	{
		Boot();
		Assert.False(Singleton<OutGameManager>.IsValid());
		EngineLoop.Run(3);

		// The scene change built the out-game scene; its manager's state machine went from Init to Exec.
		Assert.True(Singleton<OutGameManager>.IsValid());
		var context = (IStateContext)typeof(OutGameManager).GetField("m_StateContext", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Singleton<OutGameManager>.I);
		Assert.IsType<OutGameManager.State_Exec>(context.CurrentState);
		Assert.NotNull(Singleton<OutGameManager>.I.Menu);

		UI_Title title = WaitForTitle();
		Assert.Equal(OutGameManager.Scene.Title, Singleton<OutGameManager>.I.GetCurrentScene());
		Assert.False(Singleton<OutGameManager>.I.IsChangingScene());
		Assert.Same(Singleton<UIManager>.I.UIParent.transform, title.transform.parent);
		// The title asked the server whether this device is registered; a new player gets the unregistered title.
		Assert.Contains(server.Requests, line => line.StartsWith("ajax/user/checkregist"));
		Assert.False(Singleton<UIManager>.I.CommonUI.IsOpenDialog());
		Assert.True(title.transform.Find("Button (btn_advanced)").gameObject.activeSelf);
		Assert.StartsWith("Version ", title.transform.Find("Label Version").GetComponent<UILabel>().text);
	}

	// A state whose Start ends the machine (sets no state): the Update stops there, without an error.
	class EndingState : StateBase<MonoBehaviour>
	{
		readonly StateContext<MonoBehaviour> m_Context;
		public EndingState(StateContext<MonoBehaviour> context) : base(null) { m_Context = context; }
		public override void Start() { m_Context.SetState(null); }
	}

	[Fact]
	public void AStateWhoseStartSetsNoStateStopsTheMachine()
	{
		var context = new StateContext<MonoBehaviour>();
		context.SetState(new EndingState(context));
		context.Update();
		Assert.Null(context.CurrentState);
	}

	[Fact]
	public void ChangeSceneRunsOneChangeAtATimeAndKeepsTheSceneUnlessForced()
	{
		OpenTitle();
		OutGameManager manager = Singleton<OutGameManager>.I;
		// The fade time the out-game scene gives its manager; the change waits for the fade-out.
		typeof(OutGameManager).GetField("m_FadeTimeSec", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(manager, 0.5f);

		manager.ChangeScene(OutGameManager.Scene.Title, false);
		Assert.False(manager.IsChangingScene());

		manager.ChangeScene(OutGameManager.Scene.Fatal);
		Assert.True(manager.IsChangingScene());
		manager.ChangeScene(OutGameManager.Scene.Title);
		Assert.True(RunUntil(() => !manager.IsChangingScene()));
		EngineLoop.Run(30);

		Assert.Equal(OutGameManager.Scene.Fatal, manager.GetCurrentScene());
		Assert.Null(UnityEngine.Object.FindObjectOfType<UI_Title>());
	}
	// The town's evolution sends the out-game scene to the evolution screen, which shows the card; a tap goes
	// back to the town, which tells the result. The second evolution goes the same way.
	[Fact]
	public void TheCharaEvolutionScenesShowTheCardAndGoBackToTheTown()
	{
		TownManager town = TownTests.OpenTown();
		// The idle state starts on the next frame.
		EngineLoop.Run(3);
		OutGameManager manager = Singleton<OutGameManager>.I;
		CardModel.Param card = new CardModel.Param { cId = 7, ucId = "70", name = "Evolved" };
		Singleton<GlobalDataManager>.I.m_Player.stockCards.Add(card);

		foreach (OutGameManager.Scene scene in new[] { OutGameManager.Scene.CharaEvolu, OutGameManager.Scene.CharaSecondEvolu })
		{
			if (scene == OutGameManager.Scene.CharaEvolu) town.StartCharaEvolu(card.cId, 1);
			else town.StartCharaSecondEvolu(card);
			Assert.True(RunUntil(() => manager.GetCurrentScene() == scene && UnityEngine.Object.FindObjectOfType<UI_CharaEvolu>() != null));
			UI_CharaEvolu screen = UnityEngine.Object.FindObjectOfType<UI_CharaEvolu>();
			Assert.Equal("Evolved", screen.transform.Find("Label Name").GetComponent<UILabel>().text);

			Assert.False(Singleton<UIManager>.I.CommonUI.IsOpenDialog());
			Assert.True(UICamera.Click(screen.gameObject));
			Assert.True(RunUntil(() => manager.GetCurrentScene() == OutGameManager.Scene.Town && Singleton<UIManager>.I.CommonUI.IsOpenDialog()));
			Assert.True(screen == null);
			Singleton<UIManager>.I.CommonUI.CloseDialog(Dialog.Result.Yes);
			Assert.True(RunUntil(() => !town.IsEvolu && !town.IsSecondEvolu));
		}
	}
}
