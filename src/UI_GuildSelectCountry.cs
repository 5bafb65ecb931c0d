using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// ギルドの国選択
/// Lists the countries a guild can name (GuildInfoHelper.m_CountryInfoList); picking one sends its
/// id to m_OnSelect and closes the list, as Back does without a pick.
/// </summary>
public class UI_GuildSelectCountry : MonoBehaviour
{
	[SerializeField]
	private UIGrid m_Grid;
	[SerializeField]
	private UIScrollView m_ScrollView;
	// 1行のひな形: its UILabel shows the name, its UIButtonMessage reports the click.
	[SerializeField]
	private GameObject m_ItemTemplate;

	/// <summary>
	/// 国を選んだときのアクション
	/// </summary>
	public Action<int> m_OnSelect;

	public void Open()
	{
		m_ItemTemplate.SetActive(false);
		List<CountryInfoModel> countries = GuildInfoHelper.m_CountryInfoList ?? new List<CountryInfoModel>();
		foreach (CountryInfoModel country in countries)
		{
			GameObject item = Instantiate(m_ItemTemplate) as GameObject;
			item.name = country.id.ToString();
			item.transform.parent = m_Grid.transform;
			item.transform.localScale = Vector3.one;
			item.transform.localPosition = Vector3.zero;
			item.SetActive(true);
			item.GetComponentInChildren<UILabel>().text = country.name;
			UIButtonMessage message = item.GetComponent<UIButtonMessage>();
			message.target = this.gameObject;
			message.functionName = "OnClickCountry";
		}
		m_Grid.Reposition();
		m_ScrollView.ResetPosition();
	}

	void OnClickCountry(GameObject item)
	{
		if (m_OnSelect != null)
		{
			m_OnSelect(int.Parse(item.name));
		}
		Destroy(gameObject);
	}

	void OnButton(GameObject buttonObj)
	{
		switch (buttonObj.name)
		{
		case "Button Back":
			Destroy(gameObject);
			break;
		}
	}
}
