using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

// What the gacha and the present box give joins the player's party: a drawn character is taken into the hand
// from the deck edit's unit menu; cards, weapons and accessories received from the box serve the inn's trades
// and equipment; the status screen shows the gold the player holds.
public class PartyTests : ScreenTest
{
	// The cards, weapons (two swords, one at its level cap), accessory, limit break stone, souls and gold that the day's bonus puts into a new player's box.
	public PartyTests() : base("{\"nextUserId\": 1, \"users\": {}, \"dailyBonus\": ["
		+ "{\"type\": 1, \"val\": \"10100200,4\", \"name\": \"Knight\"}, {\"type\": 1, \"val\": \"10300100,4\", \"name\": \"Archer\"},"
		+ " {\"type\": 6, \"val\": \"20004,1,4\", \"name\": \"Axe+++\"}, {\"type\": 6, \"val\": \"30004,1,4\", \"name\": \"Bow+++\"},"
		+ " {\"type\": 110, \"val\": \"1\", \"name\": \"Ring\"}, {\"type\": 2, \"val\": \"875\", \"name\": \"875 Gold\"},"
		+ " {\"type\": 8, \"val\": \"1001,1\", \"name\": \"Limit Break Stone\", \"item\": {\"iId\": 1001, \"name\": \"Limit Break Stone\"}},"
		+ " {\"type\": 6, \"val\": \"10001,10,1\", \"name\": \"Sword\"}, {\"type\": 6, \"val\": \"10001,1,1\", \"name\": \"Sword\"},"
		+ " {\"type\": 9, \"val\": \"40\", \"name\": \"40 Soul\"}]}")
	{
	}

	static T Find<T>() where T : Object => Object.FindObjectOfType<T>();

	// A first start past the tutorial (the day's bonus closed by a tap), then a start as the player the device now
	// holds, which loads the default weapons on its way to the area screen.
	static UI_Menu OpenArea()
	{
		UI_Title title = OutGameTests.OpenTitleAfterTutorial();
		Assert.True(UICamera.Click(title.transform.Find("Button (btn_start)").gameObject));
		Assert.True(OutGameTests.RunUntil(() => Find<UI_DailyBonus>() != null));
		InputFeed.PressMouse(Vector3.zero);
		Assert.True(OutGameTests.RunUntil(() => Find<UI_DailyBonus>() == null));
		InputFeed.ReleaseMouse(Vector3.zero);
		Assert.True(OutGameTests.RunUntil(() => Find<UI_Area>() != null));
		EngineLoop.Reset();
		OutGameTests.Boot();
		UI_Common common = null;
		Assert.True(OutGameTests.RunUntil(() => Find<UI_Area>() != null && (common = Singleton<UIManager>.I.CommonUI).IsOpenDialog()));
		Assert.True(UICamera.Click(common.CurrentDialog.transform.Find("Anchor/Button No").gameObject));
		Assert.True(OutGameTests.RunUntil(() => !Find<UI_Area>().transform.Find("m_OverAll").gameObject.activeSelf && !Singleton<OutGameManager>.I.IsChangingScene()));
		return Singleton<OutGameManager>.I.Menu;
	}

	// The area with a name given, then the box's presents all received.
	static UI_Menu ReceivePresents()
	{
		UI_Menu menu = OpenArea();
		UI_InputUserName input = Find<UI_InputUserName>();
		input.transform.Find("Input Name").GetComponent<UIInput>().value = "Hero";
		Assert.True(UICamera.Click(input.transform.Find("Button OK").gameObject));
		Assert.True(OutGameTests.RunUntil(() => Singleton<GlobalDataManager>.I.m_Player.info.IsModiedName));
		Assert.True(UICamera.Click(menu.transform.Find("Button Present").gameObject));
		UI_Present present = Find<UI_Present>();
		UI_Common common = Singleton<UIManager>.I.CommonUI;
		Assert.True(OutGameTests.RunUntil(() => present.transform.Find("Panel Present List").childCount == 10));
		Assert.True(UICamera.Click(present.transform.Find("Button Receive All").gameObject));
		Assert.True(OutGameTests.RunUntil(() => common.IsOpenDialog()));
		Assert.True(UICamera.Click(common.CurrentDialog.transform.Find("Anchor/Button Yes").gameObject));
		Assert.True(OutGameTests.RunUntil(() => common.IsOpenDialog() && Singleton<GlobalDataManager>.I.m_Player.status.gold == 875));
		Assert.True(UICamera.Click(common.CurrentDialog.transform.Find("Anchor/Button OK").gameObject));
		Assert.True(OutGameTests.RunUntil(() => present.transform.Find("Label Not Found").gameObject.activeSelf));
		Assert.True(UICamera.Click(present.transform.Find("Button Close").gameObject));
		return menu;
	}

