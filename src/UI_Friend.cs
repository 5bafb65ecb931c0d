/*
 * Open and each later refresh chain two requests: first the counts, then one page of the current
 * tab. Every request raises the common frontal collider until its reply arrives, and a failed one
 * offers a retry that resends it with the same arguments. Follow changes come from the detail
 * panel or from a follower row. On success they update the shared FriendInfo and reload the counts
 * and the page.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// フレンド画面
/// Shows the follow and follower counts and, a page at a time, the players this one follows or
/// who follow this one. A row opens the player's detail, where the player is followed or
/// unfollowed; on the follower list the row's background deletes that follower.
/// </summary>
public class UI_Friend : UIController
{
	/// <summary>
	/// 表示するリスト
	/// </summary>
	public enum TabType
	{
		Follow,		// フォロー
		Follower,	// フォロワー
	}

	[SerializeField]
	private UILabel m_LabelFollowNum;
	[SerializeField]
	private UILabel m_LabelFollowerNum;
	[SerializeField]
	private UIGrid m_Grid;
	[SerializeField]
	private UILabel m_LabelNotFound;
	[SerializeField]
	private UILabel m_LabelPage;
	[SerializeField]
	private UIButton m_ButtonFollow;
	[SerializeField]
	private UIButton m_ButtonFollower;

	/// <summary>
	/// The tab and page last loaded successfully; Refresh reloads exactly these.
	/// </summary>
	private TabType m_TabType = TabType.Follow;
	private int m_Page = 1;
	/// <summary>
	/// Never below 1, so the page label and the Next bound still hold when the server reports no
	/// pages.
	/// </summary>
	private int m_PageMax = 1;
	private List<UI_FriendListItem> m_ListItems = new List<UI_FriendListItem>();
	private UI_FriendDetail m_FriendDetail;

	/// <summary>
	/// 開く: the counts, then the first page of the follow list.
	/// </summary>
	public override void Open(Action<bool> onComplete)
	{
		Singleton<OutGameManager>.I.Menu.OpenTopMenu();
		Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
		Refresh(() =>
		{
			if (onComplete != null)
			{
				onComplete(true);
			}
		});
	}

	public override void Close()
	{
		// The detail is a child of this screen and holds callbacks into it, so it is destroyed
		// before the base close.
		CloseFriendDetail();
		base.Close();
	}

	/// <summary>
	/// 件数と今のページを取り直す
	/// </summary>
	private void Refresh(Action onComplete)
	{
		RequestTop(() =>
		{
			// The list request runs only after the counts arrive, so both labels and the list are
			// current when onComplete fires.
			RequestFriendList(m_TabType, m_Page, onComplete);
		});
	}

	/// <summary>
	/// フォロー数・フォロワー数の取得
	/// </summary>
	private void RequestTop(Action onComplete)
	{
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request<FriendTopSendParam, FriendTopModel>(FriendTopModel.URL, new FriendTopSendParam(), (FriendTopModel ret) =>
		{
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			if (ret.Error != App.Network.Error.None)
			{
				OpenRetryDialog(ret.Error, () => RequestTop(onComplete));
				return;
			}
			m_LabelFollowNum.text = string.Format("{0}/{1}", ret.result.followNum, ret.result.followMaxNum);
			m_LabelFollowerNum.text = string.Format("{0}/{1}", ret.result.followerNum, ret.result.followerMaxNum);
			onComplete();
		});
	}

	/// <summary>
	/// フォロー／フォロワーのリストの取得
	/// </summary>
	private void RequestFriendList(TabType tabType, int page, Action onComplete)
	{
		FriendModel.RequestFriendList param = new FriendModel.RequestFriendList();
		param.page = page;
		string path = (tabType == TabType.Follow) ? FriendModel.RequestFriendList.followPath : FriendModel.RequestFriendList.followerPath;

		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request<FriendModel.RequestFriendList, FriendModel>(path, param, (FriendModel ret) =>
		{
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			if (ret.Error != App.Network.Error.None)
			{
				OpenRetryDialog(ret.Error, () => RequestFriendList(tabType, page, onComplete));
				return;
			}
			// These are committed only after success, so a failed or still-pending tab or page
			// switch leaves the shown state unchanged. SetupList reads m_TabType, so it must run
			// after this assignment.
			m_TabType = tabType;
			m_Page = page;
			// Example: a pageNumMax of 0 gives 1, and the label reads 1/1.
			m_PageMax = Mathf.Max(1, ret.result.pageNumMax);
			SetupList(ret.result.friendInfoList);
			if (onComplete != null)
			{
				onComplete();
			}
		});
	}

	private void SetupList(List<FriendInfo> friends)
	{
		foreach (UI_FriendListItem item in m_ListItems)
		{
			// DestroyImmediate rather than Destroy, because a deferred destroy would leave the old
			// rows under the grid until the frame ends, and Reposition below would still lay them
			// out.
			DestroyImmediate(item.gameObject);
		}
		m_ListItems.Clear();

		foreach (FriendInfo friend in friends)
		{
			GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_FriendListItem")) as GameObject;
			obj.transform.parent = m_Grid.transform;
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = Vector3.zero;
			UI_FriendListItem item = obj.GetComponent<UI_FriendListItem>();
			item.CreateItem(friend, UI_FriendListItem.DispType.SELECT);
			item.m_OnButton = OpenFriendDetail;
			// Only follower rows get a background action; on the follow tab a press on the row's
			// background does nothing.
			if (m_TabType == TabType.Follower)
			{
				item.m_OnButtonBG = (UI_FriendListItem listItem) => RequestDeleteFollower(listItem.m_FriendInfo);
			}
			m_ListItems.Add(item);
		}
		m_Grid.Reposition();

		m_LabelNotFound.gameObject.SetActive(friends.Count <= 0);
		m_LabelPage.text = string.Format("{0}/{1}", m_Page, m_PageMax);
		// The button of the tab being shown is disabled, so only the other tab can be pressed.
		m_ButtonFollow.isEnabled = m_TabType != TabType.Follow;
		m_ButtonFollower.isEnabled = m_TabType != TabType.Follower;
	}

	/// <summary>
	/// おともだちの詳細を開く
	/// </summary>
	private void OpenFriendDetail(UI_FriendListItem item)
	{
		CloseFriendDetail();
		GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_FriendDetail")) as GameObject;
		obj.transform.parent = transform;
		obj.transform.localScale = Vector3.one;
		obj.transform.localPosition = Vector3.zero;
		m_FriendDetail = obj.GetComponent<UI_FriendDetail>();
		m_FriendDetail.Open(item.m_FriendInfo, null);
		m_FriendDetail.m_OnButtonClose = (UI_FriendDetail detail) => CloseFriendDetail();
		// These callbacks capture the same FriendInfo object the detail shows. The following flag
		// set on success is therefore what the detail's UpdateView redraws, even after Refresh has
		// destroyed this row.
		m_FriendDetail.m_OnButtonFollow = (UI_FriendDetail detail) => RequestFollow(item.m_FriendInfo);
		m_FriendDetail.m_OnButtonUnFollow = (UI_FriendDetail detail) => RequestUnfollow(item.m_FriendInfo);
	}

	private void CloseFriendDetail()
	{
		if (m_FriendDetail != null)
		{
			Destroy(m_FriendDetail.gameObject);
			m_FriendDetail = null;
		}
	}

	/// <summary>
	/// フォローする
	/// </summary>
	private void RequestFollow(FriendInfo friendInfo)
	{
		FriendFollowSendParam sendParam = new FriendFollowSendParam();
		sendParam.friendUserId = friendInfo.userInfo.id;

		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request<FriendFollowSendParam, FriendFollowModel>(FriendFollowModel.URL, sendParam, (FriendFollowModel ret) =>
		{
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			switch (ret.Error)
			{
			case App.Network.Error.None:
				friendInfo.following = true;
				OnFollowChanged();
				break;
			// フォロー上限
			case App.Network.Error.ERR_FRIEND_FOLLOW_MAX:
			case App.Network.Error.ERR_FRIEND_FOLLOWER_MAX:
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, null);
				break;
			default:
				OpenRetryDialog(ret.Error, () => RequestFollow(friendInfo));
				break;
			}
		});
	}

	/// <summary>
	/// フォローをやめる
	/// </summary>
	private void RequestUnfollow(FriendInfo friendInfo)
	{
		FriendUnfollowSendParam sendParam = new FriendUnfollowSendParam();
		sendParam.friendUserId = friendInfo.userInfo.id;

		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request<FriendUnfollowSendParam, FriendUnfollowModel>(FriendUnfollowModel.URL, sendParam, (FriendUnfollowModel ret) =>
		{
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			switch (ret.Error)
			{
			case App.Network.Error.None:
				friendInfo.following = false;
				OnFollowChanged();
				break;
			// This error gets an OK dialog with no retry, and the following flag is left as it
			// was.
			case App.Network.Error.ERR_FRIEND_UNFOLLOW_SET_DB_ERROR:
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, null);
				break;
			default:
				OpenRetryDialog(ret.Error, () => RequestUnfollow(friendInfo));
				break;
			}
		});
	}

	/// <summary>
	/// フォロワーを外す
	/// </summary>
	private void RequestDeleteFollower(FriendInfo friendInfo)
	{
		FriendDeleteFollowSendParam sendParam = new FriendDeleteFollowSendParam();
		sendParam.friendUserId = friendInfo.userInfo.id;

		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request<FriendDeleteFollowSendParam, FriendDeleteFollowModel>(FriendDeleteFollowModel.URL, sendParam, (FriendDeleteFollowModel ret) =>
		{
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			if (ret.Error != App.Network.Error.None)
			{
				OpenRetryDialog(ret.Error, () => RequestDeleteFollower(friendInfo));
				return;
			}
			// On success the detail is closed, and the counts and the current page are reloaded,
			// so the removed follower drops out of the list.
			CloseFriendDetail();
			Refresh(null);
		});
	}

	/// <summary>
	/// フォローが変わったので詳細とリストを更新
	/// </summary>
	private void OnFollowChanged()
	{
		// The detail is redrawn first from the flag just changed, then the counts and the current
		// page are reloaded.
		if (m_FriendDetail != null)
		{
			m_FriendDetail.UpdateView();
		}
		Refresh(null);
	}

	/// <summary>
	/// ボタンイベント
	/// </summary>
	void OnButton(GameObject buttonObj)
	{
		// Routing is by the pressed object's name, so these cases must match the button names in
		// the prefab.
		switch (buttonObj.name)
		{
		case "Button Tab Follow":
			// Switching tabs always starts at page 1, and the counts are not fetched again.
			RequestFriendList(TabType.Follow, 1, null);
			break;
		case "Button Tab Follower":
			RequestFriendList(TabType.Follower, 1, null);
			break;
		case "Button Prev":
			// Prev and Next stay within 1 to m_PageMax, so a press at either end sends nothing.
			if (m_Page > 1) RequestFriendList(m_TabType, m_Page - 1, null);
			break;
		case "Button Next":
			if (m_Page < m_PageMax) RequestFriendList(m_TabType, m_Page + 1, null);
			break;
		}
	}
}
