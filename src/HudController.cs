/// <summary>
/// 溜め段階 of a charged attack as the HUD ranks it.
/// </summary>
public static class HudController
{
	public enum ChargeLevelRateRank
	{
		ChargeRank0,
		ChargeRank1,
		ChargeRank2,
	}
}
