// Part of the API server stand-in: the gacha. Two lists in the shape of the game's GachaMaster and
// GachaWeaponInfoModel.Param.Info: a character and a weapon gacha paid in crystals (the character gacha
// also as an eleven-card multi draw), and the tutorial gacha of each kind (id 100), which costs
// nothing and is drawn once per player. A draw takes its
// crystals, puts the drawn card or weapon into the player's stock (a card joins every deck, out of
// the hand; the tutorial's character draw into the current deck's hand) and answers it with the
// crystals left and the status. No crystals are sold here, so a new player can draw only the tutorial gachas.
using System.Text.Json.Nodes;

partial class GameServer
{
	// ERR_CRYSTAL_NOT_ENOUGH, also for a guild that costs more crystals than the player has.
	const int CrystalNotEnough = 128;
	// ERR_CRYSTAL_USED_ERR: the draw cannot be paid (a tutorial gacha already drawn, or no such gacha).
	const int CrystalUsedError = 129;
	const int TutorialGachaId = 100;
	const int CharaJewelSingleId = 2;
	const int WeaponJewelSingleId = 1;
	const int JewelSinglePrice = 5;
	// The character gacha's multi draw: eleven cards for ten draws' crystals.
	const int CharaJewelMultiId = 3;
	const int JewelMultiNum = 11;

	// The cards a character gacha gives; a card id carries its weapon type in the hundred-thousands digit,
	// and a card wears its weapon type's model (ply_10t00000).
	static readonly (int cardId, string name, int rarity)[] CharaGachaCards =
	{
		(10100100, "Swordsman", 3), (10200100, "Axeman", 3), (10300100, "Archer", 3), (10400100, "Mage", 3),
	};

	static readonly Random s_GachaRandom = new();

	// The gachas the player may draw: a tutorial gacha stays listed until it is drawn.
	static JsonArray GachaList(JsonObject user, string kind, int jewelSingleId)
	{
		var list = new JsonArray();
		if (user["gachaTutorialDrawn"]?[kind] == null)
		{
			list.Add(new JsonObject { ["id"] = TutorialGachaId, ["name"] = "Tutorial Gacha", ["crystalNum"] = 0, ["num"] = 1 });
		}
		if (kind == "chara")
		{
			list.Add(new JsonObject { ["id"] = CharaJewelMultiId, ["name"] = "Jewel Gacha x" + JewelMultiNum, ["crystalNum"] = JewelSinglePrice * 10, ["num"] = JewelMultiNum });
		}
		list.Add(new JsonObject { ["id"] = jewelSingleId, ["name"] = "Jewel Gacha", ["crystalNum"] = JewelSinglePrice, ["num"] = 1 });
		return list;
	}

	Reply GachaInfo(JsonObject user, JsonObject send) => user == null ? Fail(Errors.AuthFailed)
		: Ok(new JsonObject { ["gachaMasterList"] = WithAds(GachaList(user, "chara", CharaJewelSingleId), "cardAds"), ["termsRune"] = string.Empty });

	Reply GachaWeaponInfo(JsonObject user, JsonObject send) => user == null ? Fail(Errors.AuthFailed)
		: Ok(new JsonObject { ["gachaMasterList"] = WithAds(GachaList(user, "weapon", WeaponJewelSingleId), "weaponAds"), ["termsRune"] = string.Empty });

	// The jewel gacha's banner shows the ads (cards or weapons) that the state's top level holds under that key; a
	// fresh server has none.
	JsonArray WithAds(JsonArray list, string ads)
	{
		list.Last()[ads] = m_State[ads]?.DeepClone() ?? new JsonArray();
		return list;
	}

	// Takes the price of the listed gacha gachaId from the player's crystals; answers the refusal, or null when paid.
	static Reply PayGacha(JsonObject user, string kind, int jewelSingleId, int gachaId)
	{
		JsonNode gacha = GachaList(user, kind, jewelSingleId).FirstOrDefault(g => (int)g["id"] == gachaId);
		Reply refused = gacha == null ? Fail(CrystalUsedError) : PayCrystals(user, (int)gacha["crystalNum"]);
		if (refused == null && gachaId == TutorialGachaId)
		{
			user["gachaTutorialDrawn"] ??= new JsonObject();
			user["gachaTutorialDrawn"][kind] = true;
		}
		return refused;
	}

	// Takes the price from the player's crystals; answers the refusal, or null when paid.
	static Reply PayCrystals(JsonObject user, int price) => Pay(user, "crystal", price) ? null : Fail(CrystalNotEnough);

