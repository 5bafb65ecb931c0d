/*
 * Stand-in for the in-app web view, which shows the game's web pages (news, help, terms). This build
 * has no web view: a page is closed as soon as it is opened, and onClose runs with the page's closing
 * message, which is empty.
 */
using System;

public class NotificationManager : Singleton<NotificationManager>
{
	public void Open(string url, Action<string> onClose = null)
	{
		if (onClose != null)
		{
			onClose(string.Empty);
		}
	}

	/// <summary>
	/// The address the web view opens for a page address. The pages of this build take the address
	/// as it is.
	/// </summary>
	public string ReplaceUrl(string url)
	{
		return url;
	}
}
