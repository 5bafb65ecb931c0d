// Part of the API server stand-in: a normal quest's battle, its drop list and its end (clear or
// retire) on the player's state.
using System.Text.Json.Nodes;

partial class GameServer
{
	// One value a weapon type, in WeaponTypeNames' order: the per-weapon tables of the player's info.
	static JsonArray WeaponTypeValues(float value) => new(WeaponTypeNames.Select(name => (JsonNode)value).ToArray());

	// The quests' data (Quests.json, beside this program): each quest's stages with their enemies, treasure boxes,
	// switches and doors, and the monsters, attacks and action skills of its fight; a quest that the data does not
	// hold (a co-op room's) has the plain fight of quest 0. The players' skills stand in every quest: each weapon
	// type's first normal attack (type * 10000 + 100) is one hit in front (attack 1, the action act_00010100), and
	// the cards' action skill (asId1) the data's skill 1.
	static readonly JsonObject QuestData = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Quests.json"))).AsObject();

	static JsonObject QuestDataOf(int questId) => (QuestData["quests"][questId.ToString()] ?? QuestData["quests"]["0"]).AsObject();

	// On the hard difficulty (hard 1) a quest's enemies have twice the hp, attack and experience.
	static JsonObject Battle(JsonObject generated, int questId = 0, int hard = 0)
	{
		JsonObject quest = QuestDataOf(questId);
		var stages = new JsonArray();
		foreach (JsonNode stage in quest["stageDatas"].AsArray())
		{
			JsonObject stageData = stage.DeepClone().AsObject();
			stageData["stageId"] = stages.Count + 1;
			foreach (JsonNode enemy in stageData["stageEnemyParams"]?.AsArray() ?? new JsonArray())
			{
				foreach (string value in new[] { "hp", "maxHp", "atk", "exp" })
				{
					enemy[value] = (int)enemy[value] * (1 + hard);
				}
			}
			stages.Add(stageData);
		}
		// The warp box 1 of each map but the last one's leads to the next stage.
		foreach (JsonNode stageData in stages.Take(stages.Count - 1))
		{
			stageData["stageWarps"] = new JsonArray(new JsonObject { ["spawnId"] = 1, ["warpStageId"] = (int)stageData["stageId"] + 1, ["moveId"] = -1 });
		}
		generated["stageDatas"] = stages;
		generated["monsters"] = QuestData["monsters"].DeepClone();
		generated["attacks"] = new JsonArray(QuestData["attacks"].AsArray().Concat(quest["attacks"].AsArray()).Select(attack => attack.DeepClone()).ToArray());
		JsonArray skills = new JsonArray(QuestData["actionSkills"].AsArray().Concat(quest["actionSkills"].AsArray()).Select(skill => skill.DeepClone()).ToArray());
		foreach (int type in Enumerable.Range(1, WeaponTypeNames.Length))
		{
			skills.Add(new JsonObject { ["skillId"] = type * 10000 + 100, ["atkId1"] = 1 });
		}
		generated["actionSkills"] = skills;
		// The quest's own fields (a time attack's or tower's rules, a retry, an adventure skill, a handicap, a lot
		// objective) come as the data holds them.
		foreach (var field in quest.Where(field => !generated.ContainsKey(field.Key)))
		{
			generated[field.Key] = field.Value.DeepClone();
		}
		return generated;
	}

	// A quest pays the experience of its stages' enemies when it is cleared.
	static int QuestExp(int questId, int hard = 0) => QuestDataOf(questId)["stageDatas"].AsArray().Sum(stage => stage["stageEnemyParams"]?.AsArray().Sum(enemy => (int)enemy["exp"]) ?? 0) * (1 + hard);

	// The items that a quest's treasure boxes and enemies can drop, by its data.
	static int[] QuestItemIds(int questId) => QuestDataOf(questId)["stageDatas"].AsArray()
		.SelectMany(stage => (stage["stageTreasures"]?.AsArray() ?? new JsonArray()).Concat(stage["stageEnemies"]?.AsArray() ?? new JsonArray()))
		.Select(drop => (int?)drop["itemId"] ?? 0).Where(itemId => itemId > 0).ToArray();

	// The event locations of the data and their quests, which stand in the first of them.
	static int[] EventQuestIds => QuestData["events"]["quests"].AsArray().Select(questId => (int)questId).ToArray();

	Reply QuestEventList(JsonObject user, JsonObject send)
	{
		JsonArray locations = QuestData["events"]["locations"].AsArray();
		return Ok(new JsonObject
		{
			["events"] = locations.DeepClone(),
			["quests"] = new JsonArray(EventQuestIds.Select(questId => (JsonNode)QuestOf(user, questId, (int)locations[0]["locationId"])).ToArray()),
		});
	}

