using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// クエストの難易度表示
/// One object a difficulty (Refer.QuestDifficulty order); only the given one is shown.
/// </summary>
public class UI_DifficultInfo : MonoBehaviour
{
	[SerializeField]
	private List<GameObject> m_DifficultObjects;

	public void SetDifficulty(int difficulty)
	{
		for (int i = 0; i < m_DifficultObjects.Count; i++)
		{
			m_DifficultObjects[i].SetActive(i == difficulty);
		}
	}
}
