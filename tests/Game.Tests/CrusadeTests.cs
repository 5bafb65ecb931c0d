using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

// The crusade's battle, on a server whose state holds a crusade event of two floors (quest 1, each enemy worth 10
// points, then 20), the first floor's reward of 10 crystals, a point reward at 20 points, two continues at 5
// crystals: the party list's start and weapon change, the gauge, the clear, the continue, the failure, the retire, the
// party that the list keeps after them and the reset.
public class CrusadeTests : ScreenTest
{
	public CrusadeTests() : base("{\"nextUserId\": 1, \"users\": {}, \"crusade\": {\"eventId\": 3, \"eventInfo\": {\"infoTitle\": \"Crusade\", \"endDate\": \"2099-01-01 00:00:00\", \"resetDate\": \"2000-01-01 00:00:00\", \"isOpen\": 1},"
		+ " \"continueCount\": 2, \"continueCost\": 5, \"floors\": [{\"questId\": 1, \"point\": 10}, {\"questId\": 1, \"point\": 20}],"
		+ " \"rewards\": {\"rewardFloorPresents\": [{\"targetNum\": 1, \"items\": [{\"type\": 5, \"num\": 10}]}]}, \"pointRewards\": [{\"targetNum\": 20, \"items\": [{\"type\": 2, \"num\": 500}]}]}}")
	{
	}

	static StageManager Stage => Singleton<StageManager>.I;

	static string Label(UI_Area area, string name) => area.transform.Find("Crusade/Label " + name).GetComponent<UILabel>().text;

	static UI_Area OpenThePage(UI_Area area)
	{
		GameObject button = area.transform.Find("Map/Buttons/Button Crusade").gameObject;
		Assert.True(OutGameTests.RunUntil(() => button.activeInHierarchy && !area.transform.Find("m_OverAll").gameObject.activeSelf && !Singleton<OutGameManager>.I.IsChangingScene()));
		Assert.True(UICamera.Click(button));
		Assert.True(OutGameTests.RunUntil(() => Singleton<GlobalDataManager>.I.isCrusade && !area.transform.Find("m_OverAll").gameObject.activeSelf));
		return area;
	}

	// The crusade page's Party button: the party list.
	static UI_UnitCrusadeList OpenTheParty(UI_Area area)
	{
		Assert.True(UICamera.Click(OpenThePage(area).transform.Find("Crusade/Button Party").gameObject));
		UI_UnitCrusadeList party = null;
		Assert.True(OutGameTests.RunUntil(() => (party = Object.FindObjectOfType<UI_UnitCrusadeList>()) != null && party.StockUnitListItems.Any(i => i.gameObject.activeInHierarchy)));
		return party;
	}

	// The party list's unit of that name, then its unit menu's button.
	static void TapTheUnitMenu(UI_UnitCrusadeList party, string name, string button)
	{
		Assert.True(UICamera.Click(party.StockUnitListItems.First(i => i.gameObject.activeInHierarchy && i.m_Unit.Card.name == name).gameObject));
		Transform found = null;
		Assert.True(OutGameTests.RunUntil(() => (found = party.transform.Find("UI_UnitMenu(Clone)/" + button)) != null && found.gameObject.activeInHierarchy));
		Assert.True(UICamera.Click(found.gameObject));
	}

	// The hero's Weapon Change: in its weapon list the drawn sword (uwId "1") is tapped.
	static UI_WeaponEditList PickTheSword(UI_UnitCrusadeList party)
	{
		TapTheUnitMenu(party, "Hero", "Button Weapon Change");
		UI_WeaponEditList list = null;
		Assert.True(OutGameTests.RunUntil(() => (list = Object.FindObjectOfType<UI_WeaponEditList>()) != null));
		UI_WeaponEditListItem sword = list.GetComponentsInChildren<UI_WeaponEditListItem>().Single(i => i.m_Weapon.uwId == "1");
		Assert.True(OutGameTests.RunUntil(() => sword.m_TextureImage.gameObject.activeSelf));
		Assert.True(UICamera.Click(sword.transform.Find("Button").gameObject));
		return list;
	}

	// The sword picked and decided: the party list shows again.
	static void DecideTheSword(UI_UnitCrusadeList party)
	{
		Assert.True(UICamera.Click(PickTheSword(party).transform.Find("Button Decide").gameObject));
		Assert.True(OutGameTests.RunUntil(() => party.gameObject.activeInHierarchy));
	}

