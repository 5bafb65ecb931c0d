/// <summary>
/// 敵スキルの番号 of a monster's skill slots (Monster.GetEnemySkillId).
/// </summary>
public static class EnemySkillTable
{
	public static class EnemySkillType
	{
		public const int CATCH = 8;
	}
}
