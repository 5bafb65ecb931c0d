// Stand-in for the game's API server, the account's part: the present box (the player's "presents", one
// PresentModel entry each, an item present carrying its item; a card received joins the decks), the serial codes the server state holds under
// "serials" (each with its code and the presents it puts in the box, once a player), the birthday and the
// parental lock password kept on the player, the login stamp card the player's state holds, and the sale of
// items from the stock.
using System.Text.Json.Nodes;

partial class GameServer
{
	const int PresentPageSize = 10;
	const int PresentTypeCard = 1;
	const int PresentTypeGold = 2;
	const int PresentTypeCrystal = 5;
	const int PresentTypeItem = 8;
	const int PresentTypeSoul = 9;
	const int PresentTypeWeapon = 6;
	const int PresentTypeAccessory = 110;

	static JsonArray Presents(JsonObject user) => (user["presents"] ??= new JsonArray()).AsArray();

	static Reply PresentList(JsonObject user, JsonObject send)
	{
		if (user == null)
		{
			return Fail(Errors.AuthFailed);
		}
		JsonArray presents = Presents(user);
		int page = Math.Max((int?)send["page"] ?? 0, 0);
		return Ok(new JsonObject
		{
			["userPresentNum"] = presents.Count,
			["pageNumMax"] = (presents.Count + PresentPageSize - 1) / PresentPageSize,
			["userPresents"] = new JsonArray(presents.Skip(page * PresentPageSize).Take(PresentPageSize).Select(p => p.DeepClone()).ToArray()),
		});
	}

	// Each present asked for that stands in the box goes into the stock or the status and leaves the box.
	static Reply PresentReceive(JsonObject user, JsonObject send)
	{
		if (user == null)
		{
			return Fail(Errors.AuthFailed);
		}
		var ids = (send["ids"]?.AsArray() ?? new JsonArray()).Select(id => (string)id).ToHashSet();
		JsonArray presents = Presents(user);
		JsonObject status = user["userStatus"].AsObject();
		int received = 0;
		var cards = new JsonArray();
		var weapons = new JsonArray();
		var accessories = new JsonArray();
		var units = new JsonArray();
		foreach (JsonObject present in presents.Select(p => p.AsObject()).Where(p => ids.Contains((string)p["id"])).ToList())
		{
			string[] val = ((string)present["val"] ?? "0").Split(',');
			switch ((int)present["type"])
			{
			case PresentTypeGold:
				status["gold"] = (int)status["gold"] + int.Parse(val[0]);
				break;
			case PresentTypeCrystal:
				status["crystal"] = (int)status["crystal"] + int.Parse(val[0]);
				break;
			case PresentTypeSoul:
				status["soul"] = (int)status["soul"] + int.Parse(val[0]);
				break;
			case PresentTypeItem:
				AddItem(user, present["item"]?.AsObject() ?? new JsonObject { ["iId"] = int.Parse(val[0]) }, val.Length > 1 ? int.Parse(val[1]) : 1);
				break;
			// val: the card id and rarity.
			case PresentTypeCard:
				JsonObject card = RarityCard(NextStockId(user, "cards", "ucId"), (int.Parse(val[0]), (string)present["name"] ?? string.Empty, int.Parse(val[1])));
				units.Add(JoinCard(user, card).DeepClone());
				cards.Add(card.DeepClone());
				break;
			// val: the weapon id and level.
			case PresentTypeWeapon:
				JsonObject weapon = InnWeapon(int.Parse(val[0]), NextStockId(user, "weapons", "uwId"), int.Parse(val[1]));
				user["weapons"].AsArray().Add(weapon);
				weapons.Add(weapon.DeepClone());
				break;
			// val: the accessory id; the present's name names it.
			case PresentTypeAccessory:
				JsonObject accessory = InnAccessory(int.Parse(val[0]), NextStockId(user, "accessories", "uaId"), (string)present["name"] ?? string.Empty);
				user["accessories"].AsArray().Add(accessory);
				accessories.Add(accessory.DeepClone());
				break;
			default:
				continue;
			}
			presents.Remove(present);
			received++;
		}
		return Ok(new JsonObject
		{
			["receivePresentNum"] = received,
			["userStatus"] = status.DeepClone(),
			["userCards"] = cards,
			["userWeapons"] = weapons,
			["userAccessories"] = accessories,
			["units"] = units,
		});
	}

	static void AddItem(JsonObject user, JsonObject item, int num)
	{
		JsonObject held = user["items"].AsArray().Select(i => i.AsObject()).FirstOrDefault(i => (int)i["iId"] == (int)item["iId"]);
		if (held == null)
		{
			held = item.DeepClone().AsObject();
			held["num"] = 0;
			user["items"].AsArray().Add(held);
		}
		held["num"] = (int)held["num"] + num;
	}

