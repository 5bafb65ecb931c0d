// Stand-in for the game's API server, the inn's card side: the accessory master, the weapon and accessory a
// unit carries, the accessories' sale, and the card trade, which takes the material cards and items and gives the
// chosen card.
using System.Linq;
using System.Text.Json.Nodes;

partial class GameServer
{
	// The numbers behind the game's App.Network.Error names of these routes.
	const int ErrDeckNotTradeCard = 149;
	const int ErrDeckNoSetWeapon = 154;

	// The accessory master: the parameters an accessory adds to the card that wears it and its selling price
	// (accessory 1 and no other).
	static readonly (int aId, int hp, int sp, int atk, int def, int hit, int sMoney)[] AccessoryMaster = { (1, 50, 0, 10, 5, 0, 100) };

	// An accessory of id aId with its master values and the player's accessory id uaId.
	static JsonObject InnAccessory(int aId, string uaId, string name)
	{
		var master = AccessoryMaster.FirstOrDefault(a => a.aId == aId);
		return new JsonObject { ["uaId"] = uaId, ["aId"] = aId, ["name"] = name, ["rar"] = 1, ["hp"] = master.hp, ["sp"] = master.sp, ["atk"] = master.atk, ["def"] = master.def, ["hit"] = master.hit, ["sMoney"] = master.sMoney };
	}

	// The deck units of the player that stand for the sent ueid.
	static JsonObject[] DeckUnits(JsonObject user, string ueId) =>
		user["decks"].AsArray().SelectMany(d => d["units"].AsArray()).Select(u => u.AsObject()).Where(u => (string)u["ueId"] == ueId).ToArray();

	// ueid: the unit; uwid: its type's default weapon ("0") or a weapon of the stock, taken from any other unit that
	// carried it, which is left with its type's default weapon. The answer carries the status, whose tutorial step the
	// equip moves on.
	Reply UpdateEquipment(JsonObject user, JsonObject send)
	{
		if (user == null)
		{
			return Fail(Errors.AuthFailed);
		}
		MoveTutorial(user, TutorialStep.WeaponEquip, TutorialStep.WeaponEnhance);
		string uwId = (string)send["uwid"];
		JsonObject[] units = DeckUnits(user, (string)send["ueid"]);
		if (units.Length == 0)
		{
			return Fail(ErrDeckNoSetCard);
		}
		if (uwId != "0" && !user["weapons"].AsArray().Any(w => (string)w["uwId"] == uwId))
		{
			return Fail(ErrDeckNoSetWeapon);
		}
		foreach (JsonNode deck in user["decks"].AsArray())
		{
			foreach (JsonNode unit in deck["units"].AsArray())
			{
				if ((string)unit["uwId"] == uwId)
				{
					unit["uwId"] = "0";
				}
			}
		}
		foreach (JsonObject unit in units)
		{
			unit["uwId"] = uwId;
		}
		JsonObject result = Stock(user);
		result["userStatus"] = user["userStatus"].DeepClone();
		return Ok(result);
	}

	// The cards the trade gives, for TradeMaterialCount cards of rarity 4 or more (or listed items): sword
	// users.
	static readonly (int cardId, string name, int rarity)[] TradeCards = { (10100200, "Knight", 4), (10100300, "Swordmaster", 4) };
	const int TradeMaterialCount = 2;
	const int TradeMaterialRarity = 4;
	// A card's tradeType: 1 it may pay for a trade, 2 the trade gave it.
	const int TradeTypeAllow = 1;
	const int TradeTypeExchanged = 2;
	static readonly int[] TradeMaterialItemIds = { };

	Reply CardTradeList(JsonObject user, JsonObject send)
	{
		if (user == null)
		{
			return Fail(Errors.AuthFailed);
		}
		var list = new JsonArray();
		foreach (var prize in TradeCards)
		{
			list.Add(RarityCard("0", prize));
		}
		return Ok(new JsonObject
		{
			["tradeList"] = list,
			["materialCnt"] = TradeMaterialCount,
			["materialItemIds"] = new JsonArray(TradeMaterialItemIds.Select(i => (JsonNode)i).ToArray()),
			["description"] = "{0} cards of rarity 4 or more",
		});
	}

