/// <summary>
/// 値と番号の組 (a value and its index in the sequence it came from).
/// </summary>
public class wv<TValue, TIndex>
{
	public TValue v;
	public TIndex i;

	public wv(TValue v, TIndex i)
	{
		this.v = v;
		this.i = i;
	}
}