	// Crusade Start enters the floor's battle.
	static void Start(UI_UnitCrusadeList party)
	{
		Assert.True(UICamera.Click(party.transform.Find("Button Crusade Start").gameObject));
		Assert.True(QuestTests.RunLongUntil(() => Singleton<StageManager>.IsValid() && Stage.StateContext.CurrentState is StageManagerStatePlaying));
		Assert.True(QuestTests.RunLongUntil(() => Singleton<UIManager>.I.CommonUI.FadeTexture.color.a <= 0f));
	}

	// From the crusade page the party list's hero joins the party and Crusade Start enters the floor's battle.
	static void StartTheFloor(UI_Area area)
	{
		UI_UnitCrusadeList party = OpenTheParty(area);
		TapTheUnitMenu(party, "Hero", "Button Join");
		Start(party);
	}

	// A player with a second card, the Lancer (of that HP, if given): it joins the party first, then the hero with the
	// drawn sword, and Crusade Start enters the battle, the Lancer at the front.
	static void StartTheFloorWithTheLancerAndTheArmedHero(int? lancerHp = null)
	{
		UI_UnitCrusadeList party = OpenTheParty(OutGameTests.OpenArea(user =>
		{
			JsonNode lancer = user["cards"][0].DeepClone();
			lancer["ucId"] = "2";
			lancer["name"] = "Lancer";
			lancer["hp"] = lancerHp ?? (int)lancer["hp"];
			user["cards"].AsArray().Add(lancer);
			user["decks"][0]["units"].AsArray().Add(new JsonObject { ["ueId"] = "2", ["ucId"] = "2", ["uwId"] = "0", ["uaId"] = "0", ["order"] = 1 });
		}));
		TapTheUnitMenu(party, "Lancer", "Button Join");
		TapTheUnitMenu(party, "Hero", "Button Join");
		DecideTheSword(party);
		Start(party);
	}

	// Back on the area, the party list opens with the Lancer and the hero in their slots, the hero with its sword.
	static UI_UnitCrusadeList OpenTheKeptParty()
	{
		UI_UnitCrusadeList party = OpenTheParty(Object.FindObjectOfType<UI_Area>());
		Assert.Equal(new[] { "2 0", "1 1" }, party.SelectUnits.Where(unit => unit != null).Select(unit => unit.ucId + " " + unit.Weapon.uwId));
		return party;
	}

	static string Gauge() => Object.FindObjectOfType<UI_InGameCrusade>().transform.Find("Label Score").GetComponent<UILabel>().text;

	[Fact]
	public void CrusadeStartEntersTheFloorsBattleWithTheChosenCardsAndTheGaugeCountsThePoints()
	{
		StartTheFloor(OutGameTests.OpenArea());
		Assert.Contains(server.Requests, line => line.StartsWith("ajax/crusade/generate") && line.Contains("\"eventId\":3,\"floor\":1,\"userCardIds\":[\"1\",\"0\",\"0\",\"0\"]"));
		Assert.True(Singleton<InGameManager>.I.IsCrusade);
		Assert.Equal("1", ((Player)Singleton<CharacterManager>.I.myChara).unit.ucId);
		Assert.Equal("0", Gauge());
		QuestTests.StrikeTheLiveMonsters(0);
		Assert.True(OutGameTests.RunUntil(() => Gauge() == "10"));
		Assert.Equal(string.Empty, errors.ToString());
	}

	// The hero's weapon list, opened from the party list: the sword picked and decided, the party list shows again with
	// the hero carrying it, and Crusade Start sends it and the battle's hero carries it.
	[Fact]
	public void TheWeaponDecidedInTheWeaponListGoesBackToThePartyListAndIntoTheBattle()
	{
		UI_UnitCrusadeList party = OpenTheParty(OutGameTests.OpenArea());
		TapTheUnitMenu(party, "Hero", "Button Join");
		DecideTheSword(party);
		Assert.Equal("1", party.SelectUnits[0].Weapon.uwId);
		Start(party);
		Assert.Contains(server.Requests, line => line.StartsWith("ajax/crusade/generate") && line.Contains("\"userCardIds\":[\"1\",\"0\",\"0\",\"0\"],\"userWeaponIds\":[\"1\",\"0\",\"0\",\"0\"]"));
		Assert.Equal("1", ((Player)Singleton<CharacterManager>.I.myChara).unit.Weapon.uwId);
		Assert.Equal(string.Empty, errors.ToString());
	}

