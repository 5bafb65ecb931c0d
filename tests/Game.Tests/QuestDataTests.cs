using System.Linq;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

// Each quest is generated from the API server stand-in's data (stubs/GameServer/Quests.json): the first quest's
// first stage holds a monster whose blows poison, a switch, the door it opens and a treasure box; the card's action
// skill stands on the skill button.
public class QuestDataTests : ScreenTest
{
	static Player StartTheFirstQuest()
	{
		QuestTests.StartQuest(OutGameTests.OpenArea());
		return Singleton<CharacterManager>.I.myChara as Player;
	}

	static void Tap()
	{
		InputFeed.PressMouse(new Vector3(400, 300, 0));
		EngineLoop.RunFrame();
		InputFeed.ReleaseMouse(new Vector3(400, 300, 0));
		EngineLoop.Run(30);
	}

	// Taps before the stage's treasure box break it; its skip ticket drops and is picked up.
	internal static void BreakTheTreasureBox(Player player)
	{
		TreasureBox box = Assert.Single(UnityEngine.Object.FindObjectsOfType<TreasureBox>());
		player.transform.position = box.transform.position + Vector3.right;
		player.transform.rotation = Quaternion.LookRotation(Vector3.left);
		for (int taps = 0; taps < 10 && !box.inGameTreasureBox.isOpened; taps++)
		{
			Tap();
		}
		Assert.True(box.inGameTreasureBox.isOpened);
		Assert.True(OutGameTests.RunUntil(() => Singleton<InGameManager>.I.result.itemIds.Count == 1));
	}

	// The skill button uses the card's skill for its SP, the player's hits fill the SP again, and the monster's
	// blows poison the player.
	[Fact]
	public void TheSkillButtonSpendsSpThatHitsFillAndTheMonstersBlowsPoison()
	{
		Player player = StartTheFirstQuest();
		Monster monster = Assert.Single(UnityEngine.Object.FindObjectsOfType<Monster>());
		player.transform.position = monster.transform.position - monster.transform.forward;
		player.transform.rotation = monster.transform.rotation;
		Assert.Equal(100, (int)player.Sp);
		UIButton skill = Singleton<InGameManager>.I.InGameUI.GetComponentsInChildren<UIButton>().First(button => button.name == "UI_SkillButton00");
		Assert.True(OutGameTests.RunUntil(() => skill.isEnabled));
		Assert.True(UICamera.Click(skill.gameObject));
		Assert.True(OutGameTests.RunUntil(() => monster.Hp < 100));
		Assert.Equal(100 - 30, (int)player.Sp);
		Assert.True(OutGameTests.RunUntil(() => !(player.StateContext.CurrentState is CharacterStateAction)));
		Tap();
		Assert.True(player.Sp > 70);
		for (int taps = 0; taps < 10 && player.GetStatus(Refer.Status.Poison) == null; taps++)
		{
			Tap();
		}
		Assert.NotNull(player.GetStatus(Refer.Status.Poison));
		Assert.Equal(string.Empty, errors.ToString());
	}

	// The player walks onto the switch, which opens its door, and breaks the treasure box by taps.
	[Fact]
	public void TheSwitchSteppedOnOpensItsDoorAndTapsBreakTheTreasureBox()
	{
		Player player = StartTheFirstQuest();
		Door door = Assert.Single(UnityEngine.Object.FindObjectsOfType<Door>());
		PushSwitch pushSwitch = Assert.Single(UnityEngine.Object.FindObjectsOfType<PushSwitch>());
		Assert.False(door.IsOpen);
		// A drag to the right walks the player onto the switch.
		InputFeed.PressMouse(new Vector3(400, 300, 0));
		EngineLoop.RunFrame();
		InputFeed.MoveMouse(new Vector3(480, 300, 0));
		Assert.True(OutGameTests.RunUntil(() => pushSwitch.IsValid));
		InputFeed.ReleaseMouse(new Vector3(480, 300, 0));
		Assert.True(OutGameTests.RunUntil(() => door.IsOpen));

		BreakTheTreasureBox(player);
		Assert.Equal(string.Empty, errors.ToString());
	}

