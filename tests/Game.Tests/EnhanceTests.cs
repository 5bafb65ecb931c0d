using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

// The unit detail and the unit enhance tree as the player reaches them from the inn's top: the unit bar's icon
// opens the detail of the unit in front, whose full picture zooms by a tap, its soul board button the enhance tree
// (where souls open its nodes: PartyTests), whose board a touch scrolls.
public class EnhanceTests : ScreenTest
{
	internal static UI_UnitEnhanceTree OpenTree(UI_Inn inn)
	{
		Assert.True(UICamera.Click(inn.GetComponentInChildren<UI_UnitBar>().m_ButtonSoulBoard.gameObject));
		Assert.True(OutGameTests.RunUntil(() => inn.GetComponentInChildren<UI_UnitEnhanceTree>() != null && inn.GetComponentInChildren<UI_UnitEnhanceTree>().m_UnitEnhanceTreeItems.Count == 4));
		return inn.GetComponentInChildren<UI_UnitEnhanceTree>();
	}

	[Fact]
	public void TheUnitBarsIconOpensTheDetailOfTheUnitInFront()
	{
		UI_Inn inn = InnTests.OpenInn();
		OutGameManager manager = Singleton<OutGameManager>.I;
		Assert.True(UICamera.Click(inn.GetComponentInChildren<UI_UnitBar>().GetComponentInChildren<UI_UnitListItem>().gameObject));
		UI_UnitDetail detail = manager.Menu.UnitDetail;
		UILabel name = detail.transform.Find("Anchor Page/Page Panel/Grid/Page Param/Label Name").GetComponent<UILabel>();
		Assert.True(OutGameTests.RunUntil(() => name.text == "Hero"));
		Assert.Equal("1", detail.transform.Find("Label Level").GetComponent<UILabel>().text);
		Assert.Contains(server.Requests, line => line.StartsWith("ajax/deck/usercarddetail") && line.Contains("\"ucId\":\"1\""));

		Assert.True(UICamera.Click(detail.transform.Find("Button (btn_no)").gameObject));
		Assert.False(detail.gameObject.activeInHierarchy);
		Assert.True(manager.Menu.IsActiveBottomMenu());
		Assert.Equal("", errors.ToString());
	}

	// A detail request the server refuses (here for a lost session) asks to retry; retried with Yes, the detail
	// stands, and back gives the menus closed for it back.
	[Fact]
	public void TheRetriedDetailStillGivesItsMenusBack()
	{
		UI_Inn inn = InnTests.OpenInn();
		OutGameManager manager = Singleton<OutGameManager>.I;
		GlobalDataManager.Account account = Singleton<GlobalDataManager>.I.m_Account;
		string token = account.token;
		account.token = "sid=lost";
		Assert.True(UICamera.Click(inn.GetComponentInChildren<UI_UnitBar>().GetComponentInChildren<UI_UnitListItem>().gameObject));
		UI_Common common = Singleton<UIManager>.I.CommonUI;
		Assert.True(OutGameTests.RunUntil(() => common.IsOpenDialog()));
		account.token = token;
		Assert.True(UICamera.Click(common.CurrentDialog.transform.Find("Anchor/Button Yes").gameObject));
		UI_UnitDetail detail = manager.Menu.UnitDetail;
		UILabel name = detail.transform.Find("Anchor Page/Page Panel/Grid/Page Param/Label Name").GetComponent<UILabel>();
		Assert.True(OutGameTests.RunUntil(() => name.text == "Hero"));

		Assert.True(UICamera.Click(detail.transform.Find("Button (btn_no)").gameObject));
		Assert.True(manager.Menu.IsActiveBottomMenu());
		Assert.Equal("", errors.ToString());
	}

	// With weapon skills open (the state's isWeaponSkillOpen), the unit's detail is the weapon-skill layout: it asks
	// usercarddetailweaponskill for the details of the weapon's skills, which its skill button then shows.
	[Fact]
	public void WithWeaponSkillsOpenTheDetailShowsTheWeaponsSkills()
	{
		System.Action<JsonNode> withTheSword = OutGameTests.WithTheDrawnSword(user =>
		{
			user["userStatus"]["tutorial"]["step"] = (int)Tutorial.Step.NotTutorial;
			user["userStatus"]["isWeaponSkillOpen"] = true;
		});
		UI_Inn inn = InnTests.OpenInn(() => OutGameTests.EnterArea(OutGameTests.OpenTitleOf(user =>
		{
			withTheSword(user);
			JsonNode sword = user["weapons"][0];
			sword["wsType1"] = 1;
			sword["wsName1"] = "Cross Slash";
			sword["wsType2"] = 2;
			sword["wsName2"] = "Attack Up";
			sword["weaponDetail"] = new JsonObject { ["wsId1"] = 101, ["wsSp1"] = 30, ["wsDesc1"] = "Two cuts in a cross" };
		})));
		UI_Menu menu = Singleton<OutGameManager>.I.Menu;
		Assert.True(UICamera.Click(inn.GetComponentInChildren<UI_UnitBar>().GetComponentInChildren<UI_UnitListItem>().gameObject));
		Assert.Equal("UI_UnitDetail_v2(Clone)", menu.UnitDetail.name);
		Transform weapon = menu.UnitDetail.transform.Find("Page Panel/Grid/Page Param/Weapon");
		Assert.True(OutGameTests.RunUntil(() => weapon.gameObject.activeInHierarchy && weapon.Find("Label Name").GetComponent<UILabel>().text == "Sword"));
		Assert.Contains(server.Requests, line => line.StartsWith("ajax/deck/usercarddetailweaponskill") && line.Contains("\"wId\":10001"));

		Assert.True(UICamera.Click(weapon.Find("Button WeaponSkillDetail").gameObject));
		Assert.True(menu.IsWeaponDetailOpen);
		Transform skills = menu.GetComponentInChildren<UI_WeaponSkillDetail>().transform;
		Assert.Equal("Cross Slash", skills.Find("Weapon Skills/Skill 1/Action/Label Name").GetComponent<UILabel>().text);
		Assert.Equal("Two cuts in a cross", skills.Find("Weapon Skills/Skill 1/Action/Detail/Label Description").GetComponent<UILabel>().text);
		Assert.Equal("30", skills.Find("Weapon Skills/Skill 1/Action/Detail/Label Cost").GetComponent<UILabel>().text);
		Assert.Equal("Attack Up", skills.Find("Weapon Skills/Skill 2/Auto/Label Name").GetComponent<UILabel>().text);
		Assert.True(UICamera.Click(skills.Find("Button Close").gameObject));
		Assert.False(menu.IsWeaponDetailOpen);
	}

