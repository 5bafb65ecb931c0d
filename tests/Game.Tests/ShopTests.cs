using UnityEngine;
using UnityEngine.Host;
using Xunit;

// The shop screens the menu opens over the area screen: the crystal shop, the item shop of the items' consumption tab
// and the rest-bonus refills.
public class ShopTests : ScreenTest
{
	// Starts as a new player on a server whose day's bonus puts presents in the box: the bonus shows on entering the
	// area and a tap closes it, then the first question and the name; the presents are all received from the box.
	internal static UI_Menu OpenAreaWithPresentsReceived(int presents)
	{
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
		Assert.True(OutGameTests.RunUntil(() => present.transform.Find("Panel Present List").childCount == presents));
		Assert.True(UICamera.Click(present.transform.Find("Button Receive All").gameObject));
		Assert.True(OutGameTests.RunUntil(() => common.IsOpenDialog()));
		Assert.True(UICamera.Click(common.CurrentDialog.transform.Find("Anchor/Button Yes").gameObject));
		Assert.True(OutGameTests.RunUntil(() => common.IsOpenDialog() && common.CurrentDialog.transform.Find("Anchor/Button OK").gameObject.activeInHierarchy));
		Assert.True(UICamera.Click(common.CurrentDialog.transform.Find("Anchor/Button OK").gameObject));
		Assert.True(OutGameTests.RunUntil(() => !common.IsOpenDialog()));
		Assert.True(UICamera.Click(present.transform.Find("Button Close").gameObject));
		return menu;
	}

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
		Assert.True(OutGameTests.RunUntil(() => shop.GetComponentInChildren<UIGrid>().transform.childCount == 3));
		return shop;
	}

	[Fact]
	public void TheItemShopListsTheServersItemsAndRefusesAPlayerWithoutCrystals()
	{
		OutGameTests.OpenArea();
		UI_ItemShop shop = OpenItemShop(Singleton<OutGameManager>.I.Menu);
		Transform grid = shop.GetComponentInChildren<UIGrid>().transform;

		// The server's first item: a gold coin for 3 crystals.
		Assert.Equal("Gold Coin", grid.GetChild(0).Find("Label Name").GetComponent<UILabel>().text);
		Assert.Equal("3", grid.GetChild(0).Find("Label Price").GetComponent<UILabel>().text);

		// A new player has no crystals: the shortage is shown with the crystal shop offered, declined, and nothing
		// is bought.
		Assert.True(UICamera.Click(grid.GetChild(0).Find("Button Buy").gameObject));
		UI_Common common = Singleton<UIManager>.I.CommonUI;
		Assert.True(OutGameTests.RunUntil(() => common.IsOpenDialog()));
		Assert.True(UICamera.Click(common.CurrentDialog.transform.Find("Anchor/Button No").gameObject));
		Assert.DoesNotContain(server.Requests, line => line.StartsWith("ajax/item/buyitembycrystal"));

		Assert.True(UICamera.Click(shop.transform.Find("Button Back").gameObject));
		EngineLoop.Run(2);
		Assert.True(shop == null);
		Assert.Equal("", errors.ToString());
	}

	// The item shop's rows run downwards: a row dragged down moves the list down, and the list, pulled past its top,
	// comes back on release. Back stays where the consumption tab put the shop, through the list's reset and the drag.
	[Fact]
	public void TheItemShopsListMovesDownUnderADragAndPullsBackToItsTop()
	{
		OutGameTests.OpenArea();
		UI_ItemShop shop = OpenItemShop(Singleton<OutGameManager>.I.Menu);
		EngineLoop.Run(2);
		Transform back = shop.transform.Find("Button Back");
		Vector3 placed = shop.transform.parent.TransformPoint(back.localPosition);
		Assert.Equal(placed, back.position);
		Transform list = shop.GetComponentInChildren<UIScrollView>().transform;
		Vector3 top = list.localPosition;
		GameObject row = shop.GetComponentInChildren<UIGrid>().transform.GetChild(0).gameObject;
		UICamera.Notify(row, "OnPress", true);
		UICamera.Notify(row, "OnDrag", new Vector2(0f, -100f));
		EngineLoop.RunFrame();
		Assert.Equal(top.y - 100f, list.localPosition.y);
		Assert.Equal(placed, back.position);
		UICamera.Notify(row, "OnPress", false);
		EngineLoop.RunFrame();
		Assert.Equal(top, list.localPosition);
		Assert.Equal(placed, back.position);
		Assert.Equal("", errors.ToString());
	}

	// On a server whose day's bonus is 20 crystals: received from the present box, they buy runes, counted by taps.
	public class WithCrystals : ScreenTest
	{
		public WithCrystals() : base("{\"nextUserId\": 1, \"users\": {}, \"dailyBonus\": [{\"type\": 5, \"val\": \"20\", \"name\": \"20 Crystals\"}]}")
		{
		}

		[Fact]
		public void RunesBoughtWithCrystalsListInTheRuneTab()
		{
			UI_Menu menu = OpenAreaWithPresentsReceived(1);

			// Eleven fire runes at 2 crystals each are more than 20 crystals: refused; nine are bought.
			UI_ItemShop shop = OpenItemShop(menu);
			Transform row = shop.GetComponentInChildren<UIGrid>().transform.GetChild(2);
			Assert.True(UICamera.Click(row.Find("Num Selector/Plus 10").gameObject));
			Assert.True(UICamera.Click(row.Find("Button Buy").gameObject));
			UI_Common common = Singleton<UIManager>.I.CommonUI;
			Assert.True(OutGameTests.RunUntil(() => common.IsOpenDialog()));
			Assert.True(UICamera.Click(common.CurrentDialog.transform.Find("Anchor/Button No").gameObject));
			Assert.True(OutGameTests.RunUntil(() => !common.IsOpenDialog()));
			Assert.True(UICamera.Click(row.Find("Num Selector/Minus 1").gameObject));
			Assert.True(UICamera.Click(row.Find("Num Selector/Minus 1").gameObject));
			Assert.Equal("9", row.Find("Num Selector/Label Num").GetComponent<UILabel>().text);
			Assert.True(UICamera.Click(row.Find("Button Buy").gameObject));
			Assert.True(OutGameTests.RunUntil(() => Singleton<GlobalDataManager>.I.m_Player.status.crystal == 2));
			Assert.True(UICamera.Click(shop.transform.Find("Button Back").gameObject));

			// The item list opened again from the top menu holds them in the rune tab.
			Assert.True(UICamera.Click(UnityEngine.Object.FindObjectOfType<UI_ItemList>().transform.Find("Button Back").gameObject));
			Assert.True(UICamera.Click(menu.transform.Find("Button Item").gameObject));
			UI_RuneTab runes = null;
			Assert.True(OutGameTests.RunUntil(() => (runes = UnityEngine.Object.FindObjectOfType<UI_RuneTab>()) != null && runes.GetComponentInChildren<UI_ItemListItemButton>() != null));
			Assert.Equal("Fire Runes", runes.GetComponentInChildren<UI_RuneListRow>().transform.Find("m_LabelRuneType").GetComponent<UILabel>().text);
			Assert.EndsWith("9", runes.GetComponentInChildren<UI_ItemListItemButton>().transform.Find("m_LabelNum").GetComponent<UILabel>().text);
			Assert.Equal("", errors.ToString());
		}

		// The five-item refill fills the rest bonus; the next clear uses an item for half again the quest's 15
		// experience and its result shows the rest bonus's logo; the top menu then shows four of five items and the
		// ten minutes until the next.
		[Fact]
		public void AClearUsesAnItemOfTheRestBonusRefilled()
		{
			UI_Menu menu = OpenAreaWithPresentsReceived(1);
			Assert.True(UICamera.Click(menu.transform.Find("Button Rest Refill").gameObject));
			Transform items = UnityEngine.Object.FindObjectOfType<UI_RestBonusRefill>().transform.Find("Panel Item List");
			Assert.True(OutGameTests.RunUntil(() => items.childCount == 2));
			BuyRefill(items.GetChild(1));
			QuestTests.StartQuest(UnityEngine.Object.FindObjectOfType<UI_Area>());
			UI_Result result = QuestTests.KillTheMonsterToTheResult();
			Assert.Equal("22", result.transform.Find("Label Exp").GetComponent<UILabel>().text);
			Assert.Equal("logo_restbonus_050(Clone)", result.transform.Find("Place Logo Boost 1").GetChild(0).name);
			QuestTests.LeaveTheResult(result);
			Transform top = Singleton<OutGameManager>.I.Menu.transform.Find("m_TopMenu");
			Assert.True(OutGameTests.RunUntil(() => top.Find("m_LabelRestItems").GetComponent<UILabel>().text == "4"));
			Assert.Equal("5", top.Find("m_LabelMaxRest").GetComponent<UILabel>().text);
			Assert.Equal("10:00", top.Find("m_LabelRestTimer").GetComponent<UILabel>().text);
			Assert.Equal("", errors.ToString());
		}
	}

	// A refill of the list bought: its confirmation and the success answered.
	static void BuyRefill(Transform item)
	{
		UI_Common common = Singleton<UIManager>.I.CommonUI;
		Assert.True(UICamera.Click(item.gameObject));
		Assert.True(OutGameTests.RunUntil(() => common.IsOpenDialog()));
		Assert.True(UICamera.Click(common.CurrentDialog.transform.Find("Anchor/Button Yes").gameObject));
		Assert.True(OutGameTests.RunUntil(() => common.IsOpenDialog() && common.CurrentDialog.transform.Find("Anchor/Button OK").gameObject.activeInHierarchy));
		Assert.True(UICamera.Click(common.CurrentDialog.transform.Find("Anchor/Button OK").gameObject));
		Assert.True(OutGameTests.RunUntil(() => UnityEngine.Object.FindObjectOfType<UI_RestBonusRefill>() == null));
	}

	// On a server whose day's bonus is 3 crystals: the 5-crystal refill is refused, the 1-crystal one is bought
	// and fills one item's time of the rest bonus.
	public class RestBonusRefill : ScreenTest
	{
		public RestBonusRefill() : base("{\"nextUserId\": 1, \"users\": {}, \"dailyBonus\": [{\"type\": 5, \"val\": \"3\", \"name\": \"3 Crystals\"}]}")
		{
		}

		[Fact]
		public void TheRestBonusIsRefilledForCrystalsAndRefusedWhenShort()
		{
			UI_Menu menu = OpenAreaWithPresentsReceived(1);
			Assert.True(UICamera.Click(menu.transform.Find("Button Rest Refill").gameObject));
			UI_RestBonusRefill refill = UnityEngine.Object.FindObjectOfType<UI_RestBonusRefill>();
			Transform items = refill.transform.Find("Panel Item List");
			Assert.True(OutGameTests.RunUntil(() => items.childCount == 2));
			UI_Common common = Singleton<UIManager>.I.CommonUI;

			Assert.True(UICamera.Click(items.GetChild(1).gameObject));
			Assert.True(OutGameTests.RunUntil(() => common.IsOpenDialog()));
			Assert.True(UICamera.Click(common.CurrentDialog.transform.Find("Anchor/Button No").gameObject));
			Assert.True(OutGameTests.RunUntil(() => !common.IsOpenDialog()));
			Assert.DoesNotContain(server.Requests, line => line.StartsWith("ajax/restbonusrefill/purchaserefill"));

			BuyRefill(items.GetChild(0));
			Assert.Equal(2, Singleton<GlobalDataManager>.I.m_Player.status.crystal);
			// One item's time, with the seconds that the rest bonus grew since the player came.
			Assert.InRange(Singleton<GlobalDataManager>.I.m_Player.status.restBonusPoints, 600, 1199);
			Assert.Equal(5, Singleton<GlobalDataManager>.I.m_Player.status.restBonusMaxItem);
			Assert.Equal("", errors.ToString());
		}
	}
}
