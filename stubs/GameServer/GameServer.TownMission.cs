// Stand-in for the game's API server, the town mission routes: a few missions of each kind
// (daily, quest, town), each reached from the player's state; a reached mission is cleared until
// its gold is received, then achieved (a daily one until the next day). What a player received is
// kept under "townMissions" in the player's state. The sum missions that the state's top level holds
// ("sumTownMissions") count the other missions received and pay the rewards of their chest.
using System.Text.Json.Nodes;

partial class GameServer
{
	// The number behind the game's App.Network.Error.ERR_TOWN_MISSION_COMPLETE_RECEIVED.
	const int ErrTownMissionCompleteReceived = 166;

	const int TownMissionPageSize = 10;
	// UI_TownMission's list types and jump types, TownMissionModel.Param.TypeIndex.Gold.
	const int TownMissionDaily = 1;
	const int TownMissionQuest = 2;
	const int TownMissionTown = 3;
	const int TownMissionJumpQuest = 4;
	const int TownMissionJumpTown = 1;
	const int TownMissionJumpEventQuest = 6;
	const int TownMissionRewardGold = 2;
	const int TownMissionRewardSum = 11;

	// A sum mission's Chest (1 bronze, 2 silver, 3 gold) and its rewards, Present, in the game's form: the chest, then
	// ":type,num,0,id" a reward.
	record TownMission(string Id, int Type, string Name, int Goal, int Gold, int JumpType, int JumpTarget, Func<JsonObject, int> Progress, int Chest = 0, string Present = null);

	static readonly TownMission[] GoldTownMissions =
	{
		new("1", TownMissionDaily, "Log in today", 1, 100, 0, 0, user => 1),
		new("2", TownMissionQuest, "Reach rank 2", 2, 300, TownMissionJumpQuest, 1, user => (int)user["userStatus"]["level"]),
		new("3", TownMissionTown, "Build a building", 1, 200, TownMissionJumpTown, 0, user => City(user)["buildings"].AsArray().Count(b => (int)b["ubId"] >= CityFirstBuiltUbId)),
		new("4", TownMissionQuest, "Clear the event quest", 1, 300, TownMissionJumpEventQuest, 0, user => EventQuestIds.Count(questId => IsCleared(user, questId))),
	};

	IEnumerable<TownMission> TownMissions => GoldTownMissions.Concat((m_State["sumTownMissions"]?.AsArray() ?? new JsonArray()).Select(m => new TownMission((string)m["id"], (int)m["type"],
		(string)m["name"], (int)m["goal"], 0, 0, 0, user => GoldTownMissions.Count(other => IsReceived(user, other)), (int)m["chest"], (string)m["present"])));

	static string Today() => DateTime.Now.ToString("yyyy-MM-dd");

	static JsonObject Received(JsonObject user)
	{
		if (user["townMissions"] == null)
		{
			user["townMissions"] = new JsonObject();
		}
		return user["townMissions"].AsObject();
	}

	static bool IsReceived(JsonObject user, TownMission mission)
	{
		string day = (string)Received(user)[mission.Id];
		return day != null && (mission.Type != TownMissionDaily || day == Today());
	}

	static bool IsCleared(JsonObject user, TownMission mission) => !IsReceived(user, mission) && mission.Progress(user) >= mission.Goal;

	bool HasTownMissionClear(JsonObject user) => TownMissions.Any(m => IsCleared(user, m));

	// While shown holds, the player's status carries under key the end of one of the missions' icons, a day on from the
	// answer; else an empty date, which the game reads as past.
	static JsonNode TownMissionExpire(JsonObject user, string key, bool shown)
	{
		string date = shown ? DateTime.Now.AddDays(1).ToString("yyyy-MM-dd HH:mm:ss") : string.Empty;
		user["userStatus"][key] = new JsonObject { ["date"] = date };
		return user["userStatus"][key].DeepClone();
	}

	// The clear icon, while a cleared mission waits unreceived.
	JsonNode TownMissionClearExpire(JsonObject user) => TownMissionExpire(user, "townMissionClearExpire", HasTownMissionClear(user));

	// The ids of the missions that the player's list has shown, under "townMissionsShown"; the New icon, while one is
	// not yet shown.
	bool HasTownMissionNew(JsonObject user) => TownMissions.Any(m => user["townMissionsShown"]?.AsArray().Any(id => (string)id == m.Id) != true);

	JsonNode TownMissionNewExpire(JsonObject user) => TownMissionExpire(user, "townMissionNewExpire", HasTownMissionNew(user));

