// Stand-in for the game's API server, the log-in bonus part: the day's bonus (the presents the server state
// holds under "dailyBonus", none on a fresh server) goes into the present box once a server day, the day's
// log-in counts toward the player's log-in stamp card (the stamps the state holds under "loginStampCard", none
// on a fresh server), and the opinions players send are kept under "opinions" as they typed them. The crusade
// event held is the one the state holds under "crusade" (none on a fresh server) while it is open and before its
// endDate, each player's progress and party in it kept on the player; every card of the player takes part in it.
using System.Linq;
using System.Text.Json.Nodes;

partial class GameServer
{
	const int ErrorOpinionEmptyMessage = 195;

	Reply DailyBonus(JsonObject user, JsonObject send)
	{
		if (user == null)
		{
			return Fail(Errors.AuthFailed);
		}
		JsonArray presents = Presents(user);
		string today = DateTime.UtcNow.ToString("yyyy-MM-dd");
		if ((string)user["lastBonusDay"] == today)
		{
			return Ok(new JsonObject { ["presentNum"] = presents.Count });
		}
		user["lastBonusDay"] = today;
		JsonArray bonuses = m_State["dailyBonus"]?.AsArray() ?? new JsonArray();
		var bonusList = new JsonArray();
		foreach (JsonObject bonus in bonuses.Select(b => b.AsObject()))
		{
			GivePresent(user, bonus.DeepClone().AsObject());
			string[] val = ((string)bonus["val"]).Split(',');
			bonusList.Add(new JsonObject { ["type"] = bonus["type"].DeepClone(), ["iId"] = (int)bonus["type"] == PresentTypeItem ? int.Parse(val[0]) : 0, ["num"] = val.Length > 1 ? int.Parse(val[1]) : int.Parse(val[0]), ["name"] = bonus["name"].DeepClone() });
		}
		int loginCount = ((int?)user["loginStamp"]?["totalLoginCount"] ?? 0) + 1;
		JsonArray card = m_State["loginStampCard"]?.AsArray() ?? new JsonArray();
		user["loginStamp"] = new JsonObject
		{
			["totalStampCount"] = Math.Min(loginCount, card.Count),
			["totalLoginCount"] = loginCount,
			["loginStampList"] = card.DeepClone(),
		};
		return Ok(new JsonObject
		{
			["loginBonus"] = bonusList.Count == 0 ? null : new JsonObject { ["bonusList"] = bonusList },
			["loginStamp"] = card.Count == 0 ? null : user["loginStamp"].DeepClone(),
			["presentNum"] = presents.Count,
		});
	}

	// The present goes into the player's box under the player's next present id.
	static void GivePresent(JsonObject user, JsonObject present)
	{
		int id = (int?)user["nextPresentId"] ?? 1;
		user["nextPresentId"] = id + 1;
		present["id"] = id.ToString();
		Presents(user).Add(present);
	}

	// The message comes escaped by the game as it stands inside a JSON string: it is kept as typed.
	Reply OpinionPost(JsonObject user, JsonObject send)
	{
		if (user == null)
		{
			return Fail(Errors.AuthFailed);
		}
		string message = (string)JsonNode.Parse("\"" + ((string)send["msg"] ?? "") + "\"");
		if (string.IsNullOrWhiteSpace(message))
		{
			return Fail(ErrorOpinionEmptyMessage);
		}
		((m_State["opinions"] ??= new JsonArray()).AsArray()).Add(new JsonObject { ["userId"] = user["userInfo"]["id"].DeepClone(), ["message"] = message });
		return Ok(new JsonObject { ["success"] = 1 });
	}

	// The event held: none when it is not open or its endDate (UTC) has passed.
	int CrusadeEventId => (int?)m_State["crusade"]?["eventInfo"]?["isOpen"] == 1 && CrusadeDate("endDate") > DateTime.UtcNow ? (int)m_State["crusade"]["eventId"] : 0;

	// A date of the event's info (UTC).
	DateTime CrusadeDate(string name) => DateTime.Parse((string)m_State["crusade"]["eventInfo"][name], null, System.Globalization.DateTimeStyles.AdjustToUniversal | System.Globalization.DateTimeStyles.AssumeUniversal);

	Reply CrusadeEvent(JsonObject user, JsonObject send)
	{
		if (user == null)
		{
			return Fail(Errors.AuthFailed);
		}
		if (CrusadeEventId == 0)
		{
			return Fail(Errors.QuestNotOpen);
		}
		JsonObject status = m_State["crusade"].DeepClone().AsObject();
		if ((int?)user["crusade"]?["eventId"] != CrusadeEventId)
		{
			user["crusade"] = new JsonObject { ["eventId"] = CrusadeEventId, ["floor"] = 1, ["maxFloor"] = 1, ["point"] = 0, ["maxPoint"] = 0, ["totalPoint"] = 0 };
		}
		status["userStatus"] = user["crusade"].DeepClone();
		return Ok(new JsonObject { ["crusadeStatus"] = status });
	}

	// The rewards of the crusade's ranking, as the state file lists them under the crusade.
	Reply GuildRankingRewardList(JsonObject user, JsonObject send)
	{
		JsonNode crusade = (int?)m_State["crusade"]?["rankingId"] == (int?)send["rankingId"] ? m_State["crusade"] : null;
		return Ok(new JsonObject { ["rankingRewardList"] = crusade?["rankingRewardList"]?.DeepClone() ?? new JsonArray(), ["totalRewardList"] = crusade?["totalRewardList"]?.DeepClone() ?? new JsonArray() });
	}

	// Every card of the player's stock enters the held crusade, with the HP and SP that the last clear left it (its
	// full HP and SP before), dead at 0 HP; the deck is the living members of the party that the last crusade/generate
	// sent, in its order from the first slot on, and the weapons are those that it sent.
	Reply CrusadeCardList(JsonObject user, JsonObject send)
	{
		if (user == null)
		{
			return Fail(Errors.AuthFailed);
		}
		JsonNode party = user["crusadeParty"];
		var cards = new JsonArray(user["cards"].AsArray().Select(c =>
		{
			JsonNode left = party?["cards"]?[(string)c["ucId"]] ?? c;
			return (JsonNode)new JsonObject { ["userCardId"] = c["ucId"].DeepClone(), ["cardId"] = c["cId"].DeepClone(), ["hp"] = left["hp"].DeepClone(), ["sp"] = left["sp"].DeepClone(), ["isDead"] = (int)left["hp"] == 0 };
		}).ToArray());
		var deck = new JsonArray((party?["deck"]?.AsArray() ?? new JsonArray()).Where(member => (int?)party["cards"]?[(string)member["userCardId"]]?["hp"] != 0)
			.Select((member, slot) =>
			{
				JsonNode kept = member.DeepClone();
				kept["orderNo"] = slot;
				return kept;
			}).ToArray());
		return Ok(new JsonObject { ["crusadeCards"] = cards, ["deck"] = deck, ["crusadeWeapons"] = party?["weapons"]?.DeepClone() ?? new JsonArray(), ["isOpenInGame"] = CrusadeEventId == 0 ? 0 : 1 });
	}
}
