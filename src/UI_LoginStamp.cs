using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// ログインスタンプ画面
/// Shows the stamp card: one slot a stamp with its reward count, stamped up to the stamp count,
/// the total login count when the server asks for it, and the message for a full card.
/// </summary>
public class UI_LoginStamp : MonoBehaviour
{
	/// <summary>
	/// 開き方
	/// </summary>
	public enum Type
	{
		Login,		// ログイン時
	}

	// スタンプ欄: 押印済みの印と報酬の数
	[SerializeField]
	private List<UISprite> m_SpriteStamps;
	[SerializeField]
	private List<UILabel> m_LabelRewardNums;
	// 累計ログイン回数
	[SerializeField]
	private UILabel m_LabelTotalLoginCount;
	// 全部集めたときのメッセージ
	[SerializeField]
	private UILabel m_LabelDescription;

	private Type m_Type;
	private Action m_OnClose;

	/// <summary>
	/// 表示
	/// </summary>
	public void Open(LoginStampModel.Param param, Type type, Action onClose)
	{
		m_Type = type;
		m_OnClose = onClose;

		for (int i = 0; i < m_SpriteStamps.Count; i++)
		{
			// スタンプ番号は1から
			LoginStampModel.LoginStampInfo info = param.loginStampList.Find(s => s.number == i + 1);
			m_SpriteStamps[i].gameObject.SetActive(i < param.totalStampCount);
			if (i < m_LabelRewardNums.Count)
			{
				m_LabelRewardNums[i].text = info == null ? string.Empty : string.Format("x{0}", info.Num);
			}
		}

		m_LabelTotalLoginCount.gameObject.SetActive(param.isShowTotalLoginCount);
		m_LabelTotalLoginCount.text = param.totalLoginCount.ToString();

		bool isComplete = param.totalStampCount >= param.loginStampList.Count;
		m_LabelDescription.gameObject.SetActive(isComplete);
		m_LabelDescription.text = param.description;

		this.gameObject.SetActive(true);
	}

	/// <summary>
	/// 閉じる
	/// </summary>
	public void Close()
	{
		if (m_OnClose != null)
		{
			var onClose = m_OnClose;
			m_OnClose = null;
			onClose();
		}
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
