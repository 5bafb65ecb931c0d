// Stand-in for the game's API server, the guild routes: the guilds are kept under "guilds" in the
// server's state, each with its settings and the players asking to join; a player's guild and
// role are kept in the player's userStatus.guildId and "guildRole". A guild a player creates is
// found by every other player's search; its master and sub-masters find the join requests on
// their scout board. A guild costs 50 crystals, or what the state's "guildJewelNumForCreate"
// names. The guilds rank by their points, which their members' clears gain while the state holds a
// guild ranking (GameServer.Rewards.cs).
using System.Text.Json.Nodes;

partial class GameServer
{
	// The numbers behind the game's App.Network.Error names of the guild routes.
	const int ErrGuildAlreadyJoined = 143;
	const int ErrGuildAlreadyExist = 178;
	const int ErrGuildAlreadyMaster = 179;
	const int ErrGuildMemberMaxOver = 181;
	const int ErrGuildNotApproval = 183;
	const int ErrGuildPermissionDenied = 185;
	const int ErrGuildRankNotEnough = 186;
	const int ErrGuildSubMasterParamInvalid = 188;

	int GuildJewelNumForCreate => (int?)m_State["guildJewelNumForCreate"] ?? 50;
	const int GuildMaxMemberCount = 30;
	// UserGuildInfoModel.UserGuildRole and GuildInfoModel.GuildAcceptType.
	const int GuildRoleMember = 0;
	const int GuildRoleSubMaster = 1;
	const int GuildRoleMaster = 2;
	const int GuildAcceptApprove = 1;
	const int GuildAcceptPrivate = 2;

	static readonly string[] GuildCountries = { "Japan", "United States", "United Kingdom", "France", "Germany" };

	JsonObject Guilds
	{
		get
		{
			if (m_State["guilds"] == null)
			{
				m_State["guilds"] = new JsonObject();
				m_State["nextGuildId"] = 1;
			}
			return m_State["guilds"].AsObject();
		}
	}

	static int GuildIdOf(JsonObject user) => (int?)user["userStatus"]["guildId"] ?? 0;

	JsonObject GuildById(int guildId) => Guilds[guildId.ToString()]?.AsObject();

	IEnumerable<JsonObject> GuildMembers(int guildId) => Users.Select(u => u.Value.AsObject()).Where(u => GuildIdOf(u) == guildId);

	static int GuildRoleOf(JsonObject user) => (int?)user["guildRole"] ?? GuildRoleMember;

	// A player as the game's UserGuildInfoModel.Param reads it.
	static JsonObject GuildMember(JsonObject viewer, JsonObject member)
	{
		JsonObject info = FriendInfo(viewer, member);
		info["guildInfo"] = new JsonObject { ["id"] = GuildIdOf(member), ["userId"] = UserId(member), ["role"] = GuildRoleOf(member) };
		return info;
	}

	// A guild as the game's GuildInfoModel.Param reads it.
	JsonObject GuildInfo(JsonObject viewer, JsonObject guild)
	{
		JsonObject info = guild.DeepClone().AsObject();
		info.Remove("requests");
		int guildId = (int)guild["id"];
		List<JsonObject> members = GuildMembers(guildId).ToList();
		info["memberCount"] = members.Count;
		info["maxMemberCount"] = GuildMaxMemberCount;
		info["isActive"] = members.Count > 0 ? 1 : 0;
		info["countryInfo"] = Country((int)guild["country"]);
		JsonObject master = members.FirstOrDefault(m => (int?)m["guildRole"] == GuildRoleMaster);
		if (master != null)
		{
			info["masterUser"] = GuildMember(viewer, master);
		}
		return info;
	}

	static JsonObject Country(int id) => new() { ["id"] = id, ["name"] = id >= 1 && id <= GuildCountries.Length ? GuildCountries[id - 1] : string.Empty };

	JsonObject GuildShow(JsonObject viewer, JsonObject guild) => new()
	{
		["baseInfo"] = GuildInfo(viewer, guild),
		["eventStatus"] = 0,
		["userGuildList"] = new JsonArray(GuildMembers((int)guild["id"]).Select(m => (JsonNode)GuildMember(viewer, m)).ToArray()),
	};

	Reply GuildShowMyGuild(JsonObject user, JsonObject send)
	{
		if (user == null)
		{
			return Fail(Errors.AuthFailed);
		}
		JsonObject guild = GuildById(GuildIdOf(user));
		var countries = new JsonArray();
		for (int id = 1; id <= GuildCountries.Length; id++)
		{
			countries.Add(Country(id));
		}
		var result = new JsonObject
		{
			["jewelNumForCreate"] = GuildJewelNumForCreate,
			["countryDefaultValue"] = 1,
			["countryInfoList"] = countries,
		};
		if (guild != null)
		{
			result["guildInfo"] = GuildShow(user, guild);
			result["myUserGuild"] = GuildMember(user, user);
		}
		return Ok(result);
	}

