/// <summary>
/// 分身の攻撃が当たらない配置オブジェクト. Bullets of the player side pass through it
/// (BulletController leaves it out of their collisions).
/// </summary>
public class PlacementObjectNoHitShadowClone : PlacementObject
{
}
