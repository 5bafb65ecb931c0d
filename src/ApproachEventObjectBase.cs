public class ApproachEventObjectBase : PlacementObject
{
}
