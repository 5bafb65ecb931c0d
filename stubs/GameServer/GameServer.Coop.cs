// Part of the API server stand-in: the co-op portal's requests (ajax/coop/...). The quests open for co-op are the
// player's quests; the rooms the players create are kept in the state under "coopRooms", each with its host, its
// four slots (user ids, 0 for an open slot), its invite code and whether it is published. A published room with an
// open slot is listed for the others: published to everyone, for every player; to followers, for the players that
// the host follows and that follow the host.
using System.Linq;
using System.Text.Json.Nodes;

partial class GameServer
{
	const int SlotMax = 4;
	const int SlotWaiting = 10;
	const int SlotApplied = 20;
	const int LobbyWaiting = 10;
	// The game type of the area map's multi-battle rooms (CoopManager.GameType.Single2p).
	const int GameTypeSingle2p = 2;

	static class CoopErrors
	{
		public const int AlreadyNoSlot = 190;
		public const int CancelAlready = 191;
		public const int OverMaxContinueCount = 193;
		public const int NotFoundLobby = 194;
	}

	// The continues that each member of a room's quest may pay (the game shows those left).
	const int CoopMaxContinueCount = 2;

	JsonObject CoopRooms => (m_State["coopRooms"] ??= new JsonObject()).AsObject();

	// Every area's quests, each in its area's location; a quest's difficulty (its stars) is its area's number: the
	// later area is the harder.
	Reply CoopQuestList(JsonObject user, JsonObject send)
	{
		if (user == null)
		{
			return Fail(Errors.AuthFailed);
		}
		var coopLists = new JsonArray();
		var coopQuests = new JsonArray();
		foreach (int areaId in AreaQuests.Keys)
		{
			JsonObject quests = QuestListOf(user, areaId);
			coopLists.Add(quests["locations"][0].DeepClone());
			foreach (JsonNode quest in quests["quests"].AsArray())
			{
				JsonObject coopQuest = quest.DeepClone().AsObject();
				coopQuest["listId"] = quest["locationId"].DeepClone();
				coopQuest["areaId"] = areaId;
				coopQuest["difficulty"] = areaId;
				coopQuests.Add(coopQuest);
			}
		}
		return Ok(new JsonObject
		{
			["coopLists"] = coopLists,
			["coopQuests"] = coopQuests,
			["publishListOpen"] = true,
			["enableOnlineMatch"] = true,
			["changeChara"] = false,
		});
	}

	Reply CoopCreate(JsonObject user, JsonObject send)
	{
		if (user == null)
		{
			return Fail(Errors.AuthFailed);
		}
		LeaveRooms(user);
		int gameType = (int?)send["gt"] ?? 0;
		int id = (int?)m_State["nextCoopRoomId"] ?? 1;
		m_State["nextCoopRoomId"] = id + 1;
		var slots = new JsonArray(UserId(user));
		for (int i = 1; i < SlotMax; i++)
		{
			slots.Add(0);
		}
		var room = new JsonObject
		{
			["id"] = id.ToString(),
			["hostUserId"] = UserId(user),
			["questId"] = (int?)send["questId"] ?? 0,
			["gt"] = gameType,
			["hard"] = (int?)send["hard"] ?? 0,
			["slots"] = slots,
			["inviteCode"] = gameType + id.ToString("D4"),
			// A room that the area map's multi-battle button makes is open to the next player's button at once; the
			// portal's rooms wait for their host to publish them.
			["publish"] = gameType == GameTypeSingle2p ? 0 : -1,
		};
		CoopRooms[id.ToString()] = room;
		JsonObject result = Room(room);
		result["isCreate"] = true;
		return Ok(result);
	}

	// Join by invite code or by the room's number (the same five digits), or at random a room of the quest that is
	// published to the player: the first open slot of the room.
	Reply CoopApply(JsonObject user, JsonObject send)
	{
		if (user == null)
		{
			return Fail(Errors.AuthFailed);
		}
		JsonObject room = (bool?)send["isRandom"] == true
			? CoopRooms.Select(r => r.Value.AsObject()).FirstOrDefault(r => (int)r["questId"] == ((int?)send["questId"] ?? 0) && IsPublishedTo(r, user))
			: CoopRooms.Select(r => r.Value.AsObject()).FirstOrDefault(r => (string)r["inviteCode"] == ((string)send["inviteMultiCode"] ?? (string)send["partyNumber"]));
		return room == null ? Fail(CoopErrors.NotFoundLobby) : Join(user, room);
	}