	// The next free user id in a stock list (ucId, uwId). A ucId names one card among all players (the detail of another
	// player's card is asked by it alone), so it is the next free one among all players' cards (the user's parent: the
	// state's users).
	static string NextStockId(JsonObject user, string stock, string idName) =>
		((stock == "cards" ? user.Parent.AsObject().SelectMany(u => u.Value[stock].AsArray()) : user[stock].AsArray()).Select(o => long.Parse((string)o[idName])).DefaultIfEmpty(0).Max() + 1).ToString();

	Reply GachaExe(JsonObject user, JsonObject send)
	{
		if (user == null)
		{
			return Fail(Errors.AuthFailed);
		}
		int gachaId = (int?)send["id"] ?? 0;
		int num = (int?)GachaList(user, "chara", CharaJewelSingleId).FirstOrDefault(g => (int)g["id"] == gachaId)?["num"] ?? 1;
		Reply refused = PayGacha(user, "chara", CharaJewelSingleId, gachaId);
		if (refused != null)
		{
			return refused;
		}
		bool tutorialDraw = Step(user) == TutorialStep.GachaChara;
		MoveTutorial(user, TutorialStep.GachaChara, TutorialStep.DeckEdit);
		return Ok(DrawCards(user, Enumerable.Range(0, num).Select(i => CharaGachaCards[s_GachaRandom.Next(CharaGachaCards.Length)]), tutorialDraw));
	}

	// The drawn cards join the stock and the decks and are answered in their draw order (order), with the crystals left
	// and the status.
	static JsonObject DrawCards(JsonObject user, IEnumerable<(int cardId, string name, int rarity)> drawn, bool tutorialDraw = false)
	{
		var units = new JsonArray();
		var cards = new JsonArray();
		var order = new JsonArray();
		foreach (var kind in drawn)
		{
			JsonObject card = RarityCard(NextStockId(user, "cards", "ucId"), kind);
			JsonObject unit = JoinCard(user, card);
			// The tutorial's draw joins the current deck's hand: the game's tutorial keeps the player's taps off the deck
			// edit's lists, and shows the hand it finds there.
			if (tutorialDraw)
			{
				JsonArray deckUnits = user["decks"][(int)user["userStatus"]["deckNo"]]["units"].AsArray();
				unit["order"] = deckUnits.Count(u => (int)u["order"] >= 0);
				deckUnits[deckUnits.Count - 1]["order"] = (int)unit["order"];
			}
			units.Add(unit.DeepClone());
			cards.Add(card.DeepClone());
			order.Add(new JsonObject { ["cId"] = (int)card["cId"], ["iId"] = 0, ["card"] = card.DeepClone() });
		}
		return new JsonObject
		{
			["crystal"] = (int)user["userStatus"]["crystal"],
			["presentNum"] = 0,
			["repullNum"] = 0,
			["units"] = units,
			["userCards"] = cards,
			["order"] = order,
			["decks"] = user["decks"].DeepClone(),
			["userStatus"] = user["userStatus"].DeepClone(),
		};
	}

	// A card that is not the player's own hero: its weapon type's model, with the cost and tribes the
	// lists show and values that grow with its rarity; one of the card trade's rarity may pay for a trade.
	static JsonObject RarityCard(string ucId, (int cardId, string name, int rarity) kind)
	{
		JsonObject card = Card(ucId, kind.cardId);
		card["modelId"] = kind.cardId / 100000 * 100000;
		card["name"] = kind.name;
		card["rar"] = kind.rarity;
		card["heroFlag"] = 0;
		card["cost"] = 5 + kind.rarity;
		card["tribeName1"] = string.Empty;
		card["tribeName2"] = string.Empty;
		card["tradeType"] = kind.rarity >= TradeMaterialRarity ? TradeTypeAllow : 0;
		foreach (string value in new[] { "hp", "sp", "atk", "def", "hit", "agi" })
		{
			card[value] = (int)card[value] * (kind.rarity + 1) / 2;
		}
		return card;
	}

	// A new card joins the stock and every deck, out of the hand, carrying its type's default weapon;
	// its unit's ueId is its ucId.
	static JsonObject JoinCard(JsonObject user, JsonObject card)
	{
		user["cards"].AsArray().Add(card);
		JsonObject unit = DeckUnit((string)card["ucId"], (string)card["ucId"], "0", -1);
		foreach (JsonNode deck in user["decks"].AsArray())
		{
			deck["units"].AsArray().Add(unit.DeepClone());
		}
		return unit;
	}

	Reply GachaWeaponExe(JsonObject user, JsonObject send)
	{
		if (user == null)
		{
			return Fail(Errors.AuthFailed);
		}
		Reply refused = PayGacha(user, "weapon", WeaponJewelSingleId, (int?)send["gId"] ?? 0);
		if (refused != null)
		{
			return refused;
		}
		// The tutorial draw moves the step on, which the answer's status carries.
		MoveTutorial(user, TutorialStep.GachaWeapon, TutorialStep.WeaponEquip);
		// The tutorial draw gives a weapon that the deck's leader can carry.
		JsonNode leader = user["decks"][(int)user["userStatus"]["deckNo"]]["units"].AsArray().First(u => (int)u["order"] == 0);
		int leaderType = (int)user["cards"].AsArray().First(c => (string)c["ucId"] == (string)leader["ucId"])["cId"] / 100000 % 10;
		int type = (int?)send["gId"] == TutorialGachaId ? leaderType : s_GachaRandom.Next(WeaponTypeNames.Length) + 1;
		return Ok(DrawWeapon(user, type));
	}

