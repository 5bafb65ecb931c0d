// Part of the API server stand-in: a new player's tutorial. The step is kept in the player's status
// ("userStatus.tutorial.step", the game's Tutorial), so every answer that carries the status carries
// it; it moves on, in the order of the game's Tutorial.Step, where the game shows a stage is done.
using System.Text.Json.Nodes;

// The values of the game's Tutorial.Step that this stand-in moves through.
static class TutorialStep
{
	public const int CreateUser = 0;
	public const int Quest1st = 10;
	public const int Quest2nd = 30;
	public const int UnitEnhance = 80;
	public const int Quest3rd = 100;
	public const int GachaWeapon = 120;
	public const int WeaponEquip = 130;
	public const int WeaponEnhance = 140;
	public const int Quest5th = 150;
	public const int GachaChara = 155;
	public const int DeckEdit = 160;
	public const int DeckSelect = 165;
	public const int Quest6th = 170;
	public const int Town = 190;
}

partial class GameServer
{
	// The step that clearing the quest of a tutorial step leads to: the dream, then the first quest (both at
	// Quest1st), the second, third and fifth quests, the portal's quest and the sixth.
	static readonly Dictionary<int, int> TutorialQuestClears = new()
	{
		[TutorialStep.CreateUser] = TutorialStep.Quest1st,
		[TutorialStep.Quest1st] = TutorialStep.Quest2nd,
		[TutorialStep.Quest2nd] = TutorialStep.UnitEnhance,
		[TutorialStep.Quest3rd] = TutorialStep.GachaWeapon,
		[TutorialStep.Quest5th] = TutorialStep.GachaChara,
		[TutorialStep.DeckSelect] = TutorialStep.Quest6th,
		[TutorialStep.Quest6th] = TutorialStep.Town,
	};

	static int Step(JsonObject user) => (int?)user["userStatus"]["tutorial"]?["step"] ?? -1;

	// Moves the player's step from one stage to the next; a player at another step stays where it is.
	static void MoveTutorial(JsonObject user, int from, int to)
	{
		if (Step(user) == from)
		{
			user["userStatus"]["tutorial"]["step"] = to;
		}
	}

	// A cleared quest moves a tutorial step on; the dream, played again at Quest1st by a player that
	// stopped after it, does not take the first quest's place.
	static void ClearTutorialQuest(JsonObject user)
	{
		bool dreamAgain = Step(user) == TutorialStep.Quest1st && (int?)user["generatedQuestId"] == DreamQuestId;
		if (!dreamAgain && TutorialQuestClears.TryGetValue(Step(user), out int next))
		{
			MoveTutorial(user, Step(user), next);
		}
	}
}
