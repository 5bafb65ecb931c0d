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
		// The dream took the weapon types' default weapons, which the dream's units carry.
		Assert.Contains(server.Requests, line => line.StartsWith("ajax/deck/defaultweapon"));

		EngineLoop.Reset();
		title = OutGameTests.OpenTitle();
		Assert.True(Singleton<GlobalDataManager>.I.m_Tutorial.IsCreateUser());
		Assert.True(UICamera.Click(title.transform.Find("Button (btn_start)").gameObject));
		Assert.True(OutGameTests.RunUntil(() => UnityEngine.Object.FindObjectOfType<UI_Dream>() != null));
		Assert.True(OutGameTests.RunUntil(InDreamQuest));
		Assert.Single(server.Requests, line => line.StartsWith("ajax/user/regist"));
	}

	// The tutorial weapon draw's result points at its back button and disables every other button; back leaves the
	// result and gives the buttons back.
	[Fact]
	public void LeavingTheTutorialWeaponResultGivesTheButtonsBack()
	{
		UI_Gacha gacha = GachaTests.OpenGacha();
		UI_Common common = Singleton<UIManager>.I.CommonUI;
		Assert.True(UICamera.Click(gacha.transform.Find("Button Tab Weapon").gameObject));
		UI_GachaWeaponCrystal tutorial = gacha.GetComponentsInChildren<UI_GachaWeaponCrystal>().Single(c => c.WeaponInfo.Id == GachaWeaponInfoModel.Param.Info.GACHA_INDEX.TUTORIAL);
		Assert.True(UICamera.Click(tutorial.transform.Find("Button Exec").gameObject));
		Assert.True(OutGameTests.RunUntil(() => common.IsOpenDialog()));
		common.CloseDialog(Dialog.Result.Yes);
		UIButton tab = gacha.transform.Find("Button Tab Chara").GetComponent<UIButton>();
		Assert.True(OutGameTests.RunUntil(() => !tab.isEnabled));

		UI_GachaWeaponResult result = gacha.GetComponentInChildren<UI_GachaWeaponResult>();
		Assert.True(UICamera.Click(result.m_ButtonBack.gameObject));
		EngineLoop.Run(2);
		Assert.True(result == null);
		Assert.True(tab.isEnabled);
		Assert.True(UICamera.Click(tab.gameObject));
	}
}
