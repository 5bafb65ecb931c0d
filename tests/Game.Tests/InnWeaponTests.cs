using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

// The inn's weapon shop as the game reaches it: the inn top's weapon button, then the shop's enhance, sell,
// evolution and trade screens, their lists from the player's stock and the server, and the server's answer on
// the stock and the gold.
public class InnWeaponTests : ScreenTest
{
	// The inn, then the weapon shop's top by the inn top's weapon button.
	static UI_Inn OpenWeaponTop() => OpenWeaponTop(() => OutGameTests.OpenArea());

	static UI_Inn OpenWeaponTop(System.Func<UI_Area> openArea)
	{
		UI_Inn inn = InnTests.OpenInn(openArea);
		Assert.True(UICamera.Click(inn.MenuInnTop.ButtonWeapon.gameObject));
		Assert.True(OutGameTests.RunUntil(() => InnTests.InnState(inn) == UI_Inn.State.WeaponTop));
		return inn;
	}

	// A request through the game's own network, as its screens send it: the answer.
	internal static TModel Send<TSend, TModel>(string url, TSend param) where TModel : BaseModel, new()
	{
		TModel answer = null;
		Singleton<NetworkManager>.I.Request<TSend, TModel>(url, param, ret => answer = ret);
		Assert.True(OutGameTests.RunUntil(() => answer != null));
		return answer;
	}

	// Opens the list of one of the shop's screens by its button on the shop's top and taps the weapon uwId.
	static UI_WeaponEditList OpenListAndTap(UI_Inn inn, string button, UI_Inn.State state, string uwId)
	{
		Assert.True(UICamera.Click(inn.MenuWeaponTop.transform.Find(button).gameObject));
		Assert.True(OutGameTests.RunUntil(() => InnTests.InnState(inn) == state));
		UI_WeaponEditList list = inn.GetComponentsInChildren<UI_WeaponEditList>().Single();
		UI_WeaponEditListItem item = list.GetComponentsInChildren<UI_WeaponEditListItem>().Single(i => i.m_Weapon.uwId == uwId);
		// An item answers taps once its picture is in.
		Assert.True(OutGameTests.RunUntil(() => item.m_TextureImage.gameObject.activeSelf));
		Assert.True(UICamera.Click(item.transform.Find("Button").gameObject));
		return list;
	}

	static void AnswerDialog(string button)
	{
		UI_Common common = Singleton<UIManager>.I.CommonUI;
		Assert.True(OutGameTests.RunUntil(() => common.IsOpenDialog() && common.CurrentDialog.transform.Find("Anchor/" + button).gameObject.activeInHierarchy));
		Assert.True(UICamera.Click(common.CurrentDialog.transform.Find("Anchor/" + button).gameObject));
	}

