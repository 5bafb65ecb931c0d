/*
 * Fetches the list of crystal packs on sale from the API server for the purchase screen. The
 * callback receives the list, or null when the request failed.
 */
using System;

public class PurchaseListManager : Singleton<PurchaseListManager>
{
	public void RequestUserPurchaseItemList(Action<UserPurchaseItemListModel.Param> onComplete)
	{
		Singleton<NetworkManager>.I.Request<UserPurchaseItemListModel>(UserPurchaseItemListModel.URL, (UserPurchaseItemListModel ret) =>
		{
			onComplete(ret.Error == App.Network.Error.None ? ret.result : null);
		});
	}
}
