using System;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

// A quest as the player plays it: from the area screen a location's quest list, a quest, a helper and the deck;
// the start generates the quest and goes into battle, where the party and the stage's monster stand; retiring from
// the pause menu ends the quest on the server and goes back to the area screen.
public class QuestTests : ScreenTest
{
	// The in-game fades run on real time: a few seconds of frames.
	internal static bool RunLongUntil(Func<bool> done)
	{
		for (int i = 0; i < 4 && !done(); i++)
		{
			OutGameTests.RunUntil(done);
		}
		return done();
	}

	static bool IsPlaying()
	{
		return Singleton<StageManager>.IsValid() && Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStatePlaying;
	}

	// From the area screen into the first quest's battle with the first helper and the deck.
	static void StartQuest()
	{
		StartQuest(OutGameTests.OpenArea());
	}

	internal static void StartQuest(UI_Area area, int index = 0, int helper = -1)
	{
		Assert.True(UICamera.Click(UnityEngine.Object.FindObjectOfType<UI_AreaLocation>().transform.Find("Sprite").gameObject));
		StartListedQuest(area, index, null, helper);
	}

	// The location's listed quest (the first unless another place is given), with the helper row at that place (else
	// the first helper, after the quest's co-op row) and the deck, on which onDeck (if given) plays first.
	internal static void StartListedQuest(UI_Area area, int index = 0, Action onDeck = null, int helper = -1)
	{
		GameObject overAll = area.transform.Find("m_OverAll").gameObject;
		Assert.True(OutGameTests.RunUntil(() => area.m_LocationInfo.m_QuestListItems.Count > index && !overAll.activeSelf));
		UI_QuestListItem quest = area.m_LocationInfo.m_QuestListItems[index];

		Assert.True(UICamera.Click(quest.transform.Find("Button BG").gameObject));
		Assert.True(OutGameTests.RunUntil(() => area.m_FriendInfo.m_FriendListItems.Count > 0 && !overAll.activeSelf));
		UI_FriendListItem row = helper < 0 ? area.m_FriendInfo.m_FriendListItems.First(item => item.m_FriendInfo != null) : area.m_FriendInfo.m_FriendListItems[helper];
		Assert.True(UICamera.Click(row.transform.Find("Button BG").gameObject));
		Assert.True(OutGameTests.RunUntil(() => area.m_DeckInfo.m_DeckListItems.Count > 0 && !overAll.activeSelf));
		// The quest's info window turns to its detail and back.
		Transform info = area.transform.Find("Deck/Quest Info");
		Assert.True(UICamera.Click(info.Find("Window/DeckSelect QuestInfo").gameObject));
		Assert.True(info.Find("Detail Window").gameObject.activeSelf && !info.Find("Window").gameObject.activeSelf);
		Assert.True(UICamera.Click(info.Find("Detail Window/DeckSelect QuestInfo Detail").gameObject));
		Assert.True(info.Find("Window").gameObject.activeSelf);
		onDeck?.Invoke();
		Assert.True(UICamera.Click(area.transform.Find("Deck/Button (btn_challenge) Deck").gameObject));

		// The quest is generated with the chosen helper and the stage is set up with the party on it; the screen fades in.
		Assert.True(RunLongUntil(IsPlaying));
		Assert.True(RunLongUntil(() => Singleton<UIManager>.I.CommonUI.FadeTexture.color.a <= 0f));
		EngineLoop.RunFrame();
	}

	// Adds to the player's state a card of that id and name, made from the hero's; answers its deck unit (with its
	// type's default weapon) at that place of a hand (-1: out of it).
	internal static JsonObject AddCard(JsonNode user, string ucId, int cardId, string name, int order)
	{
		JsonNode card = user["cards"][0].DeepClone();
		card["ucId"] = ucId;
		card["cId"] = cardId;
		card["modelId"] = cardId / 100000 * 100000;
		card["name"] = name;
		card["heroFlag"] = 0;
		user["cards"].AsArray().Add(card);
		return new JsonObject { ["ueId"] = ucId, ["ucId"] = ucId, ["uwId"] = "0", ["uaId"] = "0", ["order"] = order };
	}

