// Part of the NGUI stand-in: a bar filled to a value between 0 and 1; a change of the value runs onChange.
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] float m_Value = 1f;

	public float value
	{
		get { return m_Value; }
		set
		{
			float clamped = Mathf.Clamp01(value);
			if (m_Value == clamped) return;
			m_Value = clamped;
			EventDelegate.Execute(onChange);
		}
	}
}
