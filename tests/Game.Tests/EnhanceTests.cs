using System.Linq;
using UnityEngine;
using Xunit;

// The unit detail and the unit enhance tree as the player reaches them from the inn's top: the unit bar's icon
// opens the detail of the unit in front, its soul board button the enhance tree (where souls open its nodes:
// PartyTests).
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
		UILabel name = detail.transform.Find("Page Panel/Grid/Page Param/Label Name").GetComponent<UILabel>();
		Assert.True(OutGameTests.RunUntil(() => name.text == "Hero"));
		Assert.Equal("1", detail.transform.Find("Label Level").GetComponent<UILabel>().text);
		Assert.Contains(server.Requests, line => line.StartsWith("ajax/deck/usercarddetail") && line.Contains("\"ucId\":\"1\""));

		Assert.True(UICamera.Click(detail.transform.Find("Button (btn_no)").gameObject));
		Assert.False(detail.gameObject.activeInHierarchy);
		Assert.True(manager.Menu.IsActiveBottomMenu());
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