	// By a part of the name (all guilds for none), or else by the advanced conditions; a search
	// to join leaves out the guilds no one can join.
	Reply GuildSearch(JsonObject user, JsonObject send)
	{
		if (user == null)
		{
			return Fail(Errors.AuthFailed);
		}
		string name = (string)send["name"];
		IEnumerable<JsonObject> guilds = Guilds.Select(g => g.Value.AsObject());
		if (name != null)
		{
			guilds = guilds.Where(g => ((string)g["name"]).Contains(name, StringComparison.OrdinalIgnoreCase));
		}
		else
		{
			guilds = guilds.Where(g => (int)g["needRank"] >= (int)send["minRank"] && (int)g["needRank"] <= (int)send["maxRank"]
				&& (int)g["level"] >= (int)send["minLevel"] && (int)g["level"] <= (int)send["maxLevel"]
				&& (int)g["acceptType"] == (int)send["acceptType"] && ((int)send["country"] == 0 || (int)g["country"] == (int)send["country"]));
		}
		if ((int?)send["forJoin"] == 1)
		{
			guilds = guilds.Where(g => (int)g["acceptType"] != GuildAcceptPrivate);
		}
		List<JsonObject> found = guilds.Select(g => GuildInfo(user, g)).ToList();
		if ((int?)send["isActive"] == 1)
		{
			found = found.Where(g => (int)g["isActive"] == 1).ToList();
		}
		return Ok(new JsonObject { ["eventStatus"] = 0, ["guildList"] = new JsonArray(found.Select(g => (JsonNode)g).ToArray()) });
	}

	Reply GuildShowOne(JsonObject user, JsonObject send)
	{
		JsonObject guild = GuildById((int?)send["guildId"] ?? 0);
		if (user == null || guild == null)
		{
			return Fail(Errors.AuthFailed);
		}
		return Ok(GuildShow(user, guild));
	}

	// The player becomes the master of a new guild of a name no other guild holds.
	Reply GuildCreate(JsonObject user, JsonObject send)
	{
		if (user == null)
		{
			return Fail(Errors.AuthFailed);
		}
		string name = ((string)send["name"] ?? string.Empty).Trim();
		if (Guilds.Any(g => string.Equals((string)g.Value["name"], name, StringComparison.OrdinalIgnoreCase)))
		{
			return Fail(ErrGuildAlreadyExist);
		}
		JsonObject status = user["userStatus"].AsObject();
		if ((int)status["crystal"] < GuildJewelNumForCreate)
		{
			return Fail(CrystalNotEnough);
		}
		status["crystal"] = (int)status["crystal"] - GuildJewelNumForCreate;
		int guildId = (int)m_State["nextGuildId"];
		m_State["nextGuildId"] = guildId + 1;
		int needRank = (int?)send["needRank"] ?? 1;
		Guilds[guildId.ToString()] = new JsonObject
		{
			["id"] = guildId,
			["name"] = name,
			["level"] = 1,
			["exp"] = 0,
			["description"] = (string)send["description"] ?? string.Empty,
			["acceptType"] = (int?)send["acceptType"] ?? 0,
			["needRank"] = needRank,
			["minRank"] = needRank,
			["country"] = (int?)send["country"] ?? 1,
			["flagColor"] = (int?)send["flagColor"] ?? 1,
			["flagDesign"] = (int?)send["flagDesign"] ?? 1,
			["flagAccessory"] = (int?)send["flagAccessory"] ?? 1,
			["requests"] = new JsonArray(),
		};
		SetGuild(user, guildId, GuildRoleMaster);
		return Ok(new JsonObject { ["crystal"] = (int)status["crystal"], ["success"] = 1, ["guildInfo"] = GuildInfo(user, GuildById(guildId)) });
	}

	static void SetGuild(JsonObject user, int guildId, int role)
	{
		user["userStatus"]["guildId"] = guildId;
		user["userStatus"]["isJoinGuild"] = guildId != 0;
		user["guildRole"] = role;
		if (guildId != 0)
		{
			EndLaterTutorial(user, TutorialStep.GuildEnd);
		}
	}

