/// <summary>
/// 流砂. Its state is kept in InGameManager.QuickSandData; no bullet collides with it.
/// </summary>
public class QuickSand : PlacementObject
{
}