	// A tap on the unit's full picture zooms it and hides the pages; the next brings them back.
	[Fact]
	public void TheUnitsFullPictureZoomsByATap()
	{
		UI_Inn inn = InnTests.OpenInn();
		Assert.True(UICamera.Click(inn.GetComponentInChildren<UI_UnitBar>().GetComponentInChildren<UI_UnitListItem>().gameObject));
		Transform detail = Singleton<OutGameManager>.I.Menu.UnitDetail.transform;
		Transform picture = detail.Find("Anchor Image Full/Texture Full Chara");
		Assert.True(OutGameTests.RunUntil(() => picture.gameObject.activeInHierarchy));
		foreach (bool zoomed in new[] { true, false })
		{
			Assert.True(UICamera.Click(picture.gameObject));
			Assert.Equal(!zoomed, detail.Find("Anchor Page").gameObject.activeSelf);
			EngineLoop.Run(20);
			Assert.Equal(zoomed ? Vector3.one : Vector3.one * 0.8f, picture.localScale);
		}
		Assert.Equal("", errors.ToString());
	}

	// A touch on the board, as it starts a scroll, closes the open node's detail.
	[Fact]
	public void ATouchOnTheSoulBoardClosesTheNodesDetail()
	{
		UI_UnitEnhanceTree tree = OpenTree(InnTests.OpenInn());
		Assert.True(UICamera.Click(tree.m_UnitEnhanceTreeItems[1].gameObject));
		Assert.NotNull(tree.m_Menu.m_UI_UnitEnhanceDetail);
		EngineLoop.Run(20);
		Assert.True(UICamera.Click(tree.transform.Find("Scroll View").gameObject));
		Assert.True(OutGameTests.RunUntil(() => tree.m_Menu.m_UI_UnitEnhanceDetail == null));
		Assert.Equal("", errors.ToString());
	}

	// A limit break wants its stone: without one the rune only says so, and nothing is sent.
	[Fact]
	public void TheLimitBreakWithoutItsStoneIsRefusedBeforeAsking()
	{
		UI_Inn inn = InnTests.OpenInn();
		UI_UnitEnhanceTree tree = OpenTree(inn);
		Assert.True(UICamera.Click(tree.m_Menu.limitBreakButton.gameObject));
		UI_UnitEnhanceLimitBreakDetail limitBreak = tree.m_Menu.m_UI_UnitEnhanceLimitBreakDetail;
		Assert.Equal("0/1", limitBreak.transform.Find("Button Rune 0/Label Num").GetComponent<UILabel>().text);

		Assert.True(UICamera.Click(limitBreak.transform.Find("Button Rune 0").gameObject));
		OutGameTests.RunUntil(() => false);
		Assert.True(Singleton<UIManager>.I.CommonUI.IsOpenDialog());
		Assert.DoesNotContain(server.Requests, line => line.StartsWith("ajax/deck/exceed"));
		Assert.Equal(0, (int)Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandLeaderUnit.Card.exceedCnt);
		Assert.Equal("", errors.ToString());
	}

	// From four limit breaks on, the limit break's preview tints the parameter rows but Combo green, frame after
	// frame; cancelled, they are white again.
	[Fact]
	public void TheLimitBreakPreviewOfFourBreaksTintsTheRows()
	{
		UI_UnitEnhanceTree tree = OpenTree(InnTests.OpenInn(() => OutGameTests.OpenArea(user => user["cards"][0]["exceedCnt"] = 4)));
		Assert.True(UICamera.Click(tree.m_Menu.limitBreakButton.gameObject));
		EngineLoop.Run(5);
		var rows = tree.m_Menu.menus[0].parameters;
		Assert.Equal(new Color(0.5f, 1, 0.5f, 1), rows[3].currentValue.color);
		Assert.Equal(Color.white, rows[5].currentValue.color);

		Assert.True(UICamera.Click(tree.m_Menu.m_UI_UnitEnhanceLimitBreakDetail.transform.Find("Button Cancel").gameObject));
		EngineLoop.Run(5);
		Assert.Equal(Color.white, rows[3].currentValue.color);
		Assert.Equal("", errors.ToString());
	}
}
