/// <summary>
/// ヘイト値. Accumulation stays (a provocation, a decoy); Volatilization is the hate of the hits
/// taken, which fades away over time.
/// </summary>
public class Hate
{
	public float Accumulation;
	public float Volatilization;

	public float GetValue()
	{
		return Accumulation + Volatilization;
	}
}
