using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

// A solo quest with a deck of three cards (the hero, a sword and a bow): the members waiting off the field show as
// icons; a tap on one changes to it, the current character's death hands the play to the next living member, a tap
// on a dead member's icon asks to revive it, and the last member's death asks to continue the party.
public class PartyBattleTests : ScreenTest
{
	static InGameManager Game
	{
		get { return Singleton<InGameManager>.I; }
	}

	static Character MyChara
	{
		get { return Singleton<CharacterManager>.I.myChara; }
	}

	// From the title of a player past the tutorial whose hand holds the hero and two more cards, with these hit points
	// and crystals, into quest 1's battle.
	static void StartTheQuestOfAParty(int heroHp, int othersHp, int crystal = 0)
	{
		QuestTests.StartQuest(OutGameTests.OpenArea(user =>
		{
			user["userStatus"]["crystal"] = crystal;
			JsonArray cards = user["cards"].AsArray();
			foreach (int cardId in new[] { 10100200, 10300100 })
			{
				JsonNode card = cards[0].DeepClone();
				card["ucId"] = (cards.Count + 1).ToString();
				card["cId"] = cardId;
				card["modelId"] = cardId / 100000 * 100000;
				card["heroFlag"] = 0;
				user["decks"][0]["units"].AsArray().Add(new JsonObject { ["ueId"] = card["ucId"].DeepClone(), ["ucId"] = card["ucId"].DeepClone(), ["uwId"] = "0", ["uaId"] = "0", ["order"] = cards.Count });
				cards.Add(card);
			}
			foreach (JsonNode card in cards)
			{
				card["hp"] = cards.IndexOf(card) == 0 ? heroHp : othersHp;
			}
		}));
	}

	// A member's icon among the party's icons, once the current character can change or revive (no appear, no action)
	// and the time runs again.
	static GameObject Icon(int slot)
	{
		Assert.True(OutGameTests.RunUntil(() => Singleton<TimeManager>.I.DeltaTime3D > 0f && Game.InGameUI.playerInfos[Game.InGameUI.GetUISlotNo(Game.CurrentCharacterSlotNo)].IsPlayerChangeable
			&& MyChara.ActingAction != Character.ActingActionMode.Normal));
		return Game.InGameUI.playerInfos[slot].transform.Find("Icon").gameObject;
	}

	// The current character walks up to the monster and strikes it until done holds.
	static void StrikeTheMonsterUntil(System.Func<bool> done)
	{
		Monster monster = Object.FindObjectsOfType<Monster>().Single();
		for (int taps = 0; taps < 20 && !done(); taps++)
		{
			if (Vector3.Distance(MyChara.transform.position, monster.transform.position) > 1.5f)
			{
				FieldTests.Walk(monster.transform.position, () => Vector3.Distance(MyChara.transform.position, monster.transform.position) < 1.5f);
			}
			InputFeed.PressMouse(new Vector3(400, 300, 0));
			EngineLoop.RunFrame();
			InputFeed.ReleaseMouse(new Vector3(400, 300, 0));
			EngineLoop.Run(30);
		}
		Assert.True(done());
	}

	// The shown dialogs' bodies.
	static string[] Bodies()
	{
		return Singleton<UIManager>.I.CommonUI.GetComponentsInChildren<UILabel>().Where(label => label.name == "Label Body" && label.gameObject.activeInHierarchy).Select(label => label.text).ToArray();
	}

	// Taps the button of the dialog that says body.
	static void Answer(string body, string button)
	{
		System.Func<UILabel> label = () => Singleton<UIManager>.I.CommonUI.GetComponentsInChildren<UILabel>().FirstOrDefault(l => l.name == "Label Body" && l.gameObject.activeInHierarchy && l.text == body);
		Assert.True(OutGameTests.RunUntil(() => label() != null));
		Assert.True(UICamera.Click(label().transform.parent.Find(button).gameObject));
	}

	static bool Stands(int slot)
	{
		return Game.CurrentCharacterSlotNo == slot && MyChara == Game.players[slot] && !Game.players[slot].IsAppearing && MyChara.controller is UserController;
	}

	// A tap on the sword's icon changes to it: it stands where the hero stood and walks by the stick, the hero leaves
	// the field and its icon shows in the sword's place.
	[Fact]
	public void ATapOnAMembersIconChangesToIt()
	{
		StartTheQuestOfAParty(100, 100);
		Assert.False(Game.InGameUI.playerInfos[0].gameObject.activeSelf);
		Assert.True(UICamera.Click(Icon(1)));
		Assert.True(QuestTests.RunLongUntil(() => Stands(1)));
		Assert.False(Game.players[0].gameObject.activeSelf);
		Assert.True(Game.InGameUI.playerInfos[0].gameObject.activeSelf);
		Assert.False(Game.InGameUI.playerInfos[1].gameObject.activeSelf);
		Vector3 start = MyChara.transform.position;
		FieldTests.Walk(start + Vector3.forward * 3f, () => MyChara.transform.position.z - start.z > 1f);
		Assert.Equal(string.Empty, errors.ToString());
	}

