// The API server stand-in's town jobs past build and move: levelling up and storing a placed building,
// and the citizens (the cards of the player's deck) walking the town and greeted once a day.
using System;
using System.Linq;
using System.Text.Json.Nodes;

partial class GameServer
{
	// The player's stored buildings, counted per bId and bLevel, kept beside the placed ones.
	static JsonArray CityKeepList(JsonObject user)
	{
		JsonObject city = City(user);
		if (city["keepList"] == null)
		{
			city["keepList"] = new JsonArray();
		}
		return city["keepList"].AsArray();
	}

	// A placed building goes off the map into the storage.
	Reply CityKeep(JsonObject user, JsonObject send)
	{
		if (user == null)
		{
			return Fail(Errors.AuthFailed);
		}
		JsonObject building = CityBuilding(user, (int?)send["ubId"] ?? 0);
		if (building != null)
		{
			City(user)["buildings"].AsArray().Remove(building);
			JsonArray keepList = CityKeepList(user);
			JsonObject kept = keepList.Select(k => k.AsObject()).FirstOrDefault(k => (int)k["bId"] == (int)building["bId"] && (int)k["bLevel"] == (int)building["bLevel"]);
			if (kept != null)
			{
				kept["num"] = (int)kept["num"] + 1;
			}
			else
			{
				keepList.Add(new JsonObject { ["bId"] = (int)building["bId"], ["bLevel"] = (int)building["bLevel"], ["num"] = 1 });
			}
		}
		return Ok(CityChanged(user, new JsonObject()));
	}

	// A reply after the town changed: the status, the cards and the parameters that the finished buildings add.
	JsonObject CityChanged(JsonObject user, JsonObject result)
	{
		var addParameter = new JsonObject();
		foreach (JsonObject building in City(user)["buildings"].AsArray().Select(b => b.AsObject()).Where(b => (int)b["status"] == 1))
		{
			foreach (var field in MasterLevel((int)building["bId"], (int)building["bLevel"])?.AsObject() ?? new JsonObject())
			{
				if (field.Key.EndsWith("Up"))
				{
					addParameter[field.Key] = ((int?)addParameter[field.Key] ?? 0) + (int)(double)field.Value;
				}
			}
		}
		result["userStatus"] = user["userStatus"].DeepClone();
		result["addParameter"] = addParameter;
		result["cards"] = user["cards"].DeepClone();
		return result;
	}

	// A level-up builds the next level anew: its gold is paid and its build time starts.
	Reply CityLevelup(JsonObject user, JsonObject send)
	{
		if (user == null)
		{
			return Fail(Errors.AuthFailed);
		}
		JsonObject building = CityBuilding(user, (int?)send["ubId"] ?? 0);
		if (building == null)
		{
			return Fail(Errors.AuthFailed);
		}
		int nextLevel = (int)building["bLevel"] + 1;
		JsonNode level = MasterLevel((int)building["bId"], nextLevel);
		if (level == null || !Pay(user, "gold", (int?)level["money"] ?? 0))
		{
			return Fail(Errors.AuthFailed);
		}
		building["bLevel"] = nextLevel;
		building["status"] = 3;
		building["buildRestTime"] = TimeSpan.FromSeconds((int?)level["time"] ?? 0).ToString();
		building["updatedTime"] = DateTime.Now.ToString("s");
		JsonObject result = building.DeepClone().AsObject();
		result["userStatus"] = user["userStatus"].DeepClone();
		result["items"] = user["items"].DeepClone();
		result["achievements"] = new JsonArray();
		return Ok(result);
	}

