using UnityEngine;

/// <summary>
/// BAN画面
/// 利用停止中のユーザーに、問い合わせ用のユーザーIDを表示する. Nothing closes it: the title flow
/// stops behind it.
/// </summary>
public class UI_BAN : MonoBehaviour
{
	// ユーザーID表示
	[SerializeField]
	private UILabel m_LabelUserId;

	/// <summary>
	/// 問い合わせ用のユーザーID. Set by the title right after the screen is made, before Start.
	/// </summary>
	public int m_UserId;

	void Start()
	{
		m_LabelUserId.text = m_UserId.ToString();
	}
}
