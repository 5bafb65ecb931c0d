using UnityEngine;

/// <summary>
/// 小型モンスター.
/// </summary>
public class LowMonster : Monster
{
	/// <summary>
	/// モーション番号 of the small monsters' clips.
	/// </summary>
	public enum MotionType
	{
		Idle = 0,
		Walk = 1,
		Damage = 2,
		IdleStun = 3,
		Damage2 = 4,
		Run = 8,
		Guard = 9,
	}

	protected string GetMotionName(MotionType type)
	{
		return GetMotionName((int)type);
	}

	/// <summary>
	/// 時間付きのガード. The guard ends after time.
	/// </summary>
	public void Guard(float time)
	{
		StateContext.SetState(new CharacterStateGuard(this, time), true);
	}
}