	// The cards of the current deck walk the town; greetFlag tells whether each was greeted today.
	static JsonArray CityWalkCards(JsonObject user)
	{
		JsonObject greeted = City(user)["greeted"]?.AsObject();
		string today = DateTime.Now.ToString("yyyy-MM-dd");
		var walkers = new JsonArray();
		foreach (JsonNode unit in user["decks"][(int)user["userStatus"]["deckNo"]]["units"].AsArray().Where(u => (int)u["order"] >= 0))
		{
			JsonNode card = user["cards"].AsArray().FirstOrDefault(c => (string)c["ucId"] == (string)unit["ucId"]);
			if (card != null)
			{
				// A card awakened once (evolveStep 1) whose state holds the items of its second awakening (costs2) offers it.
				walkers.Add(new JsonObject { ["ucId"] = (string)card["ucId"], ["card"] = card.DeepClone(), ["greetFlag"] = (string)greeted?[(string)card["ucId"]] == today ? 1 : 0,
					["evolveFlag2"] = (int?)card["evolveStep"] == 1 && card["costs2"] != null, ["costs2"] = card["costs2"]?.DeepClone() ?? new JsonArray() });
			}
		}
		return walkers;
	}

	// The talks 0..4 that a card's love opens, one a point of love.
	const int LoveTalkEvents = 5;

	// The first greeting of the day raises the card's love, which opens its next talk.
	Reply CityGreet(JsonObject user, JsonObject send)
	{
		if (user == null)
		{
			return Fail(Errors.AuthFailed);
		}
		JsonObject card = user["cards"].AsArray().Select(c => c.AsObject()).FirstOrDefault(c => (string)c["ucId"] == (string)send["ucId"]);
		if (card == null)
		{
			return Fail(Errors.AuthFailed);
		}
		JsonObject city = City(user);
		if (city["greeted"] == null)
		{
			city["greeted"] = new JsonObject();
		}
		string today = DateTime.Now.ToString("yyyy-MM-dd");
		if ((string)city["greeted"][(string)card["ucId"]] != today)
		{
			city["greeted"][(string)card["ucId"]] = today;
			card["love"] = ((int?)card["love"] ?? 0) + 1;
			for (int i = 0; i < Math.Min((int)card["love"], LoveTalkEvents); i++)
			{
				if ((int?)card["talkEventName" + i + "Status"] == 0)
				{
					card["talkEventName" + i + "Status"] = 1;
				}
			}
		}
		return Ok(new JsonObject { ["card"] = card.DeepClone(), ["achievements"] = new JsonArray() });
	}
}

// The town's other jobs: paying with crystals, collecting gold, cancelling, tearing down, composing,
// carpenters, rotation, the chara evolution and the master and lists the town asks for.
partial class GameServer
{
	// The level entry of a building in the master, or null.
	JsonNode MasterLevel(int bId, int bLevel) => m_TownMaster["cityBuildingMasterArr"].AsArray().Where(b => (int)b["bId"] == bId)
		.SelectMany(b => b["cityBuildlingLevelMasterArr"].AsArray()).FirstOrDefault(l => (int)l["bLevel"] == bLevel);

	// Pays gold or crystals from the player's status; false when the player has too few.
	static bool Pay(JsonObject user, string field, int amount)
	{
		JsonObject status = user["userStatus"].AsObject();
		if ((int)status[field] < amount)
		{
			return false;
		}
		status[field] = (int)status[field] - amount;
		return true;
	}

	// The seconds of construction still left on a building, by the stand-in's clock.
	static double RestSeconds(JsonObject building) => (TimeSpan.Parse((string)building["buildRestTime"]) - (DateTime.Now - DateTime.Parse((string)building["updatedTime"]))).TotalSeconds;

	// A building finishes: its production starts now.
	static void Complete(JsonObject building)
	{
		building["status"] = 1;
		building["buildRestTime"] = TimeSpan.Zero.ToString();
		building["productionTime"] = DateTime.Now.ToString("o");
	}

	// The production time a finished building has spent since it was last collected.
	static TimeSpan SpendTime(JsonObject building) => DateTime.Now - DateTime.Parse((string)building["productionTime"]);

	// The building's resource in the master whose production is aether (Refer.BuildingResourceType.Soul).
	const int ResourceSoul = 2;

