// Stand-in for the game's API server, the menu's part: the rest bonus, whose time (restBonusPoints,
// in seconds) grows as time passes and makes an item each restBonusSecondsPerItem, up to its maximum
// items; a clear uses an item for more experience. The rest-bonus refills on sale for crystals
// (the game's RestBonusRefillMaster rows; a refill bought fills that many items' time of the player's
// rest bonus, up to its maximum), and the purchase stopper a player turns on and off in the
// options, kept as the player's userInfo.stopperSet.
using System.Text.Json.Nodes;

partial class GameServer
{
	// id, crystals asked, rest-bonus items refilled; the state's restBonusRefills, where it holds them, in their place.
	int[][] RestBonusRefills => m_State["restBonusRefills"]?.AsArray().Select(r => r.AsArray().Select(v => (int)v).ToArray()).ToArray() ?? new[] { new[] { 1, 1, 1 }, new[] { 2, 5, 5 } };

	Reply RestBonusRefillInfo(JsonObject user, JsonObject send)
	{
		if (user == null)
		{
			return Fail(Errors.AuthFailed);
		}
		var list = new JsonArray();
		foreach (int[] refill in RestBonusRefills)
		{
			list.Add(new JsonObject { ["id"] = refill[0], ["crystalNum"] = refill[1], ["refillNum"] = refill[2] });
		}
		return Ok(new JsonObject { ["refillMasterList"] = list });
	}

	// The rest bonus a player starts with: its maximum items and the seconds each item takes.
	const int RestBonusMaxItems = 5;
	const int RestBonusSecondsPerItem = 600;

	// The player's rest bonus brought to now: the seconds passed since it was last counted are added to its time, and
	// the status carries the items that time makes (restBonusCurrentItems) and the seconds until the next one.
	static void RestBonus(JsonObject user)
	{
		JsonObject status = user["userStatus"].AsObject();
		int maxItems = (int?)status["restBonusMaxItem"] ?? RestBonusMaxItems;
		int secondsPerItem = (int?)status["restBonusSecondsPerItem"] ?? RestBonusSecondsPerItem;
		DateTime now = DateTime.UtcNow;
		DateTime counted = user["restBonusCounted"] == null ? now : DateTime.Parse((string)user["restBonusCounted"]);
		int passed = (int)(now - counted).TotalSeconds;
		int full = maxItems * secondsPerItem;
		int points = Math.Min(((int?)status["restBonusPoints"] ?? 0) + passed, full);
		user["restBonusCounted"] = (points == full ? now : counted.AddSeconds(passed)).ToString("yyyy-MM-dd HH:mm:ss");
		status["restBonusMaxItem"] = maxItems;
		status["restBonusSecondsPerItem"] = secondsPerItem;
		status["restBonusPoints"] = points;
		status["restBonusCurrentItems"] = points / secondsPerItem;
		status["restBonusSecondsUntilNext"] = points == full ? 0 : secondsPerItem - points % secondsPerItem;
	}

	// How much more experience a clear pays for a rest-bonus item.
	const int RestBonusAdditionalPercentage = 50;

	// The quest that this token plays, cleared while the rest bonus has an item, uses it and pays RestBonusAdditionalPercentage
	// more experience: the percentage, else 0.
	static int UseRestBonus(JsonObject user, string token)
	{
		JsonObject status = user["userStatus"].AsObject();
		if (!(Playing(user, token) is JsonObject playing) || (int)status["restBonusCurrentItems"] == 0)
		{
			return 0;
		}
		playing["exp"] = (int)playing["exp"] * (100 + RestBonusAdditionalPercentage) / 100;
		status["restBonusPoints"] = (int)status["restBonusPoints"] - (int)status["restBonusSecondsPerItem"];
		RestBonus(user);
		return RestBonusAdditionalPercentage;
	}

	// The refill id, paid from the player's crystals.
	Reply RestBonusRefillPurchase(JsonObject user, JsonObject send)
	{
		if (user == null)
		{
			return Fail(Errors.AuthFailed);
		}
		int[] refill = RestBonusRefills.FirstOrDefault(r => r[0] == ((int?)send["id"] ?? 0));
		JsonObject status = user["userStatus"].AsObject();
		if (refill == null)
		{
			return Fail(Errors.ItemNotUse);
		}
		if ((int)status["crystal"] < refill[1])
		{
			return Fail(CrystalNotEnough);
		}
		status["crystal"] = (int)status["crystal"] - refill[1];
		int maxItems = (int?)status["restBonusMaxItem"] ?? RestBonusMaxItems;
		int secondsPerItem = (int?)status["restBonusSecondsPerItem"] ?? RestBonusSecondsPerItem;
		status["restBonusMaxItem"] = maxItems;
		status["restBonusSecondsPerItem"] = secondsPerItem;
		status["restBonusPoints"] = Math.Min(((int?)status["restBonusPoints"] ?? 0) + refill[2] * secondsPerItem, maxItems * secondsPerItem);
		return Ok(new JsonObject
		{
			["crystal"] = (int)status["crystal"],
			["restBonusStatus"] = new JsonObject { ["points"] = status["restBonusPoints"].DeepClone(), ["maxItems"] = maxItems, ["secondsPerItem"] = secondsPerItem },
		});
	}

	static Reply SetStopper(JsonObject user, int stopperSet)
	{
		if (user == null)
		{
			return Fail(Errors.AuthFailed);
		}
		user["userInfo"]["stopperSet"] = stopperSet;
		return Ok(new JsonObject());
	}
}
