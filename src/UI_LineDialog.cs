/*
 * One-line banner that slides from a start position to a resting position, stays there for a set
 * time, then slides out, hides itself and calls its completion handle once. The two moves are
 * chained iTween moves with names, so they can be found and completed later.
 */
using UnityEngine;
using System;

public class UI_LineDialog : MonoBehaviour {

	[SerializeField] private UILabel			m_LabelBody;			//!< 本文表示部

	/// <summary>
	/// With the defaults the banner starts 1300 units up, moves at speed 2000 to 250 below the
	/// centre, waits 2 seconds, then leaves to 1300 down.
	/// </summary>
	public class LineDialogOpenInfo
	{
		public float m_ScrollSpeed = 2000f;
		public float m_ShowTimeSec = 2f;
		public Vector3 m_BeginPosition = Vector3.up * 1300f;
		public Vector3 m_TargetPosition = Vector3.down * 250f;
		public Vector3 m_EndPosition = Vector3.down * 1300f;
		public iTween.EaseType m_InEaseType = iTween.EaseType.easeOutExpo;
		public iTween.EaseType m_OutEaseType = iTween.EaseType.easeInExpo;
	}

	public Action								m_CompleteHandle;		//!< 終了時に呼ばれるハンドル
	
	public void Init()
	{
		gameObject.SetActive(false);
	}
	
	public bool IsEnable()
	{
		return gameObject.activeInHierarchy;
	}
	
	public void Open(string text, LineDialogOpenInfo info, Action onComplete = null)
	{
		// Any moves still running from an earlier banner are completed before the new text is
		// placed at the start position.
		iTween.StopAndCompleteByName(gameObject, "OpenLineDialog1");
		iTween.StopAndCompleteByName(gameObject, "OpenLineDialog2");
		m_CompleteHandle = onComplete;
		gameObject.SetActive(true);
		gameObject.transform.localPosition = info.m_BeginPosition;
		m_LabelBody.text = text;

		iTween.MoveTo(gameObject, 
			iTween.Hash("name", "OpenLineDialog1", "position",info.m_TargetPosition,
			            "speed",info.m_ScrollSpeed,"islocal",true,
			            "easetype",info.m_InEaseType,
			            "oncomplete",new Action(() => {
				// The second move starts only when the first has arrived, and its delay is the
				// showing time.
				iTween.MoveTo(gameObject, 
					iTween.Hash("name", "OpenLineDialog2", "position", info.m_EndPosition,"delay",info.m_ShowTimeSec,
					            "speed", info.m_ScrollSpeed, "islocal", true,
					            "easetype", info.m_OutEaseType,
					            "oncomplete",new Action(() => {
						OnCloseComplete();
					})
					));})
		));
	}
	
	public virtual void Close()
	{
		iTween.StopAndCompleteByName(gameObject, "OpenLineDialog1");
		iTween.StopAndCompleteByName(gameObject, "OpenLineDialog2");
	}
	
	public void OnCloseComplete()
	{
		gameObject.SetActive(false);
		
		// 設定されているハンドルを呼び出す
		if (m_CompleteHandle != null)
		{
			// The field is cleared before the call, so a handle that opens a new banner keeps its
			// own handle.
			var handle = m_CompleteHandle;
			m_CompleteHandle = null;
			handle();
		}
	}
}