	// What a finished building has produced since it was last collected, by its master level, is paid into the
	// player's status: gold, or aether (soul) where the building's resource is the soul; the collection starts
	// again. Answers the gold paid.
	int Collect(JsonObject user, JsonObject building)
	{
		JsonNode level = MasterLevel((int)building["bId"], (int)building["bLevel"]);
		if (level == null || (int)building["status"] != 1 || building["productionTime"] == null)
		{
			return 0;
		}
		double minutes = SpendTime(building).TotalMinutes;
		building["productionTime"] = DateTime.Now.ToString("o");
		bool soul = (int?)m_TownMaster["cityBuildingMasterArr"].AsArray().First(b => (int)b["bId"] == (int)building["bId"])["resourceType"] == ResourceSoul;
		string rate = soul ? "addSoul" : "addMoney";
		int value = Math.Min((int?)level[rate + "Max"] ?? 0, (int)(minutes * ((double?)level[rate] ?? 0)));
		JsonObject status = user["userStatus"].AsObject();
		string field = soul ? "soul" : "gold";
		status[field] = (int)status[field] + value;
		return soul ? 0 : value;
	}

	Reply CityMoney(JsonObject user, JsonObject send)
	{
		JsonObject building = user == null ? null : CityBuilding(user, (int?)send["ubId"] ?? 0);
		if (building == null)
		{
			return Fail(Errors.AuthFailed);
		}
		int money = Collect(user, building);
		return Ok(new JsonObject { ["userStatus"] = user["userStatus"].DeepClone(), ["addMoney"] = money });
	}

	Reply CityBulkMoneys(JsonObject user, JsonObject send)
	{
		if (user == null)
		{
			return Fail(Errors.AuthFailed);
		}
		foreach (JsonNode ubId in send["ubIds"]?.AsArray() ?? new JsonArray())
		{
			JsonObject building = CityBuilding(user, (int)ubId);
			if (building != null)
			{
				Collect(user, building);
			}
		}
		return Ok(new JsonObject { ["userStatus"] = user["userStatus"].DeepClone() });
	}

	// Building or levelling up at once: the level's crystals are paid and the building stands finished.
	Reply CityBuildCrystal(JsonObject user, JsonObject send)
	{
		if (user == null)
		{
			return Fail(Errors.AuthFailed);
		}
		JsonObject building = CityBuilding(user, (int?)send["ubId"] ?? 0);
		int bId = building == null ? (int?)send["bId"] ?? 0 : (int)building["bId"];
		int bLevel = building == null ? 1 : (int)building["bLevel"] + 1;
		JsonNode level = MasterLevel(bId, bLevel);
		if (level == null || (building == null && send["bId"] == null))
		{
			return Fail(Errors.AuthFailed);
		}
		if (!Pay(user, "crystal", (int?)level["crystal"] ?? 0))
		{
			return Fail(Errors.CrystalNotEnough);
		}
		if (building == null)
		{
			JsonObject city = City(user);
			building = new JsonObject { ["ubId"] = (int)city["nextUbId"], ["bId"] = bId, ["posX"] = (int?)send["posX"] ?? 0, ["posZ"] = (int?)send["posZ"] ?? 0, ["rotation"] = 0 };
			city["nextUbId"] = (int)city["nextUbId"] + 1;
			city["buildings"].AsArray().Add(building);
		}
		building["bLevel"] = bLevel;
		building["updatedTime"] = DateTime.Now.ToString("s");
		Complete(building);
		return Ok(new JsonObject { ["userCityBuilding"] = building.DeepClone(), ["crystal"] = (int)user["userStatus"]["crystal"] });
	}

	// A construction cancelled: the building goes and its gold comes back.
	Reply CityCancel(JsonObject user, JsonObject send)
	{
		JsonObject building = user == null ? null : CityBuilding(user, (int?)send["ubId"] ?? 0);
		if (building == null || (int)building["status"] == 1)
		{
			return Fail(Errors.AuthFailed);
		}
		int money = (int?)MasterLevel((int)building["bId"], (int)building["bLevel"])?["money"] ?? 0;
		City(user)["buildings"].AsArray().Remove(building);
		JsonObject status = user["userStatus"].AsObject();
		status["gold"] = (int)status["gold"] + money;
		return Ok(new JsonObject { ["userStatus"] = status.DeepClone(), ["addMoney"] = money });
	}

