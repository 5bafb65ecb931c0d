using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

// The explore screen from the area's explore button, on a server whose day's bonus gives crystals and a character:
// the character fills an explore deck, sets out, comes back early for crystals and is welcomed home; then it sets
// out on another explore and is called back.
public class ExploreTests : ScreenTest
{
	public ExploreTests() : base("{\"nextUserId\": 1, \"users\": {}, \"dailyBonus\": [{\"type\": 5, \"val\": \"10\", \"name\": \"10 Crystals\"},"
		+ " {\"type\": 1, \"val\": \"10100200,4\", \"name\": \"Knight\"}]}")
	{
	}

	static UI_Common Common => Singleton<UIManager>.I.CommonUI;

	static void Tap(Transform root, string path)
	{
		Assert.True(OutGameTests.RunUntil(() => root.Find(path) != null && root.Find(path).gameObject.activeInHierarchy), path);
		Assert.True(UICamera.Click(root.Find(path).gameObject), path);
	}

	// Answers the dialog that comes up with its button.
	static void Answer(string button)
	{
		Assert.True(OutGameTests.RunUntil(() => Common.IsOpenDialog() && Common.CurrentDialog.transform.Find("Anchor/" + button).gameObject.activeInHierarchy), button);
		Assert.True(UICamera.Click(Common.CurrentDialog.transform.Find("Anchor/" + button).gameObject));
	}

	// Opens the list and taps the explore of that name: its request stands over the decks.
	static void ChooseExplore(Transform menu, string name)
	{
		UI_ExploreListItem item = null;
		Assert.True(OutGameTests.RunUntil(() => menu.Find("List").gameObject.activeSelf
			&& (item = menu.Find("List/Panel").GetComponentsInChildren<UI_ExploreListItem>().FirstOrDefault(i => i.transform.Find("Label Name").GetComponent<UILabel>().text == name)) != null));
		Assert.True(UICamera.Click(item.gameObject));
		Assert.True(menu.Find("Deck").gameObject.activeSelf);
	}

	// Fills the chosen deck with the recommended unit and sends it out.
	static void SetOut(Transform menu)
	{
		Tap(menu, "Deck/ButtonCardEdit");
		Tap(menu, "DeckEdit/Button Recommend");
		Tap(menu, "DeckEdit/Button Decide");
		Assert.True(OutGameTests.RunUntil(() => menu.Find("Deck").gameObject.activeSelf && !menu.Find("DeckEdit").gameObject.activeSelf));
		Tap(menu, "Deck/Button (btn_challenge) Deck");
		Answer("Button OK");
	}

	// The explore opens to a player the title knows: the presents are received on the first start, the explore
	// button stands on the area after the next; it opens the explore screen and its list: its menu.
	static Transform OpenExplore(int presents)
	{
		ShopTests.OpenAreaWithPresentsReceived(presents);
		EngineLoop.Reset();
		OutGameTests.Boot();
		Assert.True(OutGameTests.RunUntil(() => Object.FindObjectOfType<UI_Area>() != null && Common.IsOpenDialog()));
		Answer("Button No");
		UI_Area area = Object.FindObjectOfType<UI_Area>();
		Assert.True(OutGameTests.RunUntil(() => area.m_MapInfo.m_ButtonExplore.gameObject.activeInHierarchy));
		Assert.True(UICamera.Click(area.m_MapInfo.m_ButtonExplore.gameObject));
		Assert.True(OutGameTests.RunUntil(() => Object.FindObjectOfType<UI_Explore>() != null && !Singleton<OutGameManager>.I.IsChangingScene()));
		Transform menu = Object.FindObjectOfType<UI_Explore>().transform.Find("Menu");
		Tap(menu, "Top/TopBtn");
		return menu;
	}

