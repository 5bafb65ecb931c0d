// Part of the API server stand-in: a normal quest's battle, its drop list and its end (clear or
// retire) on the player's state.
using System.Text.Json.Nodes;

partial class GameServer
{
	// One value a weapon type, in WeaponTypeNames' order: the per-weapon tables of the player's info.
	static JsonArray WeaponTypeValues(float value) => new(WeaponTypeNames.Select(name => (JsonNode)value).ToArray());

	// What a quest can drop: this stand-in's quests drop nothing.
	static JsonObject Drops() => new()
	{
		["getItems"] = new JsonArray(),
		["getCards"] = new JsonArray(),
		["getWeapons"] = new JsonArray(),
		["getAccessories"] = new JsonArray(),
		["getOrnaments"] = new JsonArray(),
	};

	// A quest's fight, on its first stage: one small monster (id 1000) of the shipped monster AI (ai 100, AI_Common00),
	// whose normal attack (skill 100) is one hit in front (attack 1, the action act_00010100); each weapon type's first
	// normal attack (type * 10000 + 100) is that same hit.
	static JsonObject Battle(JsonObject generated)
	{
		JsonObject stage = generated["stageDatas"].AsArray()[0].AsObject();
		stage["stageEnemyParams"] = new JsonArray(new JsonObject { ["smonId"] = 1, ["monsterId"] = 1000, ["hp"] = 100, ["maxHp"] = 100, ["atk"] = 10, ["def"] = 5, ["hit"] = 10, ["agi"] = 10, ["ai"] = 100, ["level"] = 1, ["scale"] = 1, ["motionSpeed"] = 1, ["exp"] = 10, ["gold"] = 10 });
		stage["stageEnemies"] = new JsonArray(new JsonObject { ["id"] = 1, ["spawnId"] = 1, ["smonId"] = 1, ["group"] = 1 });
		generated["monsters"] = new JsonArray(new JsonObject { ["id"] = 1000, ["modelId"] = 1000, ["name"] = "Monster" });
		generated["actionSkills"] = new JsonArray(Enumerable.Range(0, WeaponTypeNames.Length + 1).Select(type => (JsonNode)new JsonObject { ["skillId"] = type * 10000 + 100, ["atkId1"] = 1 }).ToArray());
		generated["attacks"] = new JsonArray(new JsonObject { ["atkId"] = 1, ["actId"] = "act_00010100", ["hits"] = new JsonArray(new JsonObject()) });
		return generated;
	}

	Reply QuestDropItemList(JsonObject user, JsonObject send) => Ok(new JsonObject { ["drops"] = Drops() });
}