	// The gold of a cleared quest pays the enhance: the detail shows the cost of the next level, the server
	// raises the weapon's level and takes the gold, and the result shows the new level.
	[Fact]
	public void TheEnhanceRaisesTheWeaponsLevelForItsGold()
	{
		UI_Inn inn = OpenWeaponTop();
		PlayerModel.Param player = Singleton<GlobalDataManager>.I.m_Player;
		player.status.gold = Send<QuestCompleteSendParam, QuestCompleteModel>("ajax/quest/complete", new QuestCompleteSendParam { gold = 150 }).result.userStatus.after.gold;

		UI_WeaponEditList list = OpenListAndTap(inn, "Button (Enhance) WeaponTop", UI_Inn.State.WeaponEnhance, "1");
		Assert.Equal("Sword", list.transform.Find("Label Weapon Name").GetComponent<UILabel>().text);
		Assert.True(UICamera.Click(list.transform.Find("Button Decide").gameObject));
		Assert.True(OutGameTests.RunUntil(() => list.GetComponentInChildren<UI_WeaponEnhanceDetail>() != null));
		UI_WeaponEnhanceDetail detail = list.GetComponentInChildren<UI_WeaponEnhanceDetail>();
		Assert.Equal("2", detail.transform.Find("Label Target Level").GetComponent<UILabel>().text);
		Assert.Equal("100", detail.transform.Find("Label Cost Gold").GetComponent<UILabel>().text);

		Assert.True(UICamera.Click(detail.transform.Find("Button OK").gameObject));
		AnswerDialog("Button Yes");
		Assert.True(OutGameTests.RunUntil(() => Object.FindObjectOfType<UI_WeaponEnhanceResult>() != null));
		UI_WeaponEnhanceResult result = Object.FindObjectOfType<UI_WeaponEnhanceResult>();
		EngineLoop.Run(2);
		Assert.Equal("2", result.transform.Find("Label Level After").GetComponent<UILabel>().text);
		Assert.Equal(50, player.status.gold);
		Assert.Equal(2, player.stockWeapons.Single(w => w.uwId == "1").level);
		Assert.Equal(2, player.CurrentDeck.HandLeaderUnit.Weapon.level);

		Assert.True(UICamera.Click(result.transform.Find("Button Close").gameObject));
		Assert.True(OutGameTests.RunUntil(() => InnTests.InnState(inn) == UI_Inn.State.WeaponEnhance));
		Assert.Equal("", errors.ToString());
	}

	// A second weapon from the tutorial gacha is sold: it leaves the stock, its price comes into the gold, and
	// the shop's top comes back.
	[Fact]
	public void TheSaleRemovesTheWeaponAndPaysItsPrice()
	{
		UI_Inn inn = OpenWeaponTop();
		PlayerModel.Param player = Singleton<GlobalDataManager>.I.m_Player;
		WeaponModel.Param drawn = Send<GachaWeaponExeSendParam, GachaWeaponExeModel>(GachaWeaponExeModel.URL, new GachaWeaponExeSendParam { gId = 100 }).result.weapons.Single();
		player.stockWeapons.Add(drawn);

		UI_WeaponEditList list = OpenListAndTap(inn, "Button (Sell) WeaponTop", UI_Inn.State.WeaponSell, drawn.uwId);
		Assert.Equal(new[] { drawn }, list.m_SelectWeapons);
		Assert.True(UICamera.Click(list.transform.Find("Button Decide").gameObject));
		AnswerDialog("Button Yes");
		AnswerDialog("Button OK");
		Assert.True(OutGameTests.RunUntil(() => InnTests.InnState(inn) == UI_Inn.State.WeaponTop));

		Assert.Equal(drawn.sMoney, player.status.gold);
		Assert.Equal(new[] { "1" }, player.stockWeapons.Select(w => w.uwId));
		Assert.Contains(server.Requests, line => line.StartsWith("ajax/deck/sellweapon") && line.Contains("\"uwid0\":\"" + drawn.uwId + "\""));
		Assert.Equal("", errors.ToString());
	}

	// A dark weapon tapped in the sale list names its element by its message, as fire, water and thunder do.
	[Fact]
	public void ADarkWeaponNamesItsElementByItsMessage()
	{
		UI_Inn inn = OpenWeaponTop();
		WeaponModel.Param drawn = Send<GachaWeaponExeSendParam, GachaWeaponExeModel>(GachaWeaponExeModel.URL, new GachaWeaponExeSendParam { gId = 100 }).result.weapons.Single();
		drawn.elem = (int)Refer.WeaponElement.Dark;
		Singleton<GlobalDataManager>.I.m_Player.stockWeapons.Add(drawn);
		UI_WeaponEditList list = OpenListAndTap(inn, "Button (Sell) WeaponTop", UI_Inn.State.WeaponSell, drawn.uwId);
		var label = (UILabel)typeof(UI_WeaponEditList).GetField("m_LabelElmName", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(list);
		Assert.Equal(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_ELEMENT_DARK), label.text);
	}

