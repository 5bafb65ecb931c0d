/// <summary>
/// トラバサミ. A trap on the floor; the bullets of the player side pass over it.
/// </summary>
public class BearTrap : PlacementObject
{
}
