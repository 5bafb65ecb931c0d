// Part of the API server stand-in: the inn's weapon shop. The weapons' master is a rule of the weapon id
// (type * 10000 + step): step s has rarity s, level cap 10 * s and evolves into step s + 1 up to step
// 4, with one spare weapon of its own id and gold; a weapon's attack, enhance cost and sell price
// follow its step and level. Enhancing pays the gold of each level gone up (the tutorial's is free);
// selling removes the weapons and pays their prices; evolving takes the materials and gold and gives
// the next step; the trade gives a step-4 weapon of any type for two step-4 weapons.
using System.Text.Json.Nodes;

partial class GameServer
{
	const int ErrDeckEmptyWeaponId = 146;
	const int ErrDeckNotSellWeapon = 148;
	const int ErrDeckNotTradeWeapon = 150;

	const int WeaponStepMax = 4;
	const int WeaponTradeMaterialCount = 2;

	static string WeaponName(int wId) => WeaponTypeNames[wId / 10000 % 10 - 1] + new string('+', wId % 10 - 1);

	// A weapon of id wId at level: its master values with the player's weapon id uwId.
	static JsonObject InnWeapon(int wId, string uwId, int level)
	{
		int step = wId % 10;
		var weapon = new JsonObject
		{
			["uwId"] = uwId,
			["wId"] = wId,
			["name"] = WeaponName(wId),
			["rar"] = step,
			["levelMax"] = 10 * step,
			["evolMax"] = WeaponStepMax,
			["evolve"] = step < WeaponStepMax ? wId + 1 : 0,
			["evolveName"] = step < WeaponStepMax ? WeaponName(wId + 1) : string.Empty,
			["eMoney"] = 500 * step,
			["itemCost"] = new JsonArray(new JsonObject { ["iId"] = wId, ["name"] = WeaponName(wId), ["num"] = 1, ["type"] = 1 }),
			// Step-4 weapons are what the trade takes.
			["tradeType"] = step == WeaponStepMax ? 1 : 0,
		};
		SetWeaponLevel(weapon, level);
		return weapon;
	}

	// The values of a weapon's level: attack, the gold of its next enhance and its sell price.
	static void SetWeaponLevel(JsonObject weapon, int level)
	{
		JsonObject next = WeaponLevel((int)weapon["wId"], level);
		weapon["level"] = level;
		weapon["atk"] = next["atk"].DeepClone();
		weapon["cMoney"] = next["cMoney"].DeepClone();
		weapon["sMoney"] = 50 * (int)weapon["rar"] * level;
	}

	// The game's DeckGetCompoWeaponDataModel.NextLevelParam: what a level gives and the gold of going up from it.
	static JsonObject WeaponLevel(int wId, int level) => new()
	{
		["level"] = level,
		["cMoney"] = 100 * (wId % 10) * level,
		["atk"] = 10 * (wId % 10) + 2 * (level - 1),
		["def"] = 0,
		["hit"] = 0,
		["agi"] = 0,
	};

	static JsonObject FindWeapon(JsonObject user, string uwId) =>
		user["weapons"].AsArray().FirstOrDefault(w => (string)w["uwId"] == uwId)?.AsObject();

	static bool IsEquipped(JsonObject user, string uwId) =>
		user["decks"].AsArray().Any(d => d["units"].AsArray().Any(u => (string)u["uwId"] == uwId));

	// The weapons named by uwid0..uwid9 ("-1" for none), or null when one is not the player's or stands twice.
	static List<JsonObject> SentWeapons(JsonObject user, JsonObject send)
	{
		string[] uwIds = Enumerable.Range(0, 10).Select(i => (string)send["uwid" + i] ?? "-1").Where(id => id != "-1").ToArray();
		List<JsonObject> weapons = uwIds.Select(id => FindWeapon(user, id)).ToList();
		return weapons.Contains(null) || uwIds.Distinct().Count() != uwIds.Length ? null : weapons;
	}

	static void RemoveWeapons(JsonObject user, List<JsonObject> weapons)
	{
		JsonArray stock = user["weapons"].AsArray();
		foreach (JsonObject weapon in weapons)
		{
			stock.Remove(weapon);
		}
	}

	Reply DeckGetCompoWeaponDataList(JsonObject user, JsonObject send)
	{
		int wId = (int?)send["wId"] ?? -1;
		if (wId / 10000 % 10 < 1 || wId % 10 < 1 || wId % 10 > WeaponStepMax)
		{
			return Fail(ErrDeckEmptyWeaponId);
		}
		var levels = new JsonArray();
		for (int level = 1; level <= 10 * (wId % 10); level++)
		{
			levels.Add(WeaponLevel(wId, level));
		}
		return Ok(new JsonObject { ["compoWeapons"] = levels });
	}

	// uwId goes up "up" levels, paying the gold of each level it leaves.
	Reply DeckCompoWeapon(JsonObject user, JsonObject send)
	{
		if (user == null)
		{
			return Fail(Errors.AuthFailed);
		}
		JsonObject weapon = FindWeapon(user, (string)send["uwId"]);
		if (weapon == null)
		{
			return Fail(ErrDeckEmptyWeaponId);
		}
		int level = (int)weapon["level"];
		int up = Math.Clamp((int?)send["up"] ?? 0, 0, (int)weapon["levelMax"] - level);
		// The tutorial's enhance is free, as the game's enhance detail shows it.
		int cost = Step(user) == TutorialStep.WeaponEnhance ? 0 : Enumerable.Range(level, up).Sum(l => (int)WeaponLevel((int)weapon["wId"], l)["cMoney"]);
		JsonObject status = user["userStatus"].AsObject();
		if (up == 0 || up != (int?)send["up"] || (int)status["gold"] < cost)
		{
			return Fail(ErrDeckNotUpdate);
		}
		MoveTutorial(user, TutorialStep.WeaponEnhance, TutorialStep.Quest5th);
		status["gold"] = (int)status["gold"] - cost;
		SetWeaponLevel(weapon, level + up);
		return Ok(new JsonObject { ["weapon"] = weapon.DeepClone(), ["money"] = (int)status["gold"], ["userStatus"] = status.DeepClone() });
	}