	[Fact]
	public void AnExploreIsStartedShortenedCompletedAndAnotherRetired()
	{
		Transform menu = OpenExplore(2);
		OutGameManager manager = Singleton<OutGameManager>.I;

		ChooseExplore(menu, "Explore 1");
		SetOut(menu);
		Assert.Contains(server.Requests, line => line.StartsWith("ajax/explore/updatedeck") && line.Contains("\"ueid0\":\"2\""));
		Assert.Contains(server.Requests, line => line.StartsWith("ajax/explore/start") && line.Contains("\"exId\":1"));

		// An hour left: six crystals of the ten bring it back at once.
		ChooseExplore(menu, "Explore 1");
		Tap(menu, "Deck/Button (btn_fasten) Deck");
		Tap(menu, "SkipMenu/Dialog/Button Action");
		Answer("Button Yes");
		Answer("Button OK");
		Assert.Equal(4, Singleton<GlobalDataManager>.I.m_Player.status.crystal);

		// Tapped now, the explore is completed: its gold comes home, the result's OK opens the list again.
		Transform list = menu.Find("List/Panel");
		Assert.True(OutGameTests.RunUntil(() => menu.Find("List").gameObject.activeSelf));
		Assert.True(UICamera.Click(list.GetComponentsInChildren<UI_ExploreListItem>().Single(i => i.exploreId == 1).gameObject));
		Assert.True(OutGameTests.RunUntil(() => Object.FindObjectOfType<UI_ExploreResult>() != null));
		UI_ExploreResult result = Object.FindObjectOfType<UI_ExploreResult>();
		Assert.True(OutGameTests.RunUntil(() => result.transform.Find("Button OK").gameObject.activeSelf));
		Assert.Equal("100", result.transform.Find("Gold/Label Gold").GetComponent<UILabel>().text);
		Tap(result.transform, "Button OK");
		UI_Explore explore = menu.GetComponentInParent<UI_Explore>();
		Assert.True(OutGameTests.RunUntil(() => explore == null && Object.FindObjectOfType<UI_Explore>() != null && !manager.IsChangingScene()));
		menu = Object.FindObjectOfType<UI_Explore>().transform.Find("Menu");
		Assert.Equal(100, Singleton<GlobalDataManager>.I.m_Player.status.gold);

		// Another explore: the same unit sets out again and is called back.
		ChooseExplore(menu, "Explore 2");
		SetOut(menu);
		ChooseExplore(menu, "Explore 2");
		Tap(menu, "Deck/Button (btn_retire) Deck");
		Answer("Button Yes");
		Answer("Button OK");
		Assert.True(OutGameTests.RunUntil(() => menu.Find("List").gameObject.activeSelf));
		Assert.Contains(server.Requests, line => line.StartsWith("ajax/explore/cancel") && line.Contains("\"dn\":100"));
		Assert.Equal(string.Empty, errors.ToString());
	}

	// A great success without a quest plays the success cut, not the failure one.
	[Fact]
	public void AGreatSuccessPlaysTheSuccessCut()
	{
		OutGameTests.OpenTitle();
		ExploreCutScene cut = (Object.Instantiate(Resources.Load("UI/Prefabs/Explore/ExploreCutScene")) as GameObject).GetComponent<ExploreCutScene>();
		var complete = new ExploreCompleteModel.Param();
		complete.retReward.rank = (int)ExploreCompleteModel.Rank.GrateSuccess;
		bool ready = false;
		cut.Setup(complete, new UserExploreModel.Param(), () => ready = true, null);
		Assert.True(OutGameTests.RunUntil(() => ready));
		cut.Play();
		Assert.Contains(Object.FindObjectsOfType<Transform>(), t => t.name == "Explore_success(Clone)");
	}

