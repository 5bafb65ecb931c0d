using UnityEngine;
using UnityEngine.Host;
using Xunit;

// The title screen loaded as the out-game scene loads it: a tap on its start button sends a new user on to
// the startup download.
public class ScreenClickTests : EngineTest
{

	[Fact]
	public void TitleStartButtonChangesToTheStartupDownload()
	{
		foreach (string root in new[] { "GlobalDataManager", "NetworkManager", "MessageManager", "ResourceManager", "TimeManager", "SoundManager", "EffectManager", "Common/Prefabs/UIManager", "Common/Prefabs/TransitionManager" })
		{
			Object.Instantiate(Resources.Load(root));
		}
		OutGameManager outGame = ((GameObject)Object.Instantiate(Resources.Load("OutGameManager"))).GetComponent<OutGameManager>();
		outGame.enabled = false;
		GameObject title = (GameObject)Object.Instantiate(Resources.Load("UI/Prefabs/UI_" + OutGameManager.Scene.Title));
		title.transform.parent = Singleton<UIManager>.I.UIParent.transform;
		EngineLoop.RunFrame();
		Assert.Equal(OutGameManager.Scene.None, outGame.GetCurrentScene());

		Assert.True(UICamera.Click(title.transform.Find("Button (btn_start)").gameObject));
		EngineLoop.RunFrame();
		Assert.Equal(OutGameManager.Scene.StartupDownload, outGame.GetCurrentScene());
	}
}
