using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

// Each quest is generated from the API server stand-in's data (stubs/GameServer/Quests.json): the first quest's
// first stage holds a monster whose blows poison, a switch, the door it opens and a treasure box; the card's action
// skill stands on the skill button.
public class QuestDataTests : ScreenTest
{
	static Player StartTheFirstQuest()
	{
		QuestTests.StartQuest(OutGameTests.OpenArea());
		return Singleton<CharacterManager>.I.myChara as Player;
	}

	static void Tap()
	{
		InputFeed.PressMouse(new Vector3(400, 300, 0));
		EngineLoop.RunFrame();
		InputFeed.ReleaseMouse(new Vector3(400, 300, 0));
		EngineLoop.Run(30);
	}

	// The skill button uses the card's skill for its SP, the player's hits fill the SP again, and the monster's
	// blows poison the player.
	[Fact]
	public void TheSkillButtonSpendsSpThatHitsFillAndTheMonstersBlowsPoison()
	{
		Player player = StartTheFirstQuest();
		Monster monster = Assert.Single(UnityEngine.Object.FindObjectsOfType<Monster>());
		player.transform.position = monster.transform.position - monster.transform.forward;
		player.transform.rotation = monster.transform.rotation;
		Assert.Equal(100, (int)player.Sp);
		UIButton skill = Singleton<InGameManager>.I.InGameUI.GetComponentsInChildren<UIButton>().First(button => button.name == "UI_SkillButton00");
		Assert.True(OutGameTests.RunUntil(() => skill.isEnabled));
		Assert.True(UICamera.Click(skill.gameObject));
		Assert.True(OutGameTests.RunUntil(() => monster.Hp < 100));
		Assert.Equal(100 - 30, (int)player.Sp);
		Assert.True(OutGameTests.RunUntil(() => !(player.StateContext.CurrentState is CharacterStateAction)));
		Tap();
		Assert.True(player.Sp > 70);
		for (int taps = 0; taps < 10 && player.GetStatus(Refer.Status.Poison) == null; taps++)
		{
			Tap();
		}
		Assert.NotNull(player.GetStatus(Refer.Status.Poison));
		Assert.Equal(string.Empty, errors.ToString());
	}

	// The player walks onto the switch, which opens its door, and breaks the treasure box by taps.
	[Fact]
	public void TheSwitchSteppedOnOpensItsDoorAndTapsBreakTheTreasureBox()
	{
		Player player = StartTheFirstQuest();
		Door door = Assert.Single(UnityEngine.Object.FindObjectsOfType<Door>());
		PushSwitch pushSwitch = Assert.Single(UnityEngine.Object.FindObjectsOfType<PushSwitch>());
		TreasureBox box = Assert.Single(UnityEngine.Object.FindObjectsOfType<TreasureBox>());
		Assert.False(door.IsOpen);
		// A drag to the right walks the player onto the switch.
		InputFeed.PressMouse(new Vector3(400, 300, 0));
		EngineLoop.RunFrame();
		InputFeed.MoveMouse(new Vector3(480, 300, 0));
		Assert.True(OutGameTests.RunUntil(() => pushSwitch.IsValid));
		InputFeed.ReleaseMouse(new Vector3(480, 300, 0));
		Assert.True(OutGameTests.RunUntil(() => door.IsOpen));

		player.transform.position = box.transform.position + Vector3.right;
		player.transform.rotation = Quaternion.LookRotation(Vector3.left);
		for (int taps = 0; taps < 10 && !box.inGameTreasureBox.isOpened; taps++)
		{
			Tap();
		}
		Assert.True(box.inGameTreasureBox.isOpened);
		Assert.Equal(string.Empty, errors.ToString());
	}
}
