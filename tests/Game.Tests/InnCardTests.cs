using System.Linq;
using UnityEngine;
using Xunit;

// The inn's card-side screens as the player reaches them from the inn's top: the weapon equip of the
// unit in front and the card trade.
public class InnCardTests : ScreenTest
{
	// The inn's top by the menu's deck button, from the open area screen.
	static UI_Inn OpenInn()
	{
		OutGameManager manager = Singleton<OutGameManager>.I;
		Assert.True(UICamera.Click(manager.Menu.transform.Find("Button (btn_bottom_deck)").gameObject));
		Assert.True(OutGameTests.RunUntil(() => manager.Inn != null && InnTests.InnState(manager.Inn) == UI_Inn.State.InnTop));
		return manager.Inn;
	}

	static UILabel Label(Component parent, string path) => parent.transform.Find(path).GetComponent<UILabel>();

	// The leader's weapon button lists the sword users' weapons of the stock; the one the tutorial weapon
	// gacha gave, picked and decided, goes to the leader through the server and the inn's top comes back.
	[Fact]
	public void TheWeaponButtonEquipsAnotherWeaponOfTheStock()
	{
		OutGameTests.OpenArea();
		bool drawn = false;
		Singleton<NetworkManager>.I.Request<GachaWeaponExeSendParam, GachaWeaponExeModel>(GachaWeaponExeModel.URL, new GachaWeaponExeSendParam { gId = 100 }, ret =>
		{
			Singleton<GlobalDataManager>.I.m_Player.stockWeapons.AddRange(ret.result.weapons);
			drawn = ret.Error == App.Network.Error.None;
		});
		Assert.True(OutGameTests.RunUntil(() => drawn));
		UI_Inn inn = OpenInn();

		Assert.True(UICamera.Click(inn.GetComponentInChildren<UI_UnitBar>().m_ButtonChangeWeapon.gameObject));
		UI_WeaponEditList list = inn.GetComponentsInChildren<UI_WeaponEditList>(true).Single(l => l.mMode == UI_WeaponEditList.MODE.EQUIPMENT);
		// A tile takes taps once its picture has come in; the sword's default weapon, which the title loads, stands
		// beside the two of the stock.
		Assert.True(OutGameTests.RunUntil(() => list.GetComponentsInChildren<UI_WeaponEditListItem>().Count(i => i.m_TextureImage.gameObject.activeSelf) == 3));
		UI_WeaponEditListItem second = list.GetComponentsInChildren<UI_WeaponEditListItem>().Single(i => i.m_Weapon.uwId == "2");
		Assert.True(UICamera.Click(second.transform.Find("Button").gameObject));
		Assert.True(UICamera.Click(list.transform.Find("Button Decide").gameObject));

		Assert.True(OutGameTests.RunUntil(() => InnTests.InnState(inn) == UI_Inn.State.InnTop));
		Assert.Contains(server.Requests, line => line.StartsWith("ajax/deck/updateequipment") && line.Contains("\"uwid\":\"2\""));
		Assert.Equal("2", Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandLeaderUnit.Weapon.uwId);

		// The type's default weapon, picked and decided, takes the stock weapon off again.
		Assert.True(UICamera.Click(inn.GetComponentInChildren<UI_UnitBar>().m_ButtonChangeWeapon.gameObject));
		Assert.True(OutGameTests.RunUntil(() => list.GetComponentsInChildren<UI_WeaponEditListItem>().Count(i => i.m_TextureImage.gameObject.activeSelf) == 3));
		UI_WeaponEditListItem standard = list.GetComponentsInChildren<UI_WeaponEditListItem>().Single(i => i.m_Weapon.uwId == "0");
		Assert.True(UICamera.Click(standard.transform.Find("Button").gameObject));
		Assert.True(UICamera.Click(list.transform.Find("Button Decide").gameObject));
		Assert.True(OutGameTests.RunUntil(() => InnTests.InnState(inn) == UI_Inn.State.InnTop
			&& Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandLeaderUnit.Weapon.uwId == "0"));
		Assert.Equal("", errors.ToString());
	}