	// In the deck edit, the Knight dragged from the list onto an empty slot joins the deck, which Decide sends; the
	// party's leader dragged onto the next is refused as a member of the main party.
	[Fact]
	public void AUnitDraggedOntoAnEmptySlotJoinsTheDeckAndAMainPartyMemberIsRefused()
	{
		Transform menu = OpenExplore(2);
		ChooseExplore(menu, "Explore 1");
		Tap(menu, "Deck/ButtonCardEdit");
		UI_ExploreDeckEditList edit = menu.Find("DeckEdit").GetComponent<UI_ExploreDeckEditList>();
		Assert.True(OutGameTests.RunUntil(() => edit.StockUnitListItems.Count(i => i.gameObject.activeInHierarchy) == 2));
		PartyTests.Drag(edit.StockUnitListItems.Single(i => i.m_Unit?.Card.name == "Knight"), edit.transform.Find("Slots/Slot 0/Empty0").GetComponent<BoxCollider>());
		Assert.Equal("Knight", edit.SelectUnitListItems[0].m_Unit.Card.name);
		PartyTests.Drag(edit.StockUnitListItems.Single(i => i.m_Unit?.Card.name == "Hero"), edit.transform.Find("Slots/Slot 1/Empty1").GetComponent<BoxCollider>());
		Assert.Equal("EXPLORE_IN_MAIN_DECK", Common.transform.Find("m_LineDialogText").GetComponent<UILabel>().text);
		Assert.False(edit.SelectUnitListItems[1].gameObject.activeSelf);
		Tap(menu, "DeckEdit/Button Decide");
		Assert.True(OutGameTests.RunUntil(() => server.Requests.Any(line => line.StartsWith("ajax/explore/updatedeck") && line.Contains("\"ueid0\":\"2\""))));
		Assert.Equal(string.Empty, errors.ToString());
	}

	// In the deck edit, the Knight's weapon button lists the swords: the sword the tutorial weapon gacha gave, of the
	// same model as the Knight's standard one, picked and decided, goes to the Knight through the server.
	[Fact]
	public void AnotherSwordOfTheSameModelIsEquippedFromTheDeckEdit()
	{
		Transform menu = OpenExplore(2);
		GachaWeaponExeModel drawn = InnWeaponTests.Send<GachaWeaponExeSendParam, GachaWeaponExeModel>(GachaWeaponExeModel.URL, new GachaWeaponExeSendParam { gId = 100 });
		Assert.Equal(App.Network.Error.None, drawn.Error);
		Singleton<GlobalDataManager>.I.m_Player.stockWeapons.AddRange(drawn.result.weapons);
		ChooseExplore(menu, "Explore 1");
		Tap(menu, "Deck/ButtonCardEdit");
		UI_ExploreDeckEditList edit = menu.Find("DeckEdit").GetComponent<UI_ExploreDeckEditList>();
		Assert.True(OutGameTests.RunUntil(() => edit.StockUnitListItems.Count(i => i.gameObject.activeInHierarchy) == 2));
		Assert.True(UICamera.Click(edit.StockUnitListItems.Single(i => i.m_Unit?.Card.name == "Knight").gameObject));
		Tap(edit.transform, "UI_UnitMenu(Clone)/Button Weapon Change");
		UI_WeaponEditList list = null;
		Assert.True(OutGameTests.RunUntil(() => (list = Object.FindObjectOfType<UI_WeaponEditList>()) != null
			&& list.GetComponentsInChildren<UI_WeaponEditListItem>().Count(i => i.m_TextureImage.gameObject.activeSelf) == 3));
		string uwId = Singleton<GlobalDataManager>.I.m_Player.stockWeapons.Last().uwId;
		Assert.True(UICamera.Click(list.GetComponentsInChildren<UI_WeaponEditListItem>().Single(i => i.m_Weapon.uwId == uwId).transform.Find("Button").gameObject));
		Assert.True(UICamera.Click(list.transform.Find("Button Decide").gameObject));
		Assert.True(OutGameTests.RunUntil(() => server.Requests.Any(line => line.StartsWith("ajax/deck/updateequipment") && line.Contains("\"uwid\":\"" + uwId + "\""))));
		Assert.Equal(string.Empty, errors.ToString());
	}

	// The explore decks 100-102 of a player's state, 100 waiting with the unit given, the others empty.
	static JsonObject ExploreDecks(JsonNode unit)
	{
		var decks = new JsonArray();
		for (int deckNo = 100; deckNo <= 102; deckNo++)
		{
			decks.Add(new JsonObject { ["exploreId"] = 0, ["deckNo"] = deckNo, ["status"] = deckNo == 100 ? 0 : 4, ["startDate"] = "2020-01-01T00:00:00",
				["endDate"] = "2020-01-01T00:00:00", ["deck"] = new JsonObject { ["units"] = deckNo == 100 ? new JsonArray(unit) : new JsonArray() } });
		}
		return new JsonObject { ["userExplores"] = decks };
	}

