/*
 * A Monster_2013.SubMonster variant shaped like Monster_2018 but with its own effect offsets,
 * stage-data offsets and bone name "R_pos", calling the base for Awake, Start and Update.
 */
using UnityEngine;

public class Monster_2019 : Monster_2013.SubMonster {
	protected override void Awake() {
		base.Awake();
	}

	// Use this for initialization
	protected override void Start () {
		base.Start();
	}

	// Update is called once per frame
	protected override void Update () {
		base.Update();
	}
	protected override void PlayEffectBroken() {
		// Clearing the three effect kinds before replaying keeps one copy of each running.
		StopEffectBroken();
		EffectController effect1 = PlayEffect(Monster.Effect.CastlemanBroken1, null, new Vector3(0.2f, 0.5f, 0.7f));
		effect1.LocalPosition = new Vector3(0.2f, 0.5f, 0.7f);
		EffectController effect2 = PlayEffect(Monster.Effect.CastlemanBroken2, null, new Vector3(-0.1f, 3.9f, 1.3f));
		effect2.LocalPosition = new Vector3(-0.1f, 3.9f, 1.3f);
		EffectController effect3 = PlayEffect(Monster.Effect.CastlemanBroken3, null, new Vector3(0.4f, 0.0f, 0.0f));
		effect3.LocalPosition = new Vector3(0.4f, 0.0f, 0.0f);
	}
	protected override void StopEffectBroken() {
		StopEffect(Monster.Effect.CastlemanBroken1);
		StopEffect(Monster.Effect.CastlemanBroken2);
		StopEffect(Monster.Effect.CastlemanBroken3);
	}

	protected override int GetStageDataParentMonsterVal1() {
		// Both offsets fall below this monster's val1, so val1 7 gives parent 5 and opposite 6.
		return stageEnemyData.data.val1 - 2;
	}
	protected override int GetStageDataOppositeMonsterVal1() {
		return stageEnemyData.data.val1 - 1;
	}
	protected override string GetParentBoneName() {
		return "R_pos";
	}
}
