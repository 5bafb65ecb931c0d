using System.Linq;
using UnityEngine.Host;
using Xunit;

// A new player's tutorial: the step comes from the server with the player's status and decides where the start
// leads; the server keeps it, so a player that stops resumes at the same step.
public class TutorialTests : ScreenTest
{
	static bool InDreamQuest() => Singleton<OutGameManager>.IsValid() && Singleton<OutGameManager>.I.GetCurrentScene() == OutGameManager.Scene.GoToInGame;

	// Tap to start registers the player at CreateUser: the start-up download gives way to the dream, which
	// generates the dream quest and goes into it. Started again, the device's player is still at CreateUser and
	// the same tap leads into the dream again, without registering anew.
	[Fact]
	public void ANewPlayerGoesIntoTheDreamAndResumesThereOnTheNextStart()
	{
		UI_Title title = OutGameTests.OpenTitle();
		Assert.True(UICamera.Click(title.transform.Find("Button (btn_start)").gameObject));
		Assert.True(OutGameTests.RunUntil(() => UnityEngine.Object.FindObjectOfType<UI_Dream>() != null));
		Assert.Equal(Tutorial.Step.CreateUser, Singleton<GlobalDataManager>.I.m_Tutorial.CurrentStep);
		Assert.True(OutGameTests.RunUntil(InDreamQuest));
		Assert.Contains(server.Requests, line => line.StartsWith("ajax/user/tutorialsteplog") && line.Contains("\"step\":35"));

		EngineLoop.Reset();
		title = OutGameTests.OpenTitle();
		Assert.True(Singleton<GlobalDataManager>.I.m_Tutorial.IsCreateUser());
		Assert.True(UICamera.Click(title.transform.Find("Button (btn_start)").gameObject));
		Assert.True(OutGameTests.RunUntil(() => UnityEngine.Object.FindObjectOfType<UI_Dream>() != null));
		Assert.True(OutGameTests.RunUntil(InDreamQuest));
		Assert.Single(server.Requests, line => line.StartsWith("ajax/user/regist"));
	}
}