	// On a plain server, a player whose explore deck 100 waits with the party's leader in it, as when a unit set on an
	// explore deck later joins the party: the deck card shows the unit, the warning tells of it and the challenge is off.
	public class WithAMainPartyMember : ScreenTest
	{
		[Fact]
		public void ADeckHoldingAMainPartyMemberWarnsAndKeepsTheChallengeOff()
		{
			System.Action<JsonNode> sword = OutGameTests.WithTheDrawnSword(user => user["userStatus"]["tutorial"]["step"] = (int)Tutorial.Step.NotTutorial);
			UI_Area area = OutGameTests.EnterArea(OutGameTests.OpenTitleOf(user =>
			{
				sword(user);
				user["explore"] = ExploreDecks(user["decks"][0]["units"][0].DeepClone());
			}));
			Assert.True(UICamera.Click(area.m_MapInfo.m_ButtonExplore.gameObject));
			Assert.True(OutGameTests.RunUntil(() => Object.FindObjectOfType<UI_Explore>() != null && !Singleton<OutGameManager>.I.IsChangingScene()));
			Transform menu = Object.FindObjectOfType<UI_Explore>().transform.Find("Menu");
			Tap(menu, "Top/TopBtn");
			ChooseExplore(menu, "Explore 1");
			UI_ExploreDeckListItem card = menu.Find("Deck/Scroll/Grid").GetComponentsInChildren<UI_ExploreDeckListItem>().Single(c => c.deckNo == 100);
			Assert.Equal("1", card.transform.Find("Units/Unit 1").GetComponentInChildren<UI_UnitListItem>().m_Unit.ucId);
			Assert.Equal("EXPLORE_ALERT_NORMAL_DECK", Common.transform.Find("m_LineDialogText").GetComponent<UILabel>().text);
			Assert.False(menu.Find("Deck/Button (btn_challenge) Deck").GetComponent<UIButton>().isEnabled);
			Assert.Equal(string.Empty, errors.ToString());
		}
	}

	// On a plain server, a player whose explore deck 100 waits with a Knight, beside an Archer out of the party.
	public class WithAKnightOnDeck100 : ScreenTest
	{
		// Explore 1 takes deck 100; Explore 2 then opens on it, out; its card, tapped and dragged a little, stays; a
		// drag of it centres deck 101, which the Archer fills and sends on Explore 2.
		[Fact]
		public void ADragOfTheDeckCardPicksTheNextDeckForAnotherExplore()
		{
			UI_Area area = OutGameTests.OpenArea(user =>
			{
				user["explore"] = ExploreDecks(QuestTests.AddCard(user, "2", 10100200, "Knight", 0));
				user["decks"][0]["units"].AsArray().Add(QuestTests.AddCard(user, "3", 10300100, "Archer", -1));
			});
			Assert.True(UICamera.Click(area.m_MapInfo.m_ButtonExplore.gameObject));
			Assert.True(OutGameTests.RunUntil(() => Object.FindObjectOfType<UI_Explore>() != null && !Singleton<OutGameManager>.I.IsChangingScene()));
			Transform menu = Object.FindObjectOfType<UI_Explore>().transform.Find("Menu");
			Tap(menu, "Top/TopBtn");
			ChooseExplore(menu, "Explore 1");
			Tap(menu, "Deck/Button (btn_challenge) Deck");
			Answer("Button OK");

			ChooseExplore(menu, "Explore 2");
			Assert.False(menu.Find("Deck/ButtonCardEdit").gameObject.activeSelf);
			GameObject card = menu.Find("Deck/Scroll/Grid").GetComponentsInChildren<UI_ExploreDeckListItem>().Single(c => c.deckNo == 100).gameObject;
			Assert.True(UICamera.Click(card));
			QuestTests.DragAcross(card, new Vector2(-100f, 0f));
			Assert.Equal(Vector3.zero, menu.Find("Deck/Scroll").localPosition);
			QuestTests.DragAcross(card, new Vector2(-400f, 0f));
			SetOut(menu);
			Assert.Contains(server.Requests, line => line.StartsWith("ajax/explore/start") && line.Contains("\"dn\":100,\"exId\":1,"));
			Assert.Contains(server.Requests, line => line.StartsWith("ajax/explore/start") && line.Contains("\"dn\":101,\"exId\":2,\"ueid0\":\"3\""));
			Assert.Equal(string.Empty, errors.ToString());
		}
	}

