using UnityEngine;
using UnityEngine.Host;
using Xunit;

// The shop screens the menu opens over the area screen: the crystal shop, and the item shop of the items' consumption tab.
public class ShopTests : ScreenTest
{
	[Fact]
	public void TheCrystalShopListsTheServersPacksAndAPurchaseIsRefused()
	{
		OutGameTests.OpenArea();
		Assert.True(UICamera.Click(Singleton<OutGameManager>.I.Menu.transform.Find("Button Buy Crystal").gameObject));
		UI_Purchase purchase = UnityEngine.Object.FindObjectOfType<UI_Purchase>();
		Transform items = purchase.transform.Find("Panel Item List");
		Assert.True(OutGameTests.RunUntil(() => items.childCount == 2));

		// The server's packs: 1 crystal for 120 yen, 5 for 600.
		Assert.Equal("¥120", items.GetChild(0).Find("Label Price").GetComponent<UILabel>().text);
		Assert.Equal("5 crystals", items.GetChild(1).Find("Label Name").GetComponent<UILabel>().text);
		Assert.False(purchase.transform.Find("Label Not Found").gameObject.activeSelf);

		// Buying is refused: the refusal is shown, its OK closes the shop and no crystal comes.
		Assert.True(UICamera.Click(items.GetChild(0).gameObject));
		UI_Common common = Singleton<UIManager>.I.CommonUI;
		Assert.True(OutGameTests.RunUntil(() => common.IsOpenDialog()));
		Assert.True(UICamera.Click(common.CurrentDialog.transform.Find("Anchor/Button OK").gameObject));
		Assert.True(OutGameTests.RunUntil(() => purchase == null));
		Assert.Equal(0, Singleton<GlobalDataManager>.I.m_Player.status.crystal);
		Assert.Contains(server.Requests, line => line.StartsWith("ajax/gold/canpurchase"));
		Assert.Equal("", errors.ToString());
	}

	// The common menu's items, their consumption tab, and its item shop button: the item shop with the server's
	// items listed in its grid.
	static UI_ItemShop OpenItemShop(UI_Menu menu)
	{
		Assert.True(UICamera.Click(menu.transform.Find("Button Menu").gameObject));
		Assert.True(UICamera.Click(menu.transform.Find("Common Menu/Button (Item) CommonMenu").gameObject));
		UI_ItemList list = UnityEngine.Object.FindObjectOfType<UI_ItemList>();
		Assert.True(OutGameTests.RunUntil(() => UnityEngine.Object.FindObjectOfType<UI_RuneTab>() != null));
		Assert.True(UICamera.Click(list.transform.Find("Button Consumption").gameObject));
		Assert.True(UICamera.Click(UnityEngine.Object.FindObjectOfType<UI_ConsumptionItemTab>().transform.Find("Button Items").gameObject));
		UI_ItemShop shop = UnityEngine.Object.FindObjectOfType<UI_ItemShop>();
		Assert.True(OutGameTests.RunUntil(() => shop.transform.Find("Grid").childCount == 1));
		return shop;
	}

	[Fact]
	public void TheItemShopListsTheServersItemsAndRefusesAPlayerWithoutCrystals()
	{
		OutGameTests.OpenArea();
		UI_ItemShop shop = OpenItemShop(Singleton<OutGameManager>.I.Menu);
		Transform grid = shop.transform.Find("Grid");

		// The server's one item: a gold coin for 3 crystals.
		Assert.Equal("Gold Coin", grid.GetChild(0).Find("Label Name").GetComponent<UILabel>().text);
		Assert.Equal("3", grid.GetChild(0).Find("Label Price").GetComponent<UILabel>().text);

		// A new player has no crystals: the shortage is shown and nothing is bought.
		Assert.True(UICamera.Click(grid.GetChild(0).Find("Button Buy").gameObject));
		UI_Common common = Singleton<UIManager>.I.CommonUI;
		Assert.True(OutGameTests.RunUntil(() => common.IsOpenDialog()));
		Assert.True(UICamera.Click(common.CurrentDialog.transform.Find("Anchor/Button OK").gameObject));
		Assert.DoesNotContain(server.Requests, line => line.StartsWith("ajax/item/buyitembycrystal"));

		Assert.True(UICamera.Click(shop.transform.Find("Button Back").gameObject));
		EngineLoop.Run(2);
		Assert.True(shop == null);
		Assert.Equal("", errors.ToString());
	}

