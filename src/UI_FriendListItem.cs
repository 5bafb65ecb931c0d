using UnityEngine;
using System;

/// <summary>
/// おともだち選択リストの1行
/// Shows a helper (friend or NPC) with its leader unit icon, name, level and leader skill, or a
/// co-op / nobody row. Pressing the row or its background calls the matching callback.
/// </summary>
public class UI_FriendListItem : MonoBehaviour
{
	/// <summary>
	/// 表示の種類
	/// </summary>
	public enum DispType
	{
		SELECT,				// おともだち
		SELECT_NPC,			// NPC
		SELECT_FOURSTAR,	// NPC (★4投票)
		COOP,				// つうしん
		DISABLE_COOP,		// つうしん (押せない)
		NOBODY,				// だれも連れて行かない
	}

	[SerializeField]
	private GameObject m_IconParent;
	[SerializeField]
	private UILabel m_LabelName;
	[SerializeField]
	private UILabel m_LabelLevel;
	[SerializeField]
	private UILabel m_LabelLeaderSkillName;
	[SerializeField]
	private UILabel m_LabelLeaderSkillDescription;
	// 種類ごとの表示
	[SerializeField]
	private GameObject m_ObjFriend;
	[SerializeField]
	private GameObject m_ObjNpc;
	[SerializeField]
	private GameObject m_ObjFourStar;
	[SerializeField]
	private GameObject m_ObjCoop;
	[SerializeField]
	private GameObject m_ObjDisableCoop;
	[SerializeField]
	private GameObject m_ObjNobody;
	// 行のボタン
	[SerializeField]
	private UIButton m_ButtonRoot;

	/// <summary>
	/// 表示しているおともだち. Null for the co-op and nobody rows.
	/// </summary>
	public FriendInfo m_FriendInfo;
	public Action<UI_FriendListItem> m_OnButton;
	public Action<UI_FriendListItem> m_OnButtonBG;

	private UI_UnitListItem m_Icon;
	private DispType m_DispType;
	// false: リーダースキル, true: ユニットの合計値
	private bool m_IsShowUnitParam;

	/// <summary>
	/// リーダーユニットのアイコン. Null when the row shows no unit.
	/// </summary>
	public UI_UnitListItem Icon { get { return m_Icon; } }

	public UIButton ButtonRoot { get { return m_ButtonRoot; } }

	/// <summary>
	/// 行の作成
	/// </summary>
	public void CreateItem(FriendInfo friendInfo, DispType type)
	{
		m_FriendInfo = friendInfo;
		m_DispType = type;

		bool isFriend = friendInfo != null;
		m_ObjFriend.SetActive(type == DispType.SELECT);
		m_ObjNpc.SetActive(type == DispType.SELECT_NPC);
		m_ObjFourStar.SetActive(type == DispType.SELECT_FOURSTAR);
		m_ObjCoop.SetActive(type == DispType.COOP);
		m_ObjDisableCoop.SetActive(type == DispType.DISABLE_COOP);
		m_ObjNobody.SetActive(type == DispType.NOBODY);

		m_LabelName.gameObject.SetActive(isFriend);
		m_LabelLevel.gameObject.SetActive(isFriend);
		m_LabelLeaderSkillName.gameObject.SetActive(isFriend);
		m_LabelLeaderSkillDescription.gameObject.SetActive(isFriend);
		if (!isFriend)
		{
			return;
		}

		m_LabelName.text = friendInfo.userInfo.name;
		m_LabelLevel.text = friendInfo.userStatus.level.ToString();
		m_LabelLeaderSkillName.text = friendInfo.card.lsName;
		m_LabelLeaderSkillDescription.text = friendInfo.card.lsDesc;

		if (m_Icon == null)
		{
			GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_UnitListItem")) as GameObject;
			obj.transform.parent = m_IconParent.transform;
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = Vector3.zero;
			m_Icon = obj.GetComponent<UI_UnitListItem>();
		}
		ShowInfo();
	}

	/// <summary>
	/// 表示情報の切り替え: the leader skill, or the unit's total value on its icon.
	/// </summary>
	public void ChangeInfoType()
	{
		m_IsShowUnitParam = !m_IsShowUnitParam;
		if (m_FriendInfo != null)
		{
			ShowInfo();
		}
	}

	void ShowInfo()
	{
		m_LabelLeaderSkillName.gameObject.SetActive(!m_IsShowUnitParam);
		m_LabelLeaderSkillDescription.gameObject.SetActive(!m_IsShowUnitParam);
		m_Icon.Open(m_FriendInfo.Unit, m_IsShowUnitParam ? UI_UnitListItem.ParamShowType.Total : UI_UnitListItem.ParamShowType.None, false, false, 0);
	}

	/// <summary>
	/// ユニット詳細を表示
	/// </summary>
	public void OnShowDetail(UI_UnitListItem icon)
	{
		Singleton<OutGameManager>.I.Menu.OpenUnitDetail(icon.m_Unit, null);
	}

	/// <summary>
	/// ボタンイベント
	/// </summary>
	void OnButton(GameObject buttonObj)
	{
		switch (buttonObj.name)
		{
		case "Button BG":
			if (m_OnButtonBG != null) m_OnButtonBG(this);
			break;
		default:
			if (m_OnButton != null) m_OnButton(this);
			break;
		}
	}
}
