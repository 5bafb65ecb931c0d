using System;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

// The inn as the game reaches it: the menu's deck button from the area screen opens the room with the player's
// party from the server, the deck edit shows and saves the hand, and the menu's quest button goes back.
public class InnTests : ScreenTest
{
	internal static UI_Inn.State InnState(UI_Inn inn)
	{
		var context = (UI_Inn.StateContext)typeof(UI_Inn).GetField("m_StateContext", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(inn);
		return context.m_CurrentState;
	}

	// The area screen, then the inn's top by the menu's deck button.
	internal static UI_Inn OpenInn() => OpenInn(() => OutGameTests.OpenArea());

	// The inn's top by the deck button of the area screen that openArea reaches.
	internal static UI_Inn OpenInn(Func<UI_Area> openArea)
	{
		openArea();
		OutGameManager manager = Singleton<OutGameManager>.I;
		Assert.True(UICamera.Click(manager.Menu.transform.Find("Button (btn_bottom_deck)").gameObject));
		Assert.True(OutGameTests.RunUntil(() => manager.GetCurrentScene() == OutGameManager.Scene.Inn && manager.Inn != null && InnState(manager.Inn) == UI_Inn.State.InnTop));
		return manager.Inn;
	}

	internal static UI_UnitEditList OpenDeckEdit(UI_Inn inn)
	{
		Assert.True(UICamera.Click(inn.MenuInnTop.ButtonDeckEdit.gameObject));
		UI_UnitEditList list = inn.GetComponentsInChildren<UI_UnitEditList>(true)[0];
		Assert.True(OutGameTests.RunUntil(() => InnState(inn) == UI_Inn.State.InnCardEdit && list.SelectUnitListItems[0].gameObject.activeInHierarchy));
		return list;
	}

	[Fact]
	public void TheDeckButtonOpensTheInnWithThePartyAndTheDeckEditSavesTheHand()
	{
		UI_Inn inn = OpenInn();
		OutGameManager manager = Singleton<OutGameManager>.I;

		// The leader of the deck the register answer gave stands in front, named on the unit bar.
		UI_UnitBar bar = inn.GetComponentInChildren<UI_UnitBar>();
		Assert.Equal("Hero", bar.transform.Find("Label Name").GetComponent<UILabel>().text);
		Assert.NotNull(inn.InnBG.transform.Find("CharacterParent0").GetComponentInChildren<Player>());

		// The deck edit holds the leader in the first place; deciding saves the hand and goes back to the top.
		UI_UnitEditList list = OpenDeckEdit(inn);
		Assert.Equal("Hero", list.SelectUnitListItems[0].transform.Find("Label Name").GetComponent<UILabel>().text);
		Assert.True(UICamera.Click(list.transform.Find("Button Decide").gameObject));
		Assert.True(OutGameTests.RunUntil(() => InnState(inn) == UI_Inn.State.InnTop));
		Assert.Contains(server.Requests, line => line.StartsWith("ajax/deck/updatedeck") && line.Contains("\"ueid0\":\"1\""));
		Assert.Equal("1", Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandLeaderUnit.ueId);

		Assert.True(UICamera.Click(manager.Menu.transform.Find("Button (btn_bottom_quest)").gameObject));
		Assert.True(OutGameTests.RunUntil(() => manager.GetCurrentScene() == OutGameManager.Scene.Area && !manager.IsChangingScene()));
		Assert.False(inn.gameObject.activeSelf);
		Assert.DoesNotContain("Exception", errors.ToString());
	}

	// Leaving while the deck edit is open: the scene change waits for the edit to be given up, no deck is sent.
	[Fact]
	public void LeavingFromTheDeckEditGivesItUpAndGoesBackToTheArea()
	{
		UI_Inn inn = OpenInn();
		OutGameManager manager = Singleton<OutGameManager>.I;
		OpenDeckEdit(inn);

		Assert.True(UICamera.Click(manager.Menu.transform.Find("Button (btn_bottom_quest)").gameObject));
		Assert.True(OutGameTests.RunUntil(() => manager.GetCurrentScene() == OutGameManager.Scene.Area && !manager.IsChangingScene()));
		Assert.Equal(UI_Inn.State.None, InnState(inn));
		Assert.DoesNotContain(server.Requests, line => line.StartsWith("ajax/deck/updatedeck"));
		Assert.DoesNotContain("Exception", errors.ToString());
	}
}
