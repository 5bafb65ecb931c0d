/// <summary>
/// 状態ID of the skill statuses.
/// </summary>
public enum EnumStatus
{
	BAN_SKILL = 240,
	SKILL_DAMAGE_UP,
	SKILL_NO_COST,
	SMART,
}
