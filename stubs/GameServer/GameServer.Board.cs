// Stand-in for the game's API server, the board routes: one global room and a board for each
// guild, their messages kept under "board" in the server's state, the newest BoardMessageCount of
// each answered oldest first. A player's last read of a board is kept in the player's state; the
// messages of others written since are unread. The scout (party) board holds only the join
// requests to the guild a player runs.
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
			item["type"] = 0;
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
	void AddBoardMessage(JsonObject user, JsonArray messages, string escaped)
	{
		long time = Now();
		messages.Add(new JsonObject
		{
			["userId"] = UserId(user),
			["guildId"] = GuildIdOf(user),
			["message"] = (string)JsonNode.Parse("\"" + escaped + "\""),
			["time"] = time,
			["timestamp"] = DateTimeOffset.FromUnixTimeMilliseconds(time).ToLocalTime().ToString("yyyy/MM/dd HH:mm"),
		});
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

	Reply BoardPartyList(JsonObject user, JsonObject send) => user == null ? Fail(Errors.AuthFailed) : Ok(BoardReply(user, new JsonObject { ["messages"] = GuildJoinRequestMessages(user) }));
}
