using System.Linq;
using UnityEngine;
using Xunit;

// The unit detail and the unit enhance tree as the player reaches them from the inn's top: the unit bar's icon
// opens the detail of the unit in front, its soul board button the enhance tree, where opening a node takes
// its soul on the server and raises the card's parameters.
public class EnhanceTests : ScreenTest
{
	// Souls as a cleared quest pays them.
	static void EarnSouls(int soul)
	{
		bool paid = false;
		Singleton<NetworkManager>.I.Request<QuestCompleteSendParam, QuestCompleteModel>("ajax/quest/complete", new QuestCompleteSendParam { soul = soul }, ret =>
		{
			Singleton<GlobalDataManager>.I.m_Player.status = ret.result.userStatus.after;
			paid = true;
		});
		Assert.True(OutGameTests.RunUntil(() => paid));
	}

	static UI_UnitEnhanceTree OpenTree(UI_Inn inn)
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
		UILabel name = detail.transform.Find("Page Panel/Grid/Page Param/Label Name").GetComponent<UILabel>();
		Assert.True(OutGameTests.RunUntil(() => name.text == "Hero"));
		Assert.Equal("1", detail.transform.Find("Label Level").GetComponent<UILabel>().text);
		Assert.Contains(server.Requests, line => line.StartsWith("ajax/deck/usercarddetail") && line.Contains("\"ucId\":\"1\""));

		Assert.True(UICamera.Click(detail.transform.Find("Button (btn_no)").gameObject));
		Assert.False(detail.gameObject.activeInHierarchy);
		Assert.True(manager.Menu.IsActiveBottomMenu());
		Assert.Equal("", errors.ToString());
	}

	[Fact]
	public void OpeningANodeOfTheTreeTakesItsSoulsAndRaisesTheCard()
	{
		UI_Inn inn = InnTests.OpenInn();
		EarnSouls(40);
		UI_UnitEnhanceTree tree = OpenTree(inn);
		Assert.Equal(new[] { "HP +20", "ATK +5", "DEF +5", "Combo +1" }, tree.labelRoot.GetComponentsInChildren<UI_UnitEnhanceTreeItemLabel>().Select(l => l.text.text));

		// The ATK node comes after the unopened HP node: both are opened together, for both their souls.
		UI_UnitEnhanceTreeItem attack = tree.m_UnitEnhanceTreeItems.Single(i => i.m_Skill.no == 2);
		Assert.True(UICamera.Click(attack.gameObject));
		UI_UnitEnhanceDetail detail = tree.m_Menu.m_UI_UnitEnhanceDetail;
		Assert.Equal("HP +20\nATK +5", detail.transform.Find("Label Effect Names").GetComponent<UILabel>().text);
		Assert.Equal("30", detail.transform.Find("Label Soul").GetComponent<UILabel>().text);
		Assert.True(UICamera.Click(detail.transform.Find("Button Normal").gameObject));
		Assert.True(OutGameTests.RunUntil(() => attack.m_Skill.IsLearned() && attack.m_PrevItem.m_Skill.IsLearned()));

		Assert.Equal(10, Singleton<GlobalDataManager>.I.m_Player.status.soul);
		Assert.Equal(20, (int)Singleton<GlobalDataManager>.I.m_Player.stockCards.Single(c => c.ucId == "1").addHp);
		Assert.Equal(120, tree.m_Unit.SkilledHP);
		OutGameTests.RunUntil(() => false);
		Assert.Equal("120", tree.m_Menu.menus[0].parameters[3].currentValue.text);

		// Back closes the tree and brings the inn's top back.
		Assert.True(UICamera.Click(tree.m_Menu.m_ButtonBack));
		Assert.True(OutGameTests.RunUntil(() => tree == null));
		Assert.True(inn.InnBG.activeSelf);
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
}
