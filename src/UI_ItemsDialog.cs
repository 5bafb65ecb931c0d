/*
 * Dialog that shows a title, a body, a row of item icons and an OK button, using two tweens on the
 * anchor object for its open and close animations. Open fills in the dialog, shows it and plays
 * the open tween. Close records a result and plays the close tween. OnCloseComplete then destroys
 * the icons, hides the dialog and calls the stored handle once with that result. If Open is called
 * while the dialog is visible, the new content waits until the current dialog has finished
 * closing.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

//!< アイテムを使ったときなどのダイアログ
public class UI_ItemsDialog : MonoBehaviour {
	
	[SerializeField] private GameObject			m_AnchorObject;
	[SerializeField] private UISprite			m_SpriteBG;				//!< テーブルの背景画像
	[SerializeField] private UISprite			m_SpriteTitleBG;		//!< タイトルの背景画像
	[SerializeField] private UILabel			m_LabelBody;			//!< 本文表示部
	[SerializeField] private UILabel			m_LabelTitle;			//!< タイトル表示部
	[SerializeField] private UIButton			m_ButtonOK;

	/// <summary>
	/// Each icon is parented to the locator with its index, so there must be at least as many
	/// locators as items shown.
	/// </summary>
	public List<Transform> m_ItemLocators;	//!< アイテムアイコンを表示する基準座標

	private List<UI_TownMissionIcon>			m_ItemList		= new List<UI_TownMissionIcon>();
	

	private UITweener							m_TweenOpen;			//!< 開くアニメーション
	private UITweener							m_TweenClose;			//!< 閉じるアニメーション
	
	public Action<Dialog.Result>				m_CompleteHandle;		//!< 終了時に呼ばれるハンドル
	private Dialog.Result						m_Result;
	private EventDelegate						onCompleteOpen;
	
	public UILabel LabelBody 
	{
		get { return m_LabelBody; }
	}
	
	public UITweener TweenClose 
	{
		get { return m_TweenClose; }
	}
	
	void Awake()
	{
		//AnchorObjectのTweenを取得
		UITweener[] uiTweens = m_AnchorObject.gameObject.GetComponents<UITweener>();
		// The first UITweener on the anchor is taken as the open animation and the second as the
		// close animation, so their order on the object matters.
		m_TweenOpen			= uiTweens[0];
		m_TweenClose		= uiTweens[1];
		
		// This delegate runs RefleshDrawCalls, by name, when the open tween finishes.
		onCompleteOpen = new EventDelegate(this, "RefleshDrawCalls");
	}
	
	public void Init()
	{
		gameObject.SetActive(false);
	}
	
	public bool IsEnable()
	{
		return gameObject.activeInHierarchy;	
	}

	public void Open(Dialog.Type type, string title, string body, List<GlobalDataManager.Item> items, Action<Dialog.Result> onComplete = null)
	{
		Action<Dialog.Result> onOpenDialog = delegate (Dialog.Result ret) {
			
			// The handle is set here, not before the old dialog closes, so the new caller's handle
			// stays separate from the one the old dialog still has to call.
			m_CompleteHandle = onComplete;
			
			// When the body is empty the background is made shorter by moving its bottom anchor to
			// -200 instead of -350.
			int stretchHaight = -350;
			if(body == string.Empty)
			{
				stretchHaight = -200;
			}
			
			m_SpriteBG.bottomAnchor.absolute = stretchHaight;
			m_LabelBody.text = body;
			m_LabelTitle.text = title;
			m_SpriteTitleBG.gameObject.SetActive(!string.IsNullOrEmpty(m_LabelTitle.text));
			
			gameObject.SetActive(true);
			
			m_ButtonOK.collider.enabled = m_ButtonOK.isEnabled = true;
			switch (type)
			{
			case Dialog.Type.OK:
			default:
				m_ButtonOK.gameObject.SetActive(true);
				break;
			}
			
			// 開くアニメーション開始
			m_TweenOpen.enabled = true;
			m_TweenOpen.ResetToBeginning();
			m_TweenOpen.PlayForward();
			// Without this check the same delegate would be added again on every open.
			if (!m_TweenOpen.onFinished.Contains(onCompleteOpen)) {
				m_TweenOpen.onFinished.Add(onCompleteOpen);
			}

			setUpItems(items);
		};
		
		// The visible dialog is closed with No and its tween completed. onOpenDialog is chained
		// onto the old handle, so the old caller receives No first and the new content opens
		// afterwards.
		if (IsEnable()) {
			Close(Dialog.Result.No);
			iTween.StopAndCompleteByName(m_AnchorObject.gameObject, "dialog");
			
			m_CompleteHandle += onOpenDialog;
		} else {
			onOpenDialog(Dialog.Result.None);
		}
	}
	
	private IEnumerator CloseDialog()
	{
		yield return new WaitForSeconds(2f);
		Close (Dialog.Result.No);
		
		iTween.StopAndCompleteByName(m_AnchorObject.gameObject, "dialog");
	}

	private void setUpItems(List<GlobalDataManager.Item> items)
	{
		int count = 0;
		foreach(var item in items){
			GameObject obj = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("UI/Prefabs/UI_TownMissionIcon")) as GameObject;
			obj.transform.parent = m_ItemLocators[count++];
			obj.transform.localPosition = UnityEngine.Vector3.zero;
			obj.transform.localScale = UnityEngine.Vector3.one * 1.2f;
			
			var ui = obj.GetComponent<UI_TownMissionIcon>();
			ui.setIcon(item, true);
			m_ItemList.Add (ui);
		}
	}
	
	//!< パネルに割り当てられているWidgectのドローコールを再設定
	private void RefleshDrawCalls(){
		
		// Each panel is refreshed only once, even when many widgets share it.
		List<UIPanel> panelList = new List<UIPanel>();
		
		UIWidget[] widgetList = GetComponentsInChildren<UIWidget>();
		foreach(var wg in widgetList){
			if(wg.drawCall == null){continue;}
			
			if(!panelList.Contains(wg.drawCall.panel)){
				panelList.Add(wg.drawCall.panel);
			}
		}
		foreach(var panel in panelList){
			panel.Update();
			panel.SetDirty();
			panel.Refresh();
		}
	}
	
	public void OnOpenComplete()
	{
	}
	
	public void Close(Dialog.Result result)
	{
		m_Result = result;
		
		m_ButtonOK.collider.enabled = m_ButtonOK.isEnabled = false;
		// 閉じるアニメーション開始
		m_TweenClose.enabled = true;
		m_TweenClose.ResetToBeginning();
		m_TweenClose.PlayForward();
	}
	
	public void OnCloseComplete()
	{
		foreach(var item in m_ItemList){
			UnityEngine.Object.Destroy(item.gameObject);
		}
		m_ItemList = new List<UI_TownMissionIcon>();

		gameObject.SetActive(false);
		
		// 設定されているハンドルを呼び出す
		if (m_CompleteHandle != null) {
			// The field is cleared before the call, so a handle that opens the dialog again can
			// store its new handle without it being wiped.
			var handle = m_CompleteHandle;
			m_CompleteHandle = null;
			handle(m_Result);
		}
	}
	
	public void OnButton(GameObject buttonObj)
	{
		switch(buttonObj.name)
		{
		case "Button OK":
			Close (Dialog.Result.Yes);
			break;
		}
	}
}
