/// <summary>
/// リザルトのブーストロゴ (item, campaign or co-op boost); it plays its own animation.
/// </summary>
public class LogoItemBoost : Logo
{
}