	static JsonObject TownMissionOf(JsonObject user, TownMission mission)
	{
		int progress = Math.Min(mission.Progress(user), mission.Goal);
		return new JsonObject
		{
			["id"] = mission.Id,
			["name"] = mission.Name,
			["progression"] = (float)progress / mission.Goal,
			["status"] = progress + "/" + mission.Goal,
			["type"] = mission.Present == null ? TownMissionRewardGold : TownMissionRewardSum,
			["val"] = (mission.Present == null ? mission.Gold : mission.Chest).ToString(),
			["present"] = mission.Present ?? string.Empty,
			["jumpType"] = mission.JumpType,
			["jumpTarget"] = mission.JumpTarget,
			["isCleared"] = IsCleared(user, mission) ? 1 : 0,
			["isAchieved"] = IsReceived(user, mission) ? 1 : 0,
		};
	}

	JsonObject BadgeStatus(JsonObject user)
	{
		int Count(int type) => TownMissions.Count(m => m.Type == type && IsCleared(user, m));
		JsonObject chat = BoardReply(user, new JsonObject());
		return new JsonObject
		{
			["achievementCount"] = new JsonObject { ["daily"] = Count(TownMissionDaily), ["quest"] = Count(TownMissionQuest), ["town"] = Count(TownMissionTown) },
			["chatUnreadCount"] = new JsonObject { ["guild"] = chat["guildUnreadCount"].DeepClone(), ["party"] = chat["partyUnreadCount"].DeepClone() },
		};
	}

	// One page (from 0) of the missions of a kind, with the paging and the player's badges.
	JsonObject TownMissionPage(JsonObject user, int type, int page)
	{
		List<TownMission> missions = TownMissions.Where(m => m.Type == type).ToList();
		var list = new JsonArray();
		foreach (TownMission mission in missions.Skip(page * TownMissionPageSize).Take(TownMissionPageSize))
		{
			list.Add(TownMissionOf(user, mission));
		}
		return new JsonObject
		{
			["userTownMissionNum"] = missions.Count,
			["pageNumMax"] = (missions.Count + TownMissionPageSize - 1) / TownMissionPageSize,
			["page"] = page,
			["isEnableGetAll"] = 0,
			["userTownMissions"] = list,
			["badgeStatus"] = BadgeStatus(user),
		};
	}

	Reply TownMissionList(JsonObject user, JsonObject send)
	{
		if (user == null)
		{
			return Fail(Errors.AuthFailed);
		}
		JsonObject result = TownMissionPage(user, (int?)send["type"] ?? TownMissionDaily, (int?)send["page"] ?? 0);
		result["hasTownMission"] = TownMissions.Any(m => !IsReceived(user, m)) ? 1 : 0;
		// The list now shows every mission: no longer new.
		result["hasTownMissionNew"] = HasTownMissionNew(user) ? 1 : 0;
		user["townMissionsShown"] = new JsonArray(TownMissions.Select(m => (JsonNode)m.Id).ToArray());
		result["townMissionNewExpire"] = TownMissionNewExpire(user);
		result["hasTownMissionClear"] = HasTownMissionClear(user) ? 1 : 0;
		result["townMissionClearExpire"] = TownMissionClearExpire(user);
		if (user["townMissionAccessToken"] == null)
		{
			user["townMissionAccessToken"] = NewToken();
		}
		result["townMissionAccessToken"] = user["townMissionAccessToken"].DeepClone();
		return Ok(result);
	}

	// Pays the gold of each cleared mission asked for; a mission already received refuses the whole claim.
	Reply TownMissionComplete(JsonObject user, JsonObject send)
	{
		if (user == null)
		{
			return Fail(Errors.AuthFailed);
		}
		List<TownMission> missions = (send["ids"]?.AsArray() ?? new JsonArray()).Select(id => TownMissions.FirstOrDefault(m => m.Id == (string)id)).Where(m => m != null).ToList();
		if (missions.Any(m => IsReceived(user, m)))
		{
			return Fail(ErrTownMissionCompleteReceived);
		}
		int completed = 0;
		JsonObject status = user["userStatus"].AsObject();
		foreach (TownMission mission in missions.Where(m => IsCleared(user, m)))
		{
			status["gold"] = (int)status["gold"] + mission.Gold;
			foreach (string[] reward in mission.Present?.Split(':').Skip(1).Select(r => r.Split(',')) ?? Enumerable.Empty<string[]>())
			{
				string paid = int.Parse(reward[0]) switch { PresentTypeGold => "gold", PresentTypeCrystal => "crystal", PresentTypeSoul => "soul", _ => null };
				if (paid != null)
				{
					status[paid] = (int)status[paid] + int.Parse(reward[1]);
				}
				else if (int.Parse(reward[0]) == PresentTypeItem)
				{
					AddItem(user, new JsonObject { ["iId"] = int.Parse(reward[3]) }, int.Parse(reward[1]));
				}
			}
			Received(user)[mission.Id] = Today();
			completed++;
		}
		TownMissionClearExpire(user);
		JsonObject result = TownMissionPage(user, (int?)send["type"] ?? TownMissionDaily, (int?)send["page"] ?? 0);
		result["completeTownMissionNum"] = completed;
		result["userStatus"] = status.DeepClone();
		return Ok(result);
	}
}
