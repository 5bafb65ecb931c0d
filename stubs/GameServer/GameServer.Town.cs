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
		return Ok(new JsonObject { ["userStatus"] = user["userStatus"].DeepClone(), ["addParameter"] = new JsonObject(), ["cards"] = new JsonArray() });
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
		JsonNode level = m_TownMaster["cityBuildingMasterArr"].AsArray().Where(b => (int)b["bId"] == (int)building["bId"])
			.SelectMany(b => b["cityBuildlingLevelMasterArr"].AsArray()).FirstOrDefault(l => (int)l["bLevel"] == nextLevel);
		JsonObject status = user["userStatus"].AsObject();
		status["gold"] = (int)status["gold"] - ((int?)level?["money"] ?? 0);
		building["bLevel"] = nextLevel;
		building["status"] = 0;
		building["buildRestTime"] = TimeSpan.FromSeconds((int?)level?["time"] ?? 0).ToString();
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
				walkers.Add(new JsonObject { ["ucId"] = (string)card["ucId"], ["card"] = card.DeepClone(), ["greetFlag"] = (string)greeted?[(string)card["ucId"]] == today ? 1 : 0 });
			}
		}
		return walkers;
	}

	// The first greeting of the day raises the card's love.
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
		}
		return Ok(new JsonObject { ["card"] = card.DeepClone(), ["achievements"] = new JsonArray() });
	}
}
