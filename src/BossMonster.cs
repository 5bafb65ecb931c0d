using UnityEngine;

/// <summary>
/// ボスモンスター.
/// </summary>
public class BossMonster : Monster
{
	/// <summary>
	/// モーション番号 of the bosses' clips; the 2 kinds are those of the second attack mode.
	/// </summary>
	public enum MotionType
	{
		IDLE = 0,
		WALK = 1,
		DAMAGE = 2,
		IDLE_STUN = 3,
		DEAD = 5,
		IDLE2 = 10,
		WALK2 = 11,
		DAMAGE2 = 12,
		IDLE_STUN2 = 13,
		DEAD2 = 15,
	}

	protected string GetMotionName(MotionType type)
	{
		return GetMotionName((int)type);
	}

	public override bool IsShowNameBossAppear()
	{
		return true;
	}
}
