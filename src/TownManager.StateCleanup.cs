/*
 * Cleanup state that leaves the town. On entry it saves, but only when heading to the out-game,
 * and then fades out. After the fade it cleans up the town and branches on nextScene: it loads the
 * out-game area and fades back in, or it switches the playing mode.
 */
using UnityEngine;

/// <summary>
/// マイホーム：後片付けして次のシーンへ
/// </summary>
public class TownStateCleanup : StateBase<TownManager>
{
	public TownStateCleanup(TownManager b) : base(b)
	{
	}

	public override int GetID()
	{
		return (int)TownManager.StateID.Cleanup;
	}
	
	public override void Start()
	{
		if (owner.nextScene == TownManager.NextScene.OutGame)
		{
			owner.Save();
		}
		// Cleanup and the scene or mode change run inside the callback given to FadeOut, not at
		// once in Start.
		Singleton<TransitionManager>.I.FadeOut(0f, 1f, null, () => {
			owner.Cleanup();
			
			switch (owner.nextScene)
			{
			case TownManager.NextScene.OutGame:
				SceneManager.ChangeOutGame(OutGameManager.Scene.Area);
				// Only this branch fades in here. The mode branches leave the screen as the fade
				// left it.
				Singleton<TransitionManager>.I.FadeIn(0f, 1f, null, null);
				break;
			case TownManager.NextScene.Odekake:
				owner.SetMode(TownManager.PlayingMode.Odekake);
				break;
			case TownManager.NextScene.ResetSaveData:
				owner.SetMode(TownManager.PlayingMode.MyHome);
				break;
			}
		});
	}

	public override IState Update()
	{
		return this;
	}
}
