using System.Linq;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

// The battle field by touches: the player walks by the virtual stick into the stage's warp box, which leads to the
// next stage.
public class FieldTests : ScreenTest
{
	static StageManager Stage
	{
		get { return Singleton<StageManager>.I; }
	}

	// A drag from the field's middle toward a point on the field, held until done.
	internal static void Walk(Vector3 to, System.Func<bool> done)
	{
		Vector3 way = to - Singleton<CharacterManager>.I.myChara.transform.position;
		way.y = 0f;
		way = way.normalized * 80f;
		InputFeed.PressMouse(new Vector3(400, 300, 0));
		EngineLoop.RunFrame();
		InputFeed.MoveMouse(new Vector3(400 + way.x, 300 + way.z, 0));
		Assert.True(OutGameTests.RunUntil(done));
		InputFeed.ReleaseMouse(new Vector3(400 + way.x, 300 + way.z, 0));
		EngineLoop.RunFrame();
	}

	// The player walks into the current stage's warp box; the next stage is set and play goes on (the last stage,
	// left without enemies, clears at once).
	internal static void WalkIntoTheWarp()
	{
		int stageId = Singleton<InGameManager>.I.currentStageId;
		Walk(Stage.stageObjects.OfType<TouchWarpBox>().First().transform.position, () => Stage.StateContext.CurrentState is StageManagerStateStageChange);
		Assert.True(QuestTests.RunLongUntil(() => !(Stage.StateContext.CurrentState is StageManagerStateStageChange || Stage.StateContext.CurrentState is StageManagerStateSetting || Stage.StateContext.CurrentState is StageManagerStateStageIn)));
		Assert.NotEqual(stageId, Singleton<InGameManager>.I.currentStageId);
	}

	internal static void Tap()
	{
		InputFeed.PressMouse(new Vector3(400, 300, 0));
		EngineLoop.RunFrame();
		InputFeed.ReleaseMouse(new Vector3(400, 300, 0));
		EngineLoop.Run(30);
	}

	static float Distance(Component a, Component b)
	{
		return Vector3.Distance(a.transform.position, b.transform.position);
	}

	[Fact]
	public void ThePlayerWalksIntoTheWarpBoxToTheNextStage()
	{
		QuestTests.StartQuest(OutGameTests.OpenArea());
		Assert.Equal(1, Singleton<InGameManager>.I.currentStageId);
		WalkIntoTheWarp();
		Assert.Equal(2, Singleton<InGameManager>.I.currentStageId);
		// The party stands at the new stage's start, away from its warp box.
		Assert.Equal(Vector3.zero, Singleton<CharacterManager>.I.myChara.transform.position);
		EngineLoop.Run(10);
		Assert.Equal(2, Singleton<InGameManager>.I.currentStageId);
		Assert.Equal(string.Empty, errors.ToString());
	}

	// The player walks up behind the monster and strikes it, then walks away: the monster turns to the player and
	// walks after it.
	[Fact]
	public void AMonsterStruckFromBehindWalksAfterThePlayer()
	{
		QuestTests.StartQuest(OutGameTests.OpenArea());
		Monster monster = UnityEngine.Object.FindObjectsOfType<Monster>().Single();
		Character player = Singleton<CharacterManager>.I.myChara;
		Vector3 spawn = monster.transform.position;
		Assert.True(Vector3.Dot(monster.transform.forward, player.transform.position - spawn) < 0f);
		Walk(spawn, () => Distance(player, monster) < 1.5f);
		Tap();
		Assert.True(monster.Hp < monster.MaxHp);
		Assert.Same(player, monster.TargetObject);
		Walk(spawn + new Vector3(-6, 0, -6), () => Vector3.Distance(monster.transform.position, spawn) > 1f);
		Assert.True(Vector3.Dot(monster.transform.position - spawn, player.transform.position - spawn) > 0f);
		Assert.Equal(string.Empty, errors.ToString());
	}