	// A join (or a join request) is refused for a guild that takes no one, is full, or asks a
	// higher rank.
	Reply GuildJoinCheck(JsonObject user, JsonObject guild, int refusedType)
	{
		if (user == null || guild == null)
		{
			return Fail(Errors.AuthFailed);
		}
		if ((int)guild["acceptType"] == refusedType || (int)guild["acceptType"] == GuildAcceptPrivate)
		{
			return Fail(ErrGuildPermissionDenied);
		}
		if ((int)user["userStatus"]["level"] < (int)guild["needRank"])
		{
			return Fail(ErrGuildRankNotEnough);
		}
		if (GuildMembers((int)guild["id"]).Count() >= GuildMaxMemberCount)
		{
			return Fail(ErrGuildMemberMaxOver);
		}
		return null;
	}

	Reply GuildJoin(JsonObject user, JsonObject send)
	{
		JsonObject guild = GuildById((int?)send["guildId"] ?? 0);
		// A scout from the guild lets the player in where the guild would ask for its approval.
		Reply refused = GuildJoinCheck(user, guild, guild != null && user != null && IsScoutedBy(user, (int)guild["id"]) ? -1 : GuildAcceptApprove);
		if (refused != null)
		{
			return refused;
		}
		SetGuild(user, (int)guild["id"], GuildRoleMember);
		return Ok(new JsonObject { ["guildInfo"] = GuildInfo(user, guild) });
	}

	Reply GuildRequestJoin(JsonObject user, JsonObject send)
	{
		JsonObject guild = GuildById((int?)send["guildId"] ?? 0);
		Reply refused = GuildJoinCheck(user, guild, -1);
		if (refused != null)
		{
			return refused;
		}
		JsonArray requests = guild["requests"].AsArray();
		if (!requests.Any(request => (int)request["userId"] == UserId(user)))
		{
			requests.Add(new JsonObject
			{
				["userId"] = UserId(user),
				["message"] = (string)send["message"] ?? string.Empty,
				["timestamp"] = DateTimeOffset.Now.ToString("yyyy/MM/dd HH:mm"),
			});
		}
		return Ok(new JsonObject { ["success"] = 1 });
	}

	// The join requests to the guild the player masters or sub-masters, as the scout board's
	// messages (BoardMessageModel.MessageType.RequestJoinGuild) that the player approves or refuses.
	JsonArray GuildJoinRequestMessages(JsonObject user)
	{
		var messages = new JsonArray();
		JsonObject guild = GuildById(GuildIdOf(user));
		if (guild == null || GuildRoleOf(user) == GuildRoleMember)
		{
			return messages;
		}
		foreach (JsonNode request in guild["requests"].AsArray())
		{
			JsonObject item = FriendInfo(user, UserById((int)request["userId"]));
			item["type"] = 2;
			item["message"] = request["message"].DeepClone();
			item["timestamp"] = request["timestamp"].DeepClone();
			item["guildId"] = (int)guild["id"];
			messages.Add(item);
		}
		return messages;
	}

	// The guild of send's guildId when it is the player's and the player is its master (or, where
	// subMaster allows, a sub-master).
	JsonObject ManagedGuild(JsonObject user, JsonObject send, bool subMaster)
	{
		int guildId = (int?)send["guildId"] ?? 0;
		int role = GuildRoleOf(user);
		return guildId == GuildIdOf(user) && (role == GuildRoleMaster || subMaster && role == GuildRoleSubMaster) ? GuildById(guildId) : null;
	}

	// The member of the guild that send's targetUserId names.
	JsonObject GuildTarget(JsonObject guild, JsonObject send)
	{
		JsonObject target = UserById((int?)send["targetUserId"] ?? 0);
		return guild != null && target != null && GuildIdOf(target) == (int)guild["id"] ? target : null;
	}

	Reply GuildEdit(JsonObject user, JsonObject send)
	{
		if (user == null)
		{
			return Fail(Errors.AuthFailed);
		}
		JsonObject guild = ManagedGuild(user, send, true);
		if (guild == null)
		{
			return Fail(ErrGuildPermissionDenied);
		}
		foreach (string key in new[] { "description", "acceptType", "needRank", "country", "flagColor", "flagDesign", "flagAccessory" })
		{
			if (send[key] != null)
			{
				guild[key] = send[key].DeepClone();
			}
		}
		guild["minRank"] = guild["needRank"].DeepClone();
		return Ok(new JsonObject { ["success"] = 1, ["guildInfo"] = GuildInfo(user, guild) });
	}

