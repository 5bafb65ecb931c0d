/*
 * Keeps a reference to the FriendInfo it is given and redraws everything from it in UpdateView, so
 * a change the owner makes to that object shows on the next UpdateView. The panel sends no
 * requests itself and leaves follow, unfollow and close to the callbacks its owner sets.
 */
using UnityEngine;
using System;

/// <summary>
/// おともだちの詳細
/// Shows a player's name, level, title and leader unit, with Follow or Unfollow as the player is
/// followed or not; the buttons report through their callbacks, and UpdateView redraws after a
/// follow change.
/// </summary>
public class UI_FriendDetail : MonoBehaviour
{
	[SerializeField]
	private UILabel m_LabelName;
	[SerializeField]
	private UILabel m_LabelLevel;
	[SerializeField]
	private UILabel m_LabelBpName;
	[SerializeField]
	private GameObject m_IconParent;
	[SerializeField]
	private UIButton m_ButtonFollow;
	[SerializeField]
	private UIButton m_ButtonUnFollow;

	public Action<UI_FriendDetail> m_OnButtonClose;
	public Action<UI_FriendDetail> m_OnButtonFollow;
	public Action<UI_FriendDetail> m_OnButtonUnFollow;

	/// <summary>
	/// Set by Open; UpdateView reads it without a null check, so Open must come first.
	/// </summary>
	private FriendInfo m_FriendInfo;
	private UI_UnitListItem m_Icon;

	public void Open(FriendInfo friendInfo, Action onComplete)
	{
		m_FriendInfo = friendInfo;
		gameObject.SetActive(true);
		UpdateView();
		if (onComplete != null)
		{
			onComplete();
		}
	}

	/// <summary>
	/// Only hides the panel; the callbacks stay set.
	/// </summary>
	public void Close(Action onComplete)
	{
		gameObject.SetActive(false);
		if (onComplete != null)
		{
			onComplete();
		}
	}

	public void UpdateView()
	{
		m_LabelName.text = m_FriendInfo.userInfo.name;
		m_LabelLevel.text = m_FriendInfo.userStatus.level.ToString();
		m_LabelBpName.text = m_FriendInfo.userStatus.bpName;
		// The icon is created on the first draw and reused by every later one.
		if (m_Icon == null)
		{
			GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_UnitListItem")) as GameObject;
			obj.transform.parent = m_IconParent.transform;
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = Vector3.zero;
			m_Icon = obj.GetComponent<UI_UnitListItem>();
		}
		m_Icon.Open(m_FriendInfo.Unit, UI_UnitListItem.ParamShowType.None, false, false, 0);
		// Exactly one of Follow and UnFollow shows, chosen by the following flag.
		m_ButtonFollow.gameObject.SetActive(!m_FriendInfo.following);
		m_ButtonUnFollow.gameObject.SetActive(m_FriendInfo.following);
	}

	/// <summary>
	/// An unset callback makes its button do nothing.
	/// </summary>
	void OnButton(GameObject buttonObj)
	{
		switch (buttonObj.name)
		{
		case "Button Close":
			if (m_OnButtonClose != null) m_OnButtonClose(this);
			break;
		case "Button Follow":
			if (m_OnButtonFollow != null) m_OnButtonFollow(this);
			break;
		case "Button UnFollow":
			if (m_OnButtonUnFollow != null) m_OnButtonUnFollow(this);
			break;
		}
	}
}
