using System.Linq;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

// The gacha screen reached from the area screen's bottom menu: the server's gacha lists, a draw
// that runs to its result screen and puts the drawn weapon into the player's stock, and the way back.
public class GachaTests : ScreenTest
{
	// Opens the gacha screen from the area screen's menu and waits for both lists.
	internal static UI_Gacha OpenGacha(System.Action<System.Text.Json.Nodes.JsonNode> edit = null)
	{
		OutGameTests.OpenArea(edit);
		UI_Menu menu = Singleton<OutGameManager>.I.Menu;
		Assert.True(UICamera.Click(menu.transform.Find("Button (btn_bottom_gacha)").gameObject));
		Assert.True(OutGameTests.RunUntil(() => !Singleton<OutGameManager>.I.IsChangingScene() && UnityEngine.Object.FindObjectOfType<UI_Gacha>()?.GetComponentsInChildren<UI_GachaWeaponCrystal>(true).Length > 0));
		return UnityEngine.Object.FindObjectOfType<UI_Gacha>();
	}

	[Fact]
	public void AWeaponDrawShowsTheWeaponAndPutsItInTheStock()
	{
		UI_Gacha gacha = OpenGacha();
		UI_Common common = Singleton<UIManager>.I.CommonUI;
		Assert.Equal(OutGameManager.Scene.Gacha, Singleton<OutGameManager>.I.GetCurrentScene());
		Assert.False(common.IsOpenDialog());
		Assert.Contains(gacha.GetComponentsInChildren<UI_GachaCharaCrystal>(), c => c.m_GachaMaster.id == (int)GachaMaster.GACHA_INDEX.TUTORIAL);

		Assert.True(UICamera.Click(gacha.transform.Find("Button Tab Weapon").gameObject));
		UI_GachaWeaponCrystal tutorial = gacha.GetComponentsInChildren<UI_GachaWeaponCrystal>().Single(c => c.WeaponInfo.Id == GachaWeaponInfoModel.Param.Info.GACHA_INDEX.TUTORIAL);
		var stock = Singleton<GlobalDataManager>.I.m_Player.stockWeapons;
		int before = stock.Count;
		Assert.True(UICamera.Click(tutorial.transform.Find("Button Exec").gameObject));
		Assert.True(OutGameTests.RunUntil(() => common.IsOpenDialog()));

		UI_GachaWeaponResult result = gacha.GetComponentInChildren<UI_GachaWeaponResult>();
		Assert.Equal(before + 1, stock.Count);
		WeaponModel.Param drawn = stock.Last();
		Assert.Equal(drawn.name, result.transform.Find("Weapon/Label Name").GetComponent<UILabel>().text);
		Assert.Contains(server.Requests, line => line.StartsWith("ajax/gacha/weaponexe") && line.Contains("\"gId\":100"));

		common.CloseDialog(Dialog.Result.Yes);
		Assert.True(UICamera.Click(Singleton<OutGameManager>.I.Menu.transform.Find("Button (btn_bottom_quest)").gameObject));
		Assert.True(OutGameTests.RunUntil(() => Singleton<OutGameManager>.I.GetCurrentScene() == OutGameManager.Scene.Area && !Singleton<OutGameManager>.I.IsChangingScene()));
		EngineLoop.Run(10);
		Assert.True(gacha == null);
		Assert.Equal(string.Empty, errors.ToString());
	}

	// A jewel gacha asks more crystals than a new player holds: the screen offers the crystal shop
	// instead of drawing, and the stock stays as it was.
	[Fact]
	public void AJewelGachaWithoutCrystalsOffersTheShopAndDrawsNothing()
	{
		UI_Gacha gacha = OpenGacha();
		UI_Common common = Singleton<UIManager>.I.CommonUI;
		Assert.True(UICamera.Click(gacha.transform.Find("Button Tab Weapon").gameObject));
		UI_GachaWeaponCrystal jewel = gacha.GetComponentsInChildren<UI_GachaWeaponCrystal>().Single(c => c.WeaponInfo.Id == GachaWeaponInfoModel.Param.Info.GACHA_INDEX.JUWEL_SINGLE);
		Assert.True(jewel.WeaponInfo.crystalNum > Singleton<GlobalDataManager>.I.m_Player.status.crystal);
		int before = Singleton<GlobalDataManager>.I.m_Player.stockWeapons.Count;

		Assert.True(UICamera.Click(jewel.transform.Find("Button Exec").gameObject));
		Assert.True(common.IsOpenDialog());
		Assert.True(UICamera.Click(common.CurrentDialog.transform.Find("Anchor/Button No").gameObject));
		EngineLoop.Run(30);

		Assert.False(common.IsOpenDialog());
		Assert.Null(gacha.GetComponentInChildren<UI_GachaWeaponResult>());
		Assert.Equal(before, Singleton<GlobalDataManager>.I.m_Player.stockWeapons.Count);
		Assert.DoesNotContain(server.Requests, line => line.StartsWith("ajax/gacha/weaponexe"));
	}

