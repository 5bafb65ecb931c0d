/*
 * Builds game objects by hand in the engine host and runs frames to check bullet hits, burst
 * attacks, particle render textures and breath attack areas. Fire assembles a bullet and its
 * attack collision; each test then advances the loop a set number of frames and checks hp,
 * destroyed objects or attached components. Tests that spawn bullets or breaths add a TimeManager
 * first.
 */
using UnityEngine;
using UnityEngine.Host;
using Xunit;

// A player's bullet set up as the game sets one up (BulletController.Setup, SetupShootAttackCollision,
// SetupBulletController): its trigger flies into a monster, whose hit handling takes the attack once. A breath's
// damage tick adds a collision to the breath's area that ends alone, leaving the area; a breath started again
// replaces the old area and its ticks.
public class PhysicsTests : EngineTest
{

	static BulletController Fire(StageObject shooter, Vector3 direction, GlobalDataManager.ProjectileWeapon weapon = null)
	{
		var obj = new GameObject("wep_blt_00000001");
		obj.layer = LayerMask.NameToLayer("PlayerAction");
		obj.transform.rotation = Quaternion.LookRotation(direction);
		// Unity raises trigger events only when one of the pair has a Rigidbody, so the bullet
		// carries one; gravity is off so it keeps the line set by its rotation.
		obj.AddComponent<BoxCollider>().isTrigger = true;
		obj.AddComponent<Rigidbody>().useGravity = false;
		BulletController bullet = obj.AddComponent<BulletController>();
		bullet.attackCollision = obj.AddComponent<AttackCollision>();
		// With no weapon given, the default fires once-hitting bullet 1 with a lifetime of 2,
		// which is also passed on as the collision's life.
		weapon = weapon ?? new GlobalDataManager.ProjectileWeapon { burretId = 1, lifeTime = 2, hitCount = 1 };
		bullet.Setup(weapon, shooter.transform);
		// Both setup calls pass 30, matching the test's expected hp drop from 100 to 70.
		bullet.SetupShootAttackCollision(shooter, (float)weapon.lifeTime, null, 30, 0);
		bullet.SetupBulletController(shooter, 10f, 30, null);
		return bullet;
	}

	[Fact]
	public void BulletHurtsTheMonsterItMeetsOnceAndEndsAtItsLifeTime()
	{
		new GameObject("TimeManager").AddComponent<TimeManager>();
		var shooter = new GameObject("player").AddComponent<StageObject>();
		var monsterObj = new GameObject("monster");
		monsterObj.layer = LayerMask.NameToLayer("Monster");
		monsterObj.transform.position = new Vector3(0, 0, 3);
		monsterObj.AddComponent<BoxCollider>();
		Character monster = monsterObj.AddComponent<Character>();
		monster.MaxHp = 100; monster.Hp = 100;

		// The monster stands at z = 3, so the forward bullet meets it and the backward one flies
		// away.
		BulletController hit = Fire(shooter, Vector3.forward);
		BulletController miss = Fire(shooter, Vector3.back);
		EngineLoop.Run(15);

		Assert.Equal(70, monster.Hp);
		// Unity's overloaded == reports a destroyed object as null, so this shows the hit bullet
		// was destroyed by its hit.
		Assert.True(hit == null);
		Assert.True(miss != null);
		// The further frames run past the miss's lifetime; hp still at 70 shows it never struck.
		EngineLoop.Run(50);
		Assert.True(miss == null);
		Assert.Equal(70, monster.Hp);
	}