	// The weapon list's Cancel after a tap on the sword, its change not kept (No), brings the party list back with the
	// hero's default weapon.
	[Fact]
	public void TheWeaponListsCancelBringsThePartyListBackUnchanged()
	{
		UI_UnitCrusadeList party = OpenTheParty(OutGameTests.OpenArea());
		TapTheUnitMenu(party, "Hero", "Button Join");
		Assert.True(UICamera.Click(PickTheSword(party).transform.Find("Button Cancel").gameObject));
		Assert.True(OutGameTests.RunUntil(() => Body() == "INN_WEAPON_CHANGE_CONFIRM"));
		Assert.True(UICamera.Click(Singleton<UIManager>.I.CommonUI.CurrentDialog.transform.Find("Anchor/Button No").gameObject));
		Assert.True(OutGameTests.RunUntil(() => party.gameObject.activeInHierarchy));
		Assert.Equal("0", party.SelectUnits[0].Weapon.uwId);
		Assert.True(party.transform.Find("Button Crusade Start").gameObject.activeInHierarchy);
		Assert.Equal(string.Empty, errors.ToString());
	}

	// After a clear the party list opens with the party that went in, the Lancer's HP gauge at the HP that the
	// monster's blow left it.
	[Fact]
	public void AfterAClearThePartyListOpensWithTheSamePartyAndTheHpThatTheClearLeft()
	{
		StartTheFloorWithTheLancerAndTheArmedHero();
		Character lancer = Singleton<CharacterManager>.I.myChara;
		StrikeTheMonster();
		Assert.True(OutGameTests.RunUntil(() => lancer.Hp < lancer.MaxHp));
		UI_Result result = QuestTests.KillTheMonsterToTheResult();
		int hp = Singleton<InGameManager>.I.crusadeCardHps[0];
		Assert.InRange(hp, 1, lancer.MaxHp - 1);
		QuestTests.LeaveTheResult(result);
		UI_UnitCrusadeList party = OpenTheKeptParty();
		Assert.Equal(hp / (float)party.SelectUnits[0].SkilledHP, party.SelectUnitListItems[0].transform.Find("m_HPGauge").localScale.x);
		Assert.Equal(string.Empty, errors.ToString());
	}

	// The Lancer felled by the monster, the hero clears the floor: the clear sends the Lancer's HP as 0, and the party
	// list shows it Dead, its tap opening no menu to join, and keeps the hero alone, which leads the next floor and is
	// its helper (the hand's leader, no helper being taken), not the dead Lancer.
	[Fact]
	public void AMemberThatTheClearLeftAtNoHpStandsDeadOutOfThePartyThatPlaysTheNextFloor()
	{
		StartTheFloorWithTheLancerAndTheArmedHero(2);
		Character lancer = Singleton<CharacterManager>.I.myChara;
		StrikeTheMonster();
		Assert.True(QuestTests.RunLongUntil(() => lancer.IsDead() && Singleton<CharacterManager>.I.myChara != lancer));
		UI_Result result = QuestTests.KillTheMonsterToTheResult();
		Assert.Equal(0, Singleton<InGameManager>.I.crusadeCardHps[0]);
		QuestTests.LeaveTheResult(result);
		UI_UnitCrusadeList party = OpenTheParty(Object.FindObjectOfType<UI_Area>());
		Assert.Equal(new[] { "1 1" }, party.SelectUnits.Where(unit => unit != null).Select(unit => unit.ucId + " " + unit.Weapon.uwId));
		UI_UnitListItem dead = party.StockUnitListItems.First(i => i.gameObject.activeInHierarchy && i.m_Unit.Card.name == "Lancer");
		Assert.Equal("Dead", dead.m_Label.text);
		Assert.False(UICamera.Click(dead.gameObject));
		EngineLoop.Run(5);
		Assert.False(party.transform.Find("UI_UnitMenu(Clone)").gameObject.activeInHierarchy);
		Start(party);
		Assert.Contains(server.Requests, line => line.StartsWith("ajax/crusade/generate") && line.Contains("\"floor\":2,\"userCardIds\":[\"1\",\"0\",\"0\",\"0\"]"));
		Assert.Equal("1", ((Player)Singleton<CharacterManager>.I.myChara).unit.ucId);
		Player helper = (Player)Singleton<CharacterManager>.I.helper;
		Assert.Equal("1", helper.unit.ucId);
		Assert.False(helper.IsDead());
		Assert.Equal(string.Empty, errors.ToString());
	}

	// After a retire the party list opens with the party that went in.
	[Fact]
	public void AfterARetireThePartyListOpensWithTheSameParty()
	{
		StartTheFloorWithTheLancerAndTheArmedHero();
		Retire();
		OpenTheKeptParty();
		Assert.Equal(string.Empty, errors.ToString());
	}

