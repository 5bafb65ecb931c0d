public class TreasureBox : PlacementObject
{
}
