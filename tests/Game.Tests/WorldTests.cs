using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

// The world map, reached from the area screen's map button: it shows the areas of the current area's page
// from the server's world list, and a tap on one goes back to the area screen with that area current.
public class WorldTests : ScreenTest
{
	[Fact]
	public void TheMapButtonOpensTheWorldAndAnAreaTapGoesBackToThatArea()
	{
		UI_Area area = OutGameTests.OpenArea();
		OutGameManager manager = Singleton<OutGameManager>.I;
		Assert.True(UICamera.Click(area.transform.Find("Map/Buttons/Button (btn_back) Map").gameObject));
		Assert.True(OutGameTests.RunUntil(() => manager.GetCurrentScene() == OutGameManager.Scene.World && !manager.IsChangingScene()
			&& UnityEngine.Object.FindObjectOfType<UI_World>() != null && UnityEngine.Object.FindObjectOfType<UI_World>().transform.Find("Area List").childCount > 0));
		Assert.True(area == null);

		// The server's one world holds areas 1 to 3, the first page.
		Transform list = UnityEngine.Object.FindObjectOfType<UI_World>().transform.Find("Area List");
		Assert.Equal(3, list.childCount);
		Assert.Equal("Area 2", list.GetChild(1).GetComponentInChildren<UILabel>().text);

		Singleton<GlobalDataManager>.I.m_CurrentArea = null;
		Assert.True(UICamera.Click(list.GetChild(1).gameObject));
		Assert.True(OutGameTests.RunUntil(() => manager.GetCurrentScene() == OutGameManager.Scene.Area && !manager.IsChangingScene()
			&& UnityEngine.Object.FindObjectOfType<UI_Area>() != null));
		Assert.Null(UnityEngine.Object.FindObjectOfType<UI_World>());
		Assert.Equal(2, Singleton<GlobalDataManager>.I.m_CurrentArea.areaId);
		Assert.Equal(2, Singleton<GlobalDataManager>.I.m_CommonSaveData.lastAreaId);
		Assert.Equal("", errors.ToString());
	}

	// Quest 7 of area 2, reached through the world map and cleared, brings the review dialog on the way back to the
	// area; its back button closes it.
	internal static UI_Area OpenAreaTwo()
	{
		return OpenAreaTwo(OutGameTests.OpenArea());
	}

	// Area 2, reached from the area screen through the world map.
	internal static UI_Area OpenAreaTwo(UI_Area area)
	{
		return OpenWorldArea(area, 1);
	}

	// The world map's area at that place of its list, reached from the area screen.
	internal static UI_Area OpenWorldArea(UI_Area area, int index)
	{
		OutGameManager manager = Singleton<OutGameManager>.I;
		Assert.True(UICamera.Click(area.transform.Find("Map/Buttons/Button (btn_back) Map").gameObject));
		Assert.True(OutGameTests.RunUntil(() => UnityEngine.Object.FindObjectOfType<UI_World>() != null && UnityEngine.Object.FindObjectOfType<UI_World>().transform.Find("Area List").childCount > index));
		Assert.True(UICamera.Click(UnityEngine.Object.FindObjectOfType<UI_World>().transform.Find("Area List").GetChild(index).gameObject));
		Assert.True(OutGameTests.RunUntil(() => manager.GetCurrentScene() == OutGameManager.Scene.Area && !manager.IsChangingScene() && UnityEngine.Object.FindObjectOfType<UI_AreaLocation>() != null));
		return UnityEngine.Object.FindObjectOfType<UI_Area>();
	}

	[Fact]
	public void ClearingQuestSevenOfAreaTwoOpensTheReviewDialog()
	{
		QuestTests.StartQuest(OpenAreaTwo());
		Assert.Contains(server.Requests, line => line.StartsWith("ajax/quest/generate") && line.Contains("\"qid\":7,"));
		Assert.Null(UnityEngine.Object.FindObjectOfType<UI_ReviewDialog>());
		QuestTests.LeaveTheResult(QuestTests.KillTheMonsterToTheResult());
		Assert.True(QuestTests.RunLongUntil(() => UnityEngine.Object.FindObjectOfType<UI_ReviewDialog>() != null));
		UI_ReviewDialog review = UnityEngine.Object.FindObjectOfType<UI_ReviewDialog>();
		Assert.True(UICamera.Click(review.transform.Find("Anchor/Button Back").gameObject));
		Assert.True(OutGameTests.RunUntil(() => review == null));
		Assert.Equal("", errors.ToString());
	}

	// An area that the state gives a clear card ends with its last quest: quest 7's clear plays area 2's clear talk and
	// then its clear, which shows the card that joined the player; OK goes to the world map, and area 2 is entered again
	// without it.
	[Fact]
	public void ClearingAnAreasLastQuestPlaysItsClearWithItsCardAndOkGoesToTheWorld()
	{
		UI_Area area = OpenAreaTwo(OutGameTests.OpenArea(user => user.Root["areaClearCards"] = JsonNode.Parse("{\"2\":{\"cId\":10300200,\"name\":\"Ranger\",\"rar\":3}}")));
		QuestTests.StartQuest(area);
		QuestTests.LeaveTheResult(QuestTests.KillTheMonsterToTheResult());
		Assert.True(QuestTests.RunLongUntil(() => Object.FindObjectOfType<UI_AreaClear>() != null));
		Transform message = Object.FindObjectOfType<UI_AreaClear>().transform.Find("Message");
		Assert.True(OutGameTests.RunUntil(() => message.gameObject.activeInHierarchy && message.localScale == Vector3.one));
		EngineLoop.Run(5);
		Assert.Equal("Ranger", Singleton<GlobalDataManager>.I.m_CurrentArea.questList.areaClear.card.name);
		Assert.Contains(Singleton<GlobalDataManager>.I.m_Player.stockCards, card => card.cardId == 10300200);
		Assert.True(UICamera.Click(message.Find("Button OK").gameObject));
		OutGameManager manager = Singleton<OutGameManager>.I;
		Assert.True(OutGameTests.RunUntil(() => manager.GetCurrentScene() == OutGameManager.Scene.World && !manager.IsChangingScene()
			&& Object.FindObjectOfType<UI_World>() != null && Object.FindObjectOfType<UI_World>().transform.Find("Area List").childCount > 1));
		Assert.Null(Object.FindObjectOfType<UI_AreaClear>());

		Assert.True(UICamera.Click(Object.FindObjectOfType<UI_World>().transform.Find("Area List").GetChild(1).gameObject));
		Assert.True(QuestTests.RunLongUntil(() => Object.FindObjectOfType<UI_ReviewDialog>() != null));
		Assert.Null(Object.FindObjectOfType<UI_AreaClear>());
		Assert.Equal("", errors.ToString());
	}
}