	// The multi draw takes its price and lists each of its eleven cards; a card's tap shows it, whose back leads to the
	// list again.
	[Fact]
	public void AMultiDrawPaysItsPriceAndListsEachCardDrawn()
	{
		UI_Gacha gacha = OpenGacha(user => user["userStatus"]["crystal"] = 60);
		UI_GachaCharaCrystal multi = gacha.GetComponentsInChildren<UI_GachaCharaCrystal>().Single(c => c.m_GachaMaster.num == 11);
		Assert.True(UICamera.Click(multi.transform.Find("Button Exec").gameObject));
		UI_GachaCharaResultMulti result = null;
		Assert.True(OutGameTests.RunUntil(() => (result = gacha.GetComponentInChildren<UI_GachaCharaResultMulti>()) != null));
		Assert.Equal(10, Singleton<GlobalDataManager>.I.m_Player.status.crystal);
		Assert.Equal(12, Singleton<GlobalDataManager>.I.m_Player.stockCards.Count);
		UI_UnitListItem[] cards = result.transform.Find("Chara List").GetComponentsInChildren<UI_UnitListItem>();
		Assert.Equal(11, cards.Length);
		Assert.True(UICamera.Click(cards[10].gameObject));
		Assert.True(OutGameTests.RunUntil(() => result.transform.Find("UI_GachaCharaResult(Clone)/Chara/Label Name").GetComponent<UILabel>().text == cards[10].m_Unit.Card.name));
		Assert.True(UICamera.Click(result.transform.Find("UI_GachaCharaResult(Clone)/Button Back").gameObject));
		Assert.True(result.transform.Find("Chara List").gameObject.activeSelf);
		Assert.Equal(string.Empty, errors.ToString());
	}

	// On a server whose state holds two map gachas of area 1: a character's (four stars) at location 1 and one at a
	// location the area does not show.
	public class WithMapGachas : ScreenTest
	{
		public WithMapGachas() : base("{\"nextUserId\": 1, \"users\": {}, \"mapGachas\": {\"1\": [{\"id\": 1, \"locationId\": 1, \"gachaType\": 0, \"rarityId\": 1},"
			+ " {\"id\": 2, \"locationId\": 99, \"gachaType\": 1, \"locationName\": \"Hidden Place\"}]}}")
		{
		}

		// The gacha not found tells so on its marker's tap; the location's offers its gacha, which draws at once and pays.
		[Fact]
		public void AMapGachaOnTheAreaMapDrawsAndPays()
		{
			UI_Area area = OutGameTests.OpenArea(user => user["userStatus"]["crystal"] = 5);
			UI_Common common = Singleton<UIManager>.I.CommonUI;
			Assert.True(UICamera.Click(area.GetComponentsInChildren<UI_AreaGachaLocation>().Single(g => g.m_Location.id == 2).transform.Find("GachaLocator").gameObject));
			Assert.True(common.IsOpenDialog());
			Assert.True(UICamera.Click(common.CurrentDialog.transform.Find("Anchor/Button OK").gameObject));
			Assert.True(OutGameTests.RunUntil(() => !common.IsOpenDialog()));
			Assert.True(UICamera.Click(area.GetComponentsInChildren<UI_AreaLocation>().First().transform.Find("Sprite").gameObject));
			Assert.True(OutGameTests.RunUntil(() => common.IsOpenDialog()));
			Assert.True(UICamera.Click(common.CurrentDialog.transform.Find("Anchor/Button Yes").gameObject));
			Assert.True(OutGameTests.RunUntil(() => UnityEngine.Object.FindObjectOfType<UI_GachaCharaResult>() != null));
			Assert.Contains(server.Requests, line => line.StartsWith("ajax/gacha/mapexe") && line.Contains("\"id\":1,"));
			Assert.Equal(0, Singleton<GlobalDataManager>.I.m_Player.status.crystal);
			Assert.Equal(4, Singleton<GlobalDataManager>.I.m_Player.stockCards.Last().rarity);
			Assert.Equal(string.Empty, errors.ToString());
		}
	}

