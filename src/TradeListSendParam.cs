/// <summary>
/// bId is the only field sent; it is 0 unless set.
/// </summary>
public class TradeListSendParam
{
	//建物ID
	public int bId;	//新規実装
}