	// A building is torn down for the gold its level names, over its level's time; its completion takes it away.
	Reply CityDestroy(JsonObject user, JsonObject send)
	{
		JsonObject building = user == null ? null : CityBuilding(user, (int?)send["ubId"] ?? 0);
		if (building == null)
		{
			return Fail(Errors.AuthFailed);
		}
		JsonNode level = MasterLevel((int)building["bId"], (int)building["bLevel"]);
		if (!Pay(user, "gold", (int?)level?["money"] ?? 0))
		{
			return Fail(Errors.AuthFailed);
		}
		building["status"] = 2;
		building["buildRestTime"] = TimeSpan.FromSeconds((int?)level?["time"] ?? 0).ToString();
		building["updatedTime"] = DateTime.Now.ToString("s");
		JsonObject result = building.DeepClone().AsObject();
		result["userStatus"] = user["userStatus"].DeepClone();
		result["items"] = user["items"].DeepClone();
		result["achievements"] = new JsonArray();
		return Ok(result);
	}

	// Composing: the base and the placed materials go, the stored ones are taken from the storage, and the
	// union's building stands finished in the base's place.
	Reply CityCompose(JsonObject user, JsonObject send)
	{
		JsonObject baseBuilding = user == null ? null : CityBuilding(user, (int?)send["baseId"] ?? 0);
		int bId = (int?)send["buildingId"] ?? 0;
		JsonNode union = m_TownMaster["cityBuildingUnionMasterArr"]?.AsArray().FirstOrDefault(u => (int)u["bId"] == bId);
		if (baseBuilding == null || union == null)
		{
			return Fail(Errors.AuthFailed);
		}
		if (!Pay(user, "gold", (int?)union["money"] ?? 0))
		{
			return Fail(Errors.AuthFailed);
		}
		JsonArray buildings = City(user)["buildings"].AsArray();
		var materialIds = new JsonArray();
		foreach (int ubId in (send["materialIds"]?.AsArray() ?? new JsonArray()).Select(m => (int)m).Append((int)baseBuilding["ubId"]).Distinct())
		{
			JsonObject material = CityBuilding(user, ubId);
			if (material != null)
			{
				buildings.Remove(material);
				materialIds.Add(ubId);
			}
		}
		var subKeep = new JsonArray();
		foreach (int keptId in (send["useKeepBuildingIds"]?.AsArray() ?? new JsonArray()).Select(k => (int)k))
		{
			JsonObject kept = CityKeepList(user).Select(k => k.AsObject()).FirstOrDefault(k => (int)k["bId"] == keptId);
			if (kept != null)
			{
				kept["num"] = (int)kept["num"] - 1;
				if ((int)kept["num"] <= 0)
				{
					CityKeepList(user).Remove(kept);
				}
				subKeep.Add(new JsonObject { ["bId"] = keptId, ["num"] = 1 });
			}
		}
		JsonObject city = City(user);
		var composed = new JsonObject { ["ubId"] = (int)city["nextUbId"], ["bId"] = bId, ["bLevel"] = 1, ["posX"] = (int)baseBuilding["posX"], ["posZ"] = (int)baseBuilding["posZ"], ["rotation"] = 0, ["updatedTime"] = DateTime.Now.ToString("s") };
		city["nextUbId"] = (int)city["nextUbId"] + 1;
		Complete(composed);
		buildings.Add(composed);
		return Ok(new JsonObject { ["userStatus"] = user["userStatus"].DeepClone(), ["materialIds"] = materialIds, ["subKeepBuildings"] = subKeep, ["addUserCityBuilding"] = new JsonArray(composed.DeepClone()), ["afterItems"] = user["items"].DeepClone() });
	}

	// Another carpenter, for the crystals the town names.
	Reply CityCarpenter(JsonObject user, JsonObject send)
	{
		if (user == null)
		{
			return Fail(Errors.AuthFailed);
		}
		JsonObject city = City(user);
		int carpenters = (int?)city["carpenterNum"] ?? 1;
		if (carpenters >= (int)m_TownMaster["carpenterNumMax"] || !Pay(user, "crystal", CarpenterCrystal))
		{
			return Fail(Errors.CrystalNotEnough);
		}
		city["carpenterNum"] = carpenters + 1;
		return Ok(new JsonObject { ["carpenterNum"] = carpenters + 1, ["crystal"] = (int)user["userStatus"]["crystal"], ["crystalForCarpenter"] = CarpenterCrystal });
	}

