/// <summary>
/// ステージの種類 (the stage parameter of a stage enemy).
/// </summary>
public static class StageTable
{
	public static class StageParamType
	{
		public const int PVP = 1;
	}
}