	// On a server whose day's bonus gives the character alone: the explore out cannot be shortened for want of crystals.
	public class WithoutCrystals : ScreenTest
	{
		public WithoutCrystals() : base("{\"nextUserId\": 1, \"users\": {}, \"dailyBonus\": [{\"type\": 1, \"val\": \"10100200,4\", \"name\": \"Knight\"}]}")
		{
		}

		[Fact]
		public void AShortenWithoutTheCrystalsOffersTheShopAndSendsNothing()
		{
			Transform menu = OpenExplore(1);
			ChooseExplore(menu, "Explore 1");
			SetOut(menu);
			ChooseExplore(menu, "Explore 1");
			Tap(menu, "Deck/Button (btn_fasten) Deck");
			Assert.Equal("6", menu.Find("SkipMenu/Dialog/Label Crystal").GetComponent<UILabel>().text);
			// Confirmed, the shortage is told and the crystal shop offered; declined, nothing is sent.
			Tap(menu, "SkipMenu/Dialog/Button Action");
			Answer("Button Yes");
			Assert.True(OutGameTests.RunUntil(() => Common.IsOpenDialog() && Common.CurrentDialog.transform.Find("Anchor/Button No").gameObject.activeInHierarchy
				&& Common.CurrentDialog.GetComponentsInChildren<UILabel>().Any(l => l.text == "CMN_CRYSTAL_SHORTAGE_AND_BUY")));
			Answer("Button No");
			Tap(menu, "SkipMenu/Dialog/Button Close");
			Assert.False(menu.Find("SkipMenu").gameObject.activeSelf);
			Assert.DoesNotContain(server.Requests, line => line.StartsWith("ajax/explore/shorten"));
			Assert.Equal(string.Empty, errors.ToString());
		}
	}

	// On a server whose explore 1 finds quest 20, the quest of a boss; the player's deck 100 is back from explore 1.
	public class WithAQuestFound : ScreenTest
	{
		public WithAQuestFound() : base("{\"nextUserId\": 1, \"users\": {}, \"exploreQuests\": {\"1\": 20}}")
		{
		}

		// The area's explore button and the explore's row: its completion finds the quest, whose map shows its logo, the
		// party and the question whether to challenge it.
		static UI_ExploreMap OpenTheMap()
		{
			UI_Area area = OutGameTests.OpenArea(user =>
			{
				JsonNode unit = user["decks"][0]["units"][0].DeepClone();
				user["explore"] = new JsonObject { ["userExplores"] = new JsonArray(new JsonObject { ["exploreId"] = 1, ["deckNo"] = 100, ["status"] = 2,
					["startDate"] = "2020-01-01T00:00:00", ["endDate"] = "2020-01-01T01:00:00", ["deck"] = new JsonObject { ["units"] = new JsonArray(unit) } }) };
			});
			Assert.True(UICamera.Click(area.m_MapInfo.m_ButtonExplore.gameObject));
			Assert.True(OutGameTests.RunUntil(() => Object.FindObjectOfType<UI_Explore>() != null && !Singleton<OutGameManager>.I.IsChangingScene()));
			Transform menu = Object.FindObjectOfType<UI_Explore>().transform.Find("Menu");
			Tap(menu, "Top/TopBtn");
			Tap(menu, "List/Panel/UI_ExploreListItem(Clone)");
			UI_ExploreMap map = null;
			Assert.True(OutGameTests.RunUntil(() => (map = Object.FindObjectOfType<UI_ExploreMap>()) != null && map.transform.Find("Dialog/Anchor/Button Yes").gameObject.activeInHierarchy));
			Assert.NotNull(map.transform.Find("Map/logo_explore_Monster(Clone)"));
			Assert.True(map.GetComponentInChildren<UI_ExploreDeckListItem>().gameObject.activeInHierarchy);
			Assert.Equal("EXPLORE_QUEST_CONFIRM", map.transform.Find("Dialog/Anchor/Label Body").GetComponent<UILabel>().text);
			return map;
		}

