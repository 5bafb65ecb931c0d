/*
 * Screen transitions. A colour fade covers the screen with the common UI's fade texture: ColorOut
 * (FadeOut in black) raises its alpha to 1 over the given time after a delay, ColorIn (FadeIn)
 * lowers it to 0; the fade collider blocks touches while the screen is covered. A fade that starts
 * while another runs takes the screen over; the earlier one still reports its completion. A fade
 * out may show the loading hint, which the fade in takes away again unless the hint is locked on.
 * The cross fade keeps the last frame of the field (captured by ScreenBackCamera) on the common
 * UI's cross fade texture and fades it away.
 */
using System;
using System.Collections;
using UnityEngine;

public class TransitionManager : Singleton<TransitionManager>
{
	/// <summary>
	/// 遷移情報
	/// </summary>
	public class TransitionInfo
	{
		public Color color = Color.black;
		public float time = DEFAULT_TIME;
		public bool isShowHint = false;
		public Action onComplete;
	}

	private const float DEFAULT_TIME = 0.5f;

	/// <summary>
	/// The camera whose picture the cross fade keeps.
	/// </summary>
	public Camera ScreenBackCamera { get; set; }

	public UITexture crossFadePlane
	{
		get { return Singleton<UIManager>.I.CommonUI.CrossFadeTexture; }
	}

	public bool IsCrossFading
	{
		get { return crossFadePlane != null && crossFadePlane.gameObject.activeSelf; }
	}

	public void ColorOut(TransitionInfo info)
	{
		StartCoroutine(Fade(info.color, 1f, 0f, info.time, info.isShowHint, null, info.onComplete));
	}

	public void ColorIn(TransitionInfo info)
	{
		StartCoroutine(Fade(info.color, 0f, 0f, info.time, false, null, info.onComplete));
	}

	public void ColorOut(Color color, float delay, float time, Action onStart, Action onComplete)
	{
		StartCoroutine(Fade(color, 1f, delay, time, false, onStart, onComplete));
	}

	public void ColorIn(Color color, float delay, float time, Action onStart, Action onComplete)
	{
		StartCoroutine(Fade(color, 0f, delay, time, false, onStart, onComplete));
	}

	public void FadeOut(float delay = 0f, float time = 0f, Action onStart = null, Action onComplete = null)
	{
		ColorOut(Color.black, delay, time, onStart, onComplete);
	}

	public void FadeIn(float delay = 0f, float time = 0f, Action onStart = null, Action onComplete = null)
	{
		ColorIn(Color.black, delay, time, onStart, onComplete);
	}

	/// <summary>
	/// Keeps the current picture of the field on the cross fade plane.
	/// </summary>
	public void CaptureCrossFade()
	{
		if (ScreenBackCamera != null)
		{
			crossFadePlane.mainTexture = ScreenBackCamera.targetTexture;
		}
	}

	/// <summary>
	/// Shows the kept picture over the screen until the cross fade takes it away. direction is the
	/// way the field moves on; the plain fade here does not use it.
	/// </summary>
	public void EnableCrossFadePlane(Vector3 direction)
	{
		crossFadePlane.alpha = 1f;
		crossFadePlane.gameObject.SetActive(true);
	}

	public void CrossFadeIn(float delay, float time, Action onStart, Action onComplete)
	{
		StartCoroutine(CrossFade(delay, time, onStart, onComplete));
	}

	private IEnumerator Fade(Color color, float alpha, float delay, float time, bool isShowHint, Action onStart, Action onComplete)
	{
		int fadeId = ++m_FadeId;
		if (delay > 0f)
		{
			yield return new WaitForSeconds(delay);
		}
		if (onStart != null)
		{
			onStart();
		}

		UI_Common common = Singleton<UIManager>.I.CommonUI;
		if (isShowHint)
		{
			common.ShowHintWindow(true);
		}

		float startAlpha = common.FadeTexture.color.a;
		if (fadeId == m_FadeId)
		{
			common.FadeCollider.enabled = true;
		}
		float elapsed = 0f;
		while (elapsed < time)
		{
			if (fadeId == m_FadeId)
			{
				SetFadeColor(common, color, Mathf.Lerp(startAlpha, alpha, elapsed / time));
			}
			yield return null;
			elapsed += Singleton<TimeManager>.I.RealTimeSpan;
		}
		// Even a fade of no time ends on a later frame than the call that started it.
		if (time <= 0f)
		{
			yield return null;
		}

		if (fadeId == m_FadeId)
		{
			SetFadeColor(common, color, alpha);
			common.FadeCollider.enabled = alpha > 0f;
			if (alpha <= 0f && !common.ShowHintLock)
			{
				common.ShowHintWindow(false);
			}
		}
		if (onComplete != null)
		{
			onComplete();
		}
	}

	private void SetFadeColor(UI_Common common, Color color, float alpha)
	{
		color.a = alpha;
		common.FadeTexture.color = color;
	}

	private IEnumerator CrossFade(float delay, float time, Action onStart, Action onComplete)
	{
		if (delay > 0f)
		{
			yield return new WaitForSeconds(delay);
		}
		if (onStart != null)
		{
			onStart();
		}

		float elapsed = 0f;
		while (elapsed < time)
		{
			crossFadePlane.alpha = 1f - elapsed / time;
			yield return null;
			elapsed += Singleton<TimeManager>.I.RealTimeSpan;
		}
		crossFadePlane.gameObject.SetActive(false);

		if (onComplete != null)
		{
			onComplete();
		}
	}

	private int m_FadeId;
}
