// Part of the NGUI stand-in: a text field. A change of its text runs onChange; Submit, the return key's
// work, runs onSubmit.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public List<EventDelegate> onChange = new List<EventDelegate>();
	public List<EventDelegate> onSubmit = new List<EventDelegate>();

	// The label that shows the text.
	public UILabel label;

	[SerializeField] string m_Value = string.Empty;

	public string value
	{
		get { return m_Value; }
		set
		{
			value = value ?? string.Empty;
			if (m_Value == value) return;
			m_Value = value;
			if (label != null) label.text = value;
			EventDelegate.Execute(onChange);
		}
	}

	public void Submit()
	{
		EventDelegate.Execute(onSubmit);
	}
}