	// The inn's top by the menu's deck button.
	static UI_Inn OpenInn(UI_Menu menu)
	{
		Assert.True(UICamera.Click(menu.transform.Find("Button (btn_bottom_deck)").gameObject));
		UI_Inn inn = null;
		Assert.True(OutGameTests.RunUntil(() => (inn = Singleton<OutGameManager>.I.Inn) != null && InnTests.InnState(inn) == UI_Inn.State.InnTop));
		return inn;
	}

	// The inn's weapon shop top.
	static UI_Inn OpenWeaponTop(UI_Menu menu)
	{
		UI_Inn inn = OpenInn(menu);
		Assert.True(UICamera.Click(inn.MenuInnTop.ButtonWeapon.gameObject));
		Assert.True(OutGameTests.RunUntil(() => InnTests.InnState(inn) == UI_Inn.State.WeaponTop));
		return inn;
	}

	// Taps the item of a weapon list once its picture is in.
	static void Tap(UI_WeaponEditListItem item)
	{
		Assert.True(OutGameTests.RunUntil(() => item.m_TextureImage.gameObject.activeSelf));
		Assert.True(UICamera.Click(item.transform.Find("Button").gameObject));
	}

	// The box's cards join the decks, its weapons and accessory go into the stock; the status shows the gold.
	[Fact]
	public void TheBoxGivesCardsWeaponsAndAnAccessoryAndTheStatusShowsTheGold()
	{
		UI_Menu menu = ReceivePresents();
		PlayerModel.Param player = Singleton<GlobalDataManager>.I.m_Player;
		Assert.Equal(new[] { "Hero", "Knight", "Archer" }, player.stockCards.Select(c => c.name));
		Assert.Equal(3, player.CurrentDeck.units.Count(u => u.Card != null));
		Assert.Equal(new[] { "Sword", "Axe+++", "Bow+++", "Sword", "Sword" }, player.stockWeapons.Select(w => w.name));
		Assert.Equal("Ring", player.stockAccessories.Single().name);

		Assert.True(UICamera.Click(menu.transform.Find("Button Status").gameObject));
		Assert.Equal("875", Find<UI_UserStatus>().transform.Find("Label Money").GetComponent<UILabel>().text);
		Assert.Equal(string.Empty, errors.ToString());
	}

	// The weapon shop's result shows the weapon made, and its OK goes back to the shop's list.
	internal static void CloseResult(UI_Inn inn, string weapon, UI_Inn.State list)
	{
		UI_WeaponEvolutionResult result = null;
		Assert.True(OutGameTests.RunUntil(() => (result = Find<UI_WeaponEvolutionResult>()) != null && result.transform.Find("Label Name").GetComponent<UILabel>().text == weapon));
		Assert.True(UICamera.Click(result.transform.Find("Button OK").gameObject));
		Assert.True(OutGameTests.RunUntil(() => InnTests.InnState(inn) == list));
	}

