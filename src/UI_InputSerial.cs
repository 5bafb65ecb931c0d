/*
 * Opening shows the screen only after the serial list request succeeds: the reply's serials go to
 * SetupList, which rebuilds the rows under the grid, and then the object is activated. On an error
 * a dialog opens and the screen stays hidden. Each row is given RequestSerialInput as its send
 * callback, so codes go out per serial id. Close destroys the rows, hides the screen and runs the
 * stored close action once.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// シリアルコード入力画面
/// Lists the serials the server offers, one row each; a row's send button sends its code and the
/// server's message is shown.
/// </summary>
public class UI_InputSerial : MonoBehaviour
{
	// リストの親
	[SerializeField]
	private UIGrid m_Grid;
	[SerializeField]
	private UIScrollView m_ScrollView;

	private List<UI_SerialCodeListItem> m_Items = new List<UI_SerialCodeListItem>();

	/// <summary>
	/// 画面を閉じたときのアクション
	/// </summary>
	private Action m_OnClose;

	/// <summary>
	/// 表示
	/// </summary>
	public void Open(Action onClose)
	{
		// The action is stored before the request, so after a failed list request it stays stored
		// and runs only at the next Close.
		m_OnClose = onClose;
		Singleton<NetworkManager>.I.Request<SerialListModel>(SerialListModel.URL, (SerialListModel ret) =>
		{
			if (ret.Error != App.Network.Error.None)
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, null);
				return;
			}
			SetupList(ret.result.serials);
			// Activation comes after SetupList, so the screen first appears with the new rows
			// already in place.
			this.gameObject.SetActive(true);
		});
	}

	/// <summary>
	/// 閉じる
	/// </summary>
	public void Close()
	{
		ClearList();
		this.gameObject.SetActive(false);
		if (m_OnClose != null)
		{
			// The field is cleared before the call, so a second Close, even one made from inside
			// the action, does not run it again.
			var onClose = m_OnClose;
			m_OnClose = null;
			onClose();
		}
	}

	private void ClearList()
	{
		foreach (var item in m_Items)
		{
			// DestroyImmediate removes the rows at once rather than at the end of the frame, so
			// they are gone from the grid before SetupList rebuilds it in the same frame.
			UnityEngine.Object.DestroyImmediate(item.gameObject);
		}
		m_Items.Clear();
	}

	private void SetupList(List<SerialListModel.Serial> serials)
	{
		ClearList();
		foreach (var serial in serials)
		{
			GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_SerialCodeListItem")) as GameObject;
			obj.transform.parent = m_Grid.transform;
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = Vector3.zero;
			UI_SerialCodeListItem item = obj.GetComponent<UI_SerialCodeListItem>();
			// A serial with no end date gets an empty date string.
			item.Setup(serial.id, serial.name, serial.endDate == null ? string.Empty : serial.endDate.date, UI_SerialCodeListItem.SerialType.Serial, RequestSerialInput);
			m_Items.Add(item);
		}
		// The new rows are laid out first, and then the scroll view is moved back to its start.
		m_Grid.Reposition();
		m_ScrollView.ResetPosition();
	}

	/// <summary>
	/// シリアルコード送信
	/// </summary>
	private void RequestSerialInput(int id, string code, UI_SerialCodeListItem.SerialType type)
	{
		SerialInputModel.Request param = new SerialInputModel.Request();
		param.id = id;
		param.code = code;
		// This is raised for the whole request and lowered as the first step of the reply, before
		// either dialog opens.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request<SerialInputModel.Request, SerialInputModel>(SerialInputModel.Request.URL, param, (SerialInputModel ret) =>
		{
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			if (ret.Error != App.Network.Error.None)
			{
				// On an error only a dialog opens, and the screen stays open, so another code can
				// still be sent.
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, null);
				return;
			}
			// 受け取ったものはプレゼントボックスへ
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.result.message, null, false);
		});
	}

	/// <summary>
	/// ボタンイベント
	/// </summary>
	void OnButton(GameObject buttonObj)
	{
		switch (buttonObj.name)
		{
		case "Button Close":
			Close();
			break;
		}
	}
}
