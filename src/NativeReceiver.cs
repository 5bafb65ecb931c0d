/*
 * Receives the device side's answers (Native, NetworkNative) and hands them to whoever waits:
 * the Google Play Games sign-in result and the achievement sync.
 */
using System;
using System.Collections.Generic;

public class NativeReceiver : Singleton<NativeReceiver>
{
	public event Action<bool> GooglePlaySignInEvent;

	/// <summary>
	/// Receives the achievements that the sync unlocked.
	/// </summary>
	public Action<List<string>> m_OnAchievementSyncUnlock;

	public void OnGooglePlaySignIn(bool connect)
	{
		if (GooglePlaySignInEvent != null)
		{
			GooglePlaySignInEvent(connect);
		}
	}

	public void OnAchievementSyncUnlock(List<string> unlocked)
	{
		if (m_OnAchievementSyncUnlock != null)
		{
			m_OnAchievementSyncUnlock(unlocked);
		}
	}
}
