// Stand-in for the game's API server, the unit enhance tree's part: every card has the same small soul board.
// Opening a node (and the unopened nodes before it) takes its soul, or its crystals, and raises the card's
// parameters: a parameter node the card's add value of its parameter, a combo node its combo level. A limit
// break takes its item and raises the card's limit break count and its add values. The opened nodes are kept
// by user card under "skillTrees" in the player's state.
using System;
using System.Linq;
using System.Text.Json.Nodes;

partial class GameServer
{
	// The numbers behind the game's App.Network.Error names of the tree routes.
	const int ErrCrystalNotEnough = 128;
	const int ErrSkillLearnSkill = 158;
	const int ErrSkillNotEnoughItem = 161;
	const int ErrSkillNotEnoughSoul = 162;
	const int ErrSkillNotFoundCard = 163;
	const int ErrSkillNotLearn = 164;

	// A node: no, type (1 parameter, 3 combo), effectType (the game's Refer.ParameterType for a parameter:
	// 1 HP, 2 SP, 3 ATK, 4 DEF, 5 HIT, 6 AGI), its name, value, place, the node before it (0: the centre)
	// and its cost in soul and crystals.
	static readonly (int No, int Type, int EffectType, string Name, int Value, int PosX, int PosZ, int PrevNo, int Soul, int Crystal)[] SkillTreeNodes =
	{
		(1, 1, 1, "HP", 20, 100, 0, 0, 10, 1),
		(2, 1, 3, "ATK", 5, 200, 0, 1, 20, 2),
		(3, 1, 4, "DEF", 5, -100, 0, 0, 10, 1),
		(4, 3, 0, "Combo", 1, -200, 0, 3, 30, 3),
	};

	static readonly string[] ParameterAddNames = { null, "addHp", "addSp", "addAtk", "addDef", "addHit", "addAgi" };

	// One limit break a time for one limit break stone, up to the four gems of the board.
	const int ExceedItemId = 1001;
	const int ExceedMax = 4;
	static readonly JsonObject ExceedAddParam = new() { ["hp"] = 50, ["sp"] = 10, ["atk"] = 10, ["def"] = 10, ["hit"] = 10, ["agi"] = 10 };

	static JsonArray LearnedSkills(JsonObject user, string ucId)
	{
		JsonObject trees = (user["skillTrees"] ??= new JsonObject()).AsObject();
		return (trees[ucId] ??= new JsonArray()).AsArray();
	}

	static JsonArray SkillTree(JsonObject user, string ucId)
	{
		JsonArray learned = LearnedSkills(user, ucId);
		return new JsonArray(SkillTreeNodes.Select(node => (JsonNode)new JsonObject
		{
			["no"] = node.No,
			["learnStatus"] = learned.Any(no => (int)no == node.No) ? 2 : 1,
			["type"] = node.Type,
			["typeName"] = node.Type == 3 ? "Combo" : "Parameter",
			["effectType"] = node.EffectType,
			["effectTypeName"] = node.Name + " +" + node.Value,
			["baseVal"] = node.Value,
			["posX"] = node.PosX,
			["posZ"] = node.PosZ,
			["prevNo"] = node.PrevNo,
			["learnCost"] = new JsonObject { ["crystalNum"] = node.Crystal, ["soul"] = node.Soul, ["itemCost"] = new JsonArray() },
		}).ToArray());
	}

	JsonNode CardDetailOf(JsonObject user, string ucId) => DeckUserCardDetail(user, new JsonObject { ["ucId"] = ucId }).Result["cardDetail"].DeepClone();

	static JsonObject UserCard(JsonObject user, string ucId) => user["cards"].AsArray().Select(c => c.AsObject()).FirstOrDefault(c => (string)c["ucId"] == ucId);