	// The helper goes for the monster that hurt its leader and kills it while the player stands aside.
	[Fact]
	public void TheHelperFightsTheMonsterThatHurtThePlayer()
	{
		QuestTests.StartQuest(OutGameTests.OpenArea());
		Monster monster = UnityEngine.Object.FindObjectsOfType<Monster>().Single();
		Character player = Singleton<CharacterManager>.I.myChara;
		Character helper = Singleton<InGameManager>.I.friends.Single(friend => friend.controller is FriendAIController);
		Walk(monster.transform.position, () => player.Hp < player.MaxHp);
		Walk(new Vector3(-8, 0, 0), () => player.transform.position.x < -7f);
		Assert.Same(monster, helper.TargetObject);
		Assert.True(QuestTests.RunLongUntil(() => monster.IsDead()));
		Assert.True(Distance(helper, monster) < 3f);
		Assert.Equal(string.Empty, errors.ToString());
	}

	// Another player whose first card is cardId, with hp hit points, is offered among quest 2's helpers: the player
	// picks it and goes into the quest's battle.
	static Character StartQuest2WithAnotherPlayersHelper(int cardId, int hp)
	{
		BoardTests.Player("Rival").Dispose();
		EditPlayers(user =>
		{
			user["cards"][0]["cId"] = cardId;
			user["cards"][0]["modelId"] = cardId / 100000 * 100000;
			user["cards"][0]["hp"] = hp;
		});
		QuestTests.StartQuest(OutGameTests.OpenArea(), 1);
		return Singleton<CharacterManager>.I.helper;
	}

	// Another player's Archer as the helper goes for the monster that its leader struck and walked away from, and
	// kills it.
	[Fact]
	public void AnotherPlayersArcherAsTheHelperWalksToTheMonsterAndStrikesIt()
	{
		Character helper = StartQuest2WithAnotherPlayersHelper(10300100, 100);
		Assert.Equal(Refer.WeaponType.Bow, helper.EquipWeapon.type);
		Monster monster = UnityEngine.Object.FindObjectsOfType<Monster>().Single();
		Character player = Singleton<CharacterManager>.I.myChara;
		Vector3 start = helper.transform.position;
		Walk(monster.transform.position, () => Distance(player, monster) < 1.5f);
		Tap();
		Walk(new Vector3(-8, 0, 0), () => player.transform.position.x < -7f);
		Assert.True(QuestTests.RunLongUntil(() => monster.IsDead()));
		Assert.True(Distance(helper, monster) < 3f && Vector3.Distance(helper.transform.position, start) > 3f);
		Assert.Equal(string.Empty, errors.ToString());
	}

	// A helper with one hit point felled by the monster leaves its slot alone; the player plays on to the clear.
	[Fact]
	public void AHelperFelledByTheMonsterLeavesPlayGoingToTheClear()
	{
		Character helper = StartQuest2WithAnotherPlayersHelper(10100100, 1);
		Monster monster = UnityEngine.Object.FindObjectsOfType<Monster>().Single();
		Walk(monster.transform.position, () => helper.IsDead());
		QuestTests.LeaveTheResult(QuestTests.KillTheMonsterToTheResult());
		Assert.Equal(string.Empty, errors.ToString());
	}

	// Each player in the API server stand-in's state file, edited as a test's fixture.
	internal static void EditPlayers(System.Action<System.Text.Json.Nodes.JsonNode> edit)
	{
		GameServerProcess.Current.Restart(state =>
		{
			foreach (var user in state["users"].AsObject())
			{
				edit(user.Value);
			}
		});
	}

