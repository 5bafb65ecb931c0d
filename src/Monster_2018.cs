/*
 * A Monster_2013.SubMonster variant that runs the base lifecycle unchanged and supplies its own
 * three broken effects, stage-data offsets and parent bone name, with PlayEffectBroken first
 * clearing the same three effect kinds that StopEffectBroken stops.
 */
using UnityEngine;

public class Monster_2018 : Monster_2013.SubMonster {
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
		// Stopping first means a repeated call restarts the three effects instead of stacking new
		// copies on running ones.
		StopEffectBroken();
		EffectController effect1 = PlayEffect(Monster.Effect.CastlemanBroken1, null, new Vector3(-0.2f, 0.5f, 0.7f));
		effect1.LocalPosition = new Vector3(-0.2f, 0.5f, 0.7f);
		EffectController effect2 = PlayEffect(Monster.Effect.CastlemanBroken2, null, new Vector3(-0.6f, 3.9f, 1.3f));
		effect2.LocalPosition = new Vector3(-0.6f, 3.9f, 1.3f);
		EffectController effect3 = PlayEffect(Monster.Effect.CastlemanBroken3, null, new Vector3(-0.4f, 0.0f, 0.0f));
		effect3.LocalPosition = new Vector3(-0.4f, 0.0f, 0.0f);
	}
	protected override void StopEffectBroken() {
		StopEffect(Monster.Effect.CastlemanBroken1);
		StopEffect(Monster.Effect.CastlemanBroken2);
		StopEffect(Monster.Effect.CastlemanBroken3);
	}

	protected override int GetStageDataParentMonsterVal1() {
		// The parent's val1 is one below this monster's and the opposite one is one above, so val1
		// 7 gives 6 and 8.
		return stageEnemyData.data.val1 - 1;
	}
	protected override int GetStageDataOppositeMonsterVal1() {
		return stageEnemyData.data.val1 + 1;
	}
	protected override string GetParentBoneName() {
		return "L_pos";
	}
}
