/*
 * Shows the visitable friends a page at a time. Open asks the server for page 1, and each
 * successful reply rebuilds the rows from the hidden template and rewrites the "page/max" label.
 * Each row is named by its index in m_Friends, so a click maps back to its friend, and Prev and
 * Next request the neighbouring page. Close hands the result to the callback given to Open, once.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// おでかけ先リスト
/// Lists the friends whose towns can be visited, a page at a time. Picking one closes the list with
/// (true, friend); Back closes it with (false, null).
/// </summary>
public class TravelListMenu : MonoBehaviour
{
	[SerializeField]
	private UIGrid m_Grid;
	[SerializeField]
	private UIScrollView m_ScrollView;
	// 1行のひな形: its UILabel shows the friend's name, its UIButtonMessage reports the click.
	[SerializeField]
	private GameObject m_ItemTemplate;
	[SerializeField]
	private UILabel m_LabelPage;

	/// <summary>
	/// Friends of the page on show; a row's name is its index in this list.
	/// </summary>
	private List<FriendInfo> m_Friends = new List<FriendInfo>();
	private List<GameObject> m_Items = new List<GameObject>();
	/// <summary>
	/// Set only by a successful reply, so a failed Prev or Next stays on the current page.
	/// </summary>
	private int m_Page = 1;
	private int m_PageMax = 1;
	private Action<bool, FriendInfo> m_OnClose;

	/// <summary>
	/// 開く
	/// </summary>
	public void Open(Action<bool, FriendInfo> onClose)
	{
		m_OnClose = onClose;
		// The template itself stays hidden; SetupList turns on only its clones.
		m_ItemTemplate.SetActive(false);
		RequestFriendList(1);
	}

	private void Close(bool result, FriendInfo info)
	{
		if (m_OnClose != null)
		{
			// Cleared before the call, so a later click or Back after closing does nothing.
			var onClose = m_OnClose;
			m_OnClose = null;
			onClose(result, info);
		}
	}

	/// <summary>
	/// ページの取得
	/// </summary>
	private void RequestFriendList(int page)
	{
		TownFriendModel.RequestFriendList param = new TownFriendModel.RequestFriendList();
		param.page = page;
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request<TownFriendModel.RequestFriendList, TownFriendModel>(TownFriendModel.RequestFriendList.path, param, (TownFriendModel ret) =>
		{
			// Cleared before the result is checked, so touches come back on error and on success
			// alike.
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			if (ret.Error != App.Network.Error.None)
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, null);
				return;
			}
			m_Page = page;
			// A reply of 0 pages still shows "1/1" and keeps Next from requesting anything.
			m_PageMax = Mathf.Max(1, ret.result.pageNumMax);
			SetupList(ret.result.friendInfoList);
		});
	}

	private void SetupList(List<FriendInfo> friends)
	{
		foreach (var item in m_Items)
		{
			// Destroyed at once rather than at frame end, so the Reposition below lays out only
			// the new rows.
			DestroyImmediate(item);
		}
		m_Items.Clear();
		m_Friends = friends;

		for (int i = 0; i < friends.Count; i++)
		{
			GameObject item = Instantiate(m_ItemTemplate) as GameObject;
			item.name = i.ToString();
			item.transform.parent = m_Grid.transform;
			item.transform.localScale = Vector3.one;
			item.transform.localPosition = Vector3.zero;
			item.SetActive(true);
			item.GetComponentInChildren<UILabel>().text = friends[i].userInfo.name;
			UIButtonMessage message = item.GetComponent<UIButtonMessage>();
			message.target = this.gameObject;
			message.functionName = "OnClickFriend";
			m_Items.Add(item);
		}
		m_Grid.Reposition();
		m_ScrollView.ResetPosition();
		m_LabelPage.text = string.Format("{0}/{1}", m_Page, m_PageMax);
	}

	/// <summary>
	/// おでかけ先を選んだ
	/// </summary>
	void OnClickFriend(GameObject item)
	{
		// SetupList names the rows "0", "1", and so on, so the name parses straight back to the
		// index.
		int index = int.Parse(item.name);
		Close(true, m_Friends[index]);
	}

	/// <summary>
	/// ボタンイベント
	/// </summary>
	void OnButton(GameObject buttonObj)
	{
		switch (buttonObj.name)
		{
		case "Button Back":
			Close(false, null);
			break;
		case "Button Prev":
			// Example: on page 1 of 3, Prev does nothing and Next requests page 2; on page 3, Next
			// does nothing.
			if (m_Page > 1) RequestFriendList(m_Page - 1);
			break;
		case "Button Next":
			if (m_Page < m_PageMax) RequestFriendList(m_Page + 1);
			break;
		}
	}
}
