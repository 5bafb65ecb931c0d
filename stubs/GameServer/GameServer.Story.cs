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

	// The explore deck dn (1..3) of the player's state.
	static JsonObject ExploreDeck(JsonObject user, JsonObject send) => Explore(user)["userExplores"].AsArray().Select(deck => deck.AsObject()).FirstOrDefault(deck => (int)deck["deckNo"] == ((int?)send["dn"] ?? 0));

	// ueid0..ueid3: the deck's units by place, taken from the player's decks; "-1" for an empty place.
	static void SetExploreUnits(JsonObject user, JsonObject deck, JsonObject send)
	{
		var units = new JsonArray();
		for (int order = 0; order < 4; order++)
		{
			string ueId = (string)send["ueid" + order] ?? "-1";
			JsonNode unit = user["decks"].AsArray().SelectMany(d => d["units"].AsArray()).FirstOrDefault(u => (string)u["ueId"] == ueId);
			if (unit != null)
			{
				JsonNode placed = unit.DeepClone();
				placed["order"] = order;
				units.Add(placed);
			}
		}
		deck["deck"] = new JsonObject { ["units"] = units };
	}

	static JsonObject ExploreReply(JsonObject user) => new()
	{
		["cards"] = user["cards"].DeepClone(),
		["userExplores"] = Explore(user)["userExplores"].DeepClone(),
		["userStatus"] = user["userStatus"].DeepClone(),
	};

	Reply ExploreUpdateDeck(JsonObject user, JsonObject send)
	{
		JsonObject deck = user == null ? null : ExploreDeck(user, send);
		if (deck == null)
		{
			return Fail(Errors.AuthFailed);
		}
		SetExploreUnits(user, deck, send);
		return Ok(ExploreReply(user));
	}

	// A deck sets out on an explore for the explore's duration.
	Reply ExploreStart(JsonObject user, JsonObject send)
	{
		JsonObject deck = user == null ? null : ExploreDeck(user, send);
		JsonNode explore = Explores().FirstOrDefault(e => (int)e["id"] == ((int?)send["exId"] ?? 0));
		if (deck == null || explore == null)
		{
			return Fail(Errors.AuthFailed);
		}
		SetExploreUnits(user, deck, send);
		DateTime now = DateTime.UtcNow;
		deck["exploreId"] = (int)explore["id"];
		deck["status"] = 1;
		deck["startDate"] = now.ToString("s");
		deck["endDate"] = (now + TimeSpan.Parse((string)explore["duration"])).ToString("s");
		return Ok(ExploreReply(user));
	}

	// Shortening ends the explore now for a crystal each 600 seconds left (crystalPerSeconds), refused without them.
	Reply ExploreShorten(JsonObject user, JsonObject send)
	{
		JsonObject deck = user == null ? null : ExploreDeck(user, send);
		if (deck == null)
		{
			return Fail(Errors.AuthFailed);
		}
		double rest = (DateTime.Parse((string)deck["endDate"]) - DateTime.UtcNow).TotalSeconds;
		int cost = Math.Max(0, (int)Math.Ceiling(rest / 600));
		JsonObject status = user["userStatus"].AsObject();
		if ((int)status["crystal"] < cost)
		{
			return Fail(CrystalNotEnough);
		}
		status["crystal"] = (int)status["crystal"] - cost;
		deck["endDate"] = DateTime.UtcNow.ToString("s");
		return Ok(ExploreReply(user));
	}

	// An explore whose time is over pays its gold and the deck stands by again; cancel: 1 or a retire ends it unpaid.
	Reply ExploreComplete(JsonObject user, JsonObject send)
	{
		JsonObject deck = user == null ? null : ExploreDeck(user, send);
		if (deck == null)
		{
			return Fail(Errors.AuthFailed);
		}
		bool paid = (int?)send["cancel"] != 1 && (int)deck["status"] == 1 && DateTime.Parse((string)deck["endDate"]) <= DateTime.UtcNow;
		int money = paid ? 100 : 0;
		JsonObject status = user["userStatus"].AsObject();
		status["gold"] = (int)status["gold"] + money;
		deck["status"] = 0;
		deck["exploreId"] = 0;
		JsonObject result = ExploreReply(user);
		result["retReward"] = new JsonObject { ["getMoney"] = money, ["rank"] = paid ? 1 : 0 };
		result["weapons"] = user["weapons"].DeepClone();
		result["items"] = user["items"].DeepClone();
		result["userCards"] = new JsonArray();
		return Ok(result);
	}

	Reply ExploreCancel(JsonObject user, JsonObject send)
	{
		JsonObject deck = user == null ? null : ExploreDeck(user, send);
		if (deck == null)
		{
			return Fail(Errors.AuthFailed);
		}
		deck["status"] = 0;
		deck["exploreId"] = 0;
		return Ok(ExploreReply(user));
	}
}
