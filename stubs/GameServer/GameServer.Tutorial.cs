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
	public const int World = 220;
	public const int Complete = 230;
	// The later tutorials' end flags, kept in the step past Complete as the game's Tutorial reads them.
	public const int TownEnd = 1 << 9;
	public const int LearnSkillEnd = 1 << 10;
	public const int GuildEnd = 1 << 13;
	public const int GuildEnable = 1 << 14;
	public const int BoostEnd = 1 << 15;
	public const int GuildQuestEnd = 1 << 16;
	public const int GuildQuestId = 7;
}

partial class GameServer
{
	// The step that clearing the quest of a tutorial step leads to: the dream, then the first quest (both at
	// Quest1st), the second, third and fifth quests, the portal's quest and the sixth, and the quest that the Town
	// step leads to, after which area 1's clear talk takes the player to the town. TownBuildStart and TownBuildWait
	// are passed: the game runs the town's build tutorial only after the tutorial, on the device's own flags, and
	// shows a player at those steps no way on.
	static readonly Dictionary<int, int> TutorialQuestClears = new()
	{
		[TutorialStep.CreateUser] = TutorialStep.Quest1st,
		[TutorialStep.Quest1st] = TutorialStep.Quest2nd,
		[TutorialStep.Quest2nd] = TutorialStep.UnitEnhance,
		[TutorialStep.Quest3rd] = TutorialStep.GachaWeapon,
		[TutorialStep.Quest5th] = TutorialStep.GachaChara,
		[TutorialStep.DeckSelect] = TutorialStep.Quest6th,
		[TutorialStep.Quest6th] = TutorialStep.Town,
		[TutorialStep.Town] = TutorialStep.World,
	};

	static int Step(JsonObject user) => (int?)user["userStatus"]["tutorial"]?["step"] ?? -1;

	// A player between the tutorial's first step and its end.
	static bool InTutorial(JsonObject user) => user != null && Step(user) >= TutorialStep.CreateUser && Step(user) < TutorialStep.Complete;

	// Moves the player's step from one stage to the next; a player at another step stays where it is.
	static void MoveTutorial(JsonObject user, int from, int to)
	{
		if (Step(user) == from)
		{
			user["userStatus"]["tutorial"]["step"] = to;
		}
	}

	// A cleared quest moves a tutorial step on, or after the tutorial ends the guild quest's; the dream, played again
	// at Quest1st by a player that stopped after it, does not take the first quest's place.
	static void ClearTutorialQuest(JsonObject user)
	{
		if ((int?)user["generatedQuestId"] == TutorialStep.GuildQuestId && (bool?)user["userStatus"]["isJoinGuild"] == true)
		{
			EndLaterTutorial(user, TutorialStep.GuildQuestEnd);
		}
		// The quest of the UnitEnhance step brings the player's first rune: the game's tutorial, which led there as a
		// quest tutorial, leads on to the inn's soul board once a rune is met.
		if (Step(user) == TutorialStep.UnitEnhance && !user["items"].AsArray().Any(item => (int?)item["cGroup"] == CategoryGroupRune))
		{
			AddItem(user, ShopItem(ShopItems.First(item => item.cGroup == CategoryGroupRune).sId), 1);
		}
		// The DeckSelect step's quest brings the ally of the game's first meeting at Quest6th (card 20600000), whose
		// party join the area shows.
		if (Step(user) == TutorialStep.DeckSelect)
		{
			JoinCard(user, RarityCard(NextStockId(user, "cards", "ucId"), (AllyCardId, "Lancer", 3)));
		}
		bool dreamAgain = Step(user) == TutorialStep.Quest1st && (int?)user["generatedQuestId"] == DreamQuestId;
		if (!dreamAgain && TutorialQuestClears.TryGetValue(Step(user), out int next))
		{
			MoveTutorial(user, Step(user), next);
		}
	}

	// At the steps where the game's area map walks the player on to the area's next location (Quest5th, DeckEdit and
	// DeckSelect, Quest6th), area 1 has a second location past the first, with a quest of its own (the plain fight)
	// where the quest tutorial's fingers lead.
	const int TutorialWalkLocationId = 11;
	const int AllyCardId = 20600000;
	const int TutorialWalkQuestId = 3;

	static bool IsTutorialWalk(JsonObject user, int areaId) => areaId == 1 && user != null && Step(user) >= TutorialStep.Quest5th && Step(user) <= TutorialStep.Quest6th;

	// In the tutorial an area's quests not yet cleared come first: the quest tutorial's finger points at the first row,
	// the next quest to play. So the Quest2nd step plays area 1's second quest, and area 1 stands cleared, with its
	// clear talk, when the Town step's quest brings World.
	static IEnumerable<int> TutorialOrder(JsonObject user, int[] quests) => InTutorial(user) ? quests.OrderBy(questId => IsCleared(user, questId)) : quests;

	static JsonArray Locations(JsonObject user, int areaId)
	{
		var locations = new JsonArray(new JsonObject { ["locationId"] = areaId, ["name"] = "Location " + areaId, ["bgImg"] = "loc_001" });
		if (IsTutorialWalk(user, areaId))
		{
			locations.Add(new JsonObject { ["locationId"] = TutorialWalkLocationId, ["name"] = "Location " + TutorialWalkLocationId, ["bgImg"] = "loc_001", ["posX"] = 200, ["prevLocationId"] = areaId });
		}
		return locations;
	}

	static IEnumerable<JsonNode> TutorialWalkQuests(JsonObject user, int areaId)
	{
		if (!IsTutorialWalk(user, areaId))
		{
			return new JsonNode[0];
		}
		// Its quest follows no other (appear), so the game's map shows the new location appear.
		JsonObject quest = QuestOf(user, TutorialWalkQuestId, TutorialWalkLocationId);
		quest["appear"] = 0;
		return new[] { quest };
	}

	// At Quest1st the first quest's first stage opens with its talk, the game's first (which it logs as steps 55 and 65).
	const string FirstQuestTalk = "talk_quest_0001_stage_1_start";

	static void WithTutorialTalk(JsonObject user, int questId, JsonObject generated)
	{
		if (questId == 1 && user != null && Step(user) == TutorialStep.Quest1st)
		{
			generated["stageDatas"][0]["sTalk"] = FirstQuestTalk;
		}
	}

	// A cleared area 1 brings its clear talk, which the game plays in the town while the tutorial is at World.
	static JsonObject AreaClear(JsonObject user, int areaId) => areaId == 1 && AreaStatus(user, areaId) == 3 ? new JsonObject { ["areaTalkEventName"] = "talk_area_01_clear" } : null;

	// At World the game takes the player to the town, which plays area 1's clear talk and then points at the world map:
	// the tutorial's last stage. Complete carries the soul board's end (its skill was learned at UnitEnhance) and the
	// guild opened (Tutorial.GUILD_ENABLE_RANK is 1).
	Reply OwnCityInfo(JsonObject user, JsonObject send)
	{
		if (user != null)
		{
			MoveTutorial(user, TutorialStep.World, TutorialStep.Complete | TutorialStep.LearnSkillEnd | TutorialStep.GuildEnable);
		}
		return CityInfo(user, send);
	}

	// After the tutorial, a later tutorial's end: the town's with its first building finished (the game's last town
	// talk follows), the guild's with a guild joined or made, the guild quest's with its quest cleared in a guild, the
	// boost's with the first sweep.
	static void EndLaterTutorial(JsonObject user, int flag)
	{
		if (Step(user) >= TutorialStep.Complete)
		{
			user["userStatus"]["tutorial"]["step"] = Step(user) | flag;
		}
	}
}