	Reply QuestDropItemList(JsonObject user, JsonObject send) => Ok(new JsonObject
	{
		["drops"] = new JsonObject
		{
			["getItems"] = new JsonArray(QuestItemIds((int?)send["qid"] ?? 0).Select(itemId => (JsonNode)itemId).ToArray()),
			["getCards"] = new JsonArray(),
			["getWeapons"] = new JsonArray(),
			["getAccessories"] = new JsonArray(AccessoryDrops((int?)send["qid"] ?? 0).Select(drop => (JsonNode)drop["aId"].ToString()).ToArray()),
			["getOrnaments"] = new JsonArray(),
		},
	});

	// The items that the game reports picking up in the quest that this token started are paid, as far as its
	// data holds them; the data's item list gives their stock entries. Answers the paid items' ids.
	static JsonArray PayDrops(JsonObject user, JsonObject send)
	{
		JsonArray paid = new JsonArray();
		if (Playing(user, (string)send["qt"]) is JsonObject playing)
		{
			int[] held = QuestItemIds((int)playing["questId"]);
			foreach (int itemId in (send["itemIds"]?.AsArray() ?? new JsonArray()).Select(id => (int)id).Where(held.Contains))
			{
				AddItem(user, QuestData["items"].AsArray().First(item => (int)item["iId"] == itemId).AsObject(), 1);
				paid.Add(itemId);
			}
		}
		return paid;
	}

	// A time attack cleared in time (questGameType 1) pays 10 gold a whole second left, a tower (3) 100 gold a floor
	// cleared; either is graded G (0) to A (6) by the share of its time limit left or of its floors cleared. A time
	// attack's best time left is kept for each quest (timeAttackRecords): one beaten is a new record. Answers the
	// rewards that the result's retRewards carry.
	static JsonObject QuestGameRewards(JsonObject user, JsonObject send)
	{
		JsonObject rewards = new JsonObject();
		if (!(Playing(user, (string)send["qt"]) is JsonObject playing))
		{
			return rewards;
		}
		JsonObject quest = QuestDataOf((int)playing["questId"]);
		JsonObject status = user["userStatus"].AsObject();
		int restTime = (int?)send["restTime"] ?? 0;
		if ((int?)send["questGameType"] == 1 && (int?)quest["timeAttackFlag"] == 1)
		{
			JsonObject records = (user["timeAttackRecords"] ??= new JsonObject()).AsObject();
			string questId = playing["questId"].ToString();
			bool newRecord = restTime > ((int?)records[questId] ?? -1);
			if (newRecord)
			{
				records[questId] = restTime;
			}
			int money = restTime / 1000 * 10;
			status["gold"] = (int)status["gold"] + money;
			rewards["timeAttackRewards"] = new JsonObject
			{
				["restTime"] = restTime,
				["timeAttackGrade"] = Math.Min(6, restTime * 6 / Math.Max(1, (int)quest["timeAttackVal"] * 1000)),
				["isNewRecord"] = newRecord ? 1 : 0,
				["rewards"] = new JsonObject { ["getMoney"] = money },
			};
		}
		else if ((int?)send["questGameType"] == 3 && (int?)quest["questGameType"] == 3)
		{
			int totalFloor = (int)quest["totalFloor"];
			int clearFloor = Math.Min((int?)send["clearFloor"] ?? 0, totalFloor);
			status["gold"] = (int)status["gold"] + clearFloor * 100;
			rewards["towerAttackRewards"] = new JsonObject
			{
				["clearFloor"] = clearFloor,
				["totalFloor"] = totalFloor,
				["allClear"] = clearFloor == totalFloor ? 1 : 0,
				["restTime"] = restTime,
				["grade"] = clearFloor * 6 / Math.Max(1, totalFloor),
				["rewards"] = new JsonObject { ["getMoney"] = clearFloor * 100 },
			};
		}
		return rewards;
	}

	// A continue costs crystals; a player without them is refused.
	const int ContinueCost = 5;

	Reply QuestContinue(JsonObject user, JsonObject send)
	{
		if (user == null)
		{
			return Fail(Errors.AuthFailed);
		}
		JsonObject status = user["userStatus"].AsObject();
		if ((int)status["crystal"] < ContinueCost)
		{
			return Fail(CrystalNotEnough);
		}
		status["crystal"] = (int)status["crystal"] - ContinueCost;
		return Ok(new JsonObject { ["crystal"] = (int)status["crystal"], ["ct"] = NewToken(), ["userContinueTokens"] = new JsonArray() });
	}

	// Level n ends at 100 × n experience.
	static int ExpNext(int level) => 100 * level;

	static JsonArray ExpInfos(int level) => new(Enumerable.Range(1, level + 1).Select(l => (JsonNode)new JsonObject { ["level"] = l, ["expPrev"] = ExpNext(l - 1), ["expNext"] = ExpNext(l) }).ToArray());

