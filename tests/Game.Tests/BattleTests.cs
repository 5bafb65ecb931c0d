using UnityEngine;
using UnityEngine.Host;
using Xunit;

// Battle: a player's attack hurts a monster by DamageData's formula, a poison hit poisons, ticks and wears off,
// and a human enemy's AI picks its next attack by EnemyThinkingNextAttackId's rules. The tables come from the
// generated quest as InGameManager.SetupTables builds them.
public class BattleTests : EngineTest
{
	// The battle's managers and tables, set up from a generated quest as InGameManager does.
	internal static CharacterManager Managers(QuestGenerateModel.Param quest)
	{
		new GameObject("TimeManager").AddComponent<TimeManager>();
		Manager<SoundManager>();
		Manager<ResourceManager>();
		Manager<EffectManager>();
		GlobalDataManager data = Manager<GlobalDataManager>();
		data.m_CurrentGeneratedQuest = quest;
		data.m_Helper = new UnitModel.Param();
		data.m_Player.decks = new System.Collections.Generic.List<DeckModel.Param> { new DeckModel.Param() };
		Manager<CoopManager>();
		Manager<CachedObjectManager>();
		Manager<InGameManager>();
		ActionSkillTable.Setup(quest);
		AttackTable.Setup(quest);
		MonsterTable.Setup(quest);
		return Manager<CharacterManager>();
	}

	static QuestGenerateModel.Attack Attack(int attackId, QuestGenerateModel.Attack.HitInfo hit)
	{
		var attack = new QuestGenerateModel.Attack { atkId = attackId };
		attack.hits.Add(hit);
		return attack;
	}

	// A monster the way CharacterManager.SetupMonster makes one: its prefab, the component its id names, its
	// enemy data. Id 1000 is a small monster with no class of its own (LowMonster).
	static Monster PopMonster(CharacterManager cm, int hp)
	{
		const int monsterId = 1000;
		var obj = (GameObject)Object.Instantiate(Resources.Load(AssetModel.Monster.GetAssetPath(monsterId)));
		obj.AddComponent<BoxCollider>();
		Monster monster = cm.AddMonsterComponent(obj, monsterId);
		monster.IsTargetable = true;
		monster.MonsterId = monsterId;
		monster.MonsterType = (monsterId / 10) % 1000;
		var param = new QuestGenerateModel.Stage.EnemyParam { monsterId = monsterId, hp = hp, atk = 30, def = 10 };
		monster.SetupParameterFromEnemyData(new InGameManager.Enemy(param, new QuestGenerateModel.Stage.Enemy()));
		monster.TeamID = 1;
		return monster;
	}

	[Fact]
	public void PlayerAttackHurtsMonsterByTheDamageFormula()
	{
		var quest = new QuestGenerateModel.Param();
		quest.monsters.Add(new QuestGenerateModel.Monster { id = 1000, slashBlock = 20, fireBlock = 50 });
		quest.attacks.Add(Attack(1, new QuestGenerateModel.Attack.HitInfo { elem = (int)Refer.ElementType.Fire, elemAtk = 40 }));
		CharacterManager cm = Managers(quest);
		Monster monster = PopMonster(cm, 1000);
		Player player = cm.CreatePlayer(10100000, Vector3.zero, Quaternion.identity, CardModel.Param.JobStyleScene.InGame);
		player.TeamID = 0;
		player.baseAttackValue = 150;
		EngineLoop.RunFrame();

		AttackCollision ac = AttackCollision.CreateAttackBoxCollision(player, player.gameObject, AttackTable.Datas[1], 0, Vector3.zero, Vector3.one);
		ac.attack.WeaponAttribute = Refer.WeaponAttribute.Slash;
		EngineLoop.Run(2);

		// Slash: 150 less the monster's 20% block = 120; fire: 40% of 150 = 60, less its 50% block = 30.
		Assert.Equal(1000 - 120 - 30, monster.Hp);
	}

