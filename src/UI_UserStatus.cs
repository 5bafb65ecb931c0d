/*
 * Fills the status screen from the leader card, user info and user status passed to Open, and
 * keeps onClose until the close button uses it. Open stores the callback, and OnButton fires it at
 * most once.
 */
using UnityEngine;
using System;

/// <summary>
/// ユーザーステータス画面
/// Shows the player's name, id, level and experience, battle power title and holdings, with the
/// leader's name; the close button calls back.
/// </summary>
public class UI_UserStatus : MonoBehaviour
{
	[SerializeField]
	private UILabel m_LabelName;
	[SerializeField]
	private UILabel m_LabelUserId;
	[SerializeField]
	private UILabel m_LabelLevel;
	[SerializeField]
	private UILabel m_LabelExp;
	[SerializeField]
	private UIProgressBar m_ExpBar;
	[SerializeField]
	private UILabel m_LabelBpName;
	[SerializeField]
	private UILabel m_LabelMoney;
	[SerializeField]
	private UILabel m_LabelSoul;
	[SerializeField]
	private UILabel m_LabelCrystal;
	[SerializeField]
	private UILabel m_LabelLeaderName;

	private Action m_OnClose;

	/// <summary>
	/// 表示
	/// </summary>
	public void Open(CardModel.Param leader, UserInfoModel.Param userInfo, UserStatusModel.Param userStatus, Action onClose)
	{
		m_OnClose = onClose;

		m_LabelName.text = userInfo.name;
		m_LabelUserId.text = userInfo.id.ToString();
		m_LabelLevel.text = userStatus.level.ToString();
		// 次のレベルまでの経験値
		int range = userStatus.expNext - userStatus.expPrev;
		// The label shows progress inside the current level. With expPrev 100, expNext 250 and exp
		// 160, it reads "60/150" and the bar is 60/150 = 0.4.
		m_LabelExp.text = string.Format("{0}/{1}", userStatus.exp - userStatus.expPrev, range);
		// A range of zero or below shows a full bar, so there is no division by zero. Clamp01
		// keeps exp values outside expPrev..expNext within 0..1.
		m_ExpBar.value = range > 0 ? Mathf.Clamp01((float)(userStatus.exp - userStatus.expPrev) / range) : 1f;
		m_LabelBpName.text = userStatus.bpName;
		m_LabelMoney.text = userStatus.gold.ToString();
		m_LabelSoul.text = userStatus.soul.ToString();
		m_LabelCrystal.text = userStatus.crystal.ToString();
		m_LabelLeaderName.text = leader == null ? string.Empty : leader.FullName;
	}

	/// <summary>
	/// ボタンイベント
	/// </summary>
	void OnButton(GameObject buttonObj)
	{
		// Dispatches on the pressed object's name, and any other name does nothing.
		switch (buttonObj.name)
		{
		case "Button Close":
			if (m_OnClose != null)
			{
				// The field is cleared before the call, so a second press, or a press from inside
				// the callback, does not run it again until Open stores a new one.
				var onClose = m_OnClose;
				m_OnClose = null;
				onClose();
			}
			break;
		}
	}
}
