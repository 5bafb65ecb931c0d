// Part of the NGUI stand-in: tints the target widget by the button's state, normal or disabled.
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
	public Color hover = Color.white;
	public Color disabledColor = Color.grey;
	// When false the state changes leave the target's colour alone.
	public bool colorTweenEnable = true;

	[SerializeField] bool m_IsEnabled = true;
	bool m_HasDefaultColor;
	Color m_DefaultColor;

	// The target's colour when the button is in its normal state; unless set, the colour it had at first.
	public Color defaultColor
	{
		get
		{
			if (!m_HasDefaultColor)
			{
				UIWidget widget = TargetWidget();
				m_DefaultColor = widget != null ? widget.color : Color.white;
				m_HasDefaultColor = true;
			}
			return m_DefaultColor;
		}
		set
		{
			m_DefaultColor = value;
			m_HasDefaultColor = true;
		}
	}

	// A disabled button takes no touches: its collider is turned off with it.
	public bool isEnabled
	{
		get { return enabled && m_IsEnabled; }
		set
		{
			m_IsEnabled = value;
			Collider collider = GetComponent<Collider>();
			if (collider != null) collider.enabled = value;
			if (colorTweenEnable) UpdateColor(value, true);
		}
	}

	public void UpdateColor(bool shouldBeEnabled, bool immediate)
	{
		// The normal colour is taken before the first change, while the target still shows it.
		Color normal = defaultColor;
		UIWidget widget = TargetWidget();
		if (widget != null) widget.color = shouldBeEnabled ? normal : disabledColor;
	}

	UIWidget TargetWidget()
	{
		return GetComponent<UIWidget>();
	}
}
