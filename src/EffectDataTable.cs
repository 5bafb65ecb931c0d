/// <summary>
/// エフェクトID with a name of their own.
/// </summary>
public static class EffectDataTable
{
	public enum ID
	{
		HOSTILE_RULE_ALL = 3200,
		HOSTILE_RULE_PLAYER,
		HOSTILE_RULE_PLAYER_NO_CAST,
		HOSTILE_RULE_PLAYER_NO_ROLL,
		HOSTILE_RULE_PLAYER_NO_TRANS,
	}
}