	// Back on the area screen, the first quest's skip button opens the sweep, which the one ticket held starts: its result.
	internal static UI_Result SweepTheFirstQuest()
	{
		UI_Area area = UnityEngine.Object.FindObjectOfType<UI_Area>();
		Assert.True(OutGameTests.RunUntil(() => UnityEngine.Object.FindObjectOfType<UI_AreaLocation>() != null));
		Assert.True(UICamera.Click(UnityEngine.Object.FindObjectOfType<UI_AreaLocation>().transform.Find("Sprite").gameObject));
		Assert.True(OutGameTests.RunUntil(() => area.m_LocationInfo.m_QuestListItems.Count > 0 && !area.transform.Find("m_OverAll").gameObject.activeSelf));
		Assert.True(UICamera.Click(area.m_LocationInfo.m_QuestListItems[0].transform.Find("Sprite QuestSkip").gameObject));
		UI_QuestSkip sweep = UnityEngine.Object.FindObjectOfType<UI_QuestSkip>();
		Assert.Equal("x1", sweep.transform.Find("Label Have Ticket").GetComponent<UILabel>().text);
		Assert.False(UICamera.Click(sweep.transform.Find("Button Start").gameObject));
		Assert.True(UICamera.Click(sweep.transform.Find("Button Plus").gameObject));
		Assert.True(UICamera.Click(sweep.transform.Find("Button Start").gameObject));
		Assert.True(QuestTests.RunLongUntil(() => UnityEngine.Object.FindObjectOfType<UI_Result>() != null));
		EngineLoop.Run(60);
		return UnityEngine.Object.FindObjectOfType<UI_Result>();
	}

	// The cleared quest is swept with the skip ticket that its treasure box gave: the quest list's skip button opens
	// the sweep, whose start pays the quest at once and shows its result, which goes back to the area.
	[Fact]
	public void TheClearedQuestIsSweptWithTheTicketItsTreasureBoxGave()
	{
		BreakTheTreasureBox(StartTheFirstQuest());
		QuestTests.LeaveTheResult(QuestTests.KillTheMonsterToTheResult());
		Assert.Equal(1, Singleton<GlobalDataManager>.I.m_Player.GetStockItemNum(9900110));
		UI_Result result = SweepTheFirstQuest();
		UI_QuestSkip sweep = UnityEngine.Object.FindObjectOfType<UI_QuestSkip>();
		Assert.Contains(server.Requests, line => line.StartsWith("ajax/quest/skipcomplete") && line.Contains("\"ticketNum\":1"));
		// The sweep pays the quest's 15 experience again: 30 of the first level's 100.
		Assert.Equal("30", result.transform.Find("Label Exp").GetComponent<UILabel>().text);
		Assert.True(UICamera.Click(result.transform.Find("Button Player Next").gameObject));
		EngineLoop.Run(30);
		Assert.True(UICamera.Click(result.transform.Find("Reward Dialog/Content/Button OK").gameObject));
		Assert.True(QuestTests.RunLongUntil(() => result == null && sweep == null));
		Assert.Equal(0, Singleton<GlobalDataManager>.I.m_Player.GetStockItemNum(9900110));
		Assert.Equal(string.Empty, errors.ToString());
	}

