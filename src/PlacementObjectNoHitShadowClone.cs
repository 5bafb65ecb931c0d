/// <summary>
/// 分身に当たらない配置オブジェクト. Shadow clones pass through it, and the bullets of the player
/// side leave it out of their collisions.
/// </summary>
public class PlacementObjectNoHitShadowClone : PlacementObject
{
	public override bool IsHitShadowClone
	{
		get { return false; }
	}
}
