// Part of the API server stand-in: the story's quests (the dream quest and the first quest's
// helper) and the explores, each player's explore decks kept under "explore" in the
// player's state: an empty deck stands ended, a filled one by until it sets out, and one whose time
// is up (or shortened for crystals) waits to be completed; completing or cancelling empties it.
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

	// The explores a fresh server offers.
	static JsonArray Explores() => new(ExploreOffer(1, "A walk around the town"), ExploreOffer(2, "A look at the forest"));

	static JsonObject ExploreOffer(int id, string description) => new()
	{
		["id"] = id,
		["name"] = "Explore " + id,
		["recoText"] = "Any unit",
		["description"] = description,
		["requester"] = "Guide",
		["duration"] = "1:00:00",
		["status"] = 1,
		["difficulty"] = id,
		["rewardItems"] = new JsonArray(),
		["isNew"] = 1,
	};

	// UserExploreModel.Param.Status
	const int ExploreStatusStandby = 0;
	const int ExploreStatusProgress = 1;
	const int ExploreStatusComplete = 2;
	const int ExploreStatusMapKeep = 3;
	const int ExploreStatusEnd = 4;
	// ERR_EXPLORE_CRYSTAL_INVALID
	const int ExploreCrystalInvalid = 145;
	const int ExploreCrystalPerSeconds = 600;
	const int ExploreRewardGold = 100;
	// The shop's gold coin, which an explore finds.
	const int ExploreRewardShopItem = 1;

	// The player's three explore decks (numbered from 100), all empty until one is filled.
	static JsonObject Explore(JsonObject user)
	{
		if (user["explore"] == null)
		{
			var decks = new JsonArray();
			for (int deckNo = 100; deckNo <= 102; deckNo++)
			{
				decks.Add(EmptyExploreDeck(deckNo));
			}
			user["explore"] = new JsonObject { ["userExplores"] = decks };
		}
		// A deck whose time is up waits to be completed.
		foreach (JsonNode deck in user["explore"]["userExplores"].AsArray())
		{
			if ((int)deck["status"] == ExploreStatusProgress && DateTime.Parse((string)deck["endDate"]) <= DateTime.UtcNow)
			{
				deck["status"] = ExploreStatusComplete;
			}
		}
		return user["explore"].AsObject();
	}

	static JsonObject EmptyExploreDeck(int deckNo)
	{
		string now = DateTime.UtcNow.ToString("s");
		return new JsonObject { ["exploreId"] = 0, ["deckNo"] = deckNo, ["status"] = ExploreStatusEnd, ["startDate"] = now, ["endDate"] = now, ["deck"] = new JsonObject { ["units"] = new JsonArray() } };
	}

	static JsonObject ExploreDeck(JsonObject user, JsonObject send) =>
		Explore(user)["userExplores"].AsArray().Select(d => d.AsObject()).FirstOrDefault(d => (int)d["deckNo"] == ((int?)send["dn"] ?? 0));

	// The player's cards, each marked when it stands in an explore deck and when that deck is out.
	static JsonArray ExploreCards(JsonObject user)
	{
		JsonArray cards = user["cards"].DeepClone().AsArray();
		foreach (JsonNode deck in Explore(user)["userExplores"].AsArray())
		{
			foreach (JsonNode unit in deck["deck"]["units"].AsArray())
			{
				JsonNode card = cards.FirstOrDefault(c => (string)c["ucId"] == (string)unit["ucId"]);
				if (card != null)
				{
					card["isInExploreDeck"] = 1;
					card["isInExplore"] = (int)deck["status"] == ExploreStatusProgress || (int)deck["status"] == ExploreStatusComplete ? 1 : 0;
				}
			}
		}
		return cards;
	}

	static JsonObject ExploreReply(JsonObject user) => new()
	{
		["userExplores"] = Explore(user)["userExplores"].DeepClone(),
		["cards"] = ExploreCards(user),
	};

	Reply ExploreList(JsonObject user, JsonObject send)
	{
		if (user == null)
		{
			return Fail(Errors.AuthFailed);
		}
		JsonObject result = ExploreReply(user);
		result["weightLv"] = 1;
		result["weightRarity"] = 10;
		result["crystalPerSeconds"] = ExploreCrystalPerSeconds;
		result["explores"] = Explores();
		result["isWeaponEditOpen"] = true;
		return Ok(result);
	}

	// dn: the explore deck; ueid0..ueid3: the units of the party decks that fill its places, "-1" for an empty one.
	Reply ExploreUpdateDeck(JsonObject user, JsonObject send)
	{
		JsonObject deck = user == null ? null : ExploreDeck(user, send);
		if (deck == null || (int)deck["status"] != ExploreStatusEnd && (int)deck["status"] != ExploreStatusStandby)
		{
			return Fail(user == null ? Errors.AuthFailed : ErrDeckNotUpdate);
		}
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
		deck["deck"]["units"] = units;
		deck["status"] = units.Count == 0 ? ExploreStatusEnd : ExploreStatusStandby;
		return Ok(ExploreReply(user));
	}

	// dn: the deck that sets out on the explore exId.
	Reply ExploreStart(JsonObject user, JsonObject send)
	{
		JsonObject deck = user == null ? null : ExploreDeck(user, send);
		JsonNode explore = Explores().FirstOrDefault(e => (int)e["id"] == ((int?)send["exId"] ?? 0));
		if (deck == null || explore == null || (int)deck["status"] != ExploreStatusStandby)
		{
			return Fail(user == null ? Errors.AuthFailed : ErrDeckNotUpdate);
		}
		DateTime now = DateTime.UtcNow;
		deck["exploreId"] = (int)explore["id"];
		deck["status"] = ExploreStatusProgress;
		deck["startDate"] = now.ToString("s");
		deck["endDate"] = (now + TimeSpan.Parse((string)explore["duration"])).ToString("s");
		return Ok(ExploreReply(user));
	}

	// dn: the deck out; useCrystal: what the player pays, one crystal for each started ten minutes left.
	Reply ExploreShorten(JsonObject user, JsonObject send)
	{
		JsonObject deck = user == null ? null : ExploreDeck(user, send);
		if (deck == null || (int)deck["status"] != ExploreStatusProgress)
		{
			return Fail(user == null ? Errors.AuthFailed : ExploreCrystalInvalid);
		}
		JsonObject status = user["userStatus"].AsObject();
		int need = (int)Math.Ceiling((DateTime.Parse((string)deck["endDate"]) - DateTime.UtcNow).TotalSeconds / ExploreCrystalPerSeconds);
		int useCrystal = (int?)send["useCrystal"] ?? 0;
		if (useCrystal < need || useCrystal > (int)status["crystal"])
		{
			return Fail(ExploreCrystalInvalid);
		}
		status["crystal"] = (int)status["crystal"] - useCrystal;
		deck["endDate"] = DateTime.UtcNow.ToString("s");
		deck["status"] = ExploreStatusComplete;
		return Ok(new JsonObject { ["userStatus"] = status.DeepClone(), ["userExplores"] = Explore(user)["userExplores"].DeepClone() });
	}

	// An explore whose id the state's top-level exploreQuests maps to a quest ({"<exploreId>": questId}; a fresh server
	// has none) finds that quest.
	int ExploreQuestId(JsonObject deck) => (int?)m_State["exploreQuests"]?[((int)deck["exploreId"]).ToString()] ?? 0;

	// dn: the deck whose explore is done; it brings its gold and a coin home and stands empty again. An explore that finds
	// a quest keeps its map instead: the deck waits (MapKeep) with the quest, which the map offers, and brings nothing
	// yet; the map given up (cancel 1) brings the explore home, the quest cleared ends it.
	Reply ExploreComplete(JsonObject user, JsonObject send)
	{
		JsonObject deck = user == null ? null : ExploreDeck(user, send);
		if (deck == null || (int)deck["status"] != ExploreStatusComplete && ((int)deck["status"] != ExploreStatusMapKeep || (int?)send["cancel"] != 1))
		{
			return Fail(user == null ? Errors.AuthFailed : ErrDeckNotUpdate);
		}
		int questId = ExploreQuestId(deck);
		if ((int)deck["status"] == ExploreStatusComplete && questId > 0)
		{
			deck["status"] = ExploreStatusMapKeep;
			deck["questId"] = questId;
			deck["questInfo"] = QuestOf(user, questId, 1);
			deck["locInfo"] = Locations(user, 1)[0].DeepClone();
			return Ok(ExploreCompleteReply(user, new JsonObject { ["isQuest"] = 1, ["questId"] = questId, ["rank"] = 1 }));
		}
		return Ok(ExploreCompleteReply(user, BringExploreHome(user, deck)));
	}

	// The deck brings its explore's gold and coin home and stands empty again; answers what it brought.
	static JsonObject BringExploreHome(JsonObject user, JsonObject deck)
	{
		JsonObject status = user["userStatus"].AsObject();
		status["gold"] = (int)status["gold"] + ExploreRewardGold;
		JsonObject item = ShopItem(ExploreRewardShopItem);
		AddItem(user, item, 1);
		ReplaceExploreDeck(user, deck);
		return new JsonObject { ["getMoney"] = ExploreRewardGold, ["getItems"] = new JsonArray((int)item["iId"]), ["rank"] = 1 };
	}

	static JsonObject ExploreCompleteReply(JsonObject user, JsonObject retReward)
	{
		JsonObject result = ExploreReply(user);
		result["retReward"] = retReward;
		result["weapons"] = user["weapons"].DeepClone();
		result["items"] = user["items"].DeepClone();
		result["userCards"] = new JsonArray();
		result["userStatus"] = user["userStatus"].DeepClone();
		return result;
	}

	// The quest that a kept map offers may be played; its clear brings the explore home, which the quest's result shows
	// (exploreRewards; null for another quest).
	static bool IsExploreMapQuest(JsonObject user, int questId) => ExploreMapDeck(user, questId) != null;

	static JsonObject ExploreMapDeck(JsonObject user, int questId) =>
		Explore(user)["userExplores"].AsArray().Select(d => d.AsObject()).FirstOrDefault(d => (int)d["status"] == ExploreStatusMapKeep && (int?)d["questId"] == questId);

	static JsonObject ExploreMapClear(JsonObject user) =>
		ExploreMapDeck(user, (int?)user["generatedQuestId"] ?? 0) is JsonObject deck ? BringExploreHome(user, deck) : null;

	// dn: the deck called back before its explore is done; it stands empty again.
	Reply ExploreCancel(JsonObject user, JsonObject send)
	{
		JsonObject deck = user == null ? null : ExploreDeck(user, send);
		if (deck == null || (int)deck["status"] != ExploreStatusProgress)
		{
			return Fail(user == null ? Errors.AuthFailed : ErrDeckNotUpdate);
		}
		ReplaceExploreDeck(user, deck);
		return Ok(ExploreReply(user));
	}

	static void ReplaceExploreDeck(JsonObject user, JsonObject deck)
	{
		JsonArray decks = Explore(user)["userExplores"].AsArray();
		decks[decks.IndexOf(deck)] = EmptyExploreDeck((int)deck["deckNo"]);
	}
}
