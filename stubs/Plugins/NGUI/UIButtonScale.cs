// Part of the NGUI stand-in: grows the target while the button is held down.
using UnityEngine;

public class UIButtonScale : MonoBehaviour
{
	public Vector3 pressed = new Vector3(1.05f, 1.05f, 1.05f);

	Vector3 m_Scale;
	bool m_Pressed;

	void OnPress(bool isPressed)
	{
		if (!enabled || isPressed == m_Pressed) return;
		if (isPressed)
		{
			m_Scale = transform.localScale;
			transform.localScale = Vector3.Scale(m_Scale, pressed);
		}
		else
		{
			transform.localScale = m_Scale;
		}
		m_Pressed = isPressed;
	}
}