	// The clear's result shows the points toward the next point reward; the floor's and the points' rewards are in
	// the present box, and the crusade page shows the next floor and the points.
	[Fact]
	public void AClearPaysAndRaisesTheFloorAndThePointsThatThePageShows()
	{
		StartTheFloor(OutGameTests.OpenArea());
		UI_Result result = QuestTests.KillTheMonsterToTheResult();
		Assert.Equal("20", result.transform.Find("Place Crusade Point/Label Point").GetComponent<UILabel>().text);
		QuestTests.LeaveTheResult(result);
		Assert.Contains(server.Requests, line => line.StartsWith("ajax/crusade/complete") && line.Contains("\"crusadePoint\":20,\"crusadeFloor\":1"));
		UI_Area area = OpenThePage(Object.FindObjectOfType<UI_Area>());
		Assert.Equal(new[] { "2", "2", "20", "20" }, new[] { "Floor", "MaxFloor", "Point", "TotalPoint" }.Select(name => Label(area, name)));
		JsonArray presents = null;
		GameServerProcess.Current.Restart(state => presents = state["users"]["1"]["presents"].AsArray());
		Assert.Equal(new[] { "5 10", "2 500" }, presents.Select(present => present["type"] + " " + present["val"]));
		Assert.Equal(string.Empty, errors.ToString());
	}

	// A hero of 2 HP dies at the monster's first blow.
	static UI_Area OpenAreaWithAWeakHero(int crystals) => OutGameTests.OpenArea(user =>
	{
		user["userStatus"]["crystal"] = crystals;
		user["cards"][0]["hp"] = 2;
	});

	// The hero strikes the monster from where it stands and takes its blow.
	static void StrikeTheMonster()
	{
		Monster monster = Object.FindObjectsOfType<Monster>().First(m => !m.IsDead());
		Singleton<CharacterManager>.I.myChara.transform.position = monster.transform.position - monster.transform.forward;
		InputFeed.PressMouse(new Vector3(400, 300, 0));
		EngineLoop.RunFrame();
		InputFeed.ReleaseMouse(new Vector3(400, 300, 0));
	}

	static void DieByTheMonster()
	{
		StrikeTheMonster();
		Assert.True(QuestTests.RunLongUntil(() => Stage.StateContext.CurrentState is StageManagerStateContinue && Body() != null));
	}

	static string Body() => Singleton<UIManager>.I.CommonUI.GetComponentsInChildren<UILabel>().FirstOrDefault(label => label.name == "Label Body" && label.gameObject.activeInHierarchy)?.text;

	static void Answer(string button, string next)
	{
		Assert.True(UICamera.Click(Singleton<UIManager>.I.CommonUI.GetComponentsInChildren<UIButton>().First(b => b.name == button && b.gameObject.activeInHierarchy).gameObject));
		Assert.True(OutGameTests.RunUntil(() => Body() == next));
	}

	// A death asks the crusade's question, which counts a continue; without crystals the continue is refused with the
	// shortage dialog, and with the event's cost of 5 the hero is revived for them.
	[Fact]
	public void ADeathOffersTheCrusadeContinueWhichPaysCrystalsOrShowsTheShortage()
	{
		StartTheFloor(OpenAreaWithAWeakHero(0));
		Assert.Equal(2, Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.crusade.continueCount);
		DieByTheMonster();
		Assert.Equal("CONTINUE_QUESTION_CRUSADE", Body());
		Assert.Equal(1, Singleton<InGameManager>.I.result.crusadeContinueCount);
		Answer("Button Yes", "CONTINUE_DESIDE_CONFIRMATION");
		Answer("Button Yes", "CMN_CRYSTAL_SHORTAGE_AND_BUY");
		Answer("Button No", "CONTINUE_QUESTION_CRUSADE");
		FieldTests.EditPlayers(user => user["userStatus"]["crystal"] = 5);
		Answer("Button Yes", "CONTINUE_DESIDE_CONFIRMATION");
		Assert.True(UICamera.Click(Singleton<UIManager>.I.CommonUI.GetComponentsInChildren<UIButton>().First(b => b.name == "Button Yes" && b.gameObject.activeInHierarchy).gameObject));
		Assert.True(QuestTests.RunLongUntil(() => Stage.StateContext.CurrentState is StageManagerStatePlaying));
		Assert.Equal(2, server.Requests.Count(line => line.StartsWith("ajax/crusade/continueone")));
		Assert.False(Singleton<CharacterManager>.I.myChara.IsDead());
		Assert.Equal(0, Singleton<GlobalDataManager>.I.m_Player.status.crystal);
		Assert.Equal(string.Empty, errors.ToString());
	}

