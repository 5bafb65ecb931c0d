/// <summary>
/// 状態ID of the buff and guard statuses.
/// </summary>
public enum STATUS
{
	DEF_UP = 220,
	DEF_DOWN,
	DAMAGE_CUT,
	DAMAGE_DOWN,
	DAMAGE_REFLECTION,
	ELEMENT_DAMAGE_UP,
	COUNTER_ATTACK_BUFF,
	FORCE_TARGET,
}