	// cId: the card wanted; ucid0..9: the material cards, iid0..9: the material items, "-1" for none.
	Reply ExeCardTrade(JsonObject user, JsonObject send)
	{
		if (user == null)
		{
			return Fail(Errors.AuthFailed);
		}
		int cardId = int.TryParse((string)send["cId"], out int c) ? c : 0;
		string[] ucIds = Enumerable.Range(0, 10).Select(i => (string)send["ucid" + i] ?? "-1").Where(id => id != "-1").ToArray();
		int[] itemIds = Enumerable.Range(0, 10).Select(i => int.TryParse((string)send["iid" + i], out int id) ? id : -1).Where(id => id != -1).ToArray();
		JsonArray cards = user["cards"].AsArray();
		JsonArray items = user["items"].AsArray();
		JsonNode[] materialCards = ucIds.Select(id => cards.FirstOrDefault(card => (string)card["ucId"] == id)).ToArray();
		JsonNode[] materialItems = itemIds.Select(id => items.FirstOrDefault(item => (int)item["iId"] == id)).ToArray();
		bool inHand = ucIds.Any(id => user["decks"].AsArray().SelectMany(d => d["units"].AsArray()).Any(u => (string)u["ucId"] == id && (int)u["order"] >= 0));
		if (!TradeCards.Any(t => t.cardId == cardId) || ucIds.Length + itemIds.Length < TradeMaterialCount || ucIds.Distinct().Count() != ucIds.Length || inHand
			|| materialCards.Any(card => card == null || (int?)card["tradeType"] != TradeTypeAllow) || materialItems.Any(item => item == null || !TradeMaterialItemIds.Contains((int)item["iId"]) || (int)item["num"] < materialItems.Count(same => same == item)))
		{
			return Fail(ErrDeckNotTradeCard);
		}
		foreach (JsonNode card in materialCards)
		{
			cards.Remove(card);
			foreach (JsonNode deck in user["decks"].AsArray())
			{
				JsonArray units = deck["units"].AsArray();
				foreach (JsonNode unit in units.Where(u => (string)u["ucId"] == (string)card["ucId"]).ToArray())
				{
					units.Remove(unit);
				}
			}
		}
		foreach (JsonNode item in materialItems)
		{
			item["num"] = (int)item["num"] - 1;
			if ((int)item["num"] == 0)
			{
				items.Remove(item);
			}
		}
		var prize = TradeCards.First(t => t.cardId == cardId);
		JsonObject traded = RarityCard(NextStockId(user, "cards", "ucId"), prize);
		traded["tradeType"] = TradeTypeExchanged;
		JoinCard(user, traded);
		JsonObject result = Stock(user);
		result["tradeCard"] = traded.DeepClone();
		return Ok(result);
	}

	// ueid: the unit; uaid: an accessory of the stock, taken from any other unit that carried it.
	Reply UpdateAttachment(JsonObject user, JsonObject send)
	{
		if (user == null)
		{
			return Fail(Errors.AuthFailed);
		}
		string uaId = (string)send["uaid"];
		JsonObject[] units = DeckUnits(user, (string)send["ueid"]);
		if (units.Length == 0)
		{
			return Fail(ErrDeckNoSetCard);
		}
		if (uaId != "0" && !user["accessories"].AsArray().Any(a => (string)a["uaId"] == uaId))
		{
			return Fail(ErrDeckNoSetWeapon);
		}
		foreach (JsonNode unit in user["decks"].AsArray().SelectMany(d => d["units"].AsArray()).Where(u => uaId != "0" && (string)u["uaId"] == uaId).ToArray())
		{
			unit["uaId"] = "0";
		}
		foreach (JsonObject unit in units)
		{
			unit["uaId"] = uaId;
		}
		return Ok(Stock(user));
	}

	// The accessories named by uaid0..uaid9 ("-1" for none) are sold for their price; one that a unit wears is not.
	Reply DeckSellAccessory(JsonObject user, JsonObject send)
	{
		if (user == null)
		{
			return Fail(Errors.AuthFailed);
		}
		string[] uaIds = Enumerable.Range(0, 10).Select(i => (string)send["uaid" + i] ?? "-1").Where(id => id != "-1").ToArray();
		JsonArray stock = user["accessories"].AsArray();
		JsonNode[] accessories = stock.Where(a => uaIds.Contains((string)a["uaId"])).ToArray();
		if (accessories.Length == 0 || accessories.Length != uaIds.Length)
		{
			return Fail(ErrDeckEmptyWeaponId);
		}
		if (user["decks"].AsArray().Any(d => d["units"].AsArray().Any(u => uaIds.Contains((string)u["uaId"]))))
		{
			return Fail(ErrDeckNotSellWeapon);
		}
		int sellMoney = accessories.Sum(a => (int?)a["sMoney"] ?? 0);
		JsonObject status = user["userStatus"].AsObject();
		status["gold"] = (int)status["gold"] + sellMoney;
		foreach (JsonNode accessory in accessories)
		{
			stock.Remove(accessory);
		}
		return Ok(new JsonObject { ["sellMoney"] = sellMoney, ["money"] = (int)status["gold"], ["accessories"] = stock.DeepClone() });
	}
}
