/*
 * The device side of the network features: the device id, the app version, push registration,
 * the Google accounts on the device and Google Play Games achievements. This build runs on no
 * device: the device id is made once and kept in PlayerPrefs, the version is the application's,
 * there are no Google accounts and no Play Games connection, and an achievement sync reports that
 * nothing was unlocked.
 */
using System.Collections.Generic;
using UnityEngine;

public static class NetworkNative
{
	private const string UNIQUE_DEVICE_ID_KEY = "UniqueDeviceId";

	/// <summary>
	/// 端末のGoogleアカウント
	/// </summary>
	public class GoogleAccountInfo
	{
		public class Account
		{
			public string name;
			public string key;
		}

		public List<Account> googleAccounts = new List<Account>();
	}

	public static string getUniqueDeviceId()
	{
		string id = PlayerPrefs.GetString(UNIQUE_DEVICE_ID_KEY, string.Empty);
		if (string.IsNullOrEmpty(id))
		{
			id = System.Guid.NewGuid().ToString("N");
			PlayerPrefs.SetString(UNIQUE_DEVICE_ID_KEY, id);
		}
		return id;
	}

	public static string getNativeVersionName()
	{
		return Application.version;
	}

	/// <summary>
	/// Registers the device for push notifications; there is no push service.
	/// </summary>
	public static void createRegistrationId()
	{
	}

	public static GoogleAccountInfo getGoogleAccounts()
	{
		return new GoogleAccountInfo();
	}

	public static bool isGooglePlayServicesConnected()
	{
		return false;
	}

	public static string getGooglePlayCurrentPlayerId()
	{
		return string.Empty;
	}

	public static void unlockAchievements(List<AchievementModel.Param> achievements)
	{
	}

	public static void syncUnlockedAchievements(List<AchievementModel.Param> achievements)
	{
		Singleton<NativeReceiver>.I.OnAchievementSyncUnlock(new List<string>());
	}

	public static void showAchievementsList()
	{
	}

	/// <summary>
	/// The session and host the store's purchase check calls back to.
	/// </summary>
	public static void setSidToken(string token)
	{
	}

	public static void setHost(string host)
	{
	}
}
