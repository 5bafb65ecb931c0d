using UnityEngine;
using UnityEngine.Host;
using Xunit;

// Data assets: a monster's AI and a player's action load by the game's own paths from src/Resources
// (AISystem/Monster/AI_Common00, Action/act_00010100) and run.
public class AssetTests : EngineTest
{
	[Fact]
	public void MonsterWalksUpByItsLoadedAIAndItsLoadedActionHitsThePlayer()
	{
		// The monster's normal attack (skill 100) plays the sword's action file.
		var quest = new QuestGenerateModel.Param();
		quest.actionSkills.Add(new QuestGenerateModel.ActionSkill { skillId = 100, atkId1 = 1 });
		var attack = new QuestGenerateModel.Attack { atkId = 1, actId = "act_00010100" };
		attack.hits.Add(new QuestGenerateModel.Attack.HitInfo());
		quest.attacks.Add(attack);
		CharacterManager cm = BattleTests.Managers(quest);

		const int monsterId = 1000;
		var obj = (GameObject)Object.Instantiate(Resources.Load(AssetModel.Monster.GetAssetPath(monsterId)));
		obj.AddComponent<BoxCollider>();
		// What the model's art would carry.
		obj.AddComponent<Animation>();
		Monster monster = cm.AddMonsterComponent(obj, monsterId);
		monster.MonsterId = monsterId;
		monster.MonsterType = (monsterId / 10) % 1000;
		monster.MonsterAi = 100;
		var param = new QuestGenerateModel.Stage.EnemyParam { monsterId = monsterId, hp = 100, atk = 30, def = 10 };
		monster.SetupParameterFromEnemyData(new InGameManager.Enemy(param, new QuestGenerateModel.Stage.Enemy()));
		monster.TeamID = 1;
		EnemyAIController ai = monster.gameObject.AddComponent<EnemyAIController>();
		ai.SetupAIController(monster.GetAIPath());
		Player player = cm.CreatePlayer(10100000, new Vector3(0f, 0f, 6f), Quaternion.identity, CardModel.Param.JobStyleScene.InGame);
		player.TeamID = 0;
		player.unit = new UnitModel.Param { Card = new CardModel.Param() };
		player.EquipWeapon = new Weapon { type = Refer.WeaponType.Sword };
		player.MaxHp = player.Hp = 100;
		monster.AddHate(player, 0f, 1f);

		// Out of reach it walks up first; within the AI's stop distance (1.5) it attacks.
		EngineLoop.Run(60);
		Assert.Equal("Approach", ai.aiRuntimeController.controller.CurrentState.name);
		Assert.Equal(100, player.Hp);
		EngineLoop.Run(60);
		Assert.InRange(monster.transform.position.z, 4.4f, 4.6f);
		Assert.True(player.Hp < 100);
	}
}
