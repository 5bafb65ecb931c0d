using UnityEngine;
using System;

/// <summary>
/// ギルドフラッグ編集
/// Steps the flag's colour, design and accessory round their ranges with a live preview. OK sends
/// (color, design, accessory) to m_OnSelect; both OK and Back close the editor.
/// </summary>
public class UI_EditGuildFlag : MonoBehaviour
{
	[SerializeField]
	private UI_GuildFlag m_GuildFlag;

	/// <summary>
	/// 決定したときのアクション (color, design, accessory)
	/// </summary>
	public Action<int, int, int> m_OnSelect;

	private int m_FlagColor;
	private int m_FlagDesign;
	private int m_FlagAccessory;

	public void Open(int flagColor, int flagDesign, int flagAccessory)
	{
		m_FlagColor = flagColor;
		m_FlagDesign = flagDesign;
		m_FlagAccessory = flagAccessory;
		UpdateView();
	}

	private void UpdateView()
	{
		m_GuildFlag.SetData(m_FlagAccessory, m_FlagDesign, m_FlagColor);
	}

	// 範囲内で一周させる: the ids run from 1 to num.
	private static int Step(int value, int step, int num)
	{
		return ((value - 1 + step) % num + num) % num + 1;
	}

	void OnButton(GameObject buttonObj)
	{
		switch (buttonObj.name)
		{
		case "Button Color Prev": m_FlagColor = Step(m_FlagColor, -1, GuildInfoHelper.GUILD_FLAG_COLOR_NUM); break;
		case "Button Color Next": m_FlagColor = Step(m_FlagColor, 1, GuildInfoHelper.GUILD_FLAG_COLOR_NUM); break;
		case "Button Design Prev": m_FlagDesign = Step(m_FlagDesign, -1, GuildInfoHelper.GUILD_FLAG_DESIGN_NUM); break;
		case "Button Design Next": m_FlagDesign = Step(m_FlagDesign, 1, GuildInfoHelper.GUILD_FLAG_DESIGN_NUM); break;
		case "Button Accessory Prev": m_FlagAccessory = Step(m_FlagAccessory, -1, GuildInfoHelper.GUILD_FLAG_ACCESSORY_NUM); break;
		case "Button Accessory Next": m_FlagAccessory = Step(m_FlagAccessory, 1, GuildInfoHelper.GUILD_FLAG_ACCESSORY_NUM); break;
		case "Button OK":
			if (m_OnSelect != null)
			{
				m_OnSelect(m_FlagColor, m_FlagDesign, m_FlagAccessory);
			}
			Destroy(gameObject);
			return;
		case "Button Back":
			Destroy(gameObject);
			return;
		}
		UpdateView();
	}
}
