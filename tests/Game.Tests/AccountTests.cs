using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

// The menu's screens that open once the player has a name: the user status, the present box, the serial codes,
// the login stamp, the item sale and the options' parental lock.
public class AccountTests : ScreenTest
{
	// The area screen with the name prompt answered "Hero": the menu stands over it. edit, if given, sets the player up.
	internal static UI_Menu OpenNamedArea(System.Action<JsonNode> edit = null)
	{
		OutGameTests.OpenArea(edit);
		UI_InputUserName input = Object.FindObjectOfType<UI_InputUserName>();
		input.transform.Find("Input Name").GetComponent<UIInput>().value = "Hero";
		Assert.True(UICamera.Click(input.transform.Find("Button OK").gameObject));
		Assert.True(OutGameTests.RunUntil(() => Singleton<GlobalDataManager>.I.m_Player.info.IsModiedName));
		return Singleton<OutGameManager>.I.Menu;
	}

	static string Text(Component root, string path) => root.transform.Find(path).GetComponent<UILabel>().text;

	static void Click(Component root, string path)
	{
		Assert.True(UICamera.Click(root.transform.Find(path).gameObject));
		Assert.True(OutGameTests.RunUntil(() => !Singleton<UIManager>.I.CommonUI.FrontalCollider));
	}

	// Taps the OK of the dialog once it can be tapped (a dialog opened over another waits for that one's close);
	// answers the dialog's text.
	static string ClickDialogOK()
	{
		UI_Common common = Singleton<UIManager>.I.CommonUI;
		GameObject ok = common.CurrentDialog.transform.Find("Anchor/Button OK").gameObject;
		Assert.True(OutGameTests.RunUntil(() => common.IsOpenDialog() && ok.activeInHierarchy && ok.GetComponent<Collider>().enabled));
		string body = common.CurrentDialog.transform.Find("Anchor/Label Body").GetComponent<UILabel>().text;
		Assert.True(UICamera.Click(ok));
		EngineLoop.Run(2);
		return body;
	}

	[Fact]
	public void TheStatusButtonShowsThePlayersNameAndIdAndCloses()
	{
		UI_Menu menu = OpenNamedArea();
		Click(menu, "Button Status");
		UI_UserStatus status = Object.FindObjectOfType<UI_UserStatus>();
		UserInfoModel.Param info = Singleton<GlobalDataManager>.I.m_Player.info;
		Assert.Equal("Hero", Text(status, "Label Name"));
		Assert.Equal(info.id.ToString(), Text(status, "Label User Id"));
		Assert.Equal("1", Text(status, "Label Level"));

		Click(status, "Button Close");
		EngineLoop.Run(2);
		Assert.True(status == null);
		Assert.Equal("", errors.ToString());
	}

	// A new player's box is empty: the not-found label shows and receiving all is off.
	[Fact]
	public void ThePresentButtonShowsTheServersEmptyBoxAndCloses()
	{
		UI_Menu menu = OpenNamedArea();
		Click(menu, "Button Present");
		UI_Present present = Object.FindObjectOfType<UI_Present>();
		Assert.True(OutGameTests.RunUntil(() => present.transform.Find("Label Not Found").gameObject.activeSelf));
		Assert.Contains(server.Requests, line => line.StartsWith("ajax/present/list"));
		Assert.Equal("0", Text(present, "Label Count"));
		Assert.Equal("1", Text(present, "Label Page Total"));
		Assert.False(present.transform.Find("Button Receive All").GetComponent<UIButton>().isEnabled);

		Click(present, "Button Close");
		EngineLoop.Run(2);
		Assert.True(present == null);
		Assert.Equal("", errors.ToString());
	}