	JsonArray Serials => (m_State["serials"] ??= new JsonArray()).AsArray();

	Reply SerialList(JsonObject user, JsonObject send)
	{
		if (user == null)
		{
			return Fail(Errors.AuthFailed);
		}
		return Ok(new JsonObject { ["serials"] = new JsonArray(Serials.Select(s => (JsonNode)new JsonObject { ["id"] = s["id"].DeepClone(), ["name"] = s["name"].DeepClone(), ["endDate"] = s["endDate"]?.DeepClone() }).ToArray()) });
	}

	// A code is taken only where a serial of that id holds it, its end date has not passed and the player has
	// not used it yet; its presents go into the player's box.
	Reply SerialInput(JsonObject user, JsonObject send)
	{
		if (user == null)
		{
			return Fail(Errors.AuthFailed);
		}
		JsonArray used = (user["usedSerials"] ??= new JsonArray()).AsArray();
		JsonObject serial = Serials.Select(s => s.AsObject()).FirstOrDefault(s => (int)s["id"] == ((int?)send["id"] ?? 0) && (string)s["code"] == (string)send["code"]);
		if (serial == null || used.Any(id => (int)id == (int)serial["id"]) || (string)serial["endDate"]?["date"] is string end && DateTime.Parse(end) < DateTime.Now)
		{
			return Fail(Errors.ItemNotUse);
		}
		used.Add((int)serial["id"]);
		JsonArray presents = Presents(user);
		foreach (JsonNode present in serial["presents"]?.AsArray() ?? new JsonArray())
		{
			JsonObject copy = present.DeepClone().AsObject();
			int id = (int?)user["nextPresentId"] ?? 1;
			user["nextPresentId"] = id + 1;
			copy["id"] = id.ToString();
			presents.Add(copy);
		}
		return Ok(new JsonObject { ["message"] = (string)serial["message"] ?? (string)serial["name"] });
	}

	static Reply UserBirthday(JsonObject user, JsonObject send)
	{
		if (user == null)
		{
			return Fail(Errors.AuthFailed);
		}
		user["birthday"] = new JsonObject { ["year"] = (int?)send["year"] ?? 0, ["month"] = (int?)send["month"] ?? 0 };
		return Ok(user["userInfo"].DeepClone());
	}

	static Reply UserSetPassword(JsonObject user, JsonObject send)
	{
		if (user == null)
		{
			return Fail(Errors.AuthFailed);
		}
		string password = (string)send["password"];
		if (string.IsNullOrEmpty(password) || password != (string)send["confirmPassword"])
		{
			return Fail(Errors.UserSetPasswordDbError);
		}
		user["parentPassword"] = password;
		user["userInfo"]["parentPassSet"] = 1;
		return Ok(new JsonObject());
	}

	static Reply UserResetParentPass(JsonObject user, JsonObject send)
	{
		if (user == null)
		{
			return Fail(Errors.AuthFailed);
		}
		if ((string)send["password"] != (string)user["parentPassword"])
		{
			return Fail(Errors.UserResetParentPassDbError);
		}
		user.Remove("parentPassword");
		user["userInfo"]["parentPassSet"] = 0;
		return Ok(new JsonObject());
	}

	static Reply LoginStamp(JsonObject user, JsonObject send)
	{
		if (user == null)
		{
			return Fail(Errors.AuthFailed);
		}
		return Ok(user["loginStamp"]?.DeepClone() ?? new JsonObject { ["totalStampCount"] = 0, ["loginStampList"] = new JsonArray() });
	}

	// An item sells for its price a piece, into the player's gold; more than the stock holds is refused.
	static Reply ItemSell(JsonObject user, JsonObject send)
	{
		if (user == null)
		{
			return Fail(Errors.AuthFailed);
		}
		int sellNum = (int?)send["sellNum"] ?? 0;
		JsonObject item = user["items"].AsArray().Select(i => i.AsObject()).FirstOrDefault(i => (int)i["iId"] == ((int?)send["iId"] ?? 0));
		if (item == null || sellNum <= 0 || (int)item["num"] < sellNum)
		{
			return Fail(Errors.TradeItemNotEnough);
		}
		int sellMoney = ((int?)item["price"] ?? 0) * sellNum;
		JsonObject status = user["userStatus"].AsObject();
		status["gold"] = (int)status["gold"] + sellMoney;
		item["num"] = (int)item["num"] - sellNum;
		if ((int)item["num"] == 0)
		{
			user["items"].AsArray().Remove(item);
		}
		return Ok(new JsonObject { ["sellMoney"] = sellMoney, ["money"] = (int)status["gold"], ["items"] = user["items"].DeepClone(), ["achievements"] = new JsonArray() });
	}
}
