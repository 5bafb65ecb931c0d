using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

// The area screen's buttons by taps: the back buttons of a location, the helpers, the deck and the event list, the
// deck's drop list, the exit of an event area (area 2, which the server's state marks so) and the map's town-mission
// button, which the options' shortcut shows, with its clear icon while a cleared mission waits and its New icon until
// the list has shown a new mission.
public class AreaButtonTests : ScreenTest
{
	public AreaButtonTests() : base("{\"nextUserId\": 1, \"users\": {}, \"eventAreaIds\": [2]}")
	{
	}

	// Runs frames until the area screen has changed to the place and let its input go.
	static bool At(UI_Area area, string place)
	{
		FieldInfo current = typeof(UI_Area).GetField("m_CurrentPlace", BindingFlags.Instance | BindingFlags.NonPublic);
		return OutGameTests.RunUntil(() => current.GetValue(area).ToString() == place && !area.transform.Find("m_OverAll").gameObject.activeSelf);
	}

	static void Tap(UI_Area area, string path)
	{
		Assert.True(UICamera.Click(area.transform.Find(path).gameObject));
	}

	// The options' town-mission shortcut toggled on, which shows the map's town-mission button.
	static void ShowTheTownMissionButton()
	{
		UI_Menu menu = Singleton<OutGameManager>.I.Menu;
		Assert.True(UICamera.Click(menu.transform.Find("Button Menu").gameObject));
		Assert.True(UICamera.Click(menu.transform.Find("Common Menu/Button (Option) CommonMenu").gameObject));
		Transform option = UnityEngine.Object.FindObjectOfType<UI_Option>().transform;
		foreach (string path in new[] { "Button Short Cut", "Sub Option Short Cut/Short Cut TownMission/Toggle Short Cut TownMission", "Sub Option Short Cut/Button Back Short Cut", "Button Back" })
		{
			Assert.True(UICamera.Click(option.Find(path).gameObject));
		}
	}

	[Fact]
	public void TheBackButtonsLeadFromTheDeckAndTheHelpersToTheLocationAndTheMapAndTheDeckShowsTheDrop()
	{
		UI_Area area = OutGameTests.OpenArea();
		GameObject location = UnityEngine.Object.FindObjectOfType<UI_AreaLocation>().transform.Find("Sprite").gameObject;
		Assert.True(UICamera.Click(location));
		Assert.True(At(area, "Location"));
		Tap(area, "Location/Button (btn_back) Location");
		Assert.True(At(area, "Map"));

		Assert.True(UICamera.Click(location));
		Assert.True(At(area, "Location"));
		Assert.True(UICamera.Click(area.m_LocationInfo.m_QuestListItems[0].transform.Find("Button BG").gameObject));
		Assert.True(At(area, "Friend"));
		Tap(area, "Friend/Button (btn_back) Friend");
		Assert.True(At(area, "Location"));

		Assert.True(UICamera.Click(area.m_LocationInfo.m_QuestListItems[0].transform.Find("Button BG").gameObject));
		Assert.True(At(area, "Friend"));
		Assert.True(UICamera.Click(area.m_FriendInfo.m_FriendListItems.First(item => item.m_FriendInfo != null).transform.Find("Button BG").gameObject));
		Assert.True(At(area, "Deck"));
		// Quest 1's drop, the skip ticket, stands in the drop list's first place.
		Transform locator = area.transform.Find("Deck/Quest Drop List/Locator 1");
		Assert.True(OutGameTests.RunUntil(() => locator.GetComponentInChildren<UI_ResultDropItem>()?.m_Texture.mainTexture != null));
		Assert.Equal("item_9900110", locator.GetComponentInChildren<UI_ResultDropItem>().m_Texture.mainTexture.name);
		// Past the tutorial's guild end the deck goes back to the helpers.
		Tap(area, "Deck/Button (btn_back) Deck");
		Assert.True(At(area, "Friend"));
		Assert.Equal("", errors.ToString());
	}

	[Fact]
	public void TheEventExitLeadsToTheLastAreaTheTownMissionButtonOpensTheMissionsAndTheEventListGoesBackToTheMap()
	{
		UI_Area area = WorldTests.OpenAreaTwo();
		Assert.True(At(area, "Map"));
		Assert.True(area.m_MapInfo.m_ButtonEventExit.gameObject.activeSelf && !area.m_MapInfo.m_ButtonWorld.gameObject.activeSelf);
		OutGameManager manager = Singleton<OutGameManager>.I;
		Tap(area, "Map/Buttons/Button (btn_back) EventExit");
		Assert.True(OutGameTests.RunUntil(() => area == null && UnityEngine.Object.FindObjectOfType<UI_Area>() != null && !manager.IsChangingScene()));
		area = UnityEngine.Object.FindObjectOfType<UI_Area>();
		// Area 3, the world's last area that is no event.
		Assert.True(At(area, "Map"));
		Assert.Equal(3, Singleton<GlobalDataManager>.I.m_CurrentArea.areaId);
		Assert.True(area.m_MapInfo.m_ButtonWorld.gameObject.activeSelf);

		// The map hides the town-mission button; the options' shortcut toggle shows it, where the quest list offers it.
		Assert.False(area.m_MapInfo.m_ButtonTownMission.activeSelf);
		ShowTheTownMissionButton();
		Tap(area, "Map/Buttons/Button Town Mission");
		Assert.True(OutGameTests.RunUntil(() => UnityEngine.Object.FindObjectOfType<UI_TownMissionListItem>() != null));

		// The event quest mission's jump opens the event list, whose back button goes to the map.
		Assert.True(UICamera.Click(manager.Menu.transform.Find("Button Achievement").gameObject));
		Assert.True(OutGameTests.RunUntil(() => QuestDataTests.TownMissionRow("Sprite BG (Normal)", "Clear the event quest") != null));
		Assert.True(UICamera.Click(QuestDataTests.TownMissionRow("Sprite BG (Normal)", "Clear the event quest").transform.Find("Sprite BG (Normal)/Button Jump").gameObject));
		Assert.True(OutGameTests.RunUntil(() => UnityEngine.Object.FindObjectOfType<UI_EventLocationListItem>() != null && !manager.IsChangingScene()));
		area = UnityEngine.Object.FindObjectOfType<UI_Area>();
		Assert.True(At(area, "EventSelect"));
		Tap(area, "Event Select/Button (btn_back) EventSelect");
		Assert.True(At(area, "Map"));
		Assert.Equal("", errors.ToString());
	}