	// A finger pressed on an item of a scroll view, moved by delta screen pixels in four steps and lifted, as NGUI
	// sends it to the item's collider.
	internal static void DragAcross(GameObject item, Vector2 delta)
	{
		Assert.True(item.activeInHierarchy && item.GetComponent<Collider>().enabled);
		UICamera.Notify(item, "OnPress", true);
		EngineLoop.RunFrame();
		for (int i = 0; i < 4; i++)
		{
			UICamera.Notify(item, "OnDrag", delta / 4f);
			EngineLoop.RunFrame();
		}
		UICamera.Notify(item, "OnPress", false);
		EngineLoop.Run(2);
	}

	// A player whose second deck is led by an Archer: the deck page, tapped, stays where it is, and a short drag snaps
	// back to the first deck; dragged from the first deck to the second, it generates the quest with that deck, and
	// the Archer leads in battle.
	[Fact]
	public void TheDeckPageDraggedToTheSecondDeckFightsWithThatDeck()
	{
		UI_Area area = OutGameTests.OpenArea(user => user["decks"].AsArray().Add(new JsonObject { ["units"] = new JsonArray(AddCard(user, "2", 10300100, "Archer", 0)) }));
		Assert.True(UICamera.Click(UnityEngine.Object.FindObjectOfType<UI_AreaLocation>().transform.Find("Sprite").gameObject));
		StartListedQuest(area, 0, () =>
		{
			GameObject first = area.m_DeckInfo.m_DeckListItems[0].gameObject;
			Assert.True(UICamera.Click(first));
			Assert.Equal(Vector3.zero, area.m_DeckInfo.m_DeckList.transform.localPosition);
			DragAcross(first, new Vector2(-100f, 0f));
			Assert.Equal(Vector3.zero, area.m_DeckInfo.m_DeckList.transform.localPosition);
			DragAcross(first, new Vector2(-400f, 0f));
		});
		Assert.Contains(server.Requests, line => line.StartsWith("ajax/quest/generate") && line.Contains("\"did\":1,"));
		Assert.Equal("Archer", ((Player)Singleton<CharacterManager>.I.myChara).unit.Card.name);
		Assert.Equal(string.Empty, errors.ToString());
	}

	// Quest 1 with its NPC, then in the same run quest 2 with the other players' Archer, their Axeman and the no-helper
	// row: each battle's helper is the one that its quest was started with (the hand's leader, unnamed, with none).
	[Fact]
	public void AQuestFromTheAreaGoesIntoBattleAndRetiresBackToTheArea()
	{
		BoardTests.Player("Archer").Dispose();
		BoardTests.Player("Axeman").Dispose();
		GameServerProcess.Current.Restart(state =>
		{
			state["users"]["1"]["cards"][0]["cId"] = 10300100;
			state["users"]["2"]["cards"][0]["cId"] = 10200100;
			state["noHelperQuests"] = new JsonArray(2);
		});
		StartQuest();
		Assert.Contains(server.Requests, line => line.StartsWith("ajax/quest/generate") && line.Contains("\"qid\":1,") && line.Contains("\"fcid\":100001"));
		Player player = Singleton<CharacterManager>.I.myChara as Player;
		Assert.True(player.gameObject.activeInHierarchy);
		Assert.Equal(100, player.Hp);
		Assert.Equal(100001, Singleton<GlobalDataManager>.I.m_Helper.Card.cId);
		// The stage's one monster stands at its spawn point with the server's parameters.
		Monster monster = Assert.Single(UnityEngine.Object.FindObjectsOfType<Monster>());
		Assert.Equal(1000, monster.MonsterId);
		Assert.Equal(100, monster.Hp);
		Assert.Equal(string.Empty, errors.ToString());

		CrusadeTests.Retire();
		Assert.False(Singleton<InGameManager>.IsValid());
		Assert.Contains(server.Requests, line => line.StartsWith("ajax/quest/retire"));

		// Quest 2's rows: the co-op row, the no-helper row, the Archer's, the Axeman's.
		foreach (var (row, cardId, weapon, name) in new[] { (2, 10300100, Refer.WeaponType.Bow, "Archer"), (3, 10200100, Refer.WeaponType.Axe, "Axeman"), (1, 10100000, Refer.WeaponType.Sword, "") })
		{
			Assert.True(OutGameTests.RunUntil(() => UnityEngine.Object.FindObjectOfType<UI_AreaLocation>() != null));
			StartQuest(UnityEngine.Object.FindObjectOfType<UI_Area>(), 1, row);
			Assert.Contains("\"fcid\":" + (name == "" ? 0 : cardId) + ",", server.Requests.Last(line => line.StartsWith("ajax/quest/generate")));
			Player helper = (Player)Singleton<CharacterManager>.I.helper;
			Assert.Equal(cardId, helper.unit.Card.cId);
			Assert.Equal(weapon, helper.EquipWeapon.type);
			Assert.Equal(name, helper.nameOverhead.nameLabel.text);
			CrusadeTests.Retire();
		}
		Assert.Equal(string.Empty, errors.ToString());
	}

