/*
 * Receives the store's answer to a purchase (Native.RequestPurchase): the product bought, or an
 * empty id when nothing was bought.
 */
using System;

public class ShopReceiver : Singleton<ShopReceiver>
{
	public Action<string> m_OnBuyItem;

	public void OnBuyItem(string productId)
	{
		if (m_OnBuyItem != null)
		{
			m_OnBuyItem(productId);
		}
	}
}
