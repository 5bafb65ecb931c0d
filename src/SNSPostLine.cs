/*
 * Posts a message through the LINE app. This build runs on no device, so the app is never there:
 * IsEnabled is false and a post fails.
 */
using System;

namespace SNS
{
	public class SNSPostLine
	{
		public bool IsEnabled()
		{
			return false;
		}

		public void Post(string message, Action onSuccess, Action<string> onFailure)
		{
			if (onFailure != null)
			{
				onFailure(message);
			}
		}
	}
}
