using UnityEngine;
using UnityEngine.Host;
using Xunit;

// The story's scenes as the game reaches them: the dream after the start-up download, the intro in place of the
// area during the first quest's tutorial, and the explore screen from the area's explore button.
public class StoryTests : ScreenTest
{
	// A new player whose tutorial stands at the dream quest: after the start-up download the dream opens, takes
	// the dream's unit from the server as the deck's leader and generates the dream quest; its prologue and
	// cutscene run to their end and lead into the quest.
	[Fact]
	public void TheDreamOpensForANewPlayerAndStartsTheDreamQuest()
	{
		UI_Title title = OutGameTests.OpenTitle();
		GlobalDataManager data = Singleton<GlobalDataManager>.I;
		data.m_Tutorial.step = (int)Tutorial.Step.QuestDream;
		Assert.True(UICamera.Click(title.transform.Find("Button (btn_start)").gameObject));
		// The start-up download ends with its dialog, whose OK goes on.
		UI_Common common = Singleton<UIManager>.I.CommonUI;
		Assert.True(OutGameTests.RunUntil(() => common.IsOpenDialog()));
		Assert.True(UICamera.Click(common.CurrentDialog.transform.Find("Anchor/Button OK").gameObject));
		OutGameManager manager = Singleton<OutGameManager>.I;
		Assert.True(OutGameTests.RunUntil(() => UnityEngine.Object.FindObjectOfType<UI_Dream>() != null));
		Assert.Equal(OutGameManager.Scene.Dream, manager.GetCurrentScene());

		Assert.True(OutGameTests.RunUntil(() => manager.GetCurrentScene() == OutGameManager.Scene.GoToInGame));
		Assert.Contains(server.Requests, line => line.StartsWith("ajax/quest/generate") && line.Contains("\"qid\":9999999") && line.Contains("\"fcid\":100001"));
		Assert.Equal(100001, data.m_Player.CurrentDeck.HandLeaderUnit.Card.cId);
		Assert.Null(data.m_HelperInfo);
		Assert.Equal("Tutorial_Quest_1_Stage_1", data.m_CurrentGeneratedQuest.stageDatas[0].ev);
		Assert.Equal(string.Empty, errors.ToString());
	}

	// In the first quest's tutorial the area screen gives way to the intro, which loads the first quest with the
	// server's NPC as helper and generates it with the tutorial's stage events before going into the quest.
	[Fact]
	public void TheFirstQuestTutorialTurnsTheAreaIntoTheIntro()
	{
		OutGameTests.OpenArea();
		GlobalDataManager data = Singleton<GlobalDataManager>.I;
		data.m_Tutorial.step = (int)Tutorial.Step.Quest1st;
		OutGameManager manager = Singleton<OutGameManager>.I;
		manager.ChangeScene(OutGameManager.Scene.Area);
		Assert.True(OutGameTests.RunUntil(() => UnityEngine.Object.FindObjectOfType<UI_Intro>() != null));
		Assert.Equal(OutGameManager.Scene.Intro, manager.GetCurrentScene());

		Assert.True(OutGameTests.RunUntil(() => manager.GetCurrentScene() == OutGameManager.Scene.GoToInGame));
		Assert.Contains(server.Requests, line => line.StartsWith("ajax/quest/generate") && line.Contains("\"qid\":1,"));
		Assert.Equal("Guide", data.m_HelperInfo.userInfo.name);
		Assert.Equal(1, data.m_CurrentQuest.questId);
		Assert.Equal("Tutorial_Quest_1_Stage_3", data.m_CurrentGeneratedQuest.stageDatas[2].ev);
		Assert.Equal(string.Empty, errors.ToString());
	}

	// A talk script with a command that this version does not know asks for an update instead of playing the lines
	// before it.
	[Fact]
	public void ATalkScriptWithAnUnknownCommandAsksForAnUpdate()
	{
		OutGameTests.OpenTitle();
		UI_Common common = Singleton<UIManager>.I.CommonUI;
		bool played = false;
		typeof(UI_Talk).GetMethod("ParseEventData", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
			.Invoke(common.Talk, new object[] { "FADE,IN,1,BLACK\nNEWCOMMAND,C", (System.Action)(() => played = true) });
		Assert.False(played);
		Assert.True(common.IsOpenDialog());
		Assert.Equal(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WARN_SCRIPT_NO_COMPATIBLE), common.CurrentDialog.transform.Find("Anchor/Label Body").GetComponent<UILabel>().text);
	}

	// With the explore open and its shortcut shown, the area's explore button opens the explore screen: the
	// server's explores stand in its list, choosing one shows its request over the decks, an empty deck cannot
	// set out, and the menu's quest button goes back to the area.
	[Fact]
	public void TheAreaOpensTheExploreListFromTheServer()
	{
		OutGameTests.OpenArea();
		Singleton<GlobalDataManager>.I.m_Config.isShowExploreShortCut = true;
		OutGameManager manager = Singleton<OutGameManager>.I;
		Assert.True(OutGameTests.RunUntil(() => UnityEngine.Object.FindObjectOfType<UI_Area>() != null && !manager.IsChangingScene()
			&& UnityEngine.Object.FindObjectOfType<UI_Area>().m_MapInfo.m_ButtonExplore.gameObject.activeInHierarchy));
		UI_Area area = UnityEngine.Object.FindObjectOfType<UI_Area>();
		Assert.True(UICamera.Click(area.m_MapInfo.m_ButtonExplore.gameObject));
		Assert.True(OutGameTests.RunUntil(() => UnityEngine.Object.FindObjectOfType<UI_Explore>() != null && !manager.IsChangingScene()
			&& UnityEngine.Object.FindObjectOfType<UI_Explore>().transform.Find("Menu/List/Panel").childCount > 0));
		Assert.Equal(OutGameManager.Scene.Explore, manager.GetCurrentScene());
		UI_Explore explore = UnityEngine.Object.FindObjectOfType<UI_Explore>();

		Assert.True(UICamera.Click(explore.transform.Find("Menu/Top/TopBtn").gameObject));
		Assert.True(OutGameTests.RunUntil(() => explore.transform.Find("Menu/List").gameObject.activeSelf));
		UI_ExploreListItem item = explore.transform.Find("Menu/List/Panel").GetComponentInChildren<UI_ExploreListItem>();
		Assert.Equal("Explore 1", item.transform.Find("Label Name").GetComponent<UILabel>().text);

		Assert.True(UICamera.Click(item.gameObject));
		Assert.True(explore.transform.Find("Menu/Deck").gameObject.activeSelf);
		Assert.Equal("Explore 1", explore.transform.Find("Menu/Deck/Info/Main/Label Title").GetComponent<UILabel>().text);
		Assert.False(UICamera.Click(explore.transform.Find("Menu/Deck/Button (btn_challenge) Deck").gameObject));

		Assert.True(UICamera.Click(manager.Menu.transform.Find("Button (btn_bottom_quest)").gameObject));
		Assert.True(OutGameTests.RunUntil(() => manager.GetCurrentScene() == OutGameManager.Scene.Area && explore == null));
		Assert.Contains(server.Requests, line => line.StartsWith("ajax/explore/list"));
		Assert.Equal(string.Empty, errors.ToString());
	}
}
