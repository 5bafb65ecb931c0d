using System.Linq;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

// The battle field by touches: the player walks by the virtual stick into the stage's warp box, which leads to the
// next stage.
public class FieldTests : ScreenTest
{
	static StageManager Stage
	{
		get { return Singleton<StageManager>.I; }
	}

	// A drag from the field's middle toward the current stage's warp box, held until the stage changes.
	internal static void WalkIntoTheWarp()
	{
		int stageId = Singleton<InGameManager>.I.currentStageId;
		TouchWarpBox box = Stage.stageObjects.OfType<TouchWarpBox>().First();
		Vector3 way = box.transform.position - Singleton<CharacterManager>.I.myChara.transform.position;
		way.y = 0f;
		way = way.normalized * 80f;
		InputFeed.PressMouse(new Vector3(400, 300, 0));
		EngineLoop.RunFrame();
		InputFeed.MoveMouse(new Vector3(400 + way.x, 300 + way.z, 0));
		Assert.True(OutGameTests.RunUntil(() => Stage.StateContext.CurrentState is StageManagerStateStageChange));
		InputFeed.ReleaseMouse(new Vector3(400 + way.x, 300 + way.z, 0));
		// The next stage is set and play goes on (the last stage, left without enemies, clears at once).
		Assert.True(QuestTests.RunLongUntil(() => !(Stage.StateContext.CurrentState is StageManagerStateStageChange || Stage.StateContext.CurrentState is StageManagerStateSetting || Stage.StateContext.CurrentState is StageManagerStateStageIn)));
		Assert.NotEqual(stageId, Singleton<InGameManager>.I.currentStageId);
	}

	[Fact]
	public void ThePlayerWalksIntoTheWarpBoxToTheNextStage()
	{
		QuestTests.StartQuest(OutGameTests.OpenArea());
		Assert.Equal(1, Singleton<InGameManager>.I.currentStageId);
		WalkIntoTheWarp();
		Assert.Equal(2, Singleton<InGameManager>.I.currentStageId);
		// The party stands at the new stage's start, away from its warp box.
		Assert.Equal(Vector3.zero, Singleton<CharacterManager>.I.myChara.transform.position);
		EngineLoop.Run(10);
		Assert.Equal(2, Singleton<InGameManager>.I.currentStageId);
		Assert.Equal(string.Empty, errors.ToString());
	}
}
