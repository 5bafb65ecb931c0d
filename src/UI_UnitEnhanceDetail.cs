using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// ソウルボード　スキル詳細
/// Shows what learning a node gives and costs. A node whose predecessors are not learned yet is
/// learned together with them, so the totals run back along the chain up to the first learned
/// node. The normal button learns with soul, the crystal button with crystals; both report
/// through m_OnClick. It slides up on Open and down on Close.
/// </summary>
public class UI_UnitEnhanceDetail : MonoBehaviour
{
	public enum ResultType
	{
		Normal,		// ソウルで開放
		Crystal,	// ジュエルで開放
	}

	[SerializeField]
	UISprite m_Bg;
	[SerializeField]
	UILabel m_LabelEffectNames;
	[SerializeField]
	UILabel m_LabelSoul;
	[SerializeField]
	UILabel m_LabelCrystal;
	[SerializeField]
	UIButton m_ButtonNormal;
	[SerializeField]
	UIButton m_ButtonCrystal;

	/// <summary>
	/// 画面外に出さないためのパネル
	/// </summary>
	public UIPanel panel;
	/// <summary>
	/// 表示中の項目
	/// </summary>
	public UI_UnitEnhanceTreeItem treeItem;

	/// <summary>
	/// (type, this, isTutorial)
	/// </summary>
	public Action<ResultType, UI_UnitEnhanceDetail, bool> m_OnClick;

	bool isOpened;

	public void Setup(UnitModel.Param unit, UI_UnitEnhanceTreeItem item, out int totalCostCrystal, out string totalEffectNames)
	{
		treeItem = item;
		totalCostCrystal = 0;
		int totalSoul = 0;
		var names = new List<string>();
		// 未開放の親もまとめて開放する
		for (UI_UnitEnhanceTreeItem wkItem = item; wkItem != null; wkItem = wkItem.m_PrevItem)
		{
			if (wkItem != item && wkItem.m_Skill.IsLearned())
			{
				break;
			}
			names.Insert(0, wkItem.m_Skill.effectTypeName);
			totalCostCrystal += wkItem.m_Skill.learnCost.crystalNum;
			totalSoul += wkItem.m_Skill.learnCost.soul;
		}
		totalEffectNames = string.Join("\n", names.ToArray());

		m_LabelEffectNames.text = totalEffectNames;
		m_LabelSoul.text = totalSoul.ToString();
		m_LabelCrystal.text = totalCostCrystal.ToString();
		bool canLearn = !item.m_Skill.IsLearned();
		m_ButtonNormal.isEnabled = canLearn;
		m_ButtonCrystal.isEnabled = canLearn;
	}

	public void Open()
	{
		m_Bg.width = (int)panel.width;
		iTween.MoveTo(gameObject, iTween.Hash("y", m_Bg.height, "islocal", true, "time", 0.5f, "oncomplete", new Action(() => {
			isOpened = true;
		})));
	}

	public void Close(Action onComplete)
	{
		if (!isOpened)
		{
			return;
		}
		iTween.MoveTo(gameObject, iTween.Hash("y", 0.0f, "islocal", true, "time", 0.5f, "oncomplete", new Action(() => {
			isOpened = false;
			if (onComplete != null)
			{
				onComplete();
			}
		})));
	}

	// チュートリアルの開放中か
	bool IsTutorial()
	{
		var read = Singleton<GlobalDataManager>.I.m_CommonSaveData.read;
		return read.IsTutorial("unit_soulboard_learn_start") && !read.IsTutorial("unit_soulboard_end");
	}

	void OnButton(GameObject buttonObj)
	{
		if (m_OnClick == null)
		{
			return;
		}
		switch (buttonObj.name)
		{
		case "Button Normal":
			m_OnClick(ResultType.Normal, this, IsTutorial());
			break;
		case "Button Crystal":
			m_OnClick(ResultType.Crystal, this, IsTutorial());
			break;
		}
	}
}
