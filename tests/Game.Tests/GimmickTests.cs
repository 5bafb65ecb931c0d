/*
 * Each test builds its scene by hand: it creates the managers the gimmick reaches, then the
 * gimmick objects with their quest data, then runs engine frames and checks the results. The
 * treasure box test reads its drop from StageManager.dropItems. The carryable test calls its
 * private OnTriggerEnter through reflection. The switch test puts a UI_Common prefab instance into
 * UIManager.CommonUI, also through reflection.
 */
using UnityEngine;
using UnityEngine.Host;
using Xunit;

// Stage gimmicks in a stage: a switch that a character steps on opens its door; a treasure box broken by an
// attack drops its card.
public class GimmickTests : EngineTest
{
	[Fact]
	public void TreasureBoxBrokenDropsItsCard()
	{
		StageManager sm = Manager<StageManager>();
		Manager<CachedObjectManager>();
		Manager<SoundManager>();
		new GameObject("TimeManager").AddComponent<TimeManager>();

		var boxObj = new GameObject("box");
		boxObj.AddComponent<BoxCollider>();
		TreasureBox box = boxObj.AddComponent<TreasureBox>();
		// Card 101 is the id the drop is checked against below.
		var data = new InGameManager.TreasureBox(new QuestGenerateModel.Stage.TreasureBox { cardId = 101 });
		box.inGameTreasureBox = data;
		EngineLoop.RunFrame();

		var attacker = new GameObject("attacker").AddComponent<StageObject>();
		var acObj = new GameObject("ac");
		var col = acObj.AddComponent<BoxCollider>();
		col.isTrigger = true;
		AttackCollision ac = acObj.AddComponent<AttackCollision>();
		ac.SetupAttacker(attacker);
		ac.attack.AttackValue = 10;
		// Box and attack collider both stay at the origin, so the trigger overlaps the box with no
		// movement; the three frames let that contact be reported.
		EngineLoop.Run(3);

		Assert.True(data.isOpened);
		Assert.Single(sm.dropItems);
		Assert.Equal(Refer.ItemType.Card, sm.dropItems[0].m_Item.type);
		Assert.Equal(101, sm.dropItems[0].m_Item.id);
		// Unity's == reports a destroyed object as null, so this checks that the box removed
		// itself within the 90 frames.
		EngineLoop.Run(90);
		Assert.True(box == null);
	}

	[Fact]
	public void DefenceTargetCarryableTouchedByAPartnerMonster()
	{
		Manager<StageManager>();
		var quest = new QuestGenerateModel.Param();
		// atkId 1 is the same id the carryable's placement data names below.
		quest.attacks.Add(new QuestGenerateModel.Attack { atkId = 1, hits = { new QuestGenerateModel.Attack.HitInfo { statVal1 = 3 } } });
		AttackTable.Setup(quest);
		var obj = new GameObject("carryable");
		obj.AddComponent<BoxCollider>().isTrigger = true;
		CarryableObjectBase carryable = obj.AddComponent<CarryableObjectBase>();
		carryable.SetupQuestData(new InGameManager.PlacementObject(new PlacementObject.SaveData(), new QuestGenerateModel.Stage.PlacementObject { atkId = 1 }, true));
		Monster partner = new GameObject("partner").AddComponent<Monster>();
		partner.TargetId = 1;
		var pusher = new GameObject("pusher");
		// The SphereCollider added on the Invoke line is the argument, so the trigger sees a
		// collider whose listener points to the partner monster.
		pusher.AddComponent<CharacterPushListener>().parentChara = partner;

		// A target that is no player cannot carry it: the touch passes without a throw.
		typeof(CarryableObjectBase).GetMethod("OnTriggerEnter", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
			.Invoke(carryable, new object[] { pusher.AddComponent<SphereCollider>() });
	}

	[Fact]
	public void PushSwitchPressedOpensItsDoor()
	{
		StageManager sm = Manager<StageManager>();
		Manager<SoundManager>();
		Manager<InGameManager>();
		Manager<MessageManager>();
		Manager<PathFindingManager>();
		UIManager ui = Manager<UIManager>();
		typeof(UIManager).GetProperty("CommonUI").SetValue(ui, ((GameObject)Object.Instantiate(Resources.Load("UI/Prefabs/UI_Common"))).GetComponent<UI_Common>());
		new GameObject("TimeManager").AddComponent<TimeManager>();

		var doorObj = new GameObject("door");
		doorObj.AddComponent<Animator>();
		Door door = doorObj.AddComponent<Door>();
		// open0_val1 = 1 matches the switch's objectId 1 below.
		var gen = new QuestGenerateModel.Stage.Door { open0 = (int)QuestGenerateModel.Stage.Door.Type.SWITCH_HONLY, open0_val1 = 1, open0_val2 = -1 };
		door.SetupQuestData(new InGameManager.Door(new Door.SaveData(), gen));
		// A door with no Animator that closes as soon as it is open.
		var plainData = new InGameManager.Door(new Door.SaveData(), new QuestGenerateModel.Stage.Door { open0 = gen.open0, open0_val1 = 1, open0_val2 = -1, close0 = (int)QuestGenerateModel.Stage.Door.Type.SECOND });
		new GameObject("plainDoor").AddComponent<Door>().SetupQuestData(plainData);

		var swObj = new GameObject("switch");
		swObj.transform.position = new Vector3(5, 0, 0);
		swObj.AddComponent<BoxCollider>().isTrigger = true;
		PushSwitch sw = swObj.AddComponent<PushSwitch>();
		sw.SetupQuestData(new InGameManager.Switch(new PlacementObject.SaveData { objectId = 1 }, new QuestGenerateModel.Stage.PlacementObject(), true));
		// With nothing on the switch yet, the door must still be shut after these frames.
		EngineLoop.Run(2);
		Assert.False(door.IsOpen);

		var chara = new GameObject("chara").AddComponent<Character>();
		chara.MaxHp = 10; chara.Hp = 10;
		var pusher = new GameObject("pusher");
		pusher.layer = LayerMask.NameToLayer("CharacterPusher");
		pusher.transform.parent = chara.transform;
		pusher.AddComponent<SphereCollider>();
		// Unity reports trigger contacts only if one collider of the pair has a Rigidbody;
		// kinematic keeps physics from moving it.
		pusher.AddComponent<Rigidbody>().isKinematic = true;
		pusher.AddComponent<CharacterPushListener>().parentChara = chara;
		// The pusher, a child at zero local offset, lands on the switch at (5, 0, 0).
		chara.transform.position = new Vector3(5, 0, 0);
		EngineLoop.Run(3);

		Assert.True(sw.IsValid);
		Assert.True(door.IsOpen);
		// A closeCount above zero shows the door without an Animator opened from the same switch
		// and then closed.
		Assert.True(plainData.closeCount > 0);
	}
}