	Reply DeckSellWeapon(JsonObject user, JsonObject send)
	{
		if (user == null)
		{
			return Fail(Errors.AuthFailed);
		}
		List<JsonObject> weapons = SentWeapons(user, send);
		if (weapons == null || weapons.Count == 0)
		{
			return Fail(ErrDeckEmptyWeaponId);
		}
		if (weapons.Any(w => IsEquipped(user, (string)w["uwId"])))
		{
			return Fail(ErrDeckNotSellWeapon);
		}
		int sellMoney = weapons.Sum(w => (int)w["sMoney"]);
		JsonObject status = user["userStatus"].AsObject();
		status["gold"] = (int)status["gold"] + sellMoney;
		RemoveWeapons(user, weapons);
		return Ok(new JsonObject { ["sellMoney"] = sellMoney, ["money"] = (int)status["gold"], ["weapons"] = user["weapons"].DeepClone() });
	}

	// The game sends all its favourites at once: each weapon or accessory (kind) of the stock is a favourite where its
	// id (idField) is among the sent ids, and is not elsewhere.
	static Reply UpdateFavorite(JsonObject user, JsonNode ids, string kind, string idField)
	{
		if (user == null)
		{
			return Fail(Errors.AuthFailed);
		}
		foreach (JsonNode item in user[kind].AsArray())
		{
			item["favorite"] = ids?.AsArray().Any(id => id.ToString() == (string)item[idField]) == true;
		}
		return Ok(new JsonObject { [kind] = user[kind].DeepClone() });
	}

	// A weapon at its level cap becomes the next step at level 1, taking its spare copies and gold.
	Reply DeckEvolveWeapon(JsonObject user, JsonObject send)
	{
		if (user == null)
		{
			return Fail(Errors.AuthFailed);
		}
		JsonObject weapon = FindWeapon(user, (string)send["uwId"]);
		if (weapon == null)
		{
			return Fail(ErrDeckEmptyWeaponId);
		}
		JsonObject status = user["userStatus"].AsObject();
		List<JsonObject> materials = new List<JsonObject>();
		foreach (JsonNode cost in weapon["itemCost"].AsArray())
		{
			materials.AddRange(user["weapons"].AsArray().Select(w => w.AsObject())
				.Where(w => (int)w["wId"] == (int)cost["iId"] && w != weapon && !IsEquipped(user, (string)w["uwId"]))
				.OrderBy(w => (int)w["level"]).Take((int)cost["num"]));
		}
		int needed = weapon["itemCost"].AsArray().Sum(c => (int)c["num"]);
		if ((int)weapon["evolve"] == 0 || (int)weapon["level"] < (int)weapon["levelMax"] || (int)status["gold"] < (int)weapon["eMoney"] || materials.Count < needed)
		{
			return Fail(ErrDeckNotUpdate);
		}
		status["gold"] = (int)status["gold"] - (int)weapon["eMoney"];
		RemoveWeapons(user, materials);
		JsonObject evolved = InnWeapon((int)weapon["evolve"], (string)weapon["uwId"], 1);
		JsonArray stock = user["weapons"].AsArray();
		stock[stock.IndexOf(weapon)] = evolved;
		return Ok(new JsonObject
		{
			["money"] = (int)status["gold"],
			["weapon"] = evolved.DeepClone(),
			["items"] = user["items"].DeepClone(),
			["achievements"] = new JsonArray(),
			["weapons"] = stock.DeepClone(),
		});
	}

	// The prizes: the step-4 weapon of every type.
	Reply WeaponTradeList(JsonObject user, JsonObject send) => user == null ? Fail(Errors.AuthFailed) : Ok(new JsonObject
	{
		["materialCnt"] = WeaponTradeMaterialCount,
		["tradeList"] = new JsonArray(Enumerable.Range(1, WeaponTypeNames.Length).Select(type => (JsonNode)InnWeapon(type * 10000 + WeaponStepMax, "0", 1)).ToArray()),
	});

	Reply DeckTradeWeapon(JsonObject user, JsonObject send)
	{
		if (user == null)
		{
			return Fail(Errors.AuthFailed);
		}
		int wId = int.TryParse((string)send["wId"], out int id) ? id : -1;
		List<JsonObject> materials = SentWeapons(user, send);
		if (wId / 10000 % 10 < 1 || wId / 10000 % 10 > WeaponTypeNames.Length || wId % 10 != WeaponStepMax || materials == null || materials.Count != WeaponTradeMaterialCount
			|| materials.Any(w => (int)w["tradeType"] != 1 || IsEquipped(user, (string)w["uwId"])))
		{
			return Fail(ErrDeckNotTradeWeapon);
		}
		JsonObject weapon = InnWeapon(wId, NextStockId(user, "weapons", "uwId"), 1);
		RemoveWeapons(user, materials);
		user["weapons"].AsArray().Add(weapon);
		return Ok(new JsonObject { ["tradeWeapon"] = weapon.DeepClone(), ["weapons"] = user["weapons"].DeepClone() });
	}
}
