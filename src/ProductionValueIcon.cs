/// <summary>
/// 生産物のアイコン
/// </summary>
public class ProductionValueIcon
{
	/// <summary>
	/// Sprite names: 0 is aether (soul), 1 is gold (money).
	/// </summary>
	public static readonly string[] RESOURCE_ICON_NAME = { "icon_aether", "icon_gold" };
}
