/*
 * Applies a skill-ban status that forces the owner idle on setup. It refreshes a user-controlled
 * owner's punicon buttons both when the status starts and when it is destroyed.
 */
using UnityEngine;

public class CharacterStatusSkillBan : CharacterStatus
{
	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		base.Setup(owner, hit, (int)IconType.DOWN_WEAK_ENEMY);

		statusId = (int)EnumStatus.BAN_SKILL;

		// 消去のタイミングに合わせるために強制待機にしておく
		owner.Idle(false);
	}

	protected override void Start()
	{
		base.Start();

		// パニコンのボタン表示更新
		var my = this.owner.controller as UserController;
		if (null != my)
		{
			my.UpdatePunicon();
		}
	}

	// 削除
	protected override void OnDestroy()
	{
		base.OnDestroy();

		// パニコンのボタン表示更新
		var my = this.owner.controller as UserController;
		if(null != my)
		{
			my.UpdatePunicon();
		}
	}
}
