// Part of the API server stand-in: the held crusade's battle. Its floors are the state's crusade "floors", floor n
// the n-th ({"questId", "point"}: the quest it plays and the crusade points that each of its enemies is worth);
// a floor's clear pays the points gained, the presents of the "rewards"/"rewardFloorPresents" entry whose
// targetNum is that floor and those of the "pointRewards" entries that the points reach, and moves the player
// to the next floor. A death may be continued "continueCount" times, at "continueCost" crystals each. The player's
// party ("crusadeParty": the last generate's cards and weapons, the HP and SP of each card's last clear) is what the
// card list answers.
using System.Text.Json.Nodes;

partial class GameServer
{
	JsonObject CrusadeFloor(int floor) => floor >= 1 && m_State["crusade"]["floors"] is JsonArray floors && floor <= floors.Count ? floors[floor - 1].AsObject() : null;

	// The player's floor of the held event, with the chosen cards of the player's own.
	Reply CrusadeGenerate(JsonObject user, JsonObject send)
	{
		if (user == null)
		{
			return Fail(Errors.AuthFailed);
		}
		int floor = (int?)send["floor"] ?? 0;
		JsonObject floorData = CrusadeEventId == 0 || (int?)send["eventId"] != CrusadeEventId || (int?)user["crusade"]?["floor"] != floor ? null : CrusadeFloor(floor);
		string[] slots = (send["userCardIds"]?.AsArray() ?? new JsonArray()).Select(id => (string)id).ToArray();
		string[] cardIds = slots.Where(id => id != "0").ToArray();
		if (floorData == null || cardIds.Length == 0 || !cardIds.All(id => user["cards"].AsArray().Any(card => (string)card["ucId"] == id)))
		{
			return Fail(Errors.QuestNotOpen);
		}
		// The party is kept for the card list: its cards by slot, and the weapons of the stock that they carry.
		string[] weaponIds = (send["userWeaponIds"]?.AsArray() ?? new JsonArray()).Select(id => (string)id).ToArray();
		JsonObject party = (user["crusadeParty"] ??= new JsonObject()).AsObject();
		party["deck"] = new JsonArray();
		party["weapons"] = new JsonArray();
		for (int slot = 0; slot < slots.Length; slot++)
		{
			JsonNode card = user["cards"].AsArray().FirstOrDefault(c => (string)c["ucId"] == slots[slot]);
			string weaponId = slot < weaponIds.Length ? weaponIds[slot] : "0";
			JsonNode weapon = user["weapons"].AsArray().FirstOrDefault(w => (string)w["uwId"] == weaponId);
			if (card != null)
			{
				party["deck"].AsArray().Add(new JsonObject { ["userCardId"] = slots[slot], ["cardId"] = card["cId"].DeepClone(), ["orderNo"] = slot });
			}
			if (card != null && weapon != null)
			{
				party["weapons"].AsArray().Add(new JsonObject { ["userCardId"] = slots[slot], ["userWeaponId"] = weaponId, ["weaponId"] = weapon["wId"].DeepClone() });
			}
		}
		int questId = (int)floorData["questId"];
		int point = (int?)floorData["point"] ?? 0;
		string token = string.IsNullOrEmpty((string)send["questToken"]) ? NewToken() : (string)send["questToken"];
		JsonObject crusade = m_State["crusade"].AsObject();
		int continueCost = (int?)crusade["continueCost"] ?? ContinueCost;
		JsonObject generated = Battle(new JsonObject
		{
			["qt"] = token,
			["ct"] = NewToken(),
			["continueCostList"] = new JsonObject { ["one"] = continueCost, ["all"] = continueCost },
			["crusade"] = new JsonObject { ["flag"] = 1, ["floor"] = floor, ["eventId"] = CrusadeEventId, ["continueCount"] = (int?)crusade["continueCount"] ?? 0, ["continueCost"] = continueCost },
		}, questId);
		foreach (JsonNode enemy in generated["stageDatas"].AsArray().SelectMany(stage => stage["stageEnemyParams"]?.AsArray() ?? new JsonArray()))
		{
			enemy["scoreVal1"] = point;
		}
		int enemies = generated["stageDatas"].AsArray().Sum(stage => stage["stageEnemies"]?.AsArray().Count ?? 0);
		user["playing"] = new JsonObject { ["qt"] = token, ["questId"] = questId, ["exp"] = QuestExp(questId), ["crusadeFloor"] = floor, ["crusadePoint"] = point * enemies };
		return Ok(generated);
	}

