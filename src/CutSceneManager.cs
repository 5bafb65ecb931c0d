/*
 * Plays a cut scene: a prefab whose Animation runs the scene. With autoEnd the cut scene ends when
 * its animation has played through; SetPlayEnd ends it at once (a skip). onComplete runs once when
 * it ends, so it may be set just after Play.
 */
using System;
using UnityEngine;

public class CutSceneManager : Singleton<CutSceneManager>
{
	public Action onComplete;

	/// <summary>
	/// lightMap is the cut scene's light map.
	/// </summary>
	public void Play(GameObject cutScene, Texture2D lightMap, bool autoEnd)
	{
		Animation animation = cutScene.GetComponentInChildren<Animation>();
		m_Length = (animation != null && animation.clip != null) ? animation.clip.length : 0f;
		if (animation != null)
		{
			animation.Play();
		}
		Singleton<GraphicsManager>.I.SetupLightMapTexture(lightMap, null);
		m_AutoEnd = autoEnd;
		m_Time = 0f;
		m_IsPlaying = true;
	}

	public void SetPlayEnd(bool isEnd)
	{
		if (!isEnd || !m_IsPlaying)
		{
			return;
		}
		m_IsPlaying = false;
		Action action = onComplete;
		onComplete = null;
		if (action != null)
		{
			action();
		}
	}

	private void Update()
	{
		if (!m_IsPlaying)
		{
			return;
		}
		m_Time += Singleton<TimeManager>.I.DeltaTime3D;
		if (m_AutoEnd && m_Time >= m_Length)
		{
			SetPlayEnd(true);
		}
	}

	private bool m_IsPlaying;
	private bool m_AutoEnd;
	private float m_Time;
	private float m_Length;
}
