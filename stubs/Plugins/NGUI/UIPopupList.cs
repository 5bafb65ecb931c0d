// Part of the NGUI stand-in: a list of choices of which one is shown; choosing another runs onChange.
using System.Collections.Generic;
using UnityEngine;

public class UIPopupList : MonoBehaviour
{
	public List<string> items = new List<string>();
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] string m_Selection;

	public string value
	{
		get { return m_Selection; }
		set
		{
			if (m_Selection == value) return;
			m_Selection = value;
			EventDelegate.Execute(onChange);
		}
	}
}
