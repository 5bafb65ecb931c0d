/// <summary>
/// 状態アイコンのエフェクトID shown over a character with a skill status.
/// </summary>
public enum IconType
{
	UP_SKILL_ATTACK = 3100,
	DOWN_SKILL_SP,
	DOWN_WEAK_ENEMY,
	DOWN_HIT_BACK,
}
