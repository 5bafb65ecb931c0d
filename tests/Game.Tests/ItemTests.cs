/*
 * Drives the item list end to end through its UI. Each test starts a server whose daily bonus
 * holds two item stacks, receives them from the present box and opens the list with OpenItemList,
 * then sells or uses what the player holds. UseABoost serves both boost tests, and the last test
 * carries its boost on into a quest clear and a sweep. Every test ends by requiring an empty error
 * log.
 */
using UnityEngine;
using UnityEngine.Host;
using Xunit;

// The menu's item list on a server whose day's bonus is three fire runes and three EXP boosts: received from the
// present box, the runes list in the rune tab and are sold, the boosts list in the consumption tab and are used.
public class ItemTests : ScreenTest
{
	/// <summary>
	/// Each bonus entry's val pairs an item id with a count, 101 and 301 three times each, matching
	/// the iId of the item it carries; the rune's price of 200 is what the sale test multiplies.
	/// </summary>
	public ItemTests() : base("{\"nextUserId\": 1, \"users\": {}, \"dailyBonus\": ["
		+ "{\"type\": 8, \"val\": \"101,3\", \"name\": \"Fire Runes\", \"item\": {\"iId\": 101, \"name\": \"Fire Rune\", \"text\": \"A rune.\", \"price\": 200, \"cGroup\": 1, \"cId\": 10, \"cName\": \"Fire Runes\", \"itemType\": 1}},"
		+ "{\"type\": 8, \"val\": \"301,3\", \"name\": \"EXP Boosts\", \"item\": {\"iId\": 301, \"name\": \"EXP Boost\", \"text\": \"A boost.\", \"price\": 50, \"cGroup\": 2, \"cId\": 30, \"cName\": \"Boosts\", \"itemType\": 3}}]}")
	{
	}

	// The top menu's item button opens the list on its rune tab.
	static UI_ItemList OpenItemList()
	{
		UI_Menu menu = ShopTests.OpenAreaWithPresentsReceived(2);
		// Waiting for two stock entries, one per item id, makes sure both presents have reached
		// the player before the list is opened.
		Assert.True(OutGameTests.RunUntil(() => Singleton<GlobalDataManager>.I.m_Player.stockItems.Count == 2));
		Assert.True(UICamera.Click(menu.transform.Find("Button Item").gameObject));
		UI_ItemList list = Object.FindObjectOfType<UI_ItemList>();
		// The rows appear after the list opens, so the helper returns only once a first row's
		// button exists.
		Assert.True(OutGameTests.RunUntil(() => list.GetComponentInChildren<UI_ItemListItemButton>() != null));
		return list;
	}

	/// <summary>
	/// Reads the count label of a tab's first row; the tests check only its last digit, so any text
	/// before the number is left unchecked.
	/// </summary>
	static string Count(Component tab) => tab.GetComponentInChildren<UI_ItemListItemButton>().transform.Find("m_LabelNum").GetComponent<UILabel>().text;

	[Fact]
	public void TwoOfThreeRunesAreSoldForTheirGold()
	{
		UI_ItemList list = OpenItemList();
		UI_RuneTab runes = list.GetComponentInChildren<UI_RuneTab>();
		Assert.EndsWith("3", Count(runes));
		Assert.True(UICamera.Click(runes.GetComponentInChildren<UI_ItemListItemButton>().transform.Find("Button Item").gameObject));
		Transform sale = list.transform.Find("Item Sale");
		Assert.Equal("Fire Rune", sale.Find("Label Title").GetComponent<UILabel>().text);
		// One tap on Plus 1 makes the count two; after a frame the price label reads 2 × 200 =
		// 400.
		Assert.True(UICamera.Click(sale.Find("Num Selector/Plus 1").gameObject));
		EngineLoop.RunFrame();
		Assert.Equal("400", sale.Find("Label Price").GetComponent<UILabel>().text);
		Assert.True(UICamera.Click(sale.Find("Button Sell").gameObject));
		Assert.True(OutGameTests.RunUntil(() => !sale.gameObject.activeSelf));
		// The exact 400 holds only for a player who had no gold before the sale; 3 − 2 leaves the
		// 1 checked next.
		Assert.Equal(400, Singleton<GlobalDataManager>.I.m_Player.status.gold);
		Assert.EndsWith("1", Count(runes));
		Assert.Equal("", errors.ToString());
	}

