using UnityEngine;
using System;

/// <summary>
/// ガチャ結果(複数)の1枠
/// Shows one drawn card as a unit icon, or, when the draw became an item, the item's name; a tap
/// reports the slot.
/// </summary>
public class UI_GachaCharaResultMultiListItem : MonoBehaviour
{
	[SerializeField]
	private GameObject m_IconRoot;
	[SerializeField]
	private UILabel m_LabelItemName;

	private UI_UnitListItem m_Icon;
	private Action<UI_GachaCharaResultMultiListItem> m_OnClick;

	public void Open(CardModel.Param card, GachaExeModel.PresentItem present, Action<UI_GachaCharaResultMultiListItem> onClick)
	{
		m_OnClick = onClick;
		if (m_Icon == null)
		{
			GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_UnitListItem")) as GameObject;
			obj.transform.parent = m_IconRoot.transform;
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = Vector3.zero;
			m_Icon = obj.GetComponent<UI_UnitListItem>();
			m_Icon.m_OnClick = (icon) => OnButton(gameObject);
		}
		m_Icon.Open(card, UI_UnitListItem.ParamShowType.None, false);
		m_LabelItemName.gameObject.SetActive(present != null);
		m_LabelItemName.text = present == null ? string.Empty : present.name;
	}

	void OnButton(GameObject buttonObj)
	{
		if (m_OnClick != null)
		{
			m_OnClick(this);
		}
	}
}
