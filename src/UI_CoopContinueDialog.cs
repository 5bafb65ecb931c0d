/*
 * Slides in a line dialog that asks whether to continue a cooperative mission for a jewel cost and
 * shows the remaining continue count. It reports Yes or Retire to a handler supplied by the
 * caller. After the dialog arrives, the Yes button slides back into place, and Retire stays hidden
 * until that slide ends. While the dialog is open, it closes itself on any frame where the in-game
 * manager is gone or the mission has finished.
 */
using UnityEngine;
using System;

public class UI_CoopContinueDialog : UI_LineDialog
{
	public enum ButtonType
	{
		Unknow,
		Yes,
		Retire
	}

	public Action<ButtonType> m_ButtonHandle;

	[SerializeField]
	private UISprite m_ButtonYes;
	private Vector3 m_DefaultButtonYesPosition;

	[SerializeField]
	private UISprite m_ButtonRetire;

	void Awake()
	{
		// Cached once, so every open slides the Yes button back to the same layout position.
		m_DefaultButtonYesPosition = m_ButtonYes.transform.localPosition;
	}

	public void Open(
		string userName, 
		int jewelNum, 
		int remainContinueCount,
		Action<ButtonType> onButton = null, 
		Action onComplete = null
		)
	{
		var openInfo = new LineDialogOpenInfo();
		// An endless show time keeps the dialog up until Close is called.
		openInfo.m_ShowTimeSec = float.MaxValue;
		openInfo.m_BeginPosition = Vector3.up * 1300.0f;
		openInfo.m_TargetPosition = Vector3.down * 450.0f;
		openInfo.m_EndPosition = Vector3.down * 1300.0f;

		string msg1 = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CONTINUE_QUESTION), jewelNum, userName);
		string msg2 = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CONTINUE_REMAIN_COUNT), remainContinueCount);
		string msg = string.Format("{0}\n{1}", msg1, msg2);
		Open(msg, openInfo, onComplete);
		
		m_ButtonHandle = onButton;
		MoveButtonYes(openInfo);
	}

	private void MoveButtonYes(LineDialogOpenInfo info)
	{
		// With the positions set in Open, the distance is 1300 - (-450) = 1750 units. At a scroll
		// speed of 350 the dialog arrives after 5 seconds, and the button starts moving 8 seconds
		// after opening.
		float sec = (info.m_BeginPosition.y - info.m_TargetPosition.y) / info.m_ScrollSpeed;
		float delay = sec + 3.0f;

		var newLocalPosition = new Vector3(0, m_DefaultButtonYesPosition.y, m_DefaultButtonYesPosition.z);

		m_ButtonRetire.gameObject.SetActive(false);
		iTween.MoveFrom(
			m_ButtonYes.gameObject,
			iTween.Hash(
				"name", "OpenCoopContinueDialog",
				"position", newLocalPosition,
				"delay", delay,
				"speed", 100.0f,
				"islocal", true,
				"oncomplete", new Action(() =>
				{
					m_ButtonYes.transform.localPosition = m_DefaultButtonYesPosition;
					m_ButtonRetire.gameObject.SetActive(true);
				})
			)
		);
	}

	public override void Close()
	{
		iTween.StopAndCompleteByName(m_ButtonYes.gameObject, "OpenCoopContinueDialog");
		base.Close();
	}

	public void OnButton(GameObject buttonObj)
	{
        switch (buttonObj.name)
        {
            case "Button Retire":
                if (this.m_ButtonHandle != null)
                {
                    this.m_ButtonHandle(ButtonType.Retire);
                }
                break;
            case "Button Yes":
                if (this.m_ButtonHandle != null)
                {
                    this.m_ButtonHandle(ButtonType.Yes);
                }
                // Only Yes closes the dialog; Retire leaves it open for the handler to decide.
                Close();
                break;
        }
	}
	private void Update()
	{
		if (!Singleton<InGameManager>.IsValid() || Singleton<InGameManager>.I.IsMissionFinishedOrResult())
		{
			Close();
		}
	}
}