	[Fact]
	public void AnExpBoostIsUsedAndStartsTheBoost()
	{
		UI_ItemList list = OpenItemList();
		UI_ConsumptionItemTab consumption = UseABoost(list);
		Assert.True(Singleton<GlobalDataManager>.I.m_Player.status.boostInfo.exp.ValidateWithDateTime());
		Assert.EndsWith("2", Count(consumption));
		Assert.Equal("", errors.ToString());
	}

	// The consumption tab's first item, the boost, used by its use button: the tab.
	static UI_ConsumptionItemTab UseABoost(UI_ItemList list)
	{
		Assert.True(UICamera.Click(list.transform.Find("Button Consumption").gameObject));
		UI_ConsumptionItemTab consumption = null;
		// The assignment inside the condition keeps the tab found on the last poll, and the wait
		// ends only once that tab's first row also exists.
		Assert.True(OutGameTests.RunUntil(() => (consumption = list.GetComponentInChildren<UI_ConsumptionItemTab>()) != null && consumption.GetComponentInChildren<UI_ItemListItemButton>() != null));
		Assert.EndsWith("3", Count(consumption));
		Assert.True(UICamera.Click(consumption.GetComponentInChildren<UI_ItemListItemButton>().transform.Find("Button Item").gameObject));
		Transform use = list.transform.Find("Item Use");
		Assert.Equal("EXP Boost", use.Find("Label Title").GetComponent<UILabel>().text);
		Assert.True(UICamera.Click(use.Find("Button Use").gameObject));
		UI_Common common = Singleton<UIManager>.I.CommonUI;
		Assert.True(OutGameTests.RunUntil(() => common.IsOpenDialog()));
		// Using the item goes through two dialogs: Yes confirms it, and the panel closes only
		// after the OK of the dialog that follows.
		Assert.True(UICamera.Click(common.CurrentDialog.transform.Find("Anchor/Button Yes").gameObject));
		Assert.True(OutGameTests.RunUntil(() => common.IsOpenDialog() && common.CurrentDialog.transform.Find("Anchor/Button OK").gameObject.activeInHierarchy));
		Assert.True(UICamera.Click(common.CurrentDialog.transform.Find("Anchor/Button OK").gameObject));
		Assert.True(OutGameTests.RunUntil(() => !use.gameObject.activeSelf));
		return consumption;
	}

	// While the boost lasts, a clear and a sweep of the first quest pay twice its 15 experience, and their results show
	// the boost's logo.
	[Fact]
	public void TheBoostDoublesTheExperienceOfAClearAndASweep()
	{
		UI_ItemList list = OpenItemList();
		UseABoost(list);
		// The boost has to be running before the quest starts; Back closes the list so the area
		// screen is there for StartQuest.
		Assert.True(UICamera.Click(list.transform.Find("Button Back").gameObject));
		QuestTests.StartQuest(Object.FindObjectOfType<UI_Area>());
		QuestDataTests.BreakTheTreasureBox(Singleton<CharacterManager>.I.myChara as Player);
		UI_Result result = QuestTests.KillTheMonsterToTheResult();
		// 30 is the clear's 15 experience doubled, and the first child of the first boost logo
		// slot must carry the item boost's logo.
		Assert.Equal("30", result.transform.Find("Label Exp").GetComponent<UILabel>().text);
		Assert.NotNull(result.transform.Find("Place Logo Boost 1").GetChild(0).GetComponent<LogoItemBoost>());
		QuestTests.LeaveTheResult(result);
		result = QuestDataTests.SweepTheFirstQuest();
		Assert.Equal("60", result.transform.Find("Label Exp").GetComponent<UILabel>().text);
		Assert.NotNull(result.transform.Find("Place Logo Boost 1").GetChild(0).GetComponent<LogoItemBoost>());
		Assert.Equal("", errors.ToString());
	}
}