	Reply SkillTreeList(JsonObject user, JsonObject send)
	{
		if (user == null)
		{
			return Fail(Errors.AuthFailed);
		}
		string ucId = (string)send["ucId"];
		if (UserCard(user, ucId) == null)
		{
			return Fail(ErrSkillNotFoundCard);
		}
		return Ok(new JsonObject
		{
			["skillTree"] = SkillTree(user, ucId),
			["cardDetail"] = CardDetailOf(user, ucId),
			["exceedCost"] = new JsonArray(new JsonObject { ["exceedType"] = 0, ["iId"] = ExceedItemId, ["name"] = "Limit Break Stone", ["num"] = 1 }),
			["exceedAddParam"] = ExceedAddParam.DeepClone(),
		});
	}

	// no: the node to open; the unopened nodes before it are opened with it. useCrystalFlag 1 pays in crystals.
	Reply SkillTreeLearnSkill(JsonObject user, JsonObject send)
	{
		if (user == null)
		{
			return Fail(Errors.AuthFailed);
		}
		MoveTutorial(user, TutorialStep.UnitEnhance, TutorialStep.Quest3rd);
		string ucId = (string)send["ucId"];
		JsonObject card = UserCard(user, ucId);
		if (card == null)
		{
			return Fail(ErrSkillNotFoundCard);
		}
		JsonArray learned = LearnedSkills(user, ucId);
		int no = (int?)send["no"] ?? 0;
		if (learned.Any(n => (int)n == no))
		{
			return Fail(ErrSkillLearnSkill);
		}
		var chain = SkillTreeNodes.Where(node => node.No == no).ToList();
		if (chain.Count == 0)
		{
			return Fail(ErrSkillNotLearn);
		}
		while (chain[^1].PrevNo != 0 && !learned.Any(n => (int)n == chain[^1].PrevNo))
		{
			chain.Add(SkillTreeNodes.First(node => node.No == chain[^1].PrevNo));
		}
		JsonObject status = user["userStatus"].AsObject();
		bool useCrystal = (int?)send["useCrystalFlag"] == 1;
		string currency = useCrystal ? "crystal" : "soul";
		int cost = chain.Sum(node => useCrystal ? node.Crystal : node.Soul);
		if ((int)status[currency] < cost)
		{
			return Fail(useCrystal ? ErrCrystalNotEnough : ErrSkillNotEnoughSoul);
		}
		status[currency] = (int)status[currency] - cost;
		foreach (var node in chain)
		{
			string field = node.Type == 3 ? "comboLevel" : ParameterAddNames[node.EffectType];
			card[field] = ((int?)card[field] ?? 0) + node.Value;
			learned.Add(node.No);
		}
		return Ok(new JsonObject
		{
			["skillTree"] = SkillTree(user, ucId),
			["items"] = user["items"].DeepClone(),
			["cards"] = user["cards"].DeepClone(),
			["userStatus"] = status.DeepClone(),
			["cardDetail"] = CardDetailOf(user, ucId),
		});
	}

	// ucId: the card; exceedType: the way of the limit break (0: the limit break stone).
	Reply DeckExceed(JsonObject user, JsonObject send)
	{
		if (user == null)
		{
			return Fail(Errors.AuthFailed);
		}
		JsonObject card = UserCard(user, (string)send["ucId"]);
		if (card == null || ((int?)card["exceedCnt"] ?? 0) >= ExceedMax || (int?)send["exceedType"] != 0)
		{
			return Fail(ErrSkillNotFoundCard);
		}
		JsonObject stone = user["items"].AsArray().Select(i => i.AsObject()).FirstOrDefault(i => (int)i["iId"] == ExceedItemId);
		if (stone == null || (int)stone["num"] < 1)
		{
			return Fail(ErrSkillNotEnoughItem);
		}
		stone["num"] = (int)stone["num"] - 1;
		card["exceedCnt"] = ((int?)card["exceedCnt"] ?? 0) + 1;
		foreach (var add in ExceedAddParam)
		{
			string field = "add" + char.ToUpper(add.Key[0]) + add.Key.Substring(1);
			card[field] = ((int?)card[field] ?? 0) + (int)add.Value;
		}
		return Ok(new JsonObject { ["card"] = card.DeepClone(), ["items"] = user["items"].DeepClone() });
	}
}
