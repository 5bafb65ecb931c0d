// Part of the API server stand-in: what a clear pays beside its experience and picked-up items, by the rules below
// and the state file: battle points and their classes, an area's clear card, accessory drops, guild ranking points
// and a campaign's boost.
using System.Text.Json.Nodes;

partial class GameServer
{
	// Battle points: class n ends at 1000 × n of them. A co-op room's clear (not the area's two-player game) pays its
	// quest's teamBp.
	static int BpNext(int bpLevel) => 1000 * bpLevel;

	static string BpName(int bpLevel) => "Class " + bpLevel;

	static JsonArray BpInfos(int bpLevel) => new(Enumerable.Range(1, bpLevel + 1).Select(l => (JsonNode)new JsonObject { ["bpLevel"] = l, ["bpPrev"] = BpNext(l - 1), ["bpNext"] = BpNext(l), ["bpName"] = BpName(l) }).ToArray());

	static int CoopBp(JsonObject room) => (int)room["gt"] == GameTypeSingle2p ? 0 : (int)Quest((int)room["questId"])["teamBp"];

	// The class goes up as each class's end is passed; a status without battle points starts at class 1.
	static void PayBp(JsonObject status, int gained)
	{
		int bp = ((int?)status["bp"] ?? 0) + gained;
		int bpLevel = Math.Max((int?)status["bpLevel"] ?? 1, 1);
		while (bp >= BpNext(bpLevel))
		{
			bpLevel++;
		}
		status["bp"] = bp;
		status["bpLevel"] = bpLevel;
		status["bpName"] = BpName(bpLevel);
	}

	// An area that the state's "areaClearCards" lists ({ "2": { "cId", "name", "rar" } }) ends with its last quest
	// (areaEndFlag); once all its quests are cleared its quest list brings its clear talk and card, and the clear
	// that ends the area gives the player that card.
	JsonObject AreaClearCard(int areaId) => m_State["areaClearCards"]?[areaId.ToString()]?.AsObject();

	static JsonObject AreaClearCardOf(JsonObject kind, string ucId) => RarityCard(ucId, ((int)kind["cId"], (string)kind["name"], (int)kind["rar"]));

	JsonObject AreaClearOf(JsonObject user, int areaId) => AreaClearCard(areaId) is JsonObject kind && AreaStatus(user, areaId) == 3
		? new JsonObject { ["areaTalkEventName"] = "talk_area_" + areaId.ToString("00") + "_clear", ["card"] = AreaClearCardOf(kind, "0") }
		: AreaClear(user, areaId);

	JsonObject AreaEnd(int areaId, JsonObject questList)
	{
		if (AreaClearCard(areaId) != null)
		{
			questList["quests"].AsArray().First(quest => (int)quest["questId"] == AreaQuests[areaId].Last())["areaEndFlag"] = 1;
		}
		return questList;
	}

	void JoinAreaClearCard(JsonObject user, string token)
	{
		if (Playing(user, token) is JsonObject playing)
		{
			foreach (int areaId in AreaQuests.Keys.Where(areaId => AreaClearCard(areaId) != null && AreaStatus(user, areaId) != 3
				&& AreaQuests[areaId].All(questId => questId == (int)playing["questId"] || IsCleared(user, questId))).ToArray())
			{
				JoinCard(user, AreaClearCardOf(AreaClearCard(areaId), NextStockId(user, "cards", "ucId")));
			}
		}
	}

	// A quest that the state's "accessoryDrops" lists ({ "7": [ { "aId", "name" } ] }) drops those accessories at each
	// clear; its drop list names their ids. Answers the new accessories' uaIds.
	JsonArray AccessoryDrops(int questId) => m_State["accessoryDrops"]?[questId.ToString()]?.AsArray() ?? new JsonArray();

	JsonArray DropAccessories(JsonObject user, string token)
	{
		JsonArray dropped = new JsonArray();
		if (Playing(user, token) is JsonObject playing)
		{
			foreach (JsonNode drop in AccessoryDrops((int)playing["questId"]))
			{
				JsonObject accessory = InnAccessory((int)drop["aId"], NextStockId(user, "accessories", "uaId"), (string)drop["name"]);
				user["accessories"].AsArray().Add(accessory);
				dropped.Add((string)accessory["uaId"]);
			}
		}
		return dropped;
	}

	// While the state holds a guild ranking ({ "point", "totalRewards": [ { "point", "getMoney" } ] }), a guild
	// member's clear pays its point to the member and to the guild's currentRankingPoint; each total reward whose point
	// the member's points reach pays its gold. Answers the result's guildRankingRewards, or null.
	JsonObject PayGuildRanking(JsonObject user, string token)
	{
		JsonObject ranking = m_State["guildRanking"]?.AsObject();
		JsonObject guild = GuildById(GuildIdOf(user));
		if (ranking == null || guild == null || Playing(user, token) == null)
		{
			return null;
		}
		int before = (int?)user["guildRankingPoint"] ?? 0;
		int after = before + (int)ranking["point"];
		user["guildRankingPoint"] = after;
		guild["currentRankingPoint"] = ((int?)guild["currentRankingPoint"] ?? 0) + (int)ranking["point"];
		JsonObject[] rewards = (ranking["totalRewards"]?.AsArray() ?? new JsonArray()).Select(reward => reward.AsObject()).ToArray();
		JsonObject[] reached = rewards.Where(reward => (int)reward["point"] > before && (int)reward["point"] <= after).ToArray();
		JsonObject status = user["userStatus"].AsObject();
		status["gold"] = (int)status["gold"] + reached.Sum(reward => (int)reward["getMoney"]);
		JsonObject next = rewards.FirstOrDefault(reward => (int)reward["point"] > after);
		return new JsonObject
		{
			["beforePoint"] = before,
			["afterPoint"] = after,
			["totalGuildRankingRewards"] = new JsonArray(reached.Select(reward => (JsonNode)new JsonObject { ["getMoney"] = (int)reward["getMoney"] }).ToArray()),
			["rewardsPoints"] = new JsonArray(reached.Select(reward => (JsonNode)(int)reward["point"]).ToArray()),
			["nextTotalReward"] = new JsonObject
			{
				["currentPoint"] = after,
				["point"] = (int?)next?["point"] ?? 0,
				["rewards"] = next == null ? new JsonArray() : new JsonArray(new JsonObject { ["type"] = 2, ["num"] = (int)next["getMoney"] }),
			},
		};
	}

	// While the state's "campaign" ({ "boostRatio", "endDate" }) runs, a clear's experience is raised by its ratio:
	// answers the ratio, else 0.
	int CampaignQuestExp(JsonObject user, string token)
	{
		JsonNode campaign = m_State["campaign"];
		if (!(Playing(user, token) is JsonObject playing) || campaign == null || DateTime.Parse((string)campaign["endDate"]) <= DateTime.UtcNow)
		{
			return 0;
		}
		playing["exp"] = (int)playing["exp"] * (int)campaign["boostRatio"];
		return (int)campaign["boostRatio"];
	}

	// The result's boosts: the experience's whole ratio, the item's (exp boost) and the campaign's.
	static JsonObject BoostFlag(int itemRatio, int campaignRatio) => new()
	{
		["exp"] = itemRatio + campaignRatio == 0 ? 0 : Math.Max(itemRatio, 1) * Math.Max(campaignRatio, 1),
		["item"] = itemRatio,
		["coop"] = campaignRatio,
	};
}
