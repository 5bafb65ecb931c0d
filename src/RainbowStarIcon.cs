using UnityEngine;

/// <summary>
/// 限界突破の虹色の星
/// Once started, the sprite's colour runs round the hue circle.
/// </summary>
public class RainbowStarIcon : MonoBehaviour
{
	// 一周の時間(秒)
	[SerializeField]
	private float m_CycleTime = 2f;

	private UISprite m_Sprite;
	private float m_Hue;
	private bool m_IsRainbow;

	void Awake()
	{
		m_Sprite = GetComponent<UISprite>();
	}

	/// <summary>
	/// 虹色の演出を始める
	/// </summary>
	public void StartRainbow()
	{
		m_IsRainbow = true;
	}

	void Update()
	{
		if (!m_IsRainbow || m_Sprite == null)
		{
			return;
		}
		m_Hue = Mathf.Repeat(m_Hue + 360f * Singleton<TimeManager>.I.DeltaTimeUI / m_CycleTime, 360f);
		m_Sprite.color = HsvToRgb(m_Hue, 0.5f, 1f, 1f);
	}

	/// <summary>
	/// HSVから色へ. h is in degrees and wraps round (720 is 0); s, v and a are 0 to 1.
	/// </summary>
	public static Color HsvToRgb(float h, float s, float v, float a)
	{
		h = Mathf.Repeat(h, 360f) / 60f;
		int i = (int)h;
		float f = h - i;
		float p = v * (1f - s);
		float q = v * (1f - s * f);
		float t = v * (1f - s * (1f - f));
		switch (i)
		{
		case 0: return new Color(v, t, p, a);
		case 1: return new Color(q, v, p, a);
		case 2: return new Color(p, v, t, a);
		case 3: return new Color(p, q, v, a);
		case 4: return new Color(t, p, v, a);
		default: return new Color(v, p, q, a);
		}
	}
}