	// Eleven presents of gold: the first page's ten rows stand in a list whose clipped region shows four. A row dragged
	// down pulls back to the first row; dragged up, the list stops at its last row, whose Get receives its present.
	[Fact]
	public void ThePresentListIsDraggedToItsLastRowWhoseGetReceivesItsPresent()
	{
		UI_Menu menu = OpenNamedArea(user => user["presents"] = new JsonArray(Enumerable.Range(1, 11)
			.Select(i => (JsonNode)new JsonObject { ["id"] = i.ToString(), ["type"] = 2, ["val"] = (100 * i).ToString(), ["name"] = "Gold " + i }).ToArray()));
		Click(menu, "Button Present");
		Transform list = Object.FindObjectOfType<UI_Present>().transform.Find("Panel Present List");
		Assert.True(OutGameTests.RunUntil(() => list.childCount == 10));
		QuestTests.DragAcross(list.GetChild(0).gameObject, new Vector2(0f, -300f));
		Assert.Equal(0f, list.localPosition.y);
		QuestTests.DragAcross(list.GetChild(0).gameObject, new Vector2(0f, 2000f));
		Assert.Equal(6 * 160f, list.localPosition.y);

		int gold = Singleton<GlobalDataManager>.I.m_Player.status.gold;
		Assert.True(UICamera.Click(list.GetChild(9).Find("Button Get").gameObject));
		ClickDialogOK();
		Assert.True(OutGameTests.RunUntil(() => Singleton<GlobalDataManager>.I.m_Player.status.gold == gold + 1000));
		Assert.Contains(server.Requests, line => line.StartsWith("ajax/present/receive user=1 {\"ids\":[\"10\"]}"));
		Assert.Equal("", errors.ToString());
	}

	// The menu's serial button, shown to a player whose codes are on: the serial list stands.
	static UI_InputSerial OpenSerials()
	{
		UI_Menu menu = OpenNamedArea();
		Singleton<GlobalDataManager>.I.m_Player.info.codeDispFlag = true;
		Click(menu, "Button Menu");
		Click(menu, "Common Menu/Button (Serial) CommonMenu");
		UI_InputSerial serial = menu.transform.Find("Serial Input").GetComponent<UI_InputSerial>();
		Assert.True(OutGameTests.RunUntil(() => serial.gameObject.activeSelf));
		return serial;
	}

	// The serial button lists the serials the server holds (none on a fresh server) and closes.
	[Fact]
	public void TheSerialButtonListsTheServersSerialsAndCloses()
	{
		UI_InputSerial serial = OpenSerials();
		Assert.Equal(0, serial.transform.Find("List/Grid").childCount);
		Click(serial, "Button Close");
		Assert.False(serial.gameObject.activeSelf);
		Assert.Equal("", errors.ToString());
	}

	// On a server holding an expired serial and an open one, the expired one's code is refused and the open one's
	// code is taken with the serial's message.
	public class Serials : ScreenTest
	{
		public Serials() : base("{\"nextUserId\": 1, \"users\": {}, \"serials\": [{\"id\": 1, \"name\": \"Old\", \"code\": \"OLD1\", \"endDate\": {\"date\": \"2000-01-01 00:00:00\"}},"
			+ " {\"id\": 2, \"name\": \"New\", \"code\": \"NEW2\", \"message\": \"Thanks\", \"endDate\": {\"date\": \"2099-01-01 00:00:00\"}}]}")
		{
		}

		static string Send(UI_InputSerial serial, int index, string code)
		{
			Transform item = serial.transform.Find("List/Grid").GetChild(index);
			item.Find("Input Serial").GetComponent<UIInput>().value = code;
			Click(item.GetComponent<UI_SerialCodeListItem>(), "Button (Send) Serial");
			Assert.True(Singleton<UIManager>.I.CommonUI.IsOpenDialog());
			return ClickDialogOK();
		}

		[Fact]
		public void AnExpiredSerialIsRefusedAndAnOpenOneTaken()
		{
			UI_InputSerial serial = OpenSerials();
			Assert.True(OutGameTests.RunUntil(() => serial.transform.Find("List/Grid").childCount == 2));
			Assert.StartsWith(UI_Common.GetNetworkErrorMessage(App.Network.Error.ERR_ITEM_NOT_USE), Send(serial, 0, "OLD1"));
			Assert.Equal("Thanks", Send(serial, 1, "NEW2"));
		}
	}