	// The unit detail of the unit in front, dragged on its parameter page, shows its skill page (the full picture
	// slides out, the evolved one in); dragged back, the parameter page and the full picture again. A tap and the
	// turns move the pages across only.
	[Fact]
	public void ADragOnTheUnitDetailTurnsToItsSkillPageAndBack()
	{
		OutGameTests.OpenArea();
		UI_Inn inn = OpenInn();
		Assert.True(UICamera.Click(inn.GetComponentInChildren<UI_UnitBar>().GetComponentInChildren<UI_UnitListItem>().gameObject));
		UI_UnitDetail detail = Singleton<OutGameManager>.I.Menu.UnitDetail;
		Transform pages = detail.transform.Find("Anchor Page/Page Panel/Grid");
		Transform full = detail.transform.Find("Anchor Image Full");
		Assert.True(OutGameTests.RunUntil(() => pages.Find("Page Skill").gameObject.activeSelf));

		Assert.True(UICamera.Click(pages.Find("Page Param").gameObject));
		Assert.Equal(Vector3.zero, pages.parent.localPosition);
		QuestTests.DragAcross(pages.Find("Page Param").gameObject, new Vector2(-400f, 0f));
		Assert.Equal("Page Skill", pages.GetComponent<UICenterOnChild>().centeredObject.name);
		Assert.Equal(0f, pages.parent.localPosition.y);
		Assert.True(OutGameTests.RunUntil(() => full.localPosition.x == -1000f && detail.transform.Find("Anchor Image Special").localPosition.x == 0f));
		QuestTests.DragAcross(pages.Find("Page Skill").gameObject, new Vector2(400f, 0f));
		Assert.Equal("Page Param", pages.GetComponent<UICenterOnChild>().centeredObject.name);
		Assert.Equal(Vector3.zero, pages.parent.localPosition);
		Assert.True(OutGameTests.RunUntil(() => full.localPosition.x == 0f));
		Assert.Equal("", errors.ToString());
	}

	// The card trade lists the server's prizes; the one picked stands in the slot, and deciding asks for
	// the materials, of which a new player has none; cancelling goes back to the prizes, then to the top.
	[Fact]
	public void TheCardTradeShowsThePrizesAndAsksForTheirMaterials()
	{
		OutGameTests.OpenArea();
		// The characters of the lists carry their type's default weapon, which a returning player's title
		// screen loads.
		bool loaded = false;
		Singleton<NetworkManager>.I.Request<DefaultWeaponModel>(DefaultWeaponModel.URL, ret =>
		{
			Singleton<GlobalDataManager>.I.m_Environment.defaultWeapons = ret.result;
			loaded = true;
		});
		Assert.True(OutGameTests.RunUntil(() => loaded));
		UI_Inn inn = OpenInn();

		Assert.True(UICamera.Click(inn.MenuInnTop.transform.Find("Pivot Chara Trade/Button (CharaTrade) Inn").gameObject));
		UI_CardTradePrizeList prizes = inn.GetComponentsInChildren<UI_CardTradePrizeList>(true).Single();
		Assert.True(OutGameTests.RunUntil(() => prizes.gameObject.activeInHierarchy && prizes.GetComponentsInChildren<UI_UnitListItem>().Length == 2));
		Assert.Equal(new[] { "Knight", "Swordmaster" }, prizes.GetComponentsInChildren<UI_UnitListItem>().Select(i => i.m_Unit.Card.name).OrderBy(n => n));
		Assert.Equal("2 cards of rarity 4 or more", Label(prizes, "Label HeadLine").text);

		UI_UnitListItem knight = prizes.GetComponentsInChildren<UI_UnitListItem>().Single(i => i.m_Unit.Card.name == "Knight");
		Assert.True(UICamera.Click(knight.gameObject));
		Assert.Equal("Knight", Label(prizes, "Slots/Slot 0/Unit/UI_UnitListItemTradePrize(Clone)/Label Name").text);
		Assert.True(UICamera.Click(prizes.transform.Find("Button Decide").gameObject));

		UI_CardTradeMaterialList materials = inn.GetComponentsInChildren<UI_CardTradeMaterialList>(true).Single();
		Assert.True(OutGameTests.RunUntil(() => materials.gameObject.activeInHierarchy));
		Assert.Equal("2", Label(materials, "Label HeadLine Max").text);
		Assert.Empty(materials.GetComponentsInChildren<UI_UnitListItem>().Where(i => i.transform.parent.name != "Unit"));
		Assert.False(materials.transform.Find("Button Decide").GetComponent<UIButton>().isEnabled);

		Assert.True(UICamera.Click(materials.transform.Find("Button Cancel").gameObject));
		Assert.True(OutGameTests.RunUntil(() => prizes.gameObject.activeInHierarchy && !materials.gameObject.activeInHierarchy));
		Assert.Equal(2, server.Requests.Count(line => line.StartsWith("ajax/deck/cardtradelist")));
		Assert.True(UICamera.Click(prizes.transform.Find("Button Cancel").gameObject));
		Assert.True(OutGameTests.RunUntil(() => InnTests.InnState(inn) == UI_Inn.State.InnTop));
		Assert.Equal("", errors.ToString());
	}
}
