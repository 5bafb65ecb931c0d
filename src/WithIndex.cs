/// <summary>
/// 値と番号の組. An element of a sequence with its index, as Select((v, i) => ...) gives them;
/// the same pair as wv under the name BulletController uses.
/// </summary>
public class WithIndex<TValue, TIndex> : wv<TValue, TIndex>
{
	public WithIndex(TValue v, TIndex i) : base(v, i)
	{
	}
}