	// A floor's clear pays as a quest's clear, then the crusade's points, as far as the floor's enemies hold them,
	// and its rewards; the player goes on to the next floor.
	Reply CrusadeComplete(JsonObject user, JsonObject send)
	{
		JsonObject playing = user == null ? null : Playing(user, (string)send["qt"]);
		if (playing?["crusadeFloor"] == null || user["crusade"] == null)
		{
			return Fail(user == null ? Errors.AuthFailed : Errors.QuestNotOpen);
		}
		int floor = (int)playing["crusadeFloor"];
		int gained = Math.Clamp((int?)send["crusadePoint"] ?? 0, 0, (int)playing["crusadePoint"]);
		Reply reply = QuestComplete(user, send);
		// Each card of the clear keeps the HP and SP that it left the battle with: the first that the clear sends for it
		// (its party member's; the helpers' follow).
		JsonArray ids = send["crusadeUserCardIds"]?.AsArray() ?? new JsonArray();
		JsonObject left = (user["crusadeParty"]["cards"] ??= new JsonObject()).AsObject();
		for (int i = ids.Count - 1; i >= 0; i--)
		{
			left[(string)ids[i]] = new JsonObject { ["hp"] = send["crusadeCardHps"][i].DeepClone(), ["sp"] = send["crusadeCardSps"][i].DeepClone() };
		}
		JsonObject status = user["crusade"].AsObject();
		int beforePoint = (int)status["point"];
		int afterPoint = beforePoint + gained;
		status["point"] = afterPoint;
		status["maxPoint"] = Math.Max((int)status["maxPoint"], afterPoint);
		status["totalPoint"] = (int)status["totalPoint"] + gained;
		status["floor"] = floor + 1;
		status["maxFloor"] = Math.Max((int)status["maxFloor"], floor + 1);
		JsonObject crusade = m_State["crusade"].AsObject();
		IEnumerable<JsonNode> pointRewards = crusade["pointRewards"]?.AsArray() ?? new JsonArray();
		IEnumerable<JsonNode> paid = (crusade["rewards"]?["rewardFloorPresents"]?.AsArray() ?? new JsonArray()).Where(reward => (int)reward["targetNum"] == floor)
			.Concat(pointRewards.Where(reward => (int)reward["targetNum"] > beforePoint && (int)reward["targetNum"] <= afterPoint));
		foreach (JsonNode item in paid.SelectMany(reward => reward["items"].AsArray()))
		{
			int id = (int?)item["id"] ?? 0;
			GivePresent(user, new JsonObject { ["type"] = item["type"].DeepClone(), ["val"] = id > 0 ? id + "," + item["num"] : item["num"].ToString(), ["name"] = crusade["eventInfo"]["infoTitle"]?.DeepClone() });
		}
		reply.Result["retRewards"]["crusadeRewards"] = new JsonObject
		{
			["beforePoint"] = beforePoint,
			["afterPoint"] = afterPoint,
			["beforeFloor"] = floor,
			["afterFloor"] = floor + 1,
			["nextPointReward"] = pointRewards.FirstOrDefault(reward => (int)reward["targetNum"] > afterPoint)?.DeepClone(),
		};
		return reply;
	}

	// A continue of a crusade floor costs the event's continueCost, no more than its continueCount times a battle.
	Reply CrusadeContinue(JsonObject user, JsonObject send)
	{
		JsonObject playing = user == null ? null : Playing(user, (string)send["qt"]);
		JsonObject crusade = m_State["crusade"].AsObject();
		if (playing?["crusadeFloor"] == null || ((int?)playing["continues"] ?? 0) >= ((int?)crusade["continueCount"] ?? 0))
		{
			return Fail(user == null ? Errors.AuthFailed : Errors.QuestNotOpen);
		}
		Reply refused = PayCrystals(user, (int?)crusade["continueCost"] ?? ContinueCost);
		if (refused != null)
		{
			return refused;
		}
		playing["continues"] = ((int?)playing["continues"] ?? 0) + 1;
		return Ok(new JsonObject { ["crystal"] = (int)user["userStatus"]["crystal"], ["ct"] = NewToken(), ["userContinueTokens"] = new JsonArray() });
	}

	// The player starts the held event again on its first floor with no points; the best floor and points stay.
	// A reset is allowed from the event's resetDate (UTC) on.
	Reply CrusadeReset(JsonObject user, JsonObject send)
	{
		if (user == null)
		{
			return Fail(Errors.AuthFailed);
		}
		if (CrusadeEventId == 0 || (int?)send["eventId"] != CrusadeEventId || user["crusade"] == null
			|| CrusadeDate("resetDate") > DateTime.UtcNow)
		{
			return Fail(Errors.QuestNotOpen);
		}
		user["crusade"]["floor"] = 1;
		user["crusade"]["point"] = 0;
		return Ok(new JsonObject());
	}
}