	// Taps on the field kill each stage's monster, the player standing before it; the quest clears through its
	// stages into the result, whose next and OK buttons go back to the area screen.
	internal static UI_Result KillTheMonsterToTheResult()
	{
		// With a stage's enemies dead the player walks through its warp box to the next stage; the last one clears.
		int taps = 0;
		while (true)
		{
			taps = StrikeTheLiveMonsters(taps);
			if (Singleton<InGameManager>.I.IsLastStage())
			{
				break;
			}
			FieldTests.WalkIntoTheWarp();
		}
		Assert.True(taps > 1);
		Assert.True(RunLongUntil(() => Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStateStageClear));
		Assert.Equal(Singleton<InGameManager>.I.generate.stageDatas.Last().stageId, Singleton<InGameManager>.I.currentStageId);
		Assert.True(RunLongUntil(() => UnityEngine.Object.FindObjectOfType<UI_Result>() != null));
		UI_Result result = UnityEngine.Object.FindObjectOfType<UI_Result>();
		EngineLoop.Run(60);
		return result;
	}

	// A short tap on the field is the player's normal attack, from behind a live monster; each attack ends before the
	// next tap. Taps on until the monsters are dead or 60 taps are made in all; answers the taps made.
	internal static int StrikeTheLiveMonsters(int taps)
	{
		Player player = Singleton<CharacterManager>.I.myChara as Player;
		for (Monster monster; taps < 60 && (monster = UnityEngine.Object.FindObjectsOfType<Monster>().FirstOrDefault(m => !m.IsDead())) != null; taps++)
		{
			player.transform.position = monster.transform.position - monster.transform.forward;
			player.transform.rotation = monster.transform.rotation;
			InputFeed.PressMouse(new Vector3(400, 300, 0));
			EngineLoop.RunFrame();
			InputFeed.ReleaseMouse(new Vector3(400, 300, 0));
			EngineLoop.Run(30);
		}
		return taps;
	}

	internal static void LeaveTheResult(UI_Result result, OutGameManager.Scene scene = OutGameManager.Scene.Area)
	{
		Assert.True(UICamera.Click(result.transform.Find("Button Player Next").gameObject));
		EngineLoop.Run(30);
		Assert.True(UICamera.Click(result.transform.Find("Reward Dialog/Content/Button OK").gameObject));
		Assert.True(RunLongUntil(() => Singleton<OutGameManager>.IsValid() && Singleton<OutGameManager>.I.GetCurrentScene() == scene && !Singleton<OutGameManager>.I.IsChangingScene()
			&& (scene != OutGameManager.Scene.Area || UnityEngine.Object.FindObjectOfType<UI_Area>() != null)));
	}

