/*
 * Plays the jingle and the logo's in clip, then arms OK. OK disarms itself and plays the out clip,
 * which is polled each frame until it stops before m_OnComplete runs.
 */
using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// クラスアップ演出
/// The class-up logo plays in, waits for OK, plays out and then calls m_OnComplete once.
/// </summary>
public class UI_ClassUp : MonoBehaviour
{
	[SerializeField]
	private Logo classupLogo = null;

	public Action m_OnComplete;

	private bool bOpen;

	public void Open()
	{
		bOpen = false;
		StartCoroutine(ShowClassUp());
	}

	private IEnumerator ShowClassUp()
	{
		Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Rankup);
		classupLogo.targetAnimation.Play("in");
		while (classupLogo.targetAnimation.isPlaying)
		{
			yield return new WaitForEndOfFrame();
		}
		bOpen = true;
	}

	private IEnumerator CloseClassUp()
	{
		classupLogo.targetAnimation.Play("out");
		while (classupLogo.targetAnimation.isPlaying)
		{
			yield return new WaitForEndOfFrame();
		}
		if (m_OnComplete != null)
		{
			var onComplete = m_OnComplete;
			// Clearing the field before the call keeps the callback to one run, and keeps any
			// callback it sets in its place.
			m_OnComplete = null;
			onComplete();
		}
	}

	private void OnButtonOK()
	{
		// Presses before the in clip ends, or after the first OK, are ignored.
		if (!bOpen)
		{
			return;
		}
		bOpen = false;
		StartCoroutine(CloseClassUp());
	}
}