	// On a server whose state holds the banner ads of the jewel gachas: two cards and two weapons.
	public class WithAds : ScreenTest
	{
		public WithAds() : base("{\"nextUserId\": 1, \"users\": {}, \"cardAds\": [{\"cId\": 10100100, \"rar\": 3, \"name\": \"Swordsman\"}, {\"cId\": 10300100, \"rar\": 3, \"name\": \"Archer\"}],"
			+ " \"weaponAds\": [{\"wId\": 10001, \"rar\": 1, \"name\": \"Sword\", \"maxAgi\": 7}, {\"wId\": 20001, \"rar\": 1, \"name\": \"Axe\"}]}")
		{
		}

		// The character banner shows each card ten seconds and its mode button brings the bust in front of the model;
		// the weapon banner's arrows step through its weapons both ways, round from the first to the last.
		[Fact]
		public void TheJewelBannersStepThroughTheirAdsAndSwitchTheirMode()
		{
			UI_Gacha gacha = OpenGacha();
			UI_GachaCharaCrystal chara = gacha.GetComponentsInChildren<UI_GachaCharaCrystal>().Single(c => c.m_GachaMaster.id == (int)GachaMaster.GACHA_INDEX.JUWEL_SINGLE);
			UILabel card = chara.transform.Find("Information/Name/Label Name").GetComponent<UILabel>();
			Assert.True(OutGameTests.RunUntil(() => card.text == "Swordsman"));
			UITexture bust = chara.transform.Find("Information/Texture Bust").GetComponent<UITexture>();
			Assert.Equal(4, bust.depth);
			Assert.True(UICamera.Click(chara.transform.Find("Information/Button Mode").gameObject));
			Assert.Equal(6, bust.depth);
			Assert.True(OutGameTests.RunUntil(() => card.text == "Archer"));

			Assert.True(UICamera.Click(gacha.transform.Find("Button Tab Weapon").gameObject));
			UI_GachaWeaponCrystal weapon = gacha.GetComponentsInChildren<UI_GachaWeaponCrystal>().Single(c => c.WeaponInfo.Id == GachaWeaponInfoModel.Param.Info.GACHA_INDEX.JUWEL_SINGLE);
			UILabel name = weapon.transform.Find("Information/Name/Label Name").GetComponent<UILabel>();
			Assert.Equal("Sword", name.text);
			Assert.True(UICamera.Click(weapon.transform.Find("Information/Button Next").gameObject));
			Assert.Equal("Axe", name.text);
			Assert.True(UICamera.Click(weapon.transform.Find("Information/Button Prev").gameObject));
			Assert.True(UICamera.Click(weapon.transform.Find("Information/Button Prev").gameObject));
			Assert.Equal("Axe", name.text);
			Assert.Equal(string.Empty, errors.ToString());
		}

		// The weapon banner's parameters give its first weapon's highest agility.
		[Fact]
		public void TheWeaponBannerShowsItsWeaponsAgility()
		{
			Assert.True(UICamera.Click(OpenGacha().transform.Find("Button Tab Weapon").gameObject));
			UI_GachaWeaponParameterWindow parameter = Object.FindObjectsOfType<UI_GachaWeaponCrystal>().Single(c => c.WeaponInfo.Id == GachaWeaponInfoModel.Param.Info.GACHA_INDEX.JUWEL_SINGLE).GetComponentInChildren<UI_GachaWeaponParameterWindow>();
			Assert.Equal("7", parameter.transform.Find("agi").GetComponent<UILabel>().text);
		}
	}
}