	[Fact]
	public void PoisonHitPoisonsTicksAndWearsOff()
	{
		// A sure poison of 3 a tick for 5 seconds, on a monster that poison takes as it is.
		var quest = new QuestGenerateModel.Param();
		quest.monsters.Add(new QuestGenerateModel.Monster { id = 1000, poison = 100 });
		quest.attacks.Add(Attack(2, new QuestGenerateModel.Attack.HitInfo { stat = (int)Refer.AbnormalState.Poison, statGain = 100, statVal1 = 3, statVal2 = 5 }));
		CharacterManager cm = Managers(quest);
		Monster monster = PopMonster(cm, 100);
		EngineLoop.RunFrame();

		AttackCollision.CreateAttackBoxCollision(null, new GameObject("Field"), AttackTable.Datas[2], 0, Vector3.zero, Vector3.one);
		EngineLoop.Run(2);
		// The hit's 1, then the first tick at once.
		Assert.Equal(100 - 1 - 3, monster.Hp);
		Assert.NotNull(monster.GetStatus(Refer.Status.Poison));

		EngineLoop.Run(30 * 6);
		Assert.Null(monster.GetStatus(Refer.Status.Poison));
		// Ticks every 2 seconds: at 0, 2 and 4.
		Assert.Equal(100 - 1 - 3 * 3, monster.Hp);
	}

	[Fact]
	public void LowMemoryModeStillPreloadsTheEffectsOfAnEventsActions()
	{
		Manager<GlobalDataManager>().m_Config.isLowMemoryMode = true;
		var table = new OrderingActionTable();
		table.actions.Add(new OrderingAction { name = "PlayEffect", Args = { OrderingAction.EffectIdType } });
		var action = new ActionObject();
		action.events.Add(new ActionObject.Event { actions = { new OrderingActionTable.Executer { name = "PlayEffect", args = { "7" } } } });

		Assert.Equal(new[] { 7 }, action.GetEffectIds(table));
	}

	// The AI definition a human enemy loads (AISystem/Player/EnemyAI_...): think of the next attack id.
	static AISystem.AIController ThinkingAI()
	{
		var ai = new AISystem.AIController();
		ai.parameters.Add(new AISystem.IntParameter { name = "AttackId" });
		ai.parameters.Add(new AISystem.GameObjectParameter { name = "Target" });
		var think = new AISystem.Controller.State { name = "Think" };
		think.actions.Add(new AISystem.Actions.EnemyThinkingNextAttackId { outputIntParameter = "AttackId" });
		ai.states.Add(think);
		return ai;
	}

	// A human enemy as CharacterManager.SetupHumanMonster makes it: a Player with the monster's skills in its
	// card and an EnemyAIController.
	static int ThinkNextAttack(int hp, int sp)
	{
		EngineLoop.Reset();
		var quest = new QuestGenerateModel.Param();
		quest.actionSkills.Add(new QuestGenerateModel.ActionSkill { skillId = 5, sp = 20, category = (int)Refer.ActionSkillCategory.NearAttack });
		CharacterManager cm = Managers(quest);
		Player p = cm.CreatePlayer(10100000, Vector3.zero, Quaternion.identity, CardModel.Param.JobStyleScene.InGame);
		p.unit = new UnitModel.Param { Card = new CardModel.Param { asId1 = 5 } };
		p.MaxHp = 100; p.Hp = hp;
		p.MaxSp = 100; p.Sp = sp;
		p.TeamID = 1;
		EnemyAIController ctrl = p.gameObject.AddComponent<EnemyAIController>();
		ctrl.SetupAIController(CharacterManager.GetAIPath(p, 105));
		ctrl.aiRuntimeController.originalController = ThinkingAI();
		ctrl.aiRuntimeController.SetAIController();
		EngineLoop.Run(3);
		return ((AISystem.IntParameter)ctrl.aiRuntimeController.GetParameter("AttackId")).Value;
	}

	[Fact]
	public void EnemyAIChoosesItsSkillOnlyWhenItCanPayAndNeedsIt()
	{
		// Sp to spare and Hp under 30%: the score is 100, the skill always comes.
		Assert.Equal(5, ThinkNextAttack(20, 100));
		// Sp under the cost: the normal attack.
		int normal = ThinkNextAttack(20, 10);
		Assert.NotEqual(5, normal);
		Assert.Equal(new GameObject("p").AddComponent<Player>().GetNormalAttackSkillId(0), normal);
	}
}