	[Fact]
	public void ThePlayersTapsKillTheMonsterAndTheQuestClearsToTheResult()
	{
		StartQuest();
		UI_Result result = KillTheMonsterToTheResult();
		Assert.Contains(server.Requests, line => line.StartsWith("ajax/quest/complete"));
		// The two stages' monsters' 10 and 5 experience of the first level's 100.
		Assert.Equal("15", result.transform.Find("Label Exp").GetComponent<UILabel>().text);
		Assert.Equal("85", result.transform.Find("Label Exp At").GetComponent<UILabel>().text);
		// Without a boost or a rest-bonus item the result shows no logo of them.
		Assert.Equal(0, result.transform.Find("Place Logo Boost 1").childCount);
		// Their dropped gold (10 and 5) and souls (5 and 5), picked up, are added to the player's.
		Assert.Equal("15", result.transform.Find("Label Gold Add").GetComponent<UILabel>().text);
		Assert.Equal("10", result.transform.Find("Label Soul Add").GetComponent<UILabel>().text);
		LeaveTheResult(result);
		// The clear leaves the explore open: the map's explore button stays.
		Assert.True(Singleton<GlobalDataManager>.I.isExploreOpen);
		Assert.True(OutGameTests.RunUntil(() => UnityEngine.Object.FindObjectOfType<UI_Area>().m_MapInfo.m_ButtonExplore.gameObject.activeSelf));
		// Back on the area screen the cleared quest can be skipped.
		Assert.True(OutGameTests.RunUntil(() => Singleton<GlobalDataManager>.I.m_CurrentArea.questList.quests.Any(quest => quest.questId == 1 && quest.canQuestSkip == 1)));
		Assert.Equal(string.Empty, errors.ToString());
	}

	// The rank-up plays over the result until it ends and the result goes on.
	internal static void PlayTheRankUp(UI_Result result)
	{
		Assert.True(RunLongUntil(() => result.GetComponentInChildren<UI_RankUp>() != null));
		Assert.True(RunLongUntil(() => result.GetComponentInChildren<UI_RankUp>() == null));
		Assert.True(RunLongUntil(() => result.transform.Find("Button Player Next").gameObject.activeInHierarchy));
	}

	// A quest whose experience passes the level's end plays the rank-up over the result, which goes on when it ends and
	// leads back to the area.
	[Fact]
	public void AQuestThatPassesTheLevelsEndPlaysTheRankUpOverTheResult()
	{
		StartQuest(OutGameTests.EnterArea(OutGameTests.OpenTitleOf(OutGameTests.WithTheDrawnSword(user =>
		{
			user["userStatus"]["tutorial"]["step"] = (int)Tutorial.Step.NotTutorial;
			user["userStatus"]["exp"] = 90;
		}))));
		UI_Result result = KillTheMonsterToTheResult();
		PlayTheRankUp(result);
		Assert.Equal(2, Singleton<GlobalDataManager>.I.m_Player.status.level);
		LeaveTheResult(result);
		Assert.Equal(string.Empty, errors.ToString());
	}

	// A clear that lifts the player from rank 4 to 5 lists the buildings that the rank opens over the rank-up; its OK
	// lets the rank-up end, and the result leads back to the area.
	[Fact]
	public void ARankUpThatOpensBuildingsListsThemUntilOK()
	{
		StartQuest(OutGameTests.OpenArea(user =>
		{
			user["userStatus"]["level"] = 4;
			user["userStatus"]["exp"] = 390;
			user["userStatus"]["expPrev"] = 300;
			user["userStatus"]["expNext"] = 400;
		}));
		UI_Result result = KillTheMonsterToTheResult();
		UI_ResultOpenBuildingDialog dialog = null;
		Assert.True(RunLongUntil(() => (dialog = result.GetComponentInChildren<UI_ResultOpenBuildingDialog>()) != null));
		// The master's rank 5 raises the house's number and the aether well's and gold mine's level and number.
		Assert.Equal(5, dialog.transform.Find("List/Grid").childCount);
		// The rank-up's own OK, pressed while the list shows, opens no second list.
		Assert.True(UICamera.Click(result.GetComponentInChildren<UI_RankUp>().transform.Find("Button OK").gameObject));
		EngineLoop.Run(5);
		Assert.Single(result.GetComponentsInChildren<UI_ResultOpenBuildingDialog>());
		Assert.True(UICamera.Click(dialog.transform.Find("Button OK").gameObject));
		PlayTheRankUp(result);
		Assert.Equal(5, Singleton<GlobalDataManager>.I.m_Player.status.level);
		LeaveTheResult(result);
		Assert.Equal(string.Empty, errors.ToString());
	}