	// The level goes up as each level's end is passed.
	static void PayExp(JsonObject user, int gained)
	{
		JsonObject status = user["userStatus"].AsObject();
		int exp = ((int?)status["exp"] ?? 0) + gained;
		int level = (int)status["level"];
		while (exp >= ExpNext(level))
		{
			level++;
		}
		status["exp"] = exp;
		status["level"] = level;
		status["expPrev"] = ExpNext(level - 1);
		status["expNext"] = ExpNext(level);
	}

	// The quest that the player's last generate started, if this token is its own; else null.
	static JsonObject Playing(JsonObject user, string token) => user["playing"] is JsonObject playing && (string)playing["qt"] == token ? playing : null;

	// The quest that the player's last generate started, if this token is its own, is cleared and pays its experience
	// and battle points.
	static void ClearQuest(JsonObject user, string token)
	{
		if (Playing(user, token) is JsonObject playing)
		{
			PayExp(user, (int)playing["exp"]);
			PayBp(user["userStatus"].AsObject(), (int?)playing["bp"] ?? 0);
			JsonArray cleared = user["clearedQuests"] as JsonArray ?? new JsonArray();
			if (!cleared.Any(id => (int)id == (int)playing["questId"]))
			{
				cleared.Add((int)playing["questId"]);
			}
			user["clearedQuests"] = cleared.DeepClone();
			user.Remove("playing");
		}
	}

	static bool IsCleared(JsonObject user, int questId) => user?["clearedQuests"] is JsonArray cleared && cleared.Any(id => (int)id == questId);

	// A cleared quest can be skipped; an area whose quests are all cleared is Cleared (3) and offers its hard quests.
	// Outside the tutorial (before its first step or past its end) a quest is open for co-op (multiFlag): its helper
	// list offers a room first.
	static JsonObject QuestOf(JsonObject user, int questId, int areaId)
	{
		JsonObject quest = Quest(questId, areaId);
		if (IsCleared(user, questId))
		{
			quest["questStatus"] = 4;
			quest["canQuestSkip"] = 1;
		}
		if (InTutorial(user))
		{
			// In the tutorial a new player follows no one: each quest offers the NPC.
			quest["npc"] = Npcs();
		}
		else if (user != null)
		{
			quest["multiFlag"] = 1;
		}
		return quest;
	}

	static int AreaStatus(JsonObject user, int areaId) => AreaQuests[areaId].All(questId => IsCleared(user, questId)) ? 3 : 1;

	// A retired quest ends unpaid: its token is spent.
	Reply QuestRetire(JsonObject user, JsonObject send)
	{
		if (user == null)
		{
			return Fail(Errors.AuthFailed);
		}
		if (Playing(user, (string)send["qt"]) != null)
		{
			user.Remove("playing");
		}
		return Ok(new JsonObject { ["userStatus"] = user["userStatus"].DeepClone() });
	}

	// The talk before (baType 0) or after (1) a quest's battle is marked read.
	Reply QuestTalkRead(JsonObject user, JsonObject send)
	{
		if (user == null)
		{
			return Fail(Errors.AuthFailed);
		}
		JsonArray read = user["talksRead"] as JsonArray ?? new JsonArray();
		read.Add(((int?)send["qid"] ?? 0) + "_" + ((int?)send["baType"] ?? 0));
		user["talksRead"] = read.DeepClone();
		return Ok(new JsonObject { ["userStatus"] = user["userStatus"].DeepClone(), ["presentNum"] = 0 });
	}

	// A cleared quest is swept with skip tickets (item 9900110): it pays as if it were played, the experience boost too.
	const int SkipTicketItemId = 9900110;

	Reply QuestSkipComplete(JsonObject user, JsonObject send)
	{
		int questId = (int?)send["qid"] ?? 0;
		int tickets = (int?)send["ticketNum"] ?? 0;
		JsonNode stock = user?["items"].AsArray().FirstOrDefault(item => (int)item["iId"] == SkipTicketItemId);
		if (user == null || !IsCleared(user, questId) || tickets <= 0 || stock == null || (int)stock["num"] < tickets)
		{
			return Fail(Errors.ItemNotUse);
		}
		stock["num"] = (int)stock["num"] - tickets;
		JsonNode before = user["userStatus"].DeepClone();
		user["playing"] = new JsonObject { ["qt"] = (string)send["qt"], ["questId"] = questId, ["exp"] = QuestExp(questId) * tickets };
		int expBoost = BoostQuestExp(user, (string)send["qt"]);
		ClearQuest(user, (string)send["qt"]);
		// The first sweep ends the boost tutorial, which the quest's skip panel runs until then.
		EndLaterTutorial(user, TutorialStep.BoostEnd);
		JsonObject result = Stock(user);
		result["userStatus"] = new JsonObject { ["before"] = before, ["after"] = user["userStatus"].DeepClone(), ["expInfos"] = ExpInfos((int)user["userStatus"]["level"]) };
		result["achievements"] = new JsonArray();
		result["boostFlag"] = new JsonObject { ["exp"] = expBoost };
		return Ok(result);
	}
}