	// A player whose card holds no stamp gets the no-data message.
	[Fact]
	public void TheLoginStampButtonShowsTheNoDataMessageForAnEmptyCard()
	{
		UI_Menu menu = OpenNamedArea();
		Click(menu, "Button Login Stamp");
		Assert.True(OutGameTests.RunUntil(() => Singleton<UIManager>.I.CommonUI.IsOpenDialog()));
		Assert.Contains(server.Requests, line => line.StartsWith("ajax/user/loginstampget"));
		Assert.True(Object.FindObjectOfType<UI_LoginStamp>() == null);
		ClickDialogOK();
		Assert.Equal("", errors.ToString());
	}

	// A rune tapped in the item list opens the sale window with its name; selling one the server does not hold
	// is refused and the stock stays as it was.
	[Fact]
	public void AnItemTappedInTheListOpensTheSaleAndASaleTheServerCannotMakeIsRefused()
	{
		UI_Menu menu = OpenNamedArea();
		Singleton<GlobalDataManager>.I.m_Player.stockItems.Add(new ItemModel.Param { iId = 101, cId = 1, name = "Fire Crystal", cName = "Fire Crystal", cGroup = (int)ItemModel.Param.CategoryGroup.Rune, num = 3, price = 10 });
		Click(menu, "Button Menu");
		Click(menu, "Common Menu/Button (Item) CommonMenu");
		UI_ItemList list = Object.FindObjectOfType<UI_ItemList>();
		Assert.True(OutGameTests.RunUntil(() => list.GetComponentInChildren<UI_ItemListItemButton>() != null));
		Click(list.GetComponentInChildren<UI_ItemListItemButton>(), "Button Item");
		UI_ItemSale sale = list.transform.Find("Item Sale").GetComponent<UI_ItemSale>();
		Assert.True(sale.gameObject.activeSelf);
		Assert.Equal("Fire Crystal", Text(sale, "Label Title"));
		EngineLoop.Run(1);
		Assert.Equal("10", Text(sale, "Label Price"));

		Click(sale, "Button Sell");
		Assert.True(OutGameTests.RunUntil(() => Singleton<UIManager>.I.CommonUI.IsOpenDialog()));
		Assert.Contains(server.Requests, line => line.StartsWith("ajax/item/sellitemcheckaddition"));
		Assert.Equal(3, Singleton<GlobalDataManager>.I.m_Player.stockItems[0].num);
	}

	// The options' parent switch opens the lock's register page; a password typed twice sets the lock on the
	// server and turns the switch on.
	[Fact]
	public void TheParentSwitchRegistersAPasswordThroughTheServer()
	{
		UI_Menu menu = OpenNamedArea();
		Click(menu, "Button Menu");
		Click(menu, "Common Menu/Button (Option) CommonMenu");
		UI_Option option = Object.FindObjectOfType<UI_Option>();
		Click(option, "Button Parent ON");
		UI_ParentalLock parentalLock = Object.FindObjectOfType<UI_ParentalLock>();
		Assert.True(parentalLock.transform.Find("Page Register").gameObject.activeSelf);
		Assert.False(parentalLock.transform.Find("Page Auth").gameObject.activeSelf);
		parentalLock.transform.Find("Page Register/Input Password").GetComponent<UIInput>().value = "1234";
		parentalLock.transform.Find("Page Register/Input Password Confirm").GetComponent<UIInput>().value = "1234";
		Click(parentalLock, "Page Register/Button OK Register");
		ClickDialogOK();
		Assert.True(OutGameTests.RunUntil(() => parentalLock == null));
		Assert.True(Singleton<GlobalDataManager>.I.m_Player.info.IsParentPassSet);
		Assert.Contains(server.Requests, line => line.StartsWith("ajax/user/setpassword"));
		Assert.False(option.transform.Find("Button Parent ON").GetComponent<Collider>().enabled);
		Assert.Equal("", errors.ToString());
	}
}
