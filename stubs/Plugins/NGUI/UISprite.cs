// Part of the NGUI stand-in: a widget showing one sprite of an atlas, named by spriteName.
using UnityEngine;

public class UISprite : UIWidget
{
	[SerializeField] string m_SpriteName = string.Empty;
	[SerializeField] float m_FillAmount = 1f;

	public string spriteName
	{
		get { return m_SpriteName; }
		set { m_SpriteName = value; }
	}

	public float fillAmount
	{
		get { return m_FillAmount; }
		set { m_FillAmount = Mathf.Clamp01(value); }
	}
}
