// The API server stand-in's shop: the crystal packs on sale and the item shop. The packs are listed,
// but billing answers unpaid, so none is ever bought (ajax/gold/canpurchase refuses). The item shop's
// items are paid from the player's crystals and go into the stock; a boost item of the stock is used up
// into the player's experience boost, which raises the experience of a clear and a sweep while it lasts.
using System.Text.Json.Nodes;

partial class GameServer
{
	// product id, crystals a pack gives, price in yen.
	static readonly (string productId, int crystalNum, int price)[] CrystalPacks = { ("crystal_1", 1, 120), ("crystal_5", 5, 600) };

	static Reply PurchaseItemList(JsonObject user, JsonObject send)
	{
		if (user == null)
		{
			return Fail(Errors.AuthFailed);
		}
		var list = new JsonArray();
		foreach (var pack in CrystalPacks)
		{
			list.Add(new JsonObject
			{
				["productId"] = pack.productId, ["name"] = pack.crystalNum + " crystals", ["priceText"] = "¥" + pack.price, ["subText"] = "",
				["iconImg"] = "", ["price"] = pack.price, ["currencyCode"] = "JPY", ["crystalNum"] = pack.crystalNum, ["isPurchase"] = 1,
			});
		}
		return Ok(new JsonObject { ["shopList"] = list });
	}

	// The game's ItemModel.Param category groups and item types that the stand-in's items take.
	const int CategoryGroupRune = 1;
	const int CategoryGroupConsumption = 2;
	const int ItemTypeRune = 1;
	const int ItemTypeBoost1 = 3;

	// shop id, item id, crystals asked, name, text, category group, category id and name, item type, gold it sells for.
	static readonly (int sId, int iId, int crystal, string name, string text, int cGroup, int cId, string cName, int itemType, int price)[] ShopItems =
	{
		(1, 201, 3, "Gold Coin", "A coin.", CategoryGroupConsumption, 20, "Coins", 0, 100),
		(2, 301, 5, "EXP Boost", "Doubles the experience for an hour.", CategoryGroupConsumption, 30, "Boosts", ItemTypeBoost1, 50),
		(3, 101, 2, "Fire Rune", "A rune of fire.", CategoryGroupRune, 10, "Fire Runes", ItemTypeRune, 200),
	};

	// The stock entry of the shop's item sId.
	static JsonObject ShopItem(int sId)
	{
		var item = ShopItems.First(i => i.sId == sId);
		return new JsonObject
		{
			["iId"] = item.iId, ["name"] = item.name, ["text"] = item.text, ["price"] = item.price,
			["cGroup"] = item.cGroup, ["cId"] = item.cId, ["cName"] = item.cName, ["itemType"] = item.itemType,
		};
	}

	static Reply ItemShopList(JsonObject user, JsonObject send)
	{
		if (user == null)
		{
			return Fail(Errors.AuthFailed);
		}
		return Ok(new JsonArray(ShopItems.Select(item => (JsonNode)new JsonObject { ["sId"] = item.sId, ["iId"] = item.iId, ["crystal"] = item.crystal, ["iName"] = item.name, ["itext"] = item.text }).ToArray()));
	}

	// num of the shop item sId, paid from the player's crystals.
	static Reply BuyItemByCrystal(JsonObject user, JsonObject send)
	{
		if (user == null)
		{
			return Fail(Errors.AuthFailed);
		}
		var item = ShopItems.FirstOrDefault(i => i.sId == ((int?)send["sId"] ?? 0));
		int num = (int?)send["num"] ?? 0;
		JsonObject status = user["userStatus"].AsObject();
		if (item.sId == 0 || num <= 0)
		{
			return Fail(Errors.ItemNotUse);
		}
		if ((int)status["crystal"] < item.crystal * num)
		{
			return Fail(CrystalNotEnough);
		}
		status["crystal"] = (int)status["crystal"] - item.crystal * num;
		AddItem(user, ShopItem(item.sId), num);
		return Ok(new JsonObject { ["crystal"] = (int)status["crystal"], ["items"] = user["items"].DeepClone() });
	}

	// One boost item iId of the stock starts the experience boost (twice the experience for an hour); any other item is refused.
	static Reply UseBoost(JsonObject user, JsonObject send)
	{
		if (user == null)
		{
			return Fail(Errors.AuthFailed);
		}
		JsonObject item = user["items"].AsArray().Select(i => i.AsObject()).FirstOrDefault(i => (int)i["iId"] == ((int?)send["iId"] ?? 0));
		if (item == null || (int?)item["itemType"] != ItemTypeBoost1)
		{
			return Fail(Errors.ItemNotUse);
		}
		item["num"] = (int)item["num"] - 1;
		if ((int)item["num"] == 0)
		{
			user["items"].AsArray().Remove(item);
		}
		JsonObject status = user["userStatus"].AsObject();
		status["boostInfo"] = new JsonObject { ["exp"] = new JsonObject { ["itemId"] = item["iId"].DeepClone(), ["boostRatio"] = 2, ["endDate"] = DateTime.UtcNow.AddHours(1).ToString("yyyy-MM-dd HH:mm:ss") } };
		return Ok(new JsonObject { ["userStatus"] = status.DeepClone(), ["items"] = user["items"].DeepClone() });
	}

	// While the experience boost lasts, the quest that this token plays pays its ratio of experience: the ratio, else 0.
	static int BoostQuestExp(JsonObject user, string token)
	{
		JsonNode boost = user["userStatus"]["boostInfo"]?["exp"];
		if (!(Playing(user, token) is JsonObject playing) || boost == null || DateTime.Parse((string)boost["endDate"]) <= DateTime.UtcNow)
		{
			return 0;
		}
		playing["exp"] = (int)playing["exp"] * (int)boost["boostRatio"];
		return (int)boost["boostRatio"];
	}
}
