/*
 * A shared dialog that shows a title and a scrolling body, plays the open and close tweens found
 * on its anchor object, and runs a completion callback after closing. Opening while already open
 * starts the close and queues the new content to open once the close completes. After the open
 * tween ends, the panels that draw its widgets are refreshed so draw order holds. Deactivation and
 * the callback happen only in OnCloseComplete.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

/// <summary>
/// 共通流しダイアログ
/// </summary>
public class UI_ScrollDialog : MonoBehaviour
{
	[SerializeField]
	private GameObject m_AnchorObject = null;
	[SerializeField]
	private UISprite m_SpriteBG = null;
	[SerializeField]
	private UISprite m_SpriteTitleBG = null;
	[SerializeField]
	private UILabel m_LabelBody = null;
	[SerializeField]
	private UILabel m_LabelTitle = null;
	[SerializeField]
	private UIButton m_ButtonOK = null;
	[SerializeField]
	private BoxCollider m_TextCollider = null;

	private UITweener m_TweenOpen;		// 開くアニメーション
	private UITweener m_TweenClose;		// 閉じるアニメーション
	public Action m_CompleteHandle;

	private EventDelegate onCompleteOpen = null;

	public UILabel LabelBody {
		get {
			return m_LabelBody;
		}
	}

	public UITweener TweenClose {
		get {
			return m_TweenClose;
		}
	}


	void Awake()
	{
		UITweener[] Tweeners = m_AnchorObject.gameObject.GetComponents<UITweener>();
		// The anchor's first UITweener is used as the open animation and the second as the close,
		// so component order on that object matters.
		m_TweenOpen = Tweeners[0];
		m_TweenClose = Tweeners[1];

		// 終了イベント
		onCompleteOpen = new EventDelegate(this, "RefleshDrawCalls");
	}

	/// <summary>
	/// 初期化
	/// </summary>
	public void Init()
	{
		gameObject.SetActive(false);
	}

	/// <summary>
	/// ダイアログが開いているかどうか
	/// </summary>
	public bool IsEnable()
	{
		return gameObject.activeInHierarchy;
	}

	/// <summary>
	/// ダイアログを開く
	/// </summary>
	public void Open(string title, string body, Action onComplete = null)
	{
		Action OpenDialog = () => {
			// Set inside OpenDialog, so when it runs queued after a close it replaces the handle
			// that just fired.
			m_CompleteHandle = onComplete;
			// 内容.
			m_LabelBody.text = body;
			// The title background is hidden first and shown again only for a non-empty title.
			m_SpriteTitleBG.gameObject.SetActive(false);
			m_LabelTitle.text = title;
			m_SpriteTitleBG.gameObject.SetActive(!string.IsNullOrEmpty(m_LabelTitle.text));
			// 有効化.
			gameObject.SetActive(true);
			// ボタンを押せる様に
			m_ButtonOK.collider.enabled = m_ButtonOK.isEnabled = true;
			m_ButtonOK.gameObject.SetActive(true);
			// The text collider takes the body's drawn height and is centred half of it below the
			// top; e.g. height 300 gives size y 300 and centre y -150.
			var y = Mathf.Abs(m_LabelBody.drawingDimensions.y);
			m_TextCollider.size = new Vector3(m_TextCollider.size.x, y, m_TextCollider.size.z);
			m_TextCollider.center = new Vector3(m_TextCollider.center.x, y/2 * -1, m_TextCollider.center.z);
			// アニメを登録.
			m_TweenOpen.enabled = true;
			m_TweenOpen.ResetToBeginning();
			m_TweenOpen.PlayForward();
			// The Contains check keeps repeated opens from adding the refresh again.
			if (!m_TweenOpen.onFinished.Contains(this.onCompleteOpen)) {
				m_TweenOpen.onFinished.Add(this.onCompleteOpen);
			}
		};

		if( IsEnable() ) {
			// もし既に開いてるなら閉じる
			Close();
			// アニメを強制終了.
			iTween.StopAndCompleteByName(m_AnchorObject.gameObject, "dialog");
			// Appended after any existing callback, so the old callback runs first and the new
			// content opens when OnCloseComplete fires.
			m_CompleteHandle += OpenDialog;
		} else {
			OpenDialog();
		}
	}

	private System.Collections.IEnumerator CloseDialog()
	{
		yield return new WaitForSeconds(2f);
		Close();
		// アニメを強制終了.
		iTween.StopAndCompleteByName(m_AnchorObject.gameObject, "dialog");
	}

	void RefleshDrawCalls() {
		var panels = new List<UIPanel> ();
		var widgets = GetComponentsInChildren<UIWidget>();
		foreach (var widget in widgets) {
			// 配置されていないWidget は無視する（担当グループがない）
			if (widget.drawCall == null) {
				continue;
			}
			// NGUI:リストに存在するPanel はスキップ
			if (panels.Contains (widget.drawCall.panel)) {
				continue;
			}
			// 開いた後に描画順が崩れないように
			// 位置情報更新.
			panels.Add (widget.drawCall.panel);
		}
		foreach (var panel in panels) {
			// Each panel is refreshed once, however many of its widgets are in the dialog.
			panel.Update ();
			panel.SetDirty ();
			panel.Refresh ();
		}
	}

	public void OnOpenComplete()
	{

	}

	/// <summary>
	/// ダイアログを閉じる
	/// </summary>
	public void Close()
	{
		// ボタンを押せない様に
		m_ButtonOK.collider.enabled = m_ButtonOK.isEnabled = false;
		// アニメを登録.
		m_TweenClose.enabled = true;
		m_TweenClose.ResetToBeginning();
		m_TweenClose.PlayForward();
	}

	/// <summary>
	/// ダイアログ閉じるアニメ終了
	/// </summary>
	public void OnCloseComplete()
	{
		// 無効化.
		gameObject.SetActive(false);
		if(m_CompleteHandle != null)
		{
			var OnComplete = m_CompleteHandle;
			// Cleared before the call, so a callback that opens the dialog again keeps the handle
			// it sets.
			m_CompleteHandle = null;
			// 閉じたら呼ばれる様に.
			OnComplete();
		}
	}

	// ボタンイベント
	public void OnButton(GameObject buttonObj)
	{
		switch (buttonObj.name)
		{
			// Only the OK button closes; other names are ignored.
			case "Button OK":
				Close();
				break;
		}
	}
}