	// The starting sword is below its level cap: its evolution detail names what it becomes but offers only the
	// disabled OK, whose tap warns and sends nothing.
	[Fact]
	public void TheEvolutionOfAWeaponBelowItsCapIsRefused()
	{
		UI_Inn inn = OpenWeaponTop();
		UI_WeaponEditList list = OpenListAndTap(inn, "Button (Evolution) WeaponTop", UI_Inn.State.WeaponEvolution, "1");
		Assert.True(UICamera.Click(list.transform.Find("Button Decide").gameObject));
		Assert.True(OutGameTests.RunUntil(() => list.GetComponentInChildren<UI_WeaponDetail>() != null));
		UI_WeaponDetail detail = list.GetComponentInChildren<UI_WeaponDetail>();
		Assert.Equal("Sword+", detail.transform.Find("Label Evolution Name").GetComponent<UILabel>().text);
		Assert.False(detail.transform.Find("Button OK").gameObject.activeSelf);

		Assert.True(UICamera.Click(detail.transform.Find("Button OK Disable").gameObject));
		Assert.True(Singleton<UIManager>.I.CommonUI.IsOpenDialog());
		Assert.DoesNotContain(server.Requests, line => line.StartsWith("ajax/deck/evolveweapon"));
		Assert.Equal("", errors.ToString());
	}

	// The trade lists the server's prizes; a new player holds no weapon the trade takes, so the chosen prize's
	// material list is empty and its cancel goes back to the prizes.
	[Fact]
	public void TheTradeListsThePrizesAndAsksForMaterials()
	{
		UI_Inn inn = OpenWeaponTop();
		Assert.True(UICamera.Click(inn.MenuWeaponTop.transform.Find("Button (Trade) WeaponTop").gameObject));
		Assert.True(OutGameTests.RunUntil(() => inn.GetComponentsInChildren<UI_WeaponEditListItem>().Length == 8));
		UI_WeaponEditList list = inn.GetComponentsInChildren<UI_WeaponEditList>().Single();
		UI_WeaponEditListItem prize = list.GetComponentsInChildren<UI_WeaponEditListItem>().First(i => i.m_Weapon.name == "Axe+++");
		Assert.True(OutGameTests.RunUntil(() => prize.m_TextureImage.gameObject.activeSelf));
		Assert.True(UICamera.Click(prize.transform.Find("Button").gameObject));
		Assert.True(UICamera.Click(list.transform.Find("Button Decide").gameObject));
		Assert.True(OutGameTests.RunUntil(() => list.mMode == UI_WeaponEditList.MODE.TRADE_MATERIAL && list.gameObject.activeInHierarchy));
		Assert.Empty(list.GetComponentsInChildren<UI_WeaponEditListItem>());

		Assert.True(UICamera.Click(list.transform.Find("Button Cancel").gameObject));
		Assert.True(OutGameTests.RunUntil(() => list.mMode == UI_WeaponEditList.MODE.TRADE_PRIZE && list.GetComponentsInChildren<UI_WeaponEditListItem>().Length == 8));
		Assert.DoesNotContain(server.Requests, line => line.StartsWith("ajax/deck/exeweapontrade"));
		Assert.Equal("", errors.ToString());
	}

	// The weapon shop's top of a player that holds the ring (uaId "1", sold for 100 gold) and as many more rings as
	// asked (uaIds "2" on), and a weapon drawn at the weapon gacha, which no unit carries.
	static WeaponModel.Param OpenWeaponTopWithARing(out UI_Inn inn, int rings = 1)
	{
		inn = OpenWeaponTop(() => OutGameTests.OpenArea(user =>
		{
			for (int i = 1; i <= rings; i++)
			{
				user["accessories"].AsArray().Add(new JsonObject { ["uaId"] = i.ToString(), ["aId"] = 1, ["name"] = "Ring", ["rar"] = 1, ["sMoney"] = 100 });
			}
		}));
		WeaponModel.Param drawn = Send<GachaWeaponExeSendParam, GachaWeaponExeModel>(GachaWeaponExeModel.URL, new GachaWeaponExeSendParam { gId = 100 }).result.weapons.Single();
		Singleton<GlobalDataManager>.I.m_Player.stockWeapons.Add(drawn);
		return drawn;
	}

