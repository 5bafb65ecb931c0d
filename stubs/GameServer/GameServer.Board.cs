// Stand-in for the game's API server, the board routes: one global room and a board for each
// guild, their messages kept under "board" in the server's state, the newest BoardMessageCount of
// each answered oldest first. A player's last read of a board is kept in the player's state; the
// messages of others written since are unread. The scout (party) board holds the join requests to
// the guild a player runs and the scouts that other guilds' members sent the player, kept under
// "scouts" in the player's state. A co-op invitation is a matching message on the global board.
using System.Text.Json.Nodes;

partial class GameServer
{
	// The number behind the game's App.Network.Error.ERR_BOARD_GUILD_NOT_JOIN.
	const int ErrBoardGuildNotJoin = 189;

	const int BoardGlobalRoomId = 1;
	const int BoardMessageCount = 50;

	JsonObject Board
	{
		get
		{
			if (m_State["board"] == null)
			{
				m_State["board"] = new JsonObject { ["global"] = new JsonArray(), ["guilds"] = new JsonObject() };
			}
			return m_State["board"].AsObject();
		}
	}

	JsonArray GuildBoard(int guildId)
	{
		JsonObject guilds = Board["guilds"].AsObject();
		if (guilds[guildId.ToString()] == null)
		{
			guilds[guildId.ToString()] = new JsonArray();
		}
		return guilds[guildId.ToString()].AsArray();
	}

	static long Now() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

	static long LastRead(JsonObject user, string board) => (long?)user["boardRead"]?[board] ?? 0;

	static void SetRead(JsonObject user, string board)
	{
		if (user["boardRead"] == null)
		{
			user["boardRead"] = new JsonObject();
		}
		user["boardRead"][board] = Now();
	}

	static int Unread(JsonObject user, JsonArray messages, string board) => messages.Count(m => (int)m["userId"] != UserId(user) && (long)m["time"] > LastRead(user, board));

	// The board's latest messages as the game's BoardMessageModel.Param reads them, seen by user.
	JsonArray BoardMessages(JsonObject user, JsonArray messages, string board)
	{
		var list = new JsonArray();
		foreach (JsonNode message in messages.Skip(Math.Max(0, messages.Count - BoardMessageCount)))
		{
			JsonObject writer = UserById((int)message["userId"]);
			JsonObject item = writer == null ? new JsonObject() : FriendInfo(user, writer);
			item["type"] = (int?)message["type"] ?? 0;
			foreach (string key in new[] { "lobbyId", "gameType", "questData" }.Where(key => message[key] != null))
			{
				item[key] = message[key].DeepClone();
			}
			item["message"] = message["message"].DeepClone();
			item["timestamp"] = message["timestamp"].DeepClone();
			item["guildId"] = message["guildId"].DeepClone();
			item["alreadyRead"] = (int)message["userId"] == UserId(user) || (long)message["time"] <= LastRead(user, board) ? 1 : 0;
			list.Add(item);
		}
		return list;
	}

	// The counts of unread messages on the player's guild board and scout board.
	JsonObject BoardReply(JsonObject user, JsonObject result)
	{
		int guildId = GuildIdOf(user);
		result["guildUnreadCount"] = guildId == 0 ? 0 : Unread(user, GuildBoard(guildId), "guild");
		result["partyUnreadCount"] = 0;
		return result;
	}

	// The game sends the text JSON-escaped; it is kept as the player wrote it.
	static string Unescaped(string escaped) => (string)JsonNode.Parse("\"" + escaped + "\"");

	static string Timestamp(long time) => DateTimeOffset.FromUnixTimeMilliseconds(time).ToLocalTime().ToString("yyyy/MM/dd HH:mm");

	JsonObject AddBoardMessage(JsonObject user, JsonArray messages, string escaped)
	{
		long time = Now();
		var message = new JsonObject
		{
			["userId"] = UserId(user),
			["guildId"] = GuildIdOf(user),
			["message"] = Unescaped(escaped),
			["time"] = time,
			["timestamp"] = Timestamp(time),
		};
		messages.Add(message);
		return message;
	}

	Reply BoardList(JsonObject user, JsonObject send)
	{
		if (user == null)
		{
			return Fail(Errors.AuthFailed);
		}
		JsonArray messages = BoardMessages(user, Board["global"].AsArray(), "global");
		SetRead(user, "global");
		return Ok(BoardReply(user, new JsonObject { ["roomId"] = BoardGlobalRoomId, ["timestamp"] = Now(), ["messages"] = messages }));
	}

	Reply BoardPost(JsonObject user, JsonObject send)
	{
		if (user == null)
		{
			return Fail(Errors.AuthFailed);
		}
		AddBoardMessage(user, Board["global"].AsArray(), (string)send["message"] ?? string.Empty);
		JsonArray messages = BoardMessages(user, Board["global"].AsArray(), "global");
		SetRead(user, "global");
		return Ok(BoardReply(user, new JsonObject { ["messages"] = messages }));
	}