	// The drawn weapon joins the stock and is answered with the crystals left and the status.
	static JsonObject DrawWeapon(JsonObject user, int type)
	{
		JsonObject weapon = Weapon(type, NextStockId(user, "weapons", "uwId"));
		user["weapons"].AsArray().Add(weapon);
		return new JsonObject
		{
			["crystal"] = (int)user["userStatus"]["crystal"],
			["presentNum"] = 0,
			["presentCnt"] = 0,
			["weapons"] = new JsonArray(weapon.DeepClone()),
			["userStatus"] = user["userStatus"].DeepClone(),
		};
	}

	// The map gachas that the state's top level holds for each area (mapGachas: {"<areaId>": [...]}, each in the shape of
	// the game's LocationGachaModel.Param); a fresh server has none. One at a location of its area is offered there; one
	// at another location stands on the map as a gacha not yet found.
	JsonArray MapGachas(int areaId) => m_State["mapGachas"]?[areaId.ToString()]?.DeepClone().AsArray() ?? new JsonArray();

	// A map gacha (gachaType 0 a character's, 1 a weapon's) draws once for the jewel gacha's price; its card's rarity is
	// the gacha's (rarityId 0-2: 3 to 5 stars).
	Reply MapGachaDraw(JsonObject user, int id, int gachaType)
	{
		JsonNode gacha = m_State["mapGachas"]?.AsObject().SelectMany(area => area.Value.AsArray()).FirstOrDefault(g => (int)g["id"] == id && (int)g["gachaType"] == gachaType);
		Reply refused = user == null ? Fail(Errors.AuthFailed) : gacha == null ? Fail(CrystalUsedError) : PayCrystals(user, JewelSinglePrice);
		if (refused != null)
		{
			return refused;
		}
		if (gachaType == 1)
		{
			return Ok(DrawWeapon(user, s_GachaRandom.Next(WeaponTypeNames.Length) + 1));
		}
		var kind = CharaGachaCards[s_GachaRandom.Next(CharaGachaCards.Length)];
		return Ok(DrawCards(user, new[] { (kind.cardId, kind.name, 3 + (int)gacha["rarityId"]) }));
	}

	Reply GachaMapExe(JsonObject user, JsonObject send) => MapGachaDraw(user, (int?)send["id"] ?? 0, 0);

	Reply GachaMapWeaponExe(JsonObject user, JsonObject send) => MapGachaDraw(user, (int?)send["gId"] ?? 0, 1);

	// The detail of a card, the player's or another player's (a friend's, a helper's, a post's writer's): its id,
	// description, voice and the leader and action skills it holds. The player's own cards are looked at first.
	Reply DeckUserCardDetail(JsonObject user, JsonObject send) => user == null ? Fail(Errors.AuthFailed) : Ok(new JsonObject { ["cardDetail"] = CardDetail(user, send) });

	JsonObject CardDetail(JsonObject user, JsonObject send)
	{
		JsonNode card = Users.Select(u => u.Value).Prepend(user).SelectMany(u => u["cards"].AsArray()).FirstOrDefault(c => (string)c["ucId"] == (string)send["ucId"]);
		var detail = new JsonObject { ["cId"] = (int?)card?["cId"] ?? 0, ["text"] = (string)card?["desc"] ?? string.Empty };
		foreach (var field in card?.AsObject().Where(f => f.Key == "cvName" || f.Key.StartsWith("ls") || f.Key.StartsWith("as")).ToList() ?? new())
		{
			detail[field.Key] = field.Value?.DeepClone();
		}
		return detail;
	}

	// With weapon skills open, the detail also gives the skills' details (their ids, SP, ranges and descriptions) that
	// the state file holds on the player's weapon of that wId, under "weaponDetail".
	Reply DeckUserCardDetailWeaponSkill(JsonObject user, JsonObject send)
	{
		if (user == null)
		{
			return Fail(Errors.AuthFailed);
		}
		JsonNode weapon = user["weapons"].AsArray().FirstOrDefault(w => (int)w["wId"] == ((int?)send["wId"] ?? 0));
		return Ok(new JsonObject { ["cardDetail"] = CardDetail(user, send), ["weaponDetail"] = weapon?["weaponDetail"]?.DeepClone() ?? new JsonObject() });
	}
}