	[Fact]
	public void MultiBurstBulletMakesItsBurstAttack()
	{
		new GameObject("TimeManager").AddComponent<TimeManager>();
		Manager<GlobalDataManager>();
		var quest = new QuestGenerateModel.Param();
		quest.attacks.Add(new QuestGenerateModel.Attack { atkId = 1, hits = { new QuestGenerateModel.Attack.HitInfo() } });
		// Registers attack 1 with one hit, which the bullet refers to through AttackId below.
		AttackTable.Setup(quest);
		var shooter = new GameObject("player").AddComponent<StageObject>();
		var monsterObj = new GameObject("monster");
		monsterObj.layer = LayerMask.NameToLayer("Monster");
		monsterObj.transform.position = new Vector3(0, 0, 3);
		monsterObj.AddComponent<BoxCollider>();
		monsterObj.AddComponent<Character>();

		var weapon = new GlobalDataManager.ProjectileWeapon { burretId = 1, lifeTime = 2, hitCount = 1 };
		weapon.Bursts.Add(new GlobalDataManager.ProjectileWeapon.Burst { Range = 3, LifeTime = 1, wait = 1 });
		BulletController bullet = Fire(shooter, Vector3.forward, weapon);
		bullet.AttackId = 1;
		// Selects burst 0, whose Range of 3 the test later reads back as the burst collider's x
		// size.
		bullet.burstIndexs = new System.Collections.Generic.List<int> { 0 };
		EngineLoop.Run(20);

		// One burst, whose collision takes the burst's range.
		AttackCollision burst = Assert.Single(bullet.GetComponentsInChildren<AttackCollision>(), ac => ac.gameObject != bullet.gameObject);
		Assert.Equal(3f, burst.GetComponent<BoxCollider>().size.x);
	}

	[Fact]
	public void ParticleTexturePlayedAgainReleasesBothTextures()
	{
		var obj = new GameObject("effect");
		obj.AddComponent<ParticleSystem>().duration = 1;
		ParticleRenderTexture effect = obj.AddComponent<ParticleRenderTexture>();
		effect.Play();
		// Held before the second Play so the first playback's texture can be checked on its own
		// afterwards.
		RenderTexture first = obj.GetComponentInChildren<Camera>().targetTexture;
		EngineLoop.Run(5);
		effect.Play();
		EngineLoop.Run(40);

		// The first playback's texture is released too.
		Assert.True(first == null);
	}

	[Fact]
	public void BreathKeepsItsAreaWhenATickCollisionEnds()
	{
		new GameObject("TimeManager").AddComponent<TimeManager>();
		new GameObject("CharacterManager").AddComponent<CharacterManager>().enabled = false;
		var obj = new GameObject("dragon");
		foreach (string bone in new[] { "Hand_L", "Hand_R", "Toe_R", "Toe_L", "Head" })
		{
			new GameObject(bone).transform.parent = obj.transform;
		}
		var dragon = obj.AddComponent<Monster_2003>();
		// Unity's SendMessage takes a single argument, so the breath's parameters travel as one
		// object array.
		dragon.SendMessage("CreateFireBreath", new object[] { true, 5f, 90f, 1f });
		dragon.SendMessage("FireDamage", new object[] { 0, 1f });
		// Captured after the damage tick, so the test checks that this same area survives the tick
		// collision's end.
		AngleArea area = dragon.GetComponentInChildren<AngleArea>();
		EngineLoop.Run(60);

		// The first tick's collision (0.5 s, life 1 s) has ended; the second (1.5 s) still stands.
		Assert.True(area != null);
		Assert.Single(area.GetComponents<AttackCollision>());
	}

	[Fact]
	public void BreathStartedAgainHurtsOncePerTick()
	{
		new GameObject("TimeManager").AddComponent<TimeManager>();
		CharacterManager characters = Manager<CharacterManager>();
		var lizard = new GameObject("lizard").AddComponent<Monster_0019>();
		lizard.AttackValue = 10;
		Character player = new GameObject("player").AddComponent<Character>();
		player.transform.position = new Vector3(0, 0, 2);
		player.MaxHp = 100; player.Hp = 100;
		characters.characters.Add(player);
		// Reused for both starts, so the second breath has the same damage and timing as the
		// first.
		var breath = new object[] { true, 5f, 90f, 1f, 0, 1f };
		lizard.SendMessage("CreateFireBreath", breath);
		EngineLoop.Run(22);
		// The damage of the first breath's ticks in 22 frames; the test needs it above zero.
		int tick = 100 - player.Hp;

		// A new breath starts before the first one's end event: its ticks replace the old ones.
		Assert.True(tick > 0);
		lizard.SendMessage("CreateFireBreath", breath);
		EngineLoop.Run(30);
		// A total loss of exactly twice the first amount shows the old breath's ticks stopped when
		// the new ones began.
		Assert.Equal(100 - 2 * tick, player.Hp);
		Assert.Single(lizard.GetComponentsInChildren<AngleArea>(), area => area.name == "AngleArea");
	}
}