	// The sell list's accessory button: the accessory sell list, with the ring tapped once its picture is in.
	static UI_AccessoryEditList OpenAccessoriesAndTapTheRing(UI_WeaponEditList list)
	{
		Assert.True(UICamera.Click(list.transform.Find("Anchor WeaponName/Button Accessory").gameObject));
		UI_AccessoryEditList accessories = null;
		UI_AccessoryListItem ring = null;
		Assert.True(OutGameTests.RunUntil(() => (accessories = Object.FindObjectOfType<UI_AccessoryEditList>()) != null && (ring = accessories.GetComponentInChildren<UI_AccessoryListItem>()) != null && ring.m_TextureImage.mainTexture != null));
		Assert.True(UICamera.Click(ring.gameObject));
		return accessories;
	}

	// A swipe across the accessory list, from the press to the release dx screen pixels, as the list reads the finger.
	static UI_AccessoryListItem[] Swipe(UI_AccessoryEditList accessories, float dx, string page)
	{
		InputFeed.PressMouse(new Vector3(480, 320, 0));
		EngineLoop.RunFrame();
		InputFeed.ReleaseMouse(new Vector3(480 + dx, 320, 0));
		return PageOf(accessories, page);
	}

	// Once the page turned to page ("2/2") and eased in, that page's rings, their pictures in; its arrows stand only
	// towards a page.
	static UI_AccessoryListItem[] PageOf(UI_AccessoryEditList accessories, string page)
	{
		Transform list = accessories.transform.Find("Anchor List");
		UI_AccessoryListItem[] rings = null;
		Assert.True(OutGameTests.RunUntil(() => accessories.transform.Find("Anchor Bottom/Sprite Footer BG 1/Sprite Frame PageNum/Label PageNum").GetComponent<UILabel>().text == page
			&& list.GetComponent<iTween>() == null && list.localPosition == Vector3.zero
			&& (rings = accessories.GetComponentsInChildren<UI_AccessoryListItem>()).All(r => r.m_TextureImage.mainTexture != null)));
		EngineLoop.Run(2);
		string[] pages = page.Split('/');
		Assert.Equal(pages[0] != pages[1], list.Find("Sprite List BG/Panel/cursor_right").gameObject.activeSelf);
		Assert.Equal(pages[0] != "1", list.Find("Sprite List BG/Panel/cursor_left").gameObject.activeSelf);
		return rings;
	}

