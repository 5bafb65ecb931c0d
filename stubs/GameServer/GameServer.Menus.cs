// Stand-in for the game's API server, the menu's part: the rest-bonus refills on sale for crystals
// (the game's RestBonusRefillMaster rows; a refill bought fills that many items' time of the player's
// rest bonus, up to its maximum), and the purchase stopper a player turns on and off in the
// options, kept as the player's userInfo.stopperSet.
using System.Text.Json.Nodes;

partial class GameServer
{
	// id, crystals asked, rest-bonus items refilled.
	static readonly int[][] RestBonusRefills = { new[] { 1, 1, 1 }, new[] { 2, 5, 5 } };

	static Reply RestBonusRefillInfo(JsonObject user, JsonObject send)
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

	// The refill id, paid from the player's crystals.
	static Reply RestBonusRefillPurchase(JsonObject user, JsonObject send)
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