	// A quest clear that passes rank 2 clears the rank mission (the day's login mission is received already): the map's
	// town-mission button shows its clear icon, and once the mission is received the icon goes.
	[Fact]
	public void AQuestClearThatClearsATownMissionShowsTheClearIconUntilTheMissionIsReceived()
	{
		UI_Area area = OutGameTests.EnterArea(OutGameTests.OpenTitleOf(OutGameTests.WithTheDrawnSword(user =>
		{
			user["userStatus"]["tutorial"]["step"] = (int)Tutorial.Step.NotTutorial;
			user["userStatus"]["exp"] = 90;
			user["townMissions"] = new JsonObject { ["1"] = System.DateTime.Now.ToString("yyyy-MM-dd") };
		})));
		ShowTheTownMissionButton();
		EngineLoop.RunFrame();
		Assert.False(area.transform.Find("Map/Buttons/Button Town Mission/Clear").gameObject.activeSelf);

		QuestTests.StartQuest(area);
		UI_Result result = QuestTests.KillTheMonsterToTheResult();
		QuestTests.PlayTheRankUp(result);
		QuestTests.LeaveTheResult(result);
		area = UnityEngine.Object.FindObjectOfType<UI_Area>();
		Assert.True(At(area, "Map"));
		GameObject clear = area.transform.Find("Map/Buttons/Button Town Mission/Clear").gameObject;
		Assert.True(OutGameTests.RunUntil(() => clear.activeInHierarchy));

		Tap(area, "Map/Buttons/Button Town Mission");
		Assert.True(OutGameTests.RunUntil(() => UnityEngine.Object.FindObjectOfType<UI_TownMissionListItem>() != null));
		Assert.True(UICamera.Click(UnityEngine.Object.FindObjectOfType<UI_TownMission>().transform.Find("Button Mission").gameObject));
		Assert.True(OutGameTests.RunUntil(() => QuestDataTests.TownMissionRow("Sprite BG (Clear)", "Reach rank 2") != null));
		Assert.True(UICamera.Click(QuestDataTests.TownMissionRow("Sprite BG (Clear)", "Reach rank 2").transform.Find("Sprite BG (Clear)").gameObject));
		SocialTests.CloseDialogs(Message.Common_msg.TOWN_MISSION_RESULT_RECEIVE);
		Assert.True(OutGameTests.RunUntil(() => QuestDataTests.TownMissionRow("Sprite BG (Clear)", "Reach rank 2") == null));
		Assert.True(UICamera.Click(UnityEngine.Object.FindObjectOfType<UI_TownMission>().transform.Find("Button Close").gameObject));
		Assert.True(OutGameTests.RunUntil(() => clear.transform.parent.gameObject.activeInHierarchy && !clear.activeSelf));
		Assert.Equal("", errors.ToString());
	}

	// Mission 4 is new to a player whose list has shown the others (the day's login is received): the town's answer
	// brings the New icon to the map's button, and the list, once opened, takes it away.
	[Fact]
	public void ANewTownMissionShowsTheNewIconUntilTheListIsOpened()
	{
		UI_Area area = OutGameTests.OpenArea(user =>
		{
			user["townMissions"] = new JsonObject { ["1"] = System.DateTime.Now.ToString("yyyy-MM-dd") };
			user["townMissionsShown"] = new JsonArray("1", "2", "3");
		});
		ShowTheTownMissionButton();
		EngineLoop.RunFrame();
		Assert.False(area.transform.Find("Map/Buttons/Button Town Mission/New").gameObject.activeSelf);

		OutGameManager manager = Singleton<OutGameManager>.I;
		Assert.True(UICamera.Click(manager.Menu.transform.Find("Button (btn_bottom_simcity)").gameObject));
		Assert.True(OutGameTests.RunUntil(() => Singleton<TownManager>.IsValid() && Singleton<TownManager>.I.State.CurrentState is TownStateIdle));
		Assert.True(UICamera.Click(manager.Menu.transform.Find("Button (btn_bottom_quest)").gameObject));
		Assert.True(OutGameTests.RunUntil(() => (area = UnityEngine.Object.FindObjectOfType<UI_Area>()) != null && !manager.IsChangingScene()));
		Assert.True(At(area, "Map"));
		GameObject icon = area.transform.Find("Map/Buttons/Button Town Mission/New").gameObject;
		Assert.True(OutGameTests.RunUntil(() => icon.activeInHierarchy));

		Tap(area, "Map/Buttons/Button Town Mission");
		Assert.True(OutGameTests.RunUntil(() => UnityEngine.Object.FindObjectOfType<UI_TownMissionListItem>() != null));
		Assert.True(UICamera.Click(UnityEngine.Object.FindObjectOfType<UI_TownMission>().transform.Find("Button Close").gameObject));
		Assert.True(OutGameTests.RunUntil(() => icon.transform.parent.gameObject.activeInHierarchy && !icon.activeSelf));
		Assert.Equal("", errors.ToString());
	}
}
