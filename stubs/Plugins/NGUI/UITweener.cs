// Part of the NGUI stand-in: a tween, a value moved from one end to the other over `duration` seconds of game
// time while the component is enabled. At its end a Once tween turns itself off and runs onFinished.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Style
	{
		Once,
		Loop,
		PingPong,
	}

	public Style style = Style.Once;
	public float duration = 1f;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	float m_Factor;
	// +1 plays towards `to`, -1 back towards `from`.
	float m_Direction = 1f;

	public void PlayForward()
	{
		m_Direction = 1f;
		enabled = true;
	}

	// Back to the end the tween plays from.
	public void ResetToBeginning()
	{
		m_Factor = m_Direction < 0f ? 1f : 0f;
		Sample(m_Factor, false);
	}

	public virtual void SetStartToCurrentValue()
	{
	}

	protected virtual void Update()
	{
		float step = duration > 0f ? Time.deltaTime / duration : 1f;
		m_Factor += step * m_Direction;
		bool finished = false;
		if (style == Style.Loop)
		{
			if (m_Factor > 1f) m_Factor -= Mathf.Floor(m_Factor);
			else if (m_Factor < 0f) m_Factor -= Mathf.Floor(m_Factor);
		}
		else if (style == Style.PingPong)
		{
			if (m_Factor > 1f)
			{
				m_Factor = 2f - m_Factor;
				m_Direction = -1f;
			}
			else if (m_Factor < 0f)
			{
				m_Factor = -m_Factor;
				m_Direction = 1f;
			}
			m_Factor = Mathf.Clamp01(m_Factor);
		}
		else if (m_Factor >= 1f || m_Factor <= 0f)
		{
			m_Factor = Mathf.Clamp01(m_Factor);
			finished = true;
		}
		Sample(m_Factor, finished);
		if (finished)
		{
			enabled = false;
			EventDelegate.Execute(onFinished);
		}
	}

	void Sample(float factor, bool isFinished)
	{
		OnUpdate(Mathf.Clamp01(factor), isFinished);
	}

	protected abstract void OnUpdate(float factor, bool isFinished);
}