	// The area map's multi-battle button: a room of one of the area's quests, at the difficulty asked, published to
	// the player.
	Reply CoopJoinNormal(JsonObject user, JsonObject send)
	{
		if (user == null)
		{
			return Fail(Errors.AuthFailed);
		}
		int[] quests = AreaQuests.GetValueOrDefault((int?)send["areaId"] ?? 0, new int[0]);
		JsonObject room = CoopRooms.Select(r => r.Value.AsObject()).FirstOrDefault(r => quests.Contains((int)r["questId"]) && (int)r["hard"] == ((int?)send["hard"] ?? 0) && IsPublishedTo(r, user));
		return room == null ? Fail(CoopErrors.NotFoundLobby) : Join(user, room);
	}

	// The player takes the room's first open slot, unless already in it.
	Reply Join(JsonObject user, JsonObject room)
	{
		JsonArray slots = room["slots"].AsArray();
		if (!slots.Any(s => (int)s == UserId(user)))
		{
			int open = slots.Select(s => (int)s).ToList().IndexOf(0);
			if (open < 0)
			{
				return Fail(CoopErrors.AlreadyNoSlot);
			}
			LeaveRooms(user);
			slots[open] = UserId(user);
		}
		return Ok(Room(room));
	}

	Reply CoopServer(JsonObject user, JsonObject send)
	{
		JsonObject room = CoopRooms[(string)send["id"] ?? string.Empty]?.AsObject();
		return room == null ? Fail(CoopErrors.NotFoundLobby) : Ok(Room(room));
	}

	Reply CoopCancel(JsonObject user, JsonObject send)
	{
		if (user == null)
		{
			return Fail(Errors.AuthFailed);
		}
		JsonObject room = CoopRooms[(string)send["id"] ?? string.Empty]?.AsObject();
		if (room == null || !room["slots"].AsArray().Any(s => (int)s == UserId(user)))
		{
			return Fail(CoopErrors.CancelAlready);
		}
		LeaveRooms(user);
		return Ok(new JsonObject());
	}

	// Publishes the room's open slots: isFollow 1 to the host's followers, 0 to everyone.
	Reply CoopPublish(JsonObject user, JsonObject send)
	{
		if (user == null)
		{
			return Fail(Errors.AuthFailed);
		}
		JsonObject room = CoopRooms[(string)send["id"] ?? string.Empty]?.AsObject();
		if (room == null || (int)room["hostUserId"] != UserId(user))
		{
			return Fail(CoopErrors.NotFoundLobby);
		}
		room["publish"] = (int?)send["isFollow"] ?? 0;
		return Ok(Room(room));
	}

	Reply CoopPublishList(JsonObject user, JsonObject send)
	{
		if (user == null)
		{
			return Fail(Errors.AuthFailed);
		}
		var lobbies = new JsonArray();
		var friends = new JsonArray();
		foreach (JsonObject room in CoopRooms.Select(r => r.Value.AsObject()))
		{
			JsonObject host = UserById((int)room["hostUserId"]);
			if (!IsPublishedTo(room, user))
			{
				continue;
			}
			JsonObject quest = RoomQuest(room);
			lobbies.Add(new JsonObject
			{
				["hostUserId"] = room["hostUserId"].DeepClone(),
				["gameType"] = room["gt"].DeepClone(),
				["questInfo"] = quest,
				["locationInfo"] = Location(host, (int)quest["locationId"]),
				["inviteCode"] = room["inviteCode"].DeepClone(),
			});
			friends.Add(FriendInfo(user, host));
		}
		return Ok(new JsonObject { ["lobbies"] = lobbies, ["friends"] = friends, ["refreshTime"] = 1 });
	}

