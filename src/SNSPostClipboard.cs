/*
 * "Posts" a message by copying it to the clipboard.
 */
using System;
using UnityEngine;

namespace SNS
{
	public class SNSPostClipboard
	{
		public bool IsEnabled()
		{
			return true;
		}

		public void Post(string message, Action onSuccess, Action<string> onFailure)
		{
			GUIUtility.systemCopyBuffer = message;
			if (onSuccess != null)
			{
				onSuccess();
			}
		}
	}
}