	// Two step-4 weapons from the box pay for a step-4 weapon of the trade, which the result shows.
	[Fact]
	public void TwoTradeWeaponsFromTheBoxPayForAPrize()
	{
		UI_Inn inn = OpenWeaponTop(ReceivePresents());
		Assert.True(UICamera.Click(inn.MenuWeaponTop.transform.Find("Button (Trade) WeaponTop").gameObject));
		Assert.True(OutGameTests.RunUntil(() => inn.GetComponentsInChildren<UI_WeaponEditListItem>().Length == 8));
		UI_WeaponEditList list = inn.GetComponentsInChildren<UI_WeaponEditList>().Single();
		Tap(list.GetComponentsInChildren<UI_WeaponEditListItem>().First(i => i.m_Weapon.name == "Rod+++"));
		Assert.True(UICamera.Click(list.transform.Find("Button Decide").gameObject));
		Assert.True(OutGameTests.RunUntil(() => list.mMode == UI_WeaponEditList.MODE.TRADE_MATERIAL && list.GetComponentsInChildren<UI_WeaponEditListItem>().Length == 2));
		foreach (UI_WeaponEditListItem material in list.GetComponentsInChildren<UI_WeaponEditListItem>())
		{
			Tap(material);
		}
		Assert.True(UICamera.Click(list.transform.Find("Button Decide").gameObject));
		UI_WeaponTradeDetail detail = null;
		Assert.True(OutGameTests.RunUntil(() => (detail = inn.GetComponentInChildren<UI_WeaponTradeDetail>()) != null));
		Assert.True(UICamera.Click(detail.transform.Find("Button OK").gameObject));
		PlayerModel.Param player = Singleton<GlobalDataManager>.I.m_Player;
		CloseResult(inn, "Rod+++", UI_Inn.State.WeaponTrade);
		Assert.Equal(new[] { "Sword", "Sword", "Sword", "Rod+++" }, player.stockWeapons.Select(w => w.name));
		Assert.Equal(string.Empty, errors.ToString());
	}

	// A detail opened again before its prize's model is in (a sword, then two swords): the last prize's two models stand.
	[Fact]
	public void ATradeDetailOpenedAgainWhileItsModelLoadsShowsTheLastPrize()
	{
		OutGameTests.OpenTitle();
		UI_WeaponTradeDetail detail = ((GameObject)Object.Instantiate(Resources.Load("UI/Prefabs/UI_WeaponTradeDetail_v2"))).GetComponent<UI_WeaponTradeDetail>();
		detail.Open(new WeaponModel.Param { wId = 10001 }, new System.Collections.Generic.List<WeaponModel.Param>());
		detail.Open(new WeaponModel.Param { wId = 70001 }, new System.Collections.Generic.List<WeaponModel.Param>());
		EngineLoop.Run(2);
		Assert.Equal(2, detail.transform.Find("m_WeaponObjectParent").childCount);
		Assert.Equal(string.Empty, errors.ToString());
	}