	// With both continues spent, the next death fails the crusade at once: the floor is retired on the server and the
	// player is back on the area's map on the same floor.
	[Fact]
	public void TheLastContinueSpentTheNextDeathFailsTheCrusade()
	{
		StartTheFloor(OpenAreaWithAWeakHero(10));
		for (int i = 0; i < 2; i++)
		{
			DieByTheMonster();
			Answer("Button Yes", "CONTINUE_DESIDE_CONFIRMATION");
			Assert.True(UICamera.Click(Singleton<UIManager>.I.CommonUI.GetComponentsInChildren<UIButton>().First(b => b.name == "Button Yes" && b.gameObject.activeInHierarchy).gameObject));
			Assert.True(QuestTests.RunLongUntil(() => Stage.StateContext.CurrentState is StageManagerStatePlaying));
		}
		StrikeTheMonster();
		Assert.True(QuestTests.RunLongUntil(() => Singleton<OutGameManager>.IsValid() && Object.FindObjectOfType<UI_Area>() != null && !Singleton<OutGameManager>.I.IsChangingScene()));
		Assert.Contains(server.Requests, line => line.StartsWith("ajax/crusade/retire") && line.Contains("\"hp\":-1"));
		Assert.Equal("1", Label(OpenThePage(Object.FindObjectOfType<UI_Area>()), "Floor"));
		Assert.Equal(string.Empty, errors.ToString());
	}

	// The pause menu's Retire, answered Yes: back on the area.
	internal static void Retire()
	{
		Assert.True(UICamera.Click(Singleton<InGameManager>.I.InGameUI.transform.Find("Button Pause").gameObject));
		Assert.True(UICamera.Click(Object.FindObjectOfType<UI_InGamePauseMenu>().transform.Find("Button Retire").gameObject));
		Assert.True(UICamera.Click(Singleton<UIManager>.I.CommonUI.CurrentDialog.transform.Find("Anchor/Button Yes").gameObject));
		Assert.True(QuestTests.RunLongUntil(() => Singleton<OutGameManager>.IsValid() && Object.FindObjectOfType<UI_Area>() != null && !Singleton<OutGameManager>.I.IsChangingScene()));
	}

	// The pause menu's retire ends the floor unpaid and leads back to the area.
	[Fact]
	public void ARetireFromThePauseMenuEndsTheFloor()
	{
		StartTheFloor(OutGameTests.OpenArea());
		Retire();
		Assert.Contains(server.Requests, line => line.StartsWith("ajax/crusade/retire") && line.Contains("\"hp\":-2"));
		Assert.False(Singleton<InGameManager>.IsValid());
		Assert.Equal(string.Empty, errors.ToString());
	}

	static int CardsOnTheRewardIcons(UI_Area area) => area.GetComponentsInChildren<UI_TownMissionIcon>().Sum(icon => icon.GetComponentsInChildren<UI_UnitListItem>().Length);

	// The page's Reset, answered Yes, starts the player again on the first floor with no points; the best stay. The
	// hard floor's reward icon (a card, floor 3), drawn again, still holds one card.
	[Fact]
	public void ThePagesResetPutsTheFloorAndThePointsBack()
	{
		GameServerProcess.Current.Restart(state =>
		{
			state["crusade"]["eventFloors"] = new JsonObject { ["hard"] = 4 };
			state["crusade"]["rewards"]["rewardFloorPresents"].AsArray().Add(JsonNode.Parse("{\"targetNum\": 3, \"items\": [{\"type\": 1, \"id\": 100001, \"num\": 1, \"rarity\": 1}]}"));
		});
		UI_Area area = OpenThePage(OutGameTests.OpenArea(user =>
		{
			user["crusade"] = new JsonObject { ["eventId"] = 3, ["floor"] = 3, ["maxFloor"] = 3, ["point"] = 50, ["maxPoint"] = 50, ["totalPoint"] = 50 };
		}));
		Assert.Equal("3", Label(area, "Floor"));
		Assert.Equal(1, CardsOnTheRewardIcons(area));
		Assert.True(UICamera.Click(area.transform.Find("Crusade/Button Reset").gameObject));
		Answer("Button Yes", "CRUSADE_RESET_END");
		Assert.True(OutGameTests.RunUntil(() => Label(area, "Floor") == "1"));
		Assert.Equal(new[] { "0", "3", "50" }, new[] { "Point", "MaxFloor", "MaxPoint" }.Select(name => Label(area, name)));
		EngineLoop.RunFrame();
		Assert.Equal(1, CardsOnTheRewardIcons(area));
		Assert.Equal(string.Empty, errors.ToString());
	}
}