	// The room's quest, generated once for all its members when the match starts: each member gets the same quest
	// token, stages and monsters, its own continue token and the continue tokens of them all.
	Reply CoopGenerate(JsonObject user, JsonObject send)
	{
		if (user == null)
		{
			return Fail(Errors.AuthFailed);
		}
		JsonObject room = CoopRooms[(string)send["id"] ?? string.Empty]?.AsObject();
		if (room == null || !room["slots"].AsArray().Any(s => (int)s == UserId(user)))
		{
			return Fail(CoopErrors.NotFoundLobby);
		}
		if (room["generated"] == null)
		{
			var tokens = new JsonArray(room["slots"].AsArray().Where(s => (int)s != 0).Select(s => (JsonNode)new JsonObject { ["userId"] = (int)s, ["continueToken"] = Guid.NewGuid().ToString("N") }).ToArray());
			room["generated"] = Battle(new JsonObject
			{
				["qt"] = Guid.NewGuid().ToString("N"),
				["userContinueTokens"] = tokens,
				["continueCostList"] = new JsonObject { ["one"] = ContinueCost, ["all"] = ContinueCost },
				["maxContinueCount"] = CoopMaxContinueCount,
			}, (int)room["questId"], (int)room["hard"]);
		}
		JsonObject generated = room["generated"].DeepClone().AsObject();
		// As quest/generate does: the member's clear of this token pays the room's quest, and its battle points.
		user["playing"] = new JsonObject { ["qt"] = generated["qt"].DeepClone(), ["questId"] = room["questId"].DeepClone(), ["exp"] = QuestExp((int)room["questId"], (int)room["hard"]), ["bp"] = CoopBp(room) };
		generated["ct"] = generated["userContinueTokens"].AsArray().First(t => (int)t["userId"] == UserId(user))["continueToken"].DeepClone();
		return Ok(generated);
	}

	// A member's continue in the room's quest (of its own character, or of the member targetUserId names): paid in
	// crystals as quest/continueone is, up to the room's most continues a member; the continued character's token is
	// renewed, and the answer carries the tokens of all members.
	Reply CoopContinue(JsonObject user, JsonObject send)
	{
		if (user == null)
		{
			return Fail(Errors.AuthFailed);
		}
		JsonObject playing = Playing(user, (string)send["qt"]);
		if (playing == null)
		{
			return Fail(CoopErrors.NotFoundLobby);
		}
		int continues = (int?)playing["continues"] ?? 0;
		if (continues >= CoopMaxContinueCount)
		{
			return Fail(CoopErrors.OverMaxContinueCount);
		}
		Reply refused = PayCrystals(user, ContinueCost);
		if (refused != null)
		{
			return refused;
		}
		playing["continues"] = continues + 1;
		int target = (int?)send["targetUserId"] is int targetUserId && targetUserId > 0 ? targetUserId : UserId(user);
		JsonArray tokens = CoopRooms.Select(pair => pair.Value["generated"]).FirstOrDefault(generated => (string)generated?["qt"] == (string)send["qt"])?["userContinueTokens"].AsArray() ?? new JsonArray();
		foreach (JsonNode token in tokens.Where(t => (int)t["userId"] == target))
		{
			token["continueToken"] = NewToken();
		}
		string ct = (string)tokens.FirstOrDefault(t => (int)t["userId"] == UserId(user))?["continueToken"] ?? NewToken();
		return Ok(new JsonObject { ["crystal"] = (int)user["userStatus"]["crystal"], ["ct"] = ct, ["userContinueTokens"] = tokens.DeepClone() });
	}

	// A room with an open slot that its host published to the player, who is not in it.
	bool IsPublishedTo(JsonObject room, JsonObject user)
	{
		JsonObject host = UserById((int)room["hostUserId"]);
		int publish = (int)room["publish"];
		return !(publish < 0 || publish == 1 && !(IsFollowing(host, UserId(user)) && IsFollowing(user, UserId(host))) || room["slots"].AsArray().Any(s => (int)s == UserId(user)) || !room["slots"].AsArray().Any(s => (int)s == 0));
	}

	// The room's quest in its area's location, with its difficulty as the quest list gives it; an event quest in the
	// first event location, as the event list gives it.
	static JsonObject RoomQuest(JsonObject room)
	{
		if (EventQuestIds.Contains((int)room["questId"]))
		{
			return Quest((int)room["questId"], (int)QuestData["events"]["locations"][0]["locationId"]);
		}
		int areaId = AreaQuests.First(area => area.Value.Contains((int)room["questId"])).Key;
		JsonObject quest = Quest((int)room["questId"], areaId);
		quest["difficulty"] = areaId;
		return quest;
	}

