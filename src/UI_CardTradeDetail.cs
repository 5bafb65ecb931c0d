/*
 * Slides the info panel in from below, then fills the prize name and icon and the material slots.
 * Material slots are filled by position from the materials list. Each button press is matched by
 * the pressed object's name and passed, with this instance, to m_OnButton.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// カードトレードの確認
/// Shows the prize card and the materials it takes (units as unit icons, items by name and
/// count). OK reports true and Back false through m_OnButton.
/// </summary>
public class UI_CardTradeDetail : MonoBehaviour
{
	[System.Serializable]
	class TradeMaterialInfo
	{
		[SerializeField]
		public UILabel m_LabelName;
		[SerializeField]
		public GameObject m_IconRoot;
	}

	[SerializeField]
	private List<TradeMaterialInfo> m_TradeMaterialInfos;
	[SerializeField]
	private GameObject m_PlaceInfo;
	[SerializeField]
	private UILabel m_LabelName;
	[SerializeField]
	private GameObject m_PrizeIconRoot;

	public Action<UI_CardTradeDetail, bool> m_OnButton;

	public void Open(CardModel.Param prize, List<CardTradeMaterial> materials)
	{
		// 下から入ってくる
		Vector3 offset = m_PlaceInfo.transform.localPosition + (Vector3.down * 420.0f);
		// MoveFrom animates from the offset back to the current local position, so the panel ends
		// where the scene placed it.
		iTween.MoveFrom(m_PlaceInfo.gameObject, iTween.Hash("position", offset, "time", 0.5f, "islocal", true));

		m_LabelName.text = prize.FullName;
		CreateIcon(m_PrizeIconRoot).Open(prize, UI_UnitListItem.ParamShowType.None, false);

		for (int i = 0; i < m_TradeMaterialInfos.Count; i++)
		{
			var info = m_TradeMaterialInfos[i];
			// Slot i takes materials[i]. With three slots and two materials, the third slot is
			// hidden, and materials past the slot count are not shown.
			var material = i < materials.Count ? materials[i] : null;
			info.m_IconRoot.SetActive(material != null);
			// The label is cleared first, so a material with no matching type or data keeps an
			// empty name while its icon root stays active.
			info.m_LabelName.text = string.Empty;
			if (material == null)
			{
				continue;
			}
			if (material.type == CardTradeMaterial.TypeIndex.Card && material.Unit != null)
			{
				info.m_LabelName.text = material.Unit.Card.FullName;
				CreateIcon(info.m_IconRoot).Open(material.Unit, UI_UnitListItem.ParamShowType.None, false);
			}
			else if (material.type == CardTradeMaterial.TypeIndex.Item && material.Item != null)
			{
				info.m_LabelName.text = material.Item.name;
				CreateIcon(info.m_IconRoot).Open(material.Item, UI_UnitListItem.ParamShowType.None);
			}
		}
	}

	private UI_UnitListItem CreateIcon(GameObject root)
	{
		// A new copy is made on every call. The prefab at this Resources path must carry
		// UI_UnitListItem, or GetComponent returns null.
		GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_UnitListItem")) as GameObject;
		obj.transform.parent = root.transform;
		obj.transform.localScale = Vector3.one;
		obj.transform.localPosition = Vector3.zero;
		return obj.GetComponent<UI_UnitListItem>();
	}

	void OnButton(GameObject buttonObj)
	{
		// The case strings must match the scene's button object names exactly; any other name does
		// nothing.
		switch (buttonObj.name)
		{
		case "Button OK":
			if (m_OnButton != null)
				m_OnButton(this, true);
			break;
		case "Button Back":
			if (m_OnButton != null)
				m_OnButton(this, false);
			break;
		}
	}
}