		// The map left by its back button stays kept: the row opens it again. Given up, the explore comes home.
		[Fact]
		public void AnExploreThatFindsAQuestKeepsItsMapWhichIsShownAndGivenUp()
		{
			UI_ExploreMap map = OpenTheMap();
			Assert.Equal(0, Singleton<GlobalDataManager>.I.m_Player.status.gold);
			Assert.True(UICamera.Click(map.transform.Find("ButtonBack").gameObject));
			UI_ExploreMap left = map;
			Assert.True(OutGameTests.RunUntil(() => left == null));
			Tap(Object.FindObjectOfType<UI_Explore>().transform, "Menu/List/Panel/UI_ExploreListItem(Clone)");
			Assert.True(OutGameTests.RunUntil(() => (map = Object.FindObjectOfType<UI_ExploreMap>()) != null && map.transform.Find("Dialog/Anchor/Button No").gameObject.activeInHierarchy));
			Assert.True(UICamera.Click(map.transform.Find("Dialog/Anchor/Button No").gameObject));
			Answer("Button Yes");
			Assert.True(OutGameTests.RunUntil(() => Object.FindObjectOfType<UI_ExploreResult>() != null));
			Assert.Equal(100, Singleton<GlobalDataManager>.I.m_Player.status.gold);
			Assert.Single(server.Requests, line => line.StartsWith("ajax/explore/complete") && line.Contains("\"cancel\":0"));
			Assert.Contains(server.Requests, line => line.StartsWith("ajax/explore/complete") && line.Contains("\"cancel\":1"));
			Assert.Equal(string.Empty, errors.ToString());
		}

		// The quest challenged from the map is the boss's: it appears with its log and its life gauge of three layers, which
		// the player's hits wear down; its defeat clears the stage, and the explore comes home with the quest's result.
		[Fact]
		public void TheFoundQuestsBossShowsItsLifeAndAppearLogAndItsDefeatClearsTheStage()
		{
			UI_ExploreMap map = OpenTheMap();
			Assert.True(UICamera.Click(map.transform.Find("Dialog/Anchor/Button Yes").gameObject));
			UI_BossAppearLog log = null;
			Assert.True(QuestTests.RunLongUntil(() => (log = Object.FindObjectOfType<UI_BossAppearLog>()) != null));
			Assert.Equal("INGAME_EVENT_ENEMYAPPEAR", log.transform.Find("Label").GetComponent<UILabel>().text);
			Assert.True(QuestTests.RunLongUntil(() => StageManager.I.StateContext.CurrentState is StageManagerStatePlaying));
			UI_BossLife life = Object.FindObjectOfType<UI_BossLife>();
			Assert.Equal("Monster", life.transform.Find("Label Monster Name").GetComponent<UILabel>().text);
			exSpriteBorder[] gauges = life.transform.Find("Gauge").GetComponentsInChildren<exSpriteBorder>().Where(g => g.name.StartsWith("Sprite Gauge") && !g.name.Contains("Back")).ToArray();
			Assert.Equal(3, gauges.Length);
			// The gauge fades in to full opacity before the name shows.
			Assert.True(QuestTests.RunLongUntil(() => life.transform.Find("Label Monster Name").gameObject.activeSelf));
			Assert.All(gauges, g => Assert.Equal(1f, g.color.a));
			QuestTests.StrikeTheLiveMonsters(0);
			Assert.All(gauges, g => Assert.Equal(0, g.width));
			Assert.True(QuestTests.RunLongUntil(() => Object.FindObjectOfType<UI_ExploreResult>() != null));
			Assert.Contains(server.Requests, line => line.StartsWith("ajax/quest/complete"));
			Assert.Equal(150, Singleton<GlobalDataManager>.I.m_Player.status.gold);
			Assert.Equal(string.Empty, errors.ToString());
		}
	}
}