	// A weapon and a ring marked favourite in the sell lists, which send the marks as they are left: after the game
	// starts again both are still favourites. A favourite weapon is not taken for sale. The fifteen rings fill a page
	// of twelve and three of the next, which a swipe or a tap on an arrow turns to and back, its cursors pointing to the
	// other page.
	[Fact]
	public void AWeaponAndAnAccessoryMarkedFavouriteStaySoAfterTheGameStartsAgain()
	{
		WeaponModel.Param drawn = OpenWeaponTopWithARing(out UI_Inn inn, 15);
		UI_WeaponEditList list = OpenListAndTap(inn, "Button (Sell) WeaponTop", UI_Inn.State.WeaponSell, drawn.uwId);
		Assert.True(UICamera.Click(list.transform.Find("Button Favorite").gameObject));
		AnswerDialog("Button OK");
		Assert.True(OutGameTests.RunUntil(() => !Singleton<UIManager>.I.CommonUI.IsOpenDialog()));
		Assert.Empty(list.m_SelectWeapons);
		Assert.True(list.transform.Find("Button UnFavorite").gameObject.activeSelf);
		Assert.True(UICamera.Click(list.GetComponentsInChildren<UI_WeaponEditListItem>().Single(i => i.m_Weapon.uwId == drawn.uwId).transform.Find("Button").gameObject));
		UI_Common common = Singleton<UIManager>.I.CommonUI;
		Assert.True(OutGameTests.RunUntil(() => common.IsOpenDialog()));
		Assert.Equal("WEAPON_SELL_WARN_FAVARITE", common.CurrentDialog.transform.Find("Anchor/Label Body").GetComponent<UILabel>().text);
		AnswerDialog("Button OK");
		Assert.True(OutGameTests.RunUntil(() => !common.IsOpenDialog()));
		Assert.Empty(list.m_SelectWeapons);

		UI_AccessoryEditList accessories = OpenAccessoriesAndTapTheRing(list);
		Transform cursors = accessories.transform.Find("Anchor List/Sprite List BG/Panel");
		Swipe(accessories, -160, "2/2");
		Assert.True(UICamera.Click(cursors.Find("cursor_left").gameObject));
		Assert.Equal("1", PageOf(accessories, "1/2").First().m_Accessory.uaId);
		Assert.True(UICamera.Click(cursors.Find("cursor_right").gameObject));
		UI_AccessoryListItem ring = PageOf(accessories, "2/2").Last();
		Assert.Equal("15", ring.m_Accessory.uaId);
		Assert.True(UICamera.Click(ring.gameObject));
		Assert.True(UICamera.Click(accessories.transform.Find("Anchor AccessoryName/Button Favorite").gameObject));
		Assert.Equal("1", Swipe(accessories, 160, "1/2").First().m_Accessory.uaId);
		Assert.True(UICamera.Click(accessories.transform.Find("Button Cancel").gameObject));
		Assert.True(OutGameTests.RunUntil(() => server.Requests.Any(line => line.StartsWith("ajax/deck/updateaccessoryfavorite user=1 {\"userAccessoryIds\":[15]}"))));
		Assert.Contains(server.Requests, line => line.StartsWith("ajax/deck/updateweaponfavorite user=1 {\"userWeaponIds\":[" + drawn.uwId + "]}"));

		// Back to the area, the game starts again with the player that the device holds, at the area it left.
		OutGameManager manager = Singleton<OutGameManager>.I;
		Assert.True(UICamera.Click(manager.Menu.transform.Find("Button (btn_bottom_quest)").gameObject));
		Assert.True(OutGameTests.RunUntil(() => Object.FindObjectOfType<UI_Area>() != null && !manager.IsChangingScene()));
		EngineLoop.Reset();
		OutGameTests.Boot();
		Assert.True(OutGameTests.RunUntil(() => Object.FindObjectOfType<UI_Area>() != null && !Singleton<OutGameManager>.I.IsChangingScene()));
		Assert.Equal(2, server.Requests.Count(line => line.StartsWith("ajax/user/checkregist")));
		PlayerModel.Param player = Singleton<GlobalDataManager>.I.m_Player;
		Assert.True(player.stockWeapons.Single(w => w.uwId == drawn.uwId).favorite);
		Assert.False(player.stockWeapons.Single(w => w.uwId == "1").favorite);
		Assert.Equal(new[] { "15" }, player.stockAccessories.Where(a => a.favorite).Select(a => a.uaId));
		Assert.Equal("", errors.ToString());
	}

	// The ring picked in the accessory sell list is sold for its price and leaves the stock.
	[Fact]
	public void AnAccessorySoldPaysItsPriceAndLeavesTheStock()
	{
		WeaponModel.Param drawn = OpenWeaponTopWithARing(out UI_Inn inn);
		UI_AccessoryEditList accessories = OpenAccessoriesAndTapTheRing(OpenListAndTap(inn, "Button (Sell) WeaponTop", UI_Inn.State.WeaponSell, drawn.uwId));
		PlayerModel.Param player = Singleton<GlobalDataManager>.I.m_Player;
		int gold = player.status.gold;
		Assert.True(UICamera.Click(accessories.transform.Find("Anchor Bottom/Sprite Footer BG 1/Button Decide").gameObject));
		AnswerDialog("Button Yes");
		AnswerDialog("Button OK");
		Assert.True(OutGameTests.RunUntil(() => InnTests.InnState(inn) == UI_Inn.State.WeaponTop));
		Assert.Equal(gold + 100, player.status.gold);
		Assert.Empty(player.stockAccessories);
		Assert.Contains(server.Requests, line => line.StartsWith("ajax/deck/sellaccessory user=1 {\"uaid0\":\"1\",\"uaid1\":\"-1\""));
		Assert.Equal("", errors.ToString());
	}

