public class PlacementObjectNoHitShadowClone : PlacementObject
{
}