	// On a server whose day's bonus is 10 crystals: received from the present box, they buy an item.
	public class WithCrystals : ScreenTest
	{
		public WithCrystals() : base("{\"nextUserId\": 1, \"users\": {}, \"dailyBonus\": [{\"type\": 5, \"val\": \"10\", \"name\": \"10 Crystals\"}]}")
		{
		}

		[Fact]
		public void AnItemBoughtWithCrystalsLandsInTheStock()
		{
			// The day's bonus shows on entering the area; a tap closes it, then the first question and the name.
			UI_Title title = OutGameTests.OpenTitleAfterTutorial();
			Assert.True(UICamera.Click(title.transform.Find("Button (btn_start)").gameObject));
			Assert.True(OutGameTests.RunUntil(() => UnityEngine.Object.FindObjectOfType<UI_DailyBonus>() != null));
			InputFeed.PressMouse(Vector3.zero);
			Assert.True(OutGameTests.RunUntil(() => UnityEngine.Object.FindObjectOfType<UI_DailyBonus>() == null));
			InputFeed.ReleaseMouse(Vector3.zero);
			UI_Common common = Singleton<UIManager>.I.CommonUI;
			Assert.True(OutGameTests.RunUntil(() => UnityEngine.Object.FindObjectOfType<UI_Area>() != null && common.IsOpenDialog()));
			Assert.True(UICamera.Click(common.CurrentDialog.transform.Find("Anchor/Button No").gameObject));
			Assert.True(OutGameTests.RunUntil(() => !UnityEngine.Object.FindObjectOfType<UI_Area>().transform.Find("m_OverAll").gameObject.activeSelf && !Singleton<OutGameManager>.I.IsChangingScene()));
			UI_InputUserName input = UnityEngine.Object.FindObjectOfType<UI_InputUserName>();
			input.transform.Find("Input Name").GetComponent<UIInput>().value = "Hero";
			Assert.True(UICamera.Click(input.transform.Find("Button OK").gameObject));
			Assert.True(OutGameTests.RunUntil(() => Singleton<GlobalDataManager>.I.m_Player.info.IsModiedName));
			UI_Menu menu = Singleton<OutGameManager>.I.Menu;
			Assert.True(UICamera.Click(menu.transform.Find("Button Present").gameObject));
			UI_Present present = UnityEngine.Object.FindObjectOfType<UI_Present>();
			Assert.True(OutGameTests.RunUntil(() => present.transform.Find("Panel Present List").childCount == 1));
			Assert.True(UICamera.Click(present.transform.Find("Button Receive All").gameObject));
			Assert.True(OutGameTests.RunUntil(() => common.IsOpenDialog()));
			Assert.True(UICamera.Click(common.CurrentDialog.transform.Find("Anchor/Button Yes").gameObject));
			Assert.True(OutGameTests.RunUntil(() => Singleton<GlobalDataManager>.I.m_Player.status.crystal == 10));
			Assert.True(UICamera.Click(present.transform.Find("Button Close").gameObject));

			// Two gold coins at 3 crystals each leave 4 crystals and two coins in the stock.
			UI_ItemShop shop = OpenItemShop(menu);
			Transform row = shop.transform.Find("Grid").GetChild(0);
			row.GetComponentInChildren<UI_NumSelector>().Value = 2;
			Assert.True(UICamera.Click(row.Find("Button Buy").gameObject));
			Assert.True(OutGameTests.RunUntil(() => Singleton<GlobalDataManager>.I.m_Player.status.crystal == 4));
			Assert.Equal(2, Singleton<GlobalDataManager>.I.m_Player.stockItems.Find(item => item.name == "Gold Coin").num);
			Assert.Equal("", errors.ToString());
		}
	}
}
