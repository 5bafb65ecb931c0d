/// <summary>
/// ヘイト値. Accumulation is the hate held now; Volatilization is how much of it fades a second.
/// </summary>
public class Hate
{
	public float Accumulation;
	public float Volatilization;

	public float GetValue()
	{
		return Accumulation;
	}
}