	// The player leaves (no target), or a master or sub-master puts out a member of a lower role. A
	// master leaves only as the last member, and the guild is disbanded with it.
	Reply GuildWithdraw(JsonObject user, JsonObject send)
	{
		if (user == null)
		{
			return Fail(Errors.AuthFailed);
		}
		int guildId = GuildIdOf(user);
		if (guildId == 0 || guildId != ((int?)send["guildId"] ?? 0))
		{
			return Fail(ErrGuildPermissionDenied);
		}
		JsonObject target = user;
		if (((int?)send["targetUserId"] ?? 0) != 0)
		{
			target = GuildTarget(ManagedGuild(user, send, true), send);
			if (target == null || GuildRoleOf(target) >= GuildRoleOf(user))
			{
				return Fail(ErrGuildPermissionDenied);
			}
		}
		else if (GuildRoleOf(user) == GuildRoleMaster && GuildMembers(guildId).Count() > 1)
		{
			return Fail(ErrGuildPermissionDenied);
		}
		SetGuild(target, 0, GuildRoleMember);
		if (!GuildMembers(guildId).Any())
		{
			Guilds.Remove(guildId.ToString());
		}
		return Ok(new JsonObject { ["success"] = 1 });
	}

	// The master or a sub-master lets the asking player in (isApprove 1) or turns the request down.
	Reply GuildApprovalJoin(JsonObject user, JsonObject send)
	{
		if (user == null)
		{
			return Fail(Errors.AuthFailed);
		}
		JsonObject guild = ManagedGuild(user, send, true);
		if (guild == null)
		{
			return Fail(ErrGuildPermissionDenied);
		}
		JsonArray requests = guild["requests"].AsArray();
		JsonNode request = requests.FirstOrDefault(r => (int)r["userId"] == ((int?)send["targetUserId"] ?? 0));
		if (request == null)
		{
			return Fail(ErrGuildNotApproval);
		}
		JsonObject target = UserById((int)request["userId"]);
		if ((int?)send["isApprove"] == 1)
		{
			if (GuildIdOf(target) != 0)
			{
				requests.Remove(request);
				return Fail(ErrGuildAlreadyJoined);
			}
			if (GuildMembers((int)guild["id"]).Count() >= GuildMaxMemberCount)
			{
				return Fail(ErrGuildMemberMaxOver);
			}
			SetGuild(target, (int)guild["id"], GuildRoleMember);
		}
		requests.Remove(request);
		return Ok(new JsonObject { ["success"] = 1 });
	}

	// The master hands the guild to another member and becomes a member.
	Reply GuildDelegateMaster(JsonObject user, JsonObject send)
	{
		if (user == null)
		{
			return Fail(Errors.AuthFailed);
		}
		JsonObject target = GuildTarget(ManagedGuild(user, send, false), send);
		if (target == null)
		{
			return Fail(ErrGuildPermissionDenied);
		}
		if (GuildRoleOf(target) == GuildRoleMaster)
		{
			return Fail(ErrGuildAlreadyMaster);
		}
		target["guildRole"] = GuildRoleMaster;
		user["guildRole"] = GuildRoleMember;
		return Ok(new JsonObject { ["success"] = 1 });
	}

	// The master makes a member a sub-master (role SubMaster), or a sub-master a member again.
	Reply GuildSetSubMaster(JsonObject user, JsonObject send, int fromRole, int toRole)
	{
		if (user == null)
		{
			return Fail(Errors.AuthFailed);
		}
		JsonObject target = GuildTarget(ManagedGuild(user, send, false), send);
		if (target == null)
		{
			return Fail(ErrGuildPermissionDenied);
		}
		if (GuildRoleOf(target) != fromRole)
		{
			return Fail(ErrGuildSubMasterParamInvalid);
		}
		target["guildRole"] = toRole;
		return Ok(new JsonObject { ["success"] = 1 });
	}

	Reply GuildRankingList(JsonObject user, JsonObject send)
	{
		if (user == null)
		{
			return Fail(Errors.AuthFailed);
		}
		List<JsonObject> guilds = Guilds.Select(g => GuildInfo(user, g.Value.AsObject())).OrderByDescending(g => (int?)g["currentRankingPoint"] ?? 0).ThenBy(g => (int)g["id"]).ToList();
		for (int i = 0; i < guilds.Count; i++)
		{
			guilds[i]["currentRanking"] = i + 1;
		}
		return Ok(new JsonObject
		{
			["eventStatus"] = 0,
			["remainTime"] = "0",
			["guildList"] = new JsonArray(guilds.Select(g => (JsonNode)g).ToArray()),
			["userGuildList"] = GuildIdOf(user) == 0 ? new JsonArray() : new JsonArray(GuildMembers(GuildIdOf(user)).Select(m => (JsonNode)GuildMember(user, m)).ToArray()),
		});
	}
}