	const int CarpenterCrystal = 50;

	Reply CitySetRotation(JsonObject user, JsonObject send)
	{
		if (user == null)
		{
			return Fail(Errors.AuthFailed);
		}
		JsonArray ubIds = send["ubId"]?.AsArray() ?? new JsonArray();
		for (int i = 0; i < ubIds.Count; i++)
		{
			JsonObject building = CityBuilding(user, (int)ubIds[i]);
			if (building != null)
			{
				building["rotation"] = (int)send["rotation"][i];
			}
		}
		return Ok(new JsonObject { ["success"] = 1 });
	}

	// A walking card evolves: its card id steps to the next rarity, and its walker is sent back. Its second
	// awakening takes the items of its costs2 from the stock (refused where one is short) and moves its evolveStep to 2.
	Reply CityEvolution(JsonObject user, JsonObject send)
	{
		JsonObject card = user?["cards"].AsArray().Select(c => c.AsObject()).FirstOrDefault(c => (string)c["ucId"] == (string)send["ucId"]);
		if (card == null)
		{
			return Fail(Errors.AuthFailed);
		}
		if ((bool?)CityWalkCards(user).FirstOrDefault(w => (string)w["ucId"] == (string)card["ucId"])?["evolveFlag2"] == true)
		{
			var costs = card["costs2"].AsArray().Select(c => (iId: (int)c["iId"], num: (int)c["num"])).ToList();
			JsonObject Held(int iId) => user["items"].AsArray().Select(i => i.AsObject()).FirstOrDefault(i => (int)i["iId"] == iId);
			if (costs.Any(c => ((int?)Held(c.iId)?["num"] ?? 0) < c.num))
			{
				return Fail(Errors.TradeItemNotEnough);
			}
			foreach (var cost in costs)
			{
				JsonObject held = Held(cost.iId);
				held["num"] = (int)held["num"] - cost.num;
				if ((int)held["num"] <= 0)
				{
					user["items"].AsArray().Remove(held);
				}
			}
			card["evolveStep"] = 2;
		}
		else
		{
			card["cId"] = (int)card["cId"] + 1;
			card["rar"] = (int)card["rar"] + 1;
		}
		JsonNode walkCard = CityWalkCards(user).FirstOrDefault(w => (string)w["ucId"] == (string)card["ucId"]) ?? new JsonObject { ["ucId"] = (string)card["ucId"], ["card"] = card.DeepClone() };
		return Ok(new JsonObject { ["card"] = card.DeepClone(), ["items"] = user["items"].DeepClone(), ["walkCard"] = walkCard.DeepClone() });
	}

	// A card's first open talk has been seen.
	Reply CityEndTalkEvent(JsonObject user, JsonObject send)
	{
		JsonObject card = user?["cards"].AsArray().Select(c => c.AsObject()).FirstOrDefault(c => (string)c["ucId"] == (string)send["ucId"]);
		int talk = Enumerable.Range(0, 8).FirstOrDefault(i => (int?)card?["talkEventName" + i + "Status"] == 1, -1);
		if (card == null || talk < 0)
		{
			return Fail(Errors.AuthFailed);
		}
		card["talkEventName" + talk + "Status"] = 2;
		return Ok(new JsonObject { ["card"] = card.DeepClone(), ["achievements"] = new JsonArray() });
	}

	// The buildings the shop sells: those of the master whose shop flag is set.
	Reply CityShopList(JsonObject user, JsonObject send) => Ok(new JsonObject
	{
		["bIds"] = new JsonArray(m_TownMaster["cityBuildingMasterArr"].AsArray().Where(b => ((int?)b["shop"] ?? 0) != 0).Select(b => (JsonNode)(int)b["bId"]).ToArray()),
	});

	// The town talk of a card the player holds (talk_card_<card id>_...) can be played.
	Reply CityScript(JsonObject user, JsonObject send)
	{
		string assetName = (string)send["assetName"] ?? string.Empty;
		bool held = user != null && user["cards"].AsArray().Any(c => assetName.StartsWith("talk_card_" + (int)c["cId"] + "_"));
		return Ok(new JsonObject { ["enable"] = held ? 1 : 0, ["assetName"] = assetName });
	}

