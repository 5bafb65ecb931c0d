/*
 * Slides in a line dialog with the no-continue message and runs the caller's action when its
 * button is pressed. The endless show time keeps it up until Close is called.
 */
using UnityEngine;
using System;

public class UI_CoopRetireDialog : UI_LineDialog
{
	public Action m_ButtonHandle;

	[SerializeField]
	private UISprite m_ButtonRetire;

	public void Open(Action onButton = null, Action onComplete = null)
	{
		var openInfo = new LineDialogOpenInfo();
		openInfo.m_ShowTimeSec = float.MaxValue;
		openInfo.m_BeginPosition = Vector3.up * 1300.0f;
		openInfo.m_TargetPosition = Vector3.down * 450.0f;
		openInfo.m_EndPosition = Vector3.down * 1300.0f;

		string msg = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PORTAL_NO_CONTINUE_DIALOG_MSG);
		Open(msg, openInfo, onComplete);

		m_ButtonHandle = onButton;
	}

	public void OnButton(GameObject buttonObj)
	{
		// Any button click on this dialog runs the handler passed to Open.
		if (m_ButtonHandle != null)
		{
			m_ButtonHandle();
		}
	}
}
