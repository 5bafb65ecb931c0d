using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// ソウルボード　限界突破詳細
/// One button a way to break the unit's limit (its cost item, count and how many are owned);
/// a press reports the button through m_OnClickRune, Cancel through m_OnClickCancel.
/// </summary>
public class UI_UnitEnhanceLimitBreakDetail : MonoBehaviour
{
	/// <summary>
	/// 限界突破の方法1つ分のボタン
	/// </summary>
	public class RuneButton
	{
		public SkillTreeListModel.ExceedCost cost;
	}

	[SerializeField]
	List<GameObject> m_RuneButtons = new List<GameObject>();
	[SerializeField]
	UILabel m_LabelExceedCount;

	public Action m_OnClickCancel;
	public Action<RuneButton> m_OnClickRune;

	List<RuneButton> m_Runes = new List<RuneButton>();

	public void Setup(UnitModel.Param unit, List<SkillTreeListModel.ExceedCost> exceedCosts, UI_UnitEnhanceTree parentMenu)
	{
		m_LabelExceedCount.text = ((int)unit.Card.exceedCnt).ToString();
		m_Runes.Clear();
		for (int i = 0; i < m_RuneButtons.Count; i++)
		{
			bool isShow = i < exceedCosts.Count;
			m_RuneButtons[i].SetActive(isShow);
			if (!isShow)
			{
				continue;
			}
			var cost = exceedCosts[i];
			var rune = new RuneButton();
			rune.cost = cost;
			m_Runes.Add(rune);
			m_RuneButtons[i].name = "Button Rune " + i;
			// 名前、必要数、所持数
			UILabel[] labels = m_RuneButtons[i].GetComponentsInChildren<UILabel>();
			labels[0].text = cost.name;
			labels[1].text = string.Format("{0}/{1}", Singleton<GlobalDataManager>.I.m_Player.GetStockItemNum(cost.iId), cost.num);
		}
		gameObject.SetActive(true);
	}

	public void Close()
	{
		if (m_OnClickCancel != null)
		{
			m_OnClickCancel();
		}
	}

	void OnButton(GameObject buttonObj)
	{
		if (buttonObj.name == "Button Cancel")
		{
			Close();
			return;
		}
		int index = m_RuneButtons.IndexOf(buttonObj);
		if (index >= 0 && index < m_Runes.Count && m_OnClickRune != null)
		{
			m_OnClickRune(m_Runes[index]);
		}
	}
}