	// The same for the weapon shop's detail: a sword, then two swords, set before the first model is in.
	[Fact]
	public void AWeaponDetailSetAgainWhileItsModelLoadsShowsTheLastWeapon()
	{
		OutGameTests.OpenTitle();
		UI_WeaponDetail detail = ((GameObject)Object.Instantiate(Resources.Load("UI_WeaponDetail"))).GetComponent<UI_WeaponDetail>();
		detail.m_Weapon = new WeaponModel.Param { wId = 10001 };
		detail.m_Weapon = new WeaponModel.Param { wId = 70001 };
		EngineLoop.Run(2);
		Assert.Equal(2, ((GameObject)typeof(UI_WeaponDetail).GetField("m_WeaponObjectParent", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(detail)).transform.childCount);
		Assert.Equal(string.Empty, errors.ToString());
	}

	// The box's accessory is worn by the leader: deck edit, the leader's unit menu, its weapon, then its accessory.
	[Fact]
	public void TheLeaderWearsTheAccessoryFromTheBox()
	{
		Assert.True(UICamera.Click(ReceivePresents().transform.Find("Button (btn_bottom_deck)").gameObject));
		UI_Inn inn = null;
		Assert.True(OutGameTests.RunUntil(() => (inn = Singleton<OutGameManager>.I.Inn) != null && InnTests.InnState(inn) == UI_Inn.State.InnTop));
		Assert.True(UICamera.Click(inn.MenuInnTop.ButtonDeckEdit.gameObject));
		UI_UnitEditList list = inn.GetComponentsInChildren<UI_UnitEditList>(true)[0];
		Assert.True(OutGameTests.RunUntil(() => InnTests.InnState(inn) == UI_Inn.State.InnCardEdit && list.StockUnitListItems.Any(i => i.gameObject.activeInHierarchy)));
		Assert.True(UICamera.Click(list.StockUnitListItems.Single(i => i.m_Unit.Name == "Hero").gameObject));
		Transform weapon = null;
		Assert.True(OutGameTests.RunUntil(() => (weapon = list.transform.Find("UI_UnitMenu(Clone)/Button Weapon Change")) != null && weapon.gameObject.activeInHierarchy));
		Assert.True(UICamera.Click(weapon.gameObject));
		UI_WeaponEditList weapons = null;
		Assert.True(OutGameTests.RunUntil(() => (weapons = inn.GetComponentsInChildren<UI_WeaponEditList>().FirstOrDefault()) != null));
		Assert.True(UICamera.Click(weapons.transform.Find("Anchor WeaponName/Button Accessory").gameObject));
		UI_AccessoryEquipList accessories = null;
		Assert.True(OutGameTests.RunUntil(() => (accessories = inn.GetComponentInChildren<UI_AccessoryEquipList>()) != null && accessories.GetComponentsInChildren<UI_AccessoryListItem>().Any(i => i.gameObject.activeInHierarchy)));
		UI_AccessoryListItem ring = accessories.GetComponentsInChildren<UI_AccessoryListItem>().Single(i => i.m_Accessory.name == "Ring");
		// An item answers taps once its thumbnail is in.
		EngineLoop.Run(10);
		Assert.True(UICamera.Click(ring.gameObject));
		// The ring's parameters from the accessory master: HP +50, attack +10.
		Transform status = accessories.transform.Find("Anchor UnitParam/Sprite Status BG/Scaler");
		Assert.Equal("+50", status.Find("Status Hp/Sprite (pl_commonbg)/Label Hp Value").GetComponent<UILabel>().text);
		Assert.Equal("+10", status.Find("Status Atk/Sprite (pl_commonbg)/Label Atk Value").GetComponent<UILabel>().text);
		Assert.True(UICamera.Click(accessories.transform.Find("Anchor Bottom/Sprite Footer BG 1/Button Decide").gameObject));
		string uaId = Singleton<GlobalDataManager>.I.m_Player.stockAccessories.Single().uaId;
		Assert.True(OutGameTests.RunUntil(() => server.Requests.Any(line => line.StartsWith("ajax/deck/updateattachment") && line.Contains("\"uaid\":\"" + uaId + "\""))));
		Assert.True(OutGameTests.RunUntil(() => Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandLeaderUnit.Accessory.uaId == uaId));
		Assert.Equal(string.Empty, errors.ToString());
	}

	[Fact]
	public void ADrawnCharacterShowsAndJoinsTheHandFromTheDeckEdit()
	{
		UI_Menu menu = OpenArea();
		Assert.True(UICamera.Click(menu.transform.Find("Button (btn_bottom_gacha)").gameObject));
		Assert.True(OutGameTests.RunUntil(() => Find<UI_GachaCharaCrystal>() != null && !Singleton<OutGameManager>.I.IsChangingScene()));
		UI_GachaCharaCrystal tutorial = Object.FindObjectsOfType<UI_GachaCharaCrystal>().Single(c => c.m_GachaMaster.id == (int)GachaMaster.GACHA_INDEX.TUTORIAL);
		Assert.True(UICamera.Click(tutorial.transform.Find("Button Exec").gameObject));
		Assert.True(OutGameTests.RunUntil(() => Find<UI_GachaCharaResult>()?.GetComponentInChildren<Player>() != null));
		UI_GachaCharaResult result = Find<UI_GachaCharaResult>();
		CardModel.Param drawn = Singleton<GlobalDataManager>.I.m_Player.stockCards.Last();
		Assert.Equal(drawn.name, result.transform.Find("Chara/Label Name").GetComponent<UILabel>().text);
		Assert.True(UICamera.Click(result.transform.Find("Button Back").gameObject));
		EngineLoop.Run(5);
		Assert.True(result == null);

		Assert.True(UICamera.Click(menu.transform.Find("Button (btn_bottom_deck)").gameObject));
		UI_Inn inn = null;
		Assert.True(OutGameTests.RunUntil(() => (inn = Singleton<OutGameManager>.I.Inn) != null && InnTests.InnState(inn) == UI_Inn.State.InnTop));
		Assert.True(UICamera.Click(inn.MenuInnTop.ButtonDeckEdit.gameObject));
		UI_UnitEditList list = inn.GetComponentsInChildren<UI_UnitEditList>(true)[0];
		Assert.True(OutGameTests.RunUntil(() => InnTests.InnState(inn) == UI_Inn.State.InnCardEdit && list.StockUnitListItems.Any(i => i.gameObject.activeInHierarchy)));
		Assert.True(UICamera.Click(list.StockUnitListItems.Single(i => i.m_Unit.ucId == drawn.ucId).gameObject));
		Transform join = null;
		Assert.True(OutGameTests.RunUntil(() => (join = list.transform.Find("UI_UnitMenu(Clone)/Button Join")) != null && join.gameObject.activeInHierarchy));
		Assert.True(UICamera.Click(join.gameObject));
		Assert.True(UICamera.Click(list.transform.Find("Button Decide").gameObject));
		Assert.True(OutGameTests.RunUntil(() => InnTests.InnState(inn) == UI_Inn.State.InnTop));
		Assert.Contains(server.Requests, line => line.StartsWith("ajax/deck/updatedeck") && line.Contains("\"ueid1\":\"" + drawn.ucId + "\""));
		Assert.Equal(1, Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.units.Single(u => u.ucId == drawn.ucId).order);
		Assert.Equal(string.Empty, errors.ToString());
	}

	// The box's souls open the leader's ATK node on its enhance tree: the unopened HP node before it is opened with
	// it, for both their souls, and the card's parameters rise; back brings the inn's top again.
	[Fact]
	public void TheSoulsFromTheBoxOpenANodeOfTheLeadersTree()
	{
		UI_Inn inn = OpenInn(ReceivePresents());
		UI_UnitEnhanceTree tree = EnhanceTests.OpenTree(inn);
		Assert.Equal(new[] { "HP +20", "ATK +5", "DEF +5", "Combo +1" }, tree.labelRoot.GetComponentsInChildren<UI_UnitEnhanceTreeItemLabel>().Select(l => l.text.text));
		UI_UnitEnhanceTreeItem attack = tree.m_UnitEnhanceTreeItems.Single(i => i.m_Skill.no == 2);
		Assert.True(UICamera.Click(attack.gameObject));
		UI_UnitEnhanceDetail detail = tree.m_Menu.m_UI_UnitEnhanceDetail;
		Assert.Equal("HP +20\nATK +5", detail.transform.Find("Label Effect Names").GetComponent<UILabel>().text);
		Assert.Equal("30", detail.transform.Find("Label Soul").GetComponent<UILabel>().text);
		Assert.True(UICamera.Click(detail.transform.Find("Button Normal").gameObject));

		Assert.True(OutGameTests.RunUntil(() => attack.m_Skill.IsLearned() && attack.m_PrevItem.m_Skill.IsLearned() && tree.m_Menu.menus[0].parameters[3].currentValue.text == "120"));
		PlayerModel.Param player = Singleton<GlobalDataManager>.I.m_Player;
		Assert.Equal(10, player.status.soul);
		Assert.Equal(20, (int)player.stockCards.Single(c => c.ucId == "1").addHp);
		Assert.Equal(120, tree.m_Unit.SkilledHP);
		Assert.True(UICamera.Click(tree.m_Menu.m_ButtonBack));
		Assert.True(OutGameTests.RunUntil(() => tree == null && InnTests.InnState(inn) == UI_Inn.State.InnTop));
		Assert.True(inn.InnBG.activeSelf);
		Assert.Equal(string.Empty, errors.ToString());
	}

	// The box's limit break stone breaks the leader's limit on its enhance tree: the rune's stone asked for and
	// given, the card comes back with one limit break more and the stone is spent.
	[Fact]
	public void TheStoneFromTheBoxBreaksTheLeadersLimit()
	{
		UI_UnitEnhanceTree tree = EnhanceTests.OpenTree(OpenInn(ReceivePresents()));
		Assert.True(UICamera.Click(tree.m_Menu.limitBreakButton.gameObject));
		Transform rune = tree.m_Menu.m_UI_UnitEnhanceLimitBreakDetail.transform.Find("Button Rune 0");
		Assert.Equal("1/1", rune.Find("Label Num").GetComponent<UILabel>().text);
		Assert.True(UICamera.Click(rune.gameObject));
		UI_Common common = Singleton<UIManager>.I.CommonUI;
		Assert.True(OutGameTests.RunUntil(() => common.IsOpenDialog()));
		Assert.True(UICamera.Click(common.CurrentDialog.transform.Find("Anchor/Button Yes").gameObject));

		PlayerModel.Param player = Singleton<GlobalDataManager>.I.m_Player;
		Assert.True(OutGameTests.RunUntil(() => player.CurrentDeck.HandLeaderUnit.Card.exceedCnt == 1 && tree.m_Menu.gameObject.activeSelf));
		Assert.Equal(0, player.GetStockItemNum(1001));
		Assert.Contains(server.Requests, line => line.StartsWith("ajax/deck/exceed"));
		Assert.Equal(string.Empty, errors.ToString());
	}

	// Drags a stock item of a list onto a slot as a finger does: the touch goes down on the item, moves to the
	// middle of the slot's collider and lifts there.
	internal static void Drag(UI_UnitListItem item, BoxCollider slot)
	{
		Camera camera = Singleton<UIManager>.I.UICamera.camera;
		Vector3 to = camera.WorldToScreenPoint(slot.transform.TransformPoint(slot.center));
		InputFeed.PressMouse(camera.WorldToScreenPoint(item.transform.position));
		UICamera.Notify(item.gameObject, "OnPress", true);
		EngineLoop.Run(1);
		InputFeed.MoveMouse(to);
		EngineLoop.Run(1);
		UICamera.Notify(item.gameObject, "OnDragOut", item.gameObject);
		UICamera.Notify(item.gameObject, "OnPress", false);
		InputFeed.ReleaseMouse(to);
		EngineLoop.Run(1);
	}

	// The box's Knight and Archer, dragged into the material slots, pay for a Swordmaster: the detail's OK sends
	// them, the result shows the new card and its back goes to the inn's top with the card in the stock.
	[Fact]
	public void TwoCardsFromTheBoxDraggedIntoTheSlotsPayForACardTrade()
	{
		UI_Inn inn = OpenInn(ReceivePresents());
		Assert.True(UICamera.Click(inn.MenuInnTop.transform.Find("Pivot Chara Trade/Button (CharaTrade) Inn").gameObject));
		UI_CardTradePrizeList prizes = inn.GetComponentsInChildren<UI_CardTradePrizeList>(true).Single();
		Assert.True(OutGameTests.RunUntil(() => prizes.gameObject.activeInHierarchy && prizes.GetComponentsInChildren<UI_UnitListItem>().Length == 2));
		Assert.True(UICamera.Click(prizes.GetComponentsInChildren<UI_UnitListItem>().Single(i => i.m_Unit.Card.name == "Swordmaster").gameObject));
		Assert.True(UICamera.Click(prizes.transform.Find("Button Decide").gameObject));

		UI_CardTradeMaterialList materials = inn.GetComponentsInChildren<UI_CardTradeMaterialList>(true).Single();
		UI_UnitListItem[] stock = null;
		// The slots drop in and the stock rises before a drag lands.
		Assert.True(OutGameTests.RunUntil(() => materials.gameObject.activeInHierarchy && (stock = materials.GetComponentsInChildren<UI_UnitListItem>().Where(i => i.m_Unit?.Card.rar >= 4).ToArray()).Length == 2
			&& materials.transform.Find("Slots/Slot 3").localPosition.y == 0f));
		Drag(stock[0], materials.transform.Find("Slots/Slot 0/Empty0").GetComponent<BoxCollider>());
		Drag(stock[1], materials.transform.Find("Slots/Slot 1/Empty1").GetComponent<BoxCollider>());
		Assert.Equal("2", materials.transform.Find("Label HeadLine Num").GetComponent<UILabel>().text);
		Assert.True(UICamera.Click(materials.transform.Find("Button Decide").gameObject));
		UI_CardTradeDetail detail = null;
		Assert.True(OutGameTests.RunUntil(() => (detail = inn.GetComponentInChildren<UI_CardTradeDetail>()) != null));
		Assert.True(UICamera.Click(detail.transform.Find("Button OK").gameObject));

		UI_CardTradeResult result = null;
		// The result stands the new card's character once its detail has come.
		Assert.True(OutGameTests.RunUntil(() => (result = inn.GetComponentInChildren<UI_CardTradeResult>()) != null && result.GetComponentInChildren<Player>() != null));
		Assert.Equal("Swordmaster", result.transform.Find("Chara/Label Name").GetComponent<UILabel>().text);
		Assert.True(UICamera.Click(result.transform.Find("Button Back").gameObject));
		Assert.True(OutGameTests.RunUntil(() => InnTests.InnState(inn) == UI_Inn.State.InnTop));
		Assert.Equal(new[] { "Hero", "Swordmaster" }, Singleton<GlobalDataManager>.I.m_Player.stockCards.Select(c => c.name));
		Assert.Equal(string.Empty, errors.ToString());
	}

	// The box's sword at its level cap evolves for the box's other sword and 500 gold: the detail's OK asked and
	// answered, the result shows the Sword+ that takes its place in the stock, and its OK goes back to the list.
	[Fact]
	public void TheSwordAtItsCapFromTheBoxEvolvesForTheOtherSword()
	{
		UI_Inn inn = OpenWeaponTop(ReceivePresents());
		PlayerModel.Param player = Singleton<GlobalDataManager>.I.m_Player;
		Assert.True(UICamera.Click(inn.MenuWeaponTop.transform.Find("Button (Evolution) WeaponTop").gameObject));
		Assert.True(OutGameTests.RunUntil(() => InnTests.InnState(inn) == UI_Inn.State.WeaponEvolution));
		UI_WeaponEditList list = inn.GetComponentsInChildren<UI_WeaponEditList>().Single();
		Tap(list.GetComponentsInChildren<UI_WeaponEditListItem>().Single(i => i.m_Weapon.level == 10));
		Assert.True(UICamera.Click(list.transform.Find("Button Decide").gameObject));
		UI_WeaponDetail detail = null;
		Assert.True(OutGameTests.RunUntil(() => (detail = list.GetComponentInChildren<UI_WeaponDetail>()) != null));
		Assert.True(UICamera.Click(detail.transform.Find("Button OK").gameObject));
		UI_Common common = Singleton<UIManager>.I.CommonUI;
		Assert.True(OutGameTests.RunUntil(() => common.IsOpenDialog()));
		Assert.True(UICamera.Click(common.CurrentDialog.transform.Find("Anchor/Button Yes").gameObject));

		CloseResult(inn, "Sword+", UI_Inn.State.WeaponEvolution);
		Assert.Equal(new[] { "Sword", "Axe+++", "Bow+++", "Sword+" }, player.stockWeapons.Select(w => w.name));
		Assert.Equal(375, player.status.gold);
		Assert.Equal(string.Empty, errors.ToString());
	}

	// A player past the tutorial whose deck 0 holds a full hand (Hero, Knight, Archer, Lancer) and Mage out of it, and
	// whose deck 1 holds Mage alone: the inn's party edit opened, its slots dropped in.
	public class WithAFullHand : ScreenTest
	{
		static UI_UnitEditList OpenPartyEdit()
		{
			UI_UnitEditList list = InnTests.OpenDeckEdit(InnTests.OpenInn(() => OutGameTests.OpenArea(user =>
			{
				string[] names = { "Hero", "Knight", "Archer", "Lancer", "Mage" };
				var decks = new JsonArray(new JsonObject { ["units"] = new JsonArray() }, new JsonObject { ["units"] = new JsonArray() });
				for (int i = 0; i < names.Length; i++)
				{
					JsonObject unit = i == 0 ? new JsonObject { ["ueId"] = "1", ["ucId"] = "1", ["uwId"] = "0", ["uaId"] = "0", ["order"] = 0 }
						: QuestTests.AddCard(user, (i + 1).ToString(), (int)user["cards"][0]["cId"], names[i], i < 4 ? i : -1);
					JsonNode inDeck1 = unit.DeepClone();
					inDeck1["order"] = i < 4 ? -1 : 0;
					decks[0]["units"].AsArray().Add(unit);
					decks[1]["units"].AsArray().Add(inDeck1);
				}
				user["decks"] = decks;
			})));
			Assert.True(OutGameTests.RunUntil(() => list.transform.Find("Slots/Slot 3").localPosition.y == 0f));
			return list;
		}

		// Runs until the deck switch has shown the deck and its slots have slid back in.
		static void WaitForDeck(UI_UnitEditList list, int deckNo)
		{
			Assert.True(OutGameTests.RunUntil(() => Singleton<GlobalDataManager>.I.m_Player.status.deckNo == deckNo && list.transform.Find("Slots").localPosition.x == 0f));
		}

		// With no empty slot, a swipe across the slots' units goes to deck 1 and its left arrow back to deck 0; once a
		// unit has left the hand by its slot's menu, the right arrow asks first, and Decide saves deck 1.
		[Fact]
		public void AFullHandSwitchesDecksBySwipeAcrossTheSlotsAndByTheArrows()
		{
			UI_UnitEditList list = OpenPartyEdit();
			Drag(list.SelectUnitListItems[3], list.SelectUnitListItems[0].GetComponent<BoxCollider>());
			WaitForDeck(list, 1);
			Assert.Equal("Mage", list.SelectUnits[0].Card.name);
			Assert.True(UICamera.Click(list.transform.Find("Button Unit Arrow L").gameObject));
			WaitForDeck(list, 0);
			Assert.True(UICamera.Click(list.SelectUnitListItems[3].gameObject));
			Transform leave = null;
			Assert.True(OutGameTests.RunUntil(() => (leave = list.transform.Find("UI_UnitMenu(Clone)/Button Leave")) != null && leave.gameObject.activeInHierarchy));
			Assert.True(UICamera.Click(leave.gameObject));
			Assert.True(OutGameTests.RunUntil(() => !list.SelectUnitListItems[3].gameObject.activeSelf));
			Assert.True(UICamera.Click(list.transform.Find("Button Unit Arrow R").gameObject));
			UI_Common common = Singleton<UIManager>.I.CommonUI;
			Assert.True(OutGameTests.RunUntil(() => common.IsOpenDialog()));
			Assert.Equal("INN_DECK_SWITCH_CHANGE_CONFIRM", common.CurrentDialog.transform.Find("Anchor/Label Body").GetComponent<UILabel>().text);
			Assert.True(UICamera.Click(common.CurrentDialog.transform.Find("Anchor/Button Yes").gameObject));
			WaitForDeck(list, 1);
			Assert.True(UICamera.Click(list.transform.Find("Button Decide").gameObject));
			Assert.True(OutGameTests.RunUntil(() => server.Requests.Any(line => line.StartsWith("ajax/deck/updatedeck") && line.Contains("\"dn\":1,\"ueid0\":\"5\""))));
			Assert.Equal(string.Empty, errors.ToString());
		}

		// Mage dragged from the list onto Knight's slot takes it, and Decide saves it there.
		[Fact]
		public void AUnitDroppedOnAFilledSlotTakesIt()
		{
			UI_UnitEditList list = OpenPartyEdit();
			Drag(list.StockUnitListItems.Single(i => i.gameObject.activeInHierarchy && i.m_Unit.Card.name == "Mage"), list.SelectUnitListItems[1].GetComponent<BoxCollider>());
			Assert.Equal(new[] { "Hero", "Mage", "Archer", "Lancer" }, list.SelectUnits.Select(u => u.Card.name));
			Assert.True(UICamera.Click(list.transform.Find("Button Decide").gameObject));
			Assert.True(OutGameTests.RunUntil(() => server.Requests.Any(line => line.StartsWith("ajax/deck/updatedeck") && line.Contains("\"ueid1\":\"5\""))));
			Assert.Equal(string.Empty, errors.ToString());
		}
	}
}