	// The trades of a trade-shop building, as the master lists them, and the player's items they ask for.
	Reply CityShopTradeList(JsonObject user, JsonObject send)
	{
		JsonNode shop = m_TownMaster["cityTradeShopBuildingMasterArr"]?.AsArray().FirstOrDefault(t => (int)t["bId"] == ((int?)send["bId"] ?? 0));
		return Ok(new JsonObject { ["timeInfo"] = DateTime.Now.ToString("s"), ["tradeShopItem"] = shop?["tradeShopItem"]?.DeepClone() ?? new JsonArray(), ["requirementMyItem"] = new JsonArray() });
	}

	// A trade that the building does not list, or whose gold the player lacks, is refused; a trade made gives the
	// item its master entry names.
	Reply CityExeShopTrade(JsonObject user, JsonObject send)
	{
		JsonNode shop = m_TownMaster["cityTradeShopBuildingMasterArr"]?.AsArray().FirstOrDefault(t => (int)t["bId"] == ((int?)send["bId"] ?? 0));
		JsonNode trade = shop?["tradeShopItem"]?.AsArray().FirstOrDefault(t => (int)t["id"] == ((int?)send["id"] ?? 0));
		if (user == null || trade == null)
		{
			return Fail(Errors.TradeItemNotEnough);
		}
		foreach (JsonNode need in trade["requirement"].AsArray().Where(r => (int)r["type"] == 2))
		{
			if (!Pay(user, "gold", (int)need["num"]))
			{
				return Fail(Errors.TradeItemNotEnough);
			}
		}
		JsonNode reward = trade["reward"];
		if (reward != null && (int)reward["type"] == TradeRewardItem)
		{
			AddItem(user, ShopItem(ShopItems.First(i => i.iId == (int)reward["id"]).sId), (int)reward["num"]);
		}
		return Ok(new JsonObject { ["completeTradeShopItem"] = (int)trade["id"], ["userStatus"] = user["userStatus"].DeepClone(), ["items"] = user["items"].DeepClone() });
	}

	// The buildings that a rank-up from levelBefore to levelAfter opens or lets grow, by the master's buildable
	// table: the kind, its highest level and its number before (null for a new kind) and after.
	JsonArray OpenBuildList(int levelBefore, int levelAfter)
	{
		var openBuildList = new JsonArray();
		JsonArray buildable = m_TownMaster["cityBuildableMasterArr"].AsArray();
		foreach (int bId in buildable.Select(b => (int)b["bId"]).Distinct())
		{
			JsonNode before = buildable.LastOrDefault(b => (int)b["bId"] == bId && (int)b["level"] <= levelBefore);
			JsonNode after = buildable.LastOrDefault(b => (int)b["bId"] == bId && (int)b["level"] <= levelAfter);
			if (after == null || after == before)
			{
				continue;
			}
			JsonNode building = m_TownMaster["cityBuildingMasterArr"].AsArray().First(b => (int)b["bId"] == bId);
			Func<JsonNode, JsonNode> state = entry => entry == null ? null : new JsonObject { ["level"] = (int)entry["bLevel"], ["num"] = (int)entry["bNum"], ["modelId"] = (string)MasterLevel(bId, (int)entry["bLevel"])?["modelId"] ?? string.Empty };
			openBuildList.Add(new JsonObject { ["bId"] = bId, ["name"] = (string)building["name"], ["before"] = state(before), ["after"] = state(after) });
		}
		return openBuildList;
	}

	// TradeShopListModel.TradeItemInfo.IconType.Item.
	const int TradeRewardItem = 8;

	// An object of the town removed by its id.
	Reply CityDelete(JsonObject user, JsonObject send)
	{
		JsonObject building = user == null ? null : CityBuilding(user, (int?)send["id"] ?? 0);
		if (building == null)
		{
			return Fail(Errors.AuthFailed);
		}
		City(user)["buildings"].AsArray().Remove(building);
		return Ok(CityChanged(user, new JsonObject()));
	}
}
