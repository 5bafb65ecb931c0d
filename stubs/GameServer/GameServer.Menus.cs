// Stand-in for the game's API server, the menu's part: the rest-bonus refills on sale for crystals
// (the game's RestBonusRefillMaster rows), and the purchase stopper a player turns on and off in the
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
