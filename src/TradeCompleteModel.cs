/*
 * Response for the shop trade call at URL, plus the params it sends; userStatus and items stay
 * null until filled.
 */
using System.Collections.Generic;

//交換所 交換完了送信
public class TradeCompleteModel : BaseModel
{
	public Param result = new Param();
	
	public static string URL = "ajax/city/exeshoptrade";
	
	public class Param
	{
		//交換会完了フラグ
		public int completeTradeShopItem;
		public UserStatusModel.Param userStatus;
		public List<ItemModel.Param> items;
	}			
	
}

public class TradeCompleteSendParam 
{
	//交換会ID
	public int id;
	//建物ID
	public int bId;
	public List<string> nowItems;
}
