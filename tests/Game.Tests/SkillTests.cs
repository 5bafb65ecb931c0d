using UnityEngine;
using UnityEngine.Host;
using Xunit;

// The skill button in battle: a skill plays its action and, once that action is over, can be used again; each use
// costs the skill's SP, and with too little SP left the button shows its not-enough-SP mark and a tap fires nothing.
public class SkillTests : ScreenTest
{
	[Fact]
	public void TheSkillButtonPlaysTheSkillAgainAfterItsActionUntilTheSpRunsShort()
	{
		QuestTests.StartQuest(OutGameTests.OpenArea());
		Player player = Singleton<CharacterManager>.I.myChara as Player;
		GameObject button = GameObject.Find("UI_SkillButton00");
		GameObject notEnoughSp = button.GetComponent<UI_SkillButton>().NotEnoughSpIcon;
		// The card's skill (Cross Slash) costs 30 of its 100 SP.
		foreach (int spLeft in new[] { 70, 40, 10 })
		{
			Assert.False(notEnoughSp.activeSelf);
			Assert.True(UICamera.Click(button));
			Assert.True(player.IsDuringActionSkill());
			Assert.Equal(spLeft, (int)player.Sp);
			Assert.True(OutGameTests.RunUntil(() => !(player.StateContext.CurrentState is CharacterStateAction)));
			EngineLoop.RunFrame();
		}
		Assert.True(notEnoughSp.activeSelf);
		Assert.True(UICamera.Click(button));
		Assert.False(player.IsDuringActionSkill());
		Assert.Equal(10, (int)player.Sp);
		Assert.Equal(string.Empty, errors.ToString());
	}

	// A player on the battle's tables, with attack 1 of two hits for the shadow clones' statuses.
	static Player ClonePlayer()
	{
		var quest = new QuestGenerateModel.Param();
		var attack = new QuestGenerateModel.Attack { atkId = 1 };
		attack.hits.Add(new QuestGenerateModel.Attack.HitInfo());
		attack.hits.Add(new QuestGenerateModel.Attack.HitInfo { orderId = 1 });
		quest.attacks.Add(attack);
		Player player = BattleTests.Managers(quest).CreatePlayer(10100000, Vector3.zero, Quaternion.identity, CardModel.Param.JobStyleScene.InGame);
		EngineLoop.RunFrame();
		return player;
	}

	// A shadow stand that runs out (num1, 1 second) leaves its owner's statuses, as every status does.
	[Fact]
	public void AShadowStandThatRunsOutLeavesItsOwnersStatuses()
	{
		Player player = ClonePlayer();
		player.AddStatusComponent<CharacterStatusShadowCloneStand>(new AttackTable.HitData { attackId = 1, num1 = 1, num2 = 0 });
		EngineLoop.Run(60);
		var statuses = (System.Collections.Generic.List<CharacterStatus>)typeof(StageObject).GetField("statusList", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(player);
		Assert.DoesNotContain(statuses, s => s is CharacterStatusShadowCloneStand);
	}

	// Set up again with fewer clones (num2), the round status keeps only the new ones.
	[Fact]
	public void ARoundOfClonesSetUpAgainWithFewerKeepsOnlyTheNewOnes()
	{
		Player player = ClonePlayer();
		var round = player.AddStatusComponent<CharacterStatusShadowCloneRound>(new AttackTable.HitData { attackId = 1, num1 = 10, num2 = 3 });
		round.Setup(player, new AttackTable.HitData { attackId = 1, num1 = 10, num2 = 1 });
		EngineLoop.RunFrame();
		Assert.Single(Object.FindObjectsOfType<ShadowCloneRound>());
	}

	// A summoned black dog's return action plays its return skill (its slot 1) and marks it returning, so that its
	// summoner's death does not start the return again every frame.
	[Fact]
	public void ASummonsReturnActionMarksItReturning()
	{
		var quest = new QuestGenerateModel.Param();
		quest.monsters.Add(new QuestGenerateModel.Monster { id = 1027, skillId2 = 5 });
		quest.actionSkills.Add(new QuestGenerateModel.ActionSkill { skillId = 5 });
		BattleTests.Managers(quest);
		var obj = new GameObject("Monster_1027");
		new GameObject("HitForOtherChara").transform.parent = obj.transform;
		obj.AddComponent<Animation>();
		Monster_1027 dog = obj.AddComponent<Monster_1027>();
		dog.MonsterId = 1027;
		EngineLoop.RunFrame();
		dog.ReturningAction();
		Assert.True(dog.IsReturning);
	}
}
