using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// カードトレードの結果演出
/// Shows each traded unit in turn on the result view; once the last one is closed, onClose runs.
/// </summary>
public class UI_CardTrade : MonoBehaviour
{
	[SerializeField]
	private UI_CardTradeResult m_CardTradeResult;

	public void Open(List<UnitModel.Param> units, Action onClose)
	{
		m_CardTradeResult.Owner = this;
		OpenResult(units, 0, onClose);
	}

	private void OpenResult(List<UnitModel.Param> units, int index, Action onClose)
	{
		if (index >= units.Count)
		{
			if (onClose != null)
			{
				onClose();
			}
			return;
		}
		m_CardTradeResult.Open(units[index], (result) =>
		{
			OpenResult(units, index + 1, onClose);
		});
	}
}
