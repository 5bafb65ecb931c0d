public class BeltConveyor : PlacementObject
{
}