	// Each change plays the return and appear actions of the members' weapons and frees both to change again: the bow
	// comes in and the hero comes back.
	[Fact]
	public void AChangedOutMemberChangesBackIn()
	{
		StartTheQuestOfAParty(100, 100);
		Assert.True(UICamera.Click(Icon(2)));
		Assert.True(QuestTests.RunLongUntil(() => Stands(2)));
		Assert.Equal(Refer.WeaponType.Bow, Game.players[2].unit.Card.WeaponType);
		Assert.True(UICamera.Click(Icon(0)));
		Assert.True(QuestTests.RunLongUntil(() => Stands(0)));
		Assert.False(Game.players[2].gameObject.activeSelf);
		Assert.Equal(string.Empty, errors.ToString());
	}

	// The hero killed by the monster hands the play to the sword at once: no question, the time runs on.
	[Fact]
	public void TheDeadCharactersPlayGoesToTheNextLivingMember()
	{
		StartTheQuestOfAParty(1, 100);
		StrikeTheMonsterUntil(() => MyChara == Game.players[1]);
		Assert.True(QuestTests.RunLongUntil(() => Stands(1)));
		Assert.True(Game.players[0].IsDead());
		Assert.IsType<StageManagerStatePlaying>(Singleton<StageManager>.I.StateContext.CurrentState);
		Assert.Empty(Bodies());
		Assert.True(Singleton<TimeManager>.I.TimeScale > 0);
		Assert.Equal(string.Empty, errors.ToString());
	}

	// A tap on the dead hero's icon asks to revive it: without crystals the shortage is said; with them continueone
	// is paid and the hero comes back in at its full hit points.
	[Fact]
	public void ATapOnADeadMembersIconRevivesItForCrystals()
	{
		StartTheQuestOfAParty(1, 100);
		StrikeTheMonsterUntil(() => MyChara == Game.players[1]);
		Assert.True(UICamera.Click(Icon(0)));
		Answer("REVIVAL_QUESTION", "Button Yes");
		Answer("CMN_CRYSTAL_SHORTAGE_AND_BUY", "Button No");
		Assert.True(Game.players[0].IsDead());

		FieldTests.EditPlayers(user => user["userStatus"]["crystal"] = 5);
		Assert.True(UICamera.Click(Icon(0)));
		Answer("REVIVAL_QUESTION", "Button Yes");
		Assert.True(QuestTests.RunLongUntil(() => Stands(0)));
		Assert.Equal(MyChara.MaxHp, MyChara.Hp);
		Assert.Equal(2, server.Requests.Count(line => line.StartsWith("ajax/quest/continueone")));
		Assert.Equal(0, Singleton<GlobalDataManager>.I.m_Player.status.crystal);
		Assert.Equal(string.Empty, errors.ToString());
	}

	// The last member's death asks to continue: the continue revives the hero and play goes on.
	[Fact]
	public void TheLastMembersDeathAsksToContinueAndTheContinueRevivesTheHero()
	{
		StartTheQuestOfAParty(1, 1, 5);
		StrikeTheMonsterUntil(() => MyChara == Game.players[2]);
		StrikeTheMonsterUntil(() => Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStateContinue);
		Answer("CONTINUE_QUESTION_SINGLE", "Button Yes");
		Answer("CONTINUE_DESIDE_CONFIRMATION", "Button Yes");
		Assert.True(QuestTests.RunLongUntil(() => Stands(0)));
		Assert.IsType<StageManagerStatePlaying>(Singleton<StageManager>.I.StateContext.CurrentState);
		Assert.Equal(MyChara.MaxHp, MyChara.Hp);
		Assert.True(Game.players[2].IsDead());
		Assert.Equal(string.Empty, errors.ToString());
	}

	// Without a continue the party's quest ends: the retire goes back to the area.
	[Fact]
	public void TheLastMembersDeathRetiredEndsTheQuest()
	{
		StartTheQuestOfAParty(1, 1);
		StrikeTheMonsterUntil(() => MyChara == Game.players[2]);
		StrikeTheMonsterUntil(() => Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStateContinue);
		Answer("CONTINUE_QUESTION_SINGLE", "Button No");
		Answer("CONTINUE_CONFIRMATION", "Button Yes");
		Assert.True(QuestTests.RunLongUntil(() => Singleton<OutGameManager>.IsValid() && Object.FindObjectOfType<UI_Area>() != null));
		Assert.Contains(server.Requests, line => line.StartsWith("ajax/quest/retire"));
		Assert.Equal(string.Empty, errors.ToString());
	}
}
