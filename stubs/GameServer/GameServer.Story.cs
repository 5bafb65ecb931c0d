// Part of the API server stand-in: the story's quests (the dream quest and the first quest's
// helper and stages) and the explores, each player's explore decks kept under "explore" in the
// player's state.
using System.Text.Json.Nodes;

partial class GameServer
{
	// The quest id the dream sends to generate its quest.
	const int DreamQuestId = 9999999;

	// The first quest's helpers: one NPC with the dream's card and weapon.
	static JsonArray Npcs() => new(new JsonObject
	{
		["userInfo"] = new JsonObject { ["id"] = 0, ["name"] = "Guide" },
		["card"] = Card("0", 100001),
		["weapon"] = Weapon(1, "0"),
	});

	// A generated quest's stages, one after another; the game numbers stages from 1.
	static JsonArray Stages(int count)
	{
		var stages = new JsonArray();
		for (int stageId = 1; stageId <= count; stageId++)
		{
			stages.Add(new JsonObject { ["stageId"] = stageId, ["mapId"] = 1 });
		}
		return stages;
	}

	// The explores a fresh server offers.
	static JsonArray Explores() => new(new JsonObject
	{
		["id"] = 1,
		["name"] = "Explore 1",
		["recoText"] = "Any unit",
		["description"] = "A walk around the town",
		["requester"] = "Guide",
		["duration"] = "1:00:00",
		["status"] = 1,
		["difficulty"] = 1,
		["rewardItems"] = new JsonArray(),
		["isNew"] = 1,
	});

	// The player's three explore decks, all standing by until one sets out.
	static JsonObject Explore(JsonObject user)
	{
		if (user["explore"] == null)
		{
			var decks = new JsonArray();
			for (int deckNo = 1; deckNo <= 3; deckNo++)
			{
				string now = DateTime.UtcNow.ToString("s");
				decks.Add(new JsonObject { ["exploreId"] = 0, ["deckNo"] = deckNo, ["status"] = 0, ["startDate"] = now, ["endDate"] = now, ["deck"] = new JsonObject { ["units"] = new JsonArray() } });
			}
			user["explore"] = new JsonObject { ["userExplores"] = decks };
		}
		return user["explore"].AsObject();
	}

	Reply ExploreList(JsonObject user, JsonObject send)
	{
		if (user == null)
		{
			return Fail(Errors.AuthFailed);
		}
		return Ok(new JsonObject
		{
			["weightLv"] = 1,
			["weightRarity"] = 10,
			["crystalPerSeconds"] = 600,
			["explores"] = Explores(),
			["userExplores"] = Explore(user)["userExplores"].DeepClone(),
			["cards"] = user["cards"].DeepClone(),
			["isWeaponEditOpen"] = true,
		});
	}
}
