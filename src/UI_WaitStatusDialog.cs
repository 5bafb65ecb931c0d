/*
 * Static helpers that use the common line dialog as a wait banner. The status overload shows the
 * message for a status with a show time of float.MaxValue, so the banner stays until
 * CloseWaitStatusDialog. The string overload slides a given message in from above and keeps it for
 * waitTime seconds. CREATE_PARTY and UPDATE_PARTY share one message. ShowConfirmWaitingMessage
 * also raises a visible frontal collider, and CloseConfirmWaitngMessage lowers it again, so the
 * two calls must be paired.
 */
using UnityEngine;

public class UI_WaitStatusDialog
{
	public enum WaitStatus
	{
		CREATE_PARTY,
		UPDATE_PARTY,
		GET_LOCATION,
		CONFIRM,
		READING_TALK,
	}

	public static void OpenWaitStatusDialog(WaitStatus status)
	{
		// Begin and target offsets are both zero, so the banner appears in place; when it closes
		// it moves 1300 units down.
		UI_Common.LineDialogOpenInfo openInfo = new UI_Common.LineDialogOpenInfo()
		{
			m_ShowTimeSec	= float.MaxValue,
			m_BeginPosition	= Vector3.up * 0.0f,
			m_TargetPosition= Vector3.down * 0.0f,
			m_EndPosition	= Vector3.down * 1300.0f,
			m_InEaseType	= iTween.EaseType.easeOutExpo,
			m_OutEaseType	= iTween.EaseType.easeInExpo,
		};

		string waitStatusMessage = GetWaitStatusMessage(status);
		Singleton<UIManager>.I.CommonUI.OpenLineDialog(waitStatusMessage, openInfo);
	}

	public static void OpenWaitStatusDialog(string msg, float waitTime)
	{
		// Moves from 1300 units up to 350 units up at scroll speed 3000, stays for waitTime
		// seconds, then leaves 1300 units down.
		UI_Common.LineDialogOpenInfo openInfo = new UI_Common.LineDialogOpenInfo()
		{
			m_ScrollSpeed		= 3000.0f,
			m_ShowTimeSec		= waitTime,
			m_BeginPosition		= Vector3.up * 1300.0f,
			m_TargetPosition	= Vector3.up * 350.0f,
			m_EndPosition		= Vector3.down * 1300.0f,
			m_InEaseType		= iTween.EaseType.easeOutExpo,
			m_OutEaseType		= iTween.EaseType.easeInExpo,
		};

		Singleton<UIManager>.I.CommonUI.OpenLineDialog(msg, openInfo);
	}

	public static void CloseWaitStatusDialog()
	{
		Singleton<UIManager>.I.CommonUI.CloseLineDialog();
	}

	private static string GetWaitStatusMessage(WaitStatus status)
	{
		// A status with no case below returns this empty string.
		string waitStatusMessage = string.Empty;
		switch (status)
		{
		case WaitStatus.CREATE_PARTY:	waitStatusMessage = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PORTAL_UPDATE_PARTY_INFO);	break;
		case WaitStatus.UPDATE_PARTY:	waitStatusMessage = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PORTAL_UPDATE_PARTY_INFO);	break;
		case WaitStatus.GET_LOCATION:	waitStatusMessage = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PORTAL_GET_LOCATION_INFO);	break;
		case WaitStatus.CONFIRM:		waitStatusMessage = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PORTAL_QUEST_START);			break;
		case WaitStatus.READING_TALK:	waitStatusMessage = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CAMP_COOP_WAIT_STORY );		break;
		}

		return waitStatusMessage;
	}

	public static void ShowConfirmWaitingMessage()
	{
		// Every position is zero, so the banner neither slides in nor slides out.
		UI_Common.LineDialogOpenInfo openInfo = new UI_Common.LineDialogOpenInfo()
		{
			m_ShowTimeSec	= float.MaxValue,
			m_BeginPosition	= Vector3.zero,
			m_TargetPosition= Vector3.zero,
			m_EndPosition	= Vector3.zero,
			m_InEaseType	= iTween.EaseType.easeOutExpo,
			m_OutEaseType	= iTween.EaseType.easeInExpo,
		};

		string waitStatusMessage = GetWaitStatusMessage(WaitStatus.CONFIRM);
		Singleton<UIManager>.I.CommonUI.OpenLineDialog(waitStatusMessage, openInfo);

		// Blocks all input with a visible overlay until CloseConfirmWaitngMessage lowers it.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<UIManager>.I.CommonUI.FrontalColliderSpriteVisible = true;
	}

	public static void CloseConfirmWaitngMessage()
	{
		Singleton<UIManager>.I.CommonUI.CloseLineDialog();

		Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
		Singleton<UIManager>.I.CommonUI.FrontalColliderSpriteVisible = false;
	}
}