	// Of two rings, the one of rarity 2 hidden by the saved filter: the count shows the one ring listed.
	[Fact]
	public void TheAccessoryCountShowsTheRingsThatTheFilterLeaves()
	{
		WeaponModel.Param drawn = OpenWeaponTopWithARing(out UI_Inn inn, 2);
		Singleton<GlobalDataManager>.I.m_Player.stockAccessories[1].rarity = 2;
		Singleton<GlobalDataManager>.I.m_CommonSaveData.filter.accessoryEditFilterTypes.Add(ConfigModel.Param.FilterTypeAccessory.Rare2);
		UI_AccessoryEditList accessories = OpenAccessoriesAndTapTheRing(OpenListAndTap(inn, "Button (Sell) WeaponTop", UI_Inn.State.WeaponSell, drawn.uwId));
		Assert.Equal("1", accessories.transform.Find("Anchor Bottom/Sprite Footer BG 1/Sprite Frame Count/Label Count").GetComponent<UILabel>().text);
	}

	// The hero's sword at its level cap, with a spare sword and 500 gold, evolves by taps into the Sword+ that the hero
	// then carries into the quest: the monster's blows hurt the hero with no error and the quest clears.
	[Fact]
	public void TheHeroCarryingTheEvolvedSwordIsHurtAndClearsTheQuest()
	{
		System.Action<JsonNode> withTheSword = OutGameTests.WithTheDrawnSword(user => user["userStatus"]["tutorial"]["step"] = (int)Tutorial.Step.NotTutorial);
		UI_Inn inn = OpenWeaponTop(() => OutGameTests.EnterArea(OutGameTests.OpenTitleOf(user =>
		{
			withTheSword(user);
			JsonNode spare = user["weapons"][0].DeepClone();
			spare["uwId"] = "2";
			user["weapons"].AsArray().Add(spare);
			user["weapons"][0]["level"] = 10;
			user["userStatus"]["gold"] = 500;
		})));
		UI_WeaponEditList list = OpenListAndTap(inn, "Button (Evolution) WeaponTop", UI_Inn.State.WeaponEvolution, "1");
		Assert.True(UICamera.Click(list.transform.Find("Button Decide").gameObject));
		UI_WeaponDetail detail = null;
		Assert.True(OutGameTests.RunUntil(() => (detail = list.GetComponentInChildren<UI_WeaponDetail>()) != null));
		Assert.True(UICamera.Click(detail.transform.Find("Button OK").gameObject));
		AnswerDialog("Button Yes");
		PartyTests.CloseResult(inn, "Sword+", UI_Inn.State.WeaponEvolution);

		OutGameManager manager = Singleton<OutGameManager>.I;
		Assert.True(UICamera.Click(manager.Menu.transform.Find("Button (btn_bottom_quest)").gameObject));
		Assert.True(OutGameTests.RunUntil(() => Object.FindObjectOfType<UI_AreaLocation>() != null && !manager.IsChangingScene()));
		QuestTests.StartQuest(Object.FindObjectOfType<UI_Area>());
		Player hero = (Player)Singleton<CharacterManager>.I.myChara;
		Assert.Equal(10002, hero.EquipWeapon.weaponId);
		FieldTests.Walk(Object.FindObjectsOfType<Monster>().First().transform.position, () => hero.Hp < hero.MaxHp);
		QuestTests.KillTheMonsterToTheResult();
		Assert.Equal("", errors.ToString());
	}
}