	// A weak hero dies by the monster's blows and the stage asks to continue: without crystals the continue is
	// refused and the crystal shop offered; declined, the question comes again, and with crystals the continue is
	// paid and the hero stands again to play on.
	[Fact]
	public void TheKilledPlayerContinuesForCrystalsAfterARefusal()
	{
		// The device reads the hero at the title: the game starts again on the weakened state.
		OutGameTests.OpenTitleAfterTutorial();
		EditPlayers(user =>
		{
			foreach (var card in user["cards"].AsArray())
			{
				card["hp"] = 20;
			}
		});
		EngineLoop.Reset();
		QuestTests.StartQuest(OutGameTests.EnterArea(OutGameTests.OpenTitle()));
		Monster monster = UnityEngine.Object.FindObjectsOfType<Monster>().Single();
		Character player = Singleton<CharacterManager>.I.myChara;
		Walk(monster.transform.position, () => Distance(player, monster) < 1.5f);
		Tap();
		Assert.True(QuestTests.RunLongUntil(() => Stage.StateContext.CurrentState is StageManagerStateContinue && player.IsDead()));

		UI_Common common = Singleton<UIManager>.I.CommonUI;
		System.Func<string> body = () => common.GetComponentsInChildren<UILabel>().FirstOrDefault(label => label.name == "Label Body" && label.gameObject.activeInHierarchy)?.text;
		System.Func<string, GameObject> button = name => common.GetComponentsInChildren<UIButton>().First(b => b.name == name && b.gameObject.activeInHierarchy).gameObject;
		Assert.True(OutGameTests.RunUntil(() => body() == "CONTINUE_QUESTION_SINGLE"));
		Assert.True(UICamera.Click(button("Button Yes")));
		Assert.True(OutGameTests.RunUntil(() => body() == "CONTINUE_DESIDE_CONFIRMATION"));
		Assert.True(UICamera.Click(button("Button Yes")));
		Assert.True(OutGameTests.RunUntil(() => body() == "CMN_CRYSTAL_SHORTAGE_AND_BUY"));
		Assert.True(UICamera.Click(button("Button No")));
		Assert.True(OutGameTests.RunUntil(() => body() == "CONTINUE_QUESTION_SINGLE"));
		Assert.True(player.IsDead());

		EditPlayers(user => user["userStatus"]["crystal"] = 5);
		Assert.True(UICamera.Click(button("Button Yes")));
		Assert.True(OutGameTests.RunUntil(() => body() == "CONTINUE_DESIDE_CONFIRMATION"));
		Assert.True(UICamera.Click(button("Button Yes")));
		Assert.True(QuestTests.RunLongUntil(() => Stage.StateContext.CurrentState is StageManagerStatePlaying));
		Assert.Equal(2, server.Requests.Count(line => line.StartsWith("ajax/quest/continueone")));
		Character revived = Singleton<CharacterManager>.I.myChara;
		Assert.False(revived.IsDead());
		Assert.Equal(revived.MaxHp, revived.Hp);
		Assert.Equal(0, Singleton<GlobalDataManager>.I.m_Player.status.crystal);
		// The quest's result counts the death and the revive.
		Assert.Equal(1, (int)Singleton<InGameManager>.I.result.TotalDeadNum);
		Assert.Equal(1, (int)Singleton<InGameManager>.I.result.TotalReviveNum);
		Assert.Equal(string.Empty, errors.ToString());
	}

	// In the dream a new player's hero (the dream's card and its sword) walks up to the monster and is hurt by it:
	// its feet and its weapon's colour are found on its model, with no error.
	[Fact]
	public void TheDreamsHeroWalksAndIsHurtWithoutAnError()
	{
		UI_Title title = OutGameTests.OpenTitle();
		Assert.True(UICamera.Click(title.transform.Find("Button (btn_start)").gameObject));
		UI_Common common = Singleton<UIManager>.I.CommonUI;
		Assert.True(OutGameTests.RunUntil(() => common.IsOpenDialog()));
		Assert.True(UICamera.Click(common.CurrentDialog.transform.Find("Anchor/Button OK").gameObject));
		Assert.True(QuestTests.RunLongUntil(() => StageManager.IsValid() && Stage.StateContext.CurrentState is StageManagerStatePlaying));
		Assert.True(QuestTests.RunLongUntil(() => Singleton<UIManager>.I.CommonUI.FadeTexture.color.a <= 0f));
		Monster monster = UnityEngine.Object.FindObjectsOfType<Monster>().First();
		Character player = Singleton<CharacterManager>.I.myChara;
		Walk(monster.transform.position, () => Distance(player, monster) < 1.5f);
		Tap();
		Assert.True(OutGameTests.RunUntil(() => player.Hp < player.MaxHp));
		Assert.Equal(string.Empty, errors.ToString());
	}
}