	// The location of the player's quest list that the quest lies in (each area has one location, of its number).
	static JsonNode Location(JsonObject user, int locationId) => Locations(user, locationId).First(l => (int)l["locationId"] == locationId).DeepClone();

	// Takes the player out of every room; a room its host leaves is closed.
	void LeaveRooms(JsonObject user)
	{
		foreach (var pair in CoopRooms.ToList())
		{
			JsonObject room = pair.Value.AsObject();
			if ((int)room["hostUserId"] == UserId(user))
			{
				CoopRooms.Remove(pair.Key);
				continue;
			}
			JsonArray slots = room["slots"].AsArray();
			for (int i = 0; i < slots.Count; i++)
			{
				if ((int)slots[i] == UserId(user))
				{
					slots[i] = 0;
				}
			}
		}
	}

	// A member as RoomModel.UserInfo holds it, with the leader unit (order 0) of the deck in use.
	static JsonObject SlotUser(JsonObject member)
	{
		JsonObject leader = member["decks"][(int)member["userStatus"]["deckNo"]]["units"].AsArray().Select(u => u.AsObject()).First(u => (int)u["order"] == 0);
		return new JsonObject
		{
			["userId"] = UserId(member),
			["name"] = member["userInfo"]["name"].DeepClone(),
			["level"] = member["userStatus"]["level"].DeepClone(),
			["equipment"] = new JsonObject { ["eid"] = leader["ueId"].DeepClone(), ["ucid"] = leader["ucId"].DeepClone(), ["uwid"] = leader["uwId"].DeepClone(), ["uaid"] = leader["uaId"].DeepClone() },
			["card"] = member["cards"].AsArray().First(c => (string)c["ucId"] == (string)leader["ucId"]).DeepClone(),
			["weapon"] = member["weapons"].AsArray().FirstOrDefault(w => (string)w["uwId"] == (string)leader["uwId"])?.DeepClone(),
		};
	}

	// A room as RoomModel.Param holds it.
	JsonObject Room(JsonObject room)
	{
		var slotInfos = new JsonArray();
		foreach (JsonNode slot in room["slots"].AsArray())
		{
			JsonObject member = (int)slot == 0 ? null : UserById((int)slot);
			slotInfos.Add(member == null
				? new JsonObject { ["status"] = SlotWaiting }
				: new JsonObject
				{
					["status"] = SlotApplied,
					["userInfo"] = SlotUser(member),
				});
		}
		int published = (int)room["publish"];
		JsonObject quest = RoomQuest(room);
		// slotState1..3: the guests' slots, 1 while the room is published and the slot open.
		var publishInfo = new JsonObject { ["availableNum"] = published < 0 ? 0 : room["slots"].AsArray().Count(s => (int)s == 0) };
		for (int i = 1; i < SlotMax; i++)
		{
			publishInfo["slotState" + i] = published >= 0 && (int)room["slots"][i] == 0 ? 1 : 0;
		}
		return new JsonObject
		{
			["userLobby"] = new JsonObject
			{
				["id"] = room["id"].DeepClone(),
				["hostUserId"] = room["hostUserId"].DeepClone(),
				["slotInfos"] = slotInfos,
				["status"] = LobbyWaiting,
				["questId"] = room["questId"].DeepClone(),
				["hard"] = room["hard"].DeepClone(),
				["partyNumber"] = room["inviteCode"].DeepClone(),
				["createPartyVersion"] = 1,
				["inviteLink"] = AppLink(AppArgInviteToMulti, (string)room["inviteCode"]),
				["notice"] = "Send the link to a player.<BR>Opened on its device, it joins room " + room["inviteCode"] + ".",
				["message"] = "{0}",
				["openTwitter"] = 0,
			},
			["questInfo"] = quest,
			["locationInfo"] = Location(UserById((int)room["hostUserId"]), (int)quest["locationId"]),
			["publishInfo"] = publishInfo,
		};
	}
}
