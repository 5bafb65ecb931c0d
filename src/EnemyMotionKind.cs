/// <summary>
/// 敵のモーションの種類 (ChangePlayMotion).
/// </summary>
public enum EnemyMotionKind
{
	idle,
	damage,
	badStatus,
}
