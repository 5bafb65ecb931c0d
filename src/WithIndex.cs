/// <summary>
/// 値と番号の組. An element of a sequence with its index, as Select((v, i) => ...) gives them.
/// </summary>
public class WithIndex<TValue, TIndex>
{
	public TValue v;
	public TIndex i;

	public WithIndex(TValue v, TIndex i)
	{
		this.v = v;
		this.i = i;
	}
}
