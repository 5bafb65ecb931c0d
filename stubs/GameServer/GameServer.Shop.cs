// The API server stand-in's shop: the crystal packs on sale and the item shop. The packs are listed,
// but billing answers unpaid, so none is ever bought (ajax/gold/canpurchase refuses). The item shop's
// items are paid from the player's crystals and go into the stock.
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

	// shop id, item id, crystals asked, name, text (a consumption item: category group 2).
	static readonly (int sId, int iId, int crystal, string name, string text)[] ShopItems = { (1, 201, 3, "Gold Coin", "A coin.") };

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
		AddItem(user, new JsonObject { ["iId"] = item.iId, ["name"] = item.name, ["text"] = item.text, ["cName"] = item.name, ["cGroup"] = 2 }, num);
		return Ok(new JsonObject { ["crystal"] = (int)status["crystal"], ["items"] = user["items"].DeepClone() });
	}
}
