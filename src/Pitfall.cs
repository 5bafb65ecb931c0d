/// <summary>
/// 落とし穴. A hole in the floor; the bullets of the player side pass over it.
/// </summary>
public class Pitfall : PlacementObject
{
}
