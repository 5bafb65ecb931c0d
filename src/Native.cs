/*
 * Calls into the device's own side: the store, billing, the install referrer, Facebook and Google
 * Play Games. This build runs on no device and signs in to no service, so each call answers as a
 * device without them would: there is no install referrer, the store page and browser are not
 * opened, a sign-in does not connect, and a purchase is never made (the billing answers unpaid).
 * Answers come back through NativeReceiver and ShopReceiver, as the device's would.
 */
using System;

public static class Native
{
	/// <summary>
	/// 課金の種類 (GetPurchaseType)
	/// </summary>
	public static class PURCHASE_TYPE
	{
		public const int google = 0;
		public const int ios = 1;
	}

	public enum FACEBOOK_LOGIN_RESULT
	{
		LOGGED_IN,
		CANCELED,
		FAILED,
	}

	public static int GetPurchaseType()
	{
		return PURCHASE_TYPE.google;
	}

	/// <summary>
	/// The install referrer, or null when the install came from nowhere in particular.
	/// </summary>
	public static UserFromAttributeData GetInstallReferrer()
	{
		return null;
	}

	/// <summary>
	/// Hands an install referrer over to the app browser; there is none.
	/// </summary>
	public static void CheckReferrerSendToAppBrowser()
	{
	}

	public static void launchMyselfMarket()
	{
	}

	public static void applicationQuit()
	{
		UnityEngine.Application.Quit();
	}

	/// <summary>
	/// Promotion purchases the store still holds for these products; it holds none.
	/// </summary>
	public static void checkAndGivePromotionItems(string[] productIds)
	{
	}

	/// <summary>
	/// 購入. The billing answers unpaid: the purchase ends without a product.
	/// </summary>
	public static void RequestPurchase(string name, string productId, string callbackPath)
	{
		Singleton<ShopReceiver>.I.OnBuyItem(string.Empty);
	}

	public static void TrackAdjustRevenueEvent(double price, string currencyCode)
	{
	}

	public static void ShareToFacebook(FacebookUserShareModel.ShareType type, int shareResultId)
	{
	}

	public static void LoginToFacebook(Action<FACEBOOK_LOGIN_RESULT> onComplete)
	{
		onComplete(FACEBOOK_LOGIN_RESULT.FAILED);
	}

	public static void goGooglePlayGamesSignIn()
	{
		Singleton<NativeReceiver>.I.OnGooglePlaySignIn(false);
	}

	public static void goGooglePlayGamesSignInForce()
	{
		Singleton<NativeReceiver>.I.OnGooglePlaySignIn(false);
	}
}