	// Area 2's one quest gives another battle than the first quest's; cleared, it clears the area, which offers its
	// hard difficulty: the difficulty button turns the area to hard, where the quest's monster has twice the hp.
	[Fact]
	public void AnotherQuestsBattleClearsItsAreaWhichOffersTheHardDifficulty()
	{
		QuestTests.StartQuest(WorldTests.OpenAreaTwo());
		Assert.Equal(150, Assert.Single(UnityEngine.Object.FindObjectsOfType<Monster>()).Hp);
		QuestTests.LeaveTheResult(QuestTests.KillTheMonsterToTheResult());
		Assert.True(QuestTests.RunLongUntil(() => UnityEngine.Object.FindObjectOfType<UI_ReviewDialog>() != null));
		Assert.True(UICamera.Click(UnityEngine.Object.FindObjectOfType<UI_ReviewDialog>().transform.Find("Anchor/Button Back").gameObject));

		UI_Area area = UnityEngine.Object.FindObjectOfType<UI_Area>();
		OutGameManager manager = Singleton<OutGameManager>.I;
		Transform normal = area.transform.Find("Map/Buttons/Difficult Button/Normal");
		Assert.True(OutGameTests.RunUntil(() => normal.gameObject.activeInHierarchy));
		Assert.True(UICamera.Click(normal.gameObject));
		Assert.True(OutGameTests.RunUntil(() => area == null && UnityEngine.Object.FindObjectOfType<UI_AreaLocation>() != null && !manager.IsChangingScene()));
		Assert.Equal(AreaModel.Param.Difficulty.Hard, Singleton<GlobalDataManager>.I.m_CommonSaveData.LastQuestDifficulty);
		QuestTests.StartQuest(UnityEngine.Object.FindObjectOfType<UI_Area>());
		Assert.Contains(server.Requests, line => line.StartsWith("ajax/quest/generate") && line.Contains("\"qid\":7,") && line.Contains("\"hard\":1"));
		Assert.Equal(300, Assert.Single(UnityEngine.Object.FindObjectsOfType<Monster>()).Hp);
		Assert.Equal(string.Empty, errors.ToString());
	}

	// The event quest mission's jump turns the area to its events: the server's event location leads to its
	// quest, which gives a battle of its own.
	[Fact]
	public void TheEventMissionsJumpOpensTheEventLocationsQuest()
	{
		OpenEventLocation(server);
		QuestTests.StartListedQuest(UnityEngine.Object.FindObjectOfType<UI_Area>());
		Assert.Contains(server.Requests, line => line.StartsWith("ajax/quest/generate") && line.Contains("\"qid\":8,"));
		Assert.Equal(250, Assert.Single(UnityEngine.Object.FindObjectsOfType<Monster>()).Hp);
		Assert.Equal(string.Empty, errors.ToString());
	}

	// The town missions' row of the title, on its background (Normal or Clear), if it is listed; else null.
	internal static UI_TownMissionListItem TownMissionRow(string background, string title)
	{
		return UnityEngine.Object.FindObjectsOfType<UI_TownMissionListItem>().FirstOrDefault(item => item.transform.Find(background + "/Label Title").GetComponent<UILabel>().text == title);
	}

	// From the area screen by the event quest mission's jump to the event location's quests.
	internal static void OpenEventLocation(GameServerProcess server)
	{
		OutGameTests.OpenArea();
		Assert.True(UICamera.Click(Singleton<OutGameManager>.I.Menu.transform.Find("Button Achievement").gameObject));
		Assert.True(OutGameTests.RunUntil(() => TownMissionRow("Sprite BG (Normal)", "Clear the event quest") != null));
		Assert.True(UICamera.Click(TownMissionRow("Sprite BG (Normal)", "Clear the event quest").transform.Find("Sprite BG (Normal)/Button Jump").gameObject));
		Assert.True(OutGameTests.RunUntil(() => UnityEngine.Object.FindObjectOfType<UI_EventLocationListItem>() != null));
		Assert.Contains(server.Requests, line => line.StartsWith("ajax/quest/eventlist"));
		UI_EventLocationListItem location = UnityEngine.Object.FindObjectOfType<UI_EventLocationListItem>();
		Assert.Equal("Event Location", location.m_LabelName.text);
		// Once the list has slid in, a tap on the location opens its quests.
		Assert.True(OutGameTests.RunUntil(() => location.GetComponent<iTween>() == null));
		Assert.True(UICamera.Click(location.transform.Find("Button BG").gameObject));
	}
}
