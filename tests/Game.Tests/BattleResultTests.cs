using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

// Quest 1 played by taps to its end: a killed monster leaves the field, the result lists the picked-up items and
// quest/complete carries what the run took and used.
public class BattleResultTests : ScreenTest
{
	static Character Player
	{
		get { return Singleton<CharacterManager>.I.myChara; }
	}

	// Walks up to the target and taps the normal attack until done holds.
	static void StrikeUntil(Component target, System.Func<bool> done)
	{
		FieldTests.Walk(target.transform.position, () => Vector3.Distance(Player.transform.position, target.transform.position) < 1.2f);
		for (int taps = 0; taps < 20 && !done(); taps++)
		{
			InputFeed.PressMouse(new Vector3(400, 300, 0));
			EngineLoop.RunFrame();
			InputFeed.ReleaseMouse(new Vector3(400, 300, 0));
			EngineLoop.Run(30);
		}
	}

	[Fact]
	public void AKilledMonsterLeavesTheFieldAndGoesNotIntoTheNextStage()
	{
		QuestTests.StartQuest(OutGameTests.OpenArea());
		Monster monster = Object.FindObjectsOfType<Monster>().Single();
		StrikeUntil(monster, monster.IsDead);
		Assert.True(OutGameTests.RunUntil(() => monster == null));
		Assert.DoesNotContain(Singleton<CharacterManager>.I.characters, character => character is Monster);

		FieldTests.WalkIntoTheWarp();
		Monster next = Object.FindObjectsOfType<Monster>().Single();
		Assert.Equal(50, next.Hp);
		Assert.Same(next, Singleton<CharacterManager>.I.characters.Single(character => character is Monster));
		Assert.Equal(string.Empty, errors.ToString());
	}

	[Fact]
	public void TheResultListsTheItemsPickedUp()
	{
		QuestTests.StartQuest(OutGameTests.OpenArea());
		// The first stage's treasure box holds a skip ticket.
		StrikeUntil(Object.FindObjectOfType<TreasureBox>(), () => Singleton<InGameManager>.I.result.itemIds.Count > 0);
		UI_Result result = QuestTests.KillTheMonsterToTheResult();
		UI_ResultDropItem item = result.GetComponentsInChildren<UI_ResultDropItem>().First();
		Assert.True(QuestTests.RunLongUntil(() => item.m_Texture.mainTexture != null));
		Assert.Equal("item_9900110", item.m_Texture.mainTexture.name);
		Assert.Equal("x1", item.GetComponentsInChildren<UILabel>(true).Single(label => label.name == "Label Num").text);
		Assert.Equal(string.Empty, errors.ToString());
	}

	[Fact]
	public void TheCompletedQuestCarriesTheHitsTakenAndTheSkillsUsed()
	{
		QuestTests.StartQuest(OutGameTests.OpenArea());
		Monster monster = Object.FindObjectsOfType<Monster>().Single();
		// The monster's blows hurt and poison the player, who then plays the skill of the skill button.
		FieldTests.Walk(monster.transform.position, () => Player.Hp < Player.MaxHp);
		Assert.True(UICamera.Click(Object.FindObjectsOfType<UI_SkillButton>().Single(button => button.name == "UI_SkillButton00").gameObject));
		EngineLoop.Run(60);
		QuestTests.KillTheMonsterToTheResult();

		string line = server.Requests.Single(request => request.StartsWith("ajax/quest/complete"));
		JsonNode sent = JsonNode.Parse(line.Substring(line.IndexOf('{')));
		Assert.True((int)sent["totalDamageCount"] > 0);
		Assert.True((int)sent["totalDamageAmount"] >= (int)sent["totalDamageCount"]);
		Assert.True((int)sent["totalBadStatusCount"] > 0);
		Assert.Equal(0, (int)sent["totalDeadCount"]);
		Assert.Equal(1, (int)sent["totalUseActionSkillNum"]);
		Assert.Equal(string.Empty, errors.ToString());
	}
}