	Reply BoardGuildList(JsonObject user, JsonObject send)
	{
		if (user == null)
		{
			return Fail(Errors.AuthFailed);
		}
		int guildId = GuildIdOf(user);
		if (guildId == 0)
		{
			return new Reply(ErrBoardGuildNotJoin, BoardReply(user, new JsonObject()));
		}
		JsonArray messages = BoardMessages(user, GuildBoard(guildId), "guild");
		SetRead(user, "guild");
		return Ok(BoardReply(user, new JsonObject { ["guildId"] = guildId, ["messages"] = messages }));
	}

	Reply BoardGuildPost(JsonObject user, JsonObject send)
	{
		if (user == null)
		{
			return Fail(Errors.AuthFailed);
		}
		int guildId = GuildIdOf(user);
		if (guildId == 0)
		{
			return new Reply(ErrBoardGuildNotJoin, BoardReply(user, new JsonObject()));
		}
		AddBoardMessage(user, GuildBoard(guildId), (string)send["message"] ?? string.Empty);
		JsonArray messages = BoardMessages(user, GuildBoard(guildId), "guild");
		SetRead(user, "guild");
		return Ok(BoardReply(user, new JsonObject { ["messages"] = messages }));
	}

	static JsonArray Scouts(JsonObject user)
	{
		if (user["scouts"] == null)
		{
			user["scouts"] = new JsonArray();
		}
		return user["scouts"].AsArray();
	}

	static bool IsScoutedBy(JsonObject user, int guildId) => Scouts(user).Any(scout => (int)scout["guildId"] == guildId);

	// The join requests to the player's guild, then the scouts the player got (BoardMessageModel.MessageType.Scout),
	// each from its sender, whose guild the player joins by it.
	JsonArray PartyMessages(JsonObject user)
	{
		JsonArray messages = GuildJoinRequestMessages(user);
		foreach (JsonNode scout in Scouts(user))
		{
			JsonObject item = FriendInfo(user, UserById((int)scout["userId"]));
			item["type"] = 3;
			item["message"] = scout["message"].DeepClone();
			item["timestamp"] = scout["timestamp"].DeepClone();
			item["guildId"] = scout["guildId"].DeepClone();
			messages.Add(item);
		}
		return messages;
	}

	Reply BoardPartyList(JsonObject user, JsonObject send) => user == null ? Fail(Errors.AuthFailed) : Ok(BoardReply(user, new JsonObject { ["messages"] = PartyMessages(user) }));

	// A guild's member asks another player, out of that guild, to join it; a new scout from the
	// same sender takes the place of the last one.
	Reply BoardScout(JsonObject user, JsonObject send)
	{
		if (user == null)
		{
			return Fail(Errors.AuthFailed);
		}
		JsonObject target = UserById((int?)send["targetUser"] ?? 0);
		if (GuildIdOf(user) == 0 || target == null || GuildIdOf(target) == GuildIdOf(user))
		{
			return Fail(ErrGuildPermissionDenied);
		}
		RemoveScouts(target, UserId(user));
		Scouts(target).Add(new JsonObject
		{
			["userId"] = UserId(user),
			["guildId"] = GuildIdOf(user),
			["message"] = Unescaped((string)send["message"] ?? string.Empty),
			["timestamp"] = Timestamp(Now()),
		});
		return Ok(new JsonObject());
	}

	static void RemoveScouts(JsonObject user, int fromUserId)
	{
		foreach (JsonNode scout in Scouts(user).Where(scout => (int)scout["userId"] == fromUserId).ToList())
		{
			Scouts(user).Remove(scout);
		}
	}

	// The player answered the scout of targetUser: it leaves the scout board.
	Reply BoardRemoveScoutRequest(JsonObject user, JsonObject send)
	{
		if (user == null)
		{
			return Fail(Errors.AuthFailed);
		}
		RemoveScouts(user, (int?)send["targetUser"] ?? 0);
		return Ok(new JsonObject { ["partyUnreadCount"] = 0, ["messages"] = PartyMessages(user) });
	}

	// The room's owner invites the global board to its co-op room: a four-player room is a guild
	// matching message (type 4), the others a two-player one (type 5), with the quest to join.
	Reply BoardCoopInvite(JsonObject user, JsonObject send)
	{
		if (user == null)
		{
			return Fail(Errors.AuthFailed);
		}
		int gameType = (int?)send["gt"] ?? 0;
		JsonObject message = AddBoardMessage(user, Board["global"].AsArray(), string.Empty);
		message["type"] = gameType == 0 ? 4 : 5;
		message["gameType"] = gameType;
		message["lobbyId"] = int.TryParse((string)send["lobbyId"], out int lobbyId) ? lobbyId : 0;
		message["questData"] = new JsonObject { ["questId"] = (int?)send["questId"] ?? 0, ["difficulty"] = (int?)send["hard"] ?? 0, ["isHard"] = (int?)send["hard"] ?? 0 };
		return Ok(new JsonObject());
	}
}