	// A drag on the field from its middle to the point, held for 20 frames; answers the player's way meanwhile.
	static Vector3 DragTheStick(Vector3 to)
	{
		Vector3 start = Singleton<CharacterManager>.I.myChara.transform.position;
		InputFeed.PressMouse(new Vector3(400, 300, 0));
		EngineLoop.RunFrame();
		InputFeed.MoveMouse(to);
		EngineLoop.Run(20);
		InputFeed.ReleaseMouse(to);
		EngineLoop.Run(2);
		return Singleton<CharacterManager>.I.myChara.transform.position - start;
	}

	// A drag on the field is the virtual stick: the player runs the stick's way while the finger stays down.
	[Fact]
	public void ADragOnTheFieldWalksThePlayer()
	{
		StartQuest();
		Player player = Singleton<CharacterManager>.I.myChara as Player;
		Assert.True(DragTheStick(new Vector3(400, 380, 0)).z > 1f);
		Vector3 stopped = player.transform.position;
		EngineLoop.Run(10);
		Assert.Equal(stopped, player.transform.position);
		Assert.Equal(string.Empty, errors.ToString());
	}

	// A quest started and paused by its pause button: the pause menu.
	static UI_InGamePauseMenu PauseAQuest()
	{
		StartQuest();
		Assert.True(UICamera.Click(Singleton<InGameManager>.I.InGameUI.transform.Find("Button Pause").gameObject));
		return UnityEngine.Object.FindObjectOfType<UI_InGamePauseMenu>();
	}

	// The pause stops the quest, so the stick moves no one; the pause menu's close button resumes it.
	[Fact]
	public void ThePauseMenusCloseButtonResumesTheQuest()
	{
		UI_InGamePauseMenu pause = PauseAQuest();
		Assert.Equal("Quest 1", pause.transform.Find("Label Mission").GetComponent<UILabel>().text);
		Assert.Equal(Vector3.zero, DragTheStick(new Vector3(480, 300, 0)));

		Assert.True(UICamera.Click(pause.transform.Find("Button Close").gameObject));
		EngineLoop.Run(2);
		Assert.True(pause == null);
		Assert.True(DragTheStick(new Vector3(480, 300, 0)).x > 1f);
		Assert.Equal(string.Empty, errors.ToString());
	}

	// The pause menu's option button opens the options over the battle; a setting changed there stays, and their back
	// button returns to the pause menu.
	[Fact]
	public void ThePauseMenusOptionButtonOpensTheOptionsWhoseBackButtonReturnsToThePause()
	{
		UI_InGamePauseMenu pause = PauseAQuest();
		Assert.True(UICamera.Click(pause.transform.Find("Button Option").gameObject));
		UI_Option option = pause.Option;
		Assert.True(UICamera.Click(option.transform.Find("Button Camera").gameObject));
		// A tap on the rotation slider's bar, 30 to the right of its middle (its width is 100).
		Transform slider = option.transform.Find("Sub Option Camera/Slider Camera Rotate");
		Assert.True(UICamera.Click(slider.gameObject, slider.TransformPoint(new Vector3(30f, 0f, 0f))));
		Assert.True(UICamera.Click(option.transform.Find("Sub Option Camera/Button Back Camera").gameObject));
		Assert.True(UICamera.Click(option.transform.Find("Button Back").gameObject));
		EngineLoop.Run(2);

		Assert.True(option == null);
		Assert.True(pause.gameObject.activeInHierarchy);
		Assert.Equal(0.8f, Singleton<GlobalDataManager>.I.m_Config.cameraRotate, 3);
		Assert.Equal(string.Empty, errors.ToString());
	}
}
