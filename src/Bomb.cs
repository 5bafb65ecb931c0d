/// <summary>
/// 爆弾. A placed bomb: the auto play never takes it as a target to walk to or to attack.
/// </summary>
public class Bomb : PlacementObject
{
}
