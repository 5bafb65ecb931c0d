/// <summary>
/// 状態ID (CharacterStatus.statusId) of the statuses that name theirs; numbered apart from the
/// ids that the other statuses give as numbers.
/// </summary>
public static class StatusEffectID
{
	public const int HIT_UP = 200;
	public const int HEAL_UP = 201;
	public const int INVINCIBLE = 202;
	public const int ELEMENT_UP = 203;
	public const int DEBUFF_SPEED_DOWN = 204;
	public const int DAMAGE_BARRIER = 205;
	public const int DAMAGE_BARRIER_OF_DEFENCE = 206;
	public const int NOGATE_ATTACK_BARRIER = 207;
	public const int MENTAL_CONCENTRATION = 208;
	public const int MENTAL_UPSAGE = 209;
	public const int FREEZE = 210;
	public const int DEVIL_FREEZE = 211;
	public const int DARKNESS = 212;
	public const int CONFUSION = 213;
	public const int CONVERSION = 214;
	public const int CHOCOLATE_COVERED = 215;
}
