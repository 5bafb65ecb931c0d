/*
 * The game's clock. The world (3D) runs on the engine's scaled time: SetTimeScale sets the engine's
 * time scale, StopTimeScale stops it for a dialog or the game-over slow down and
 * ResetTimeScaleFromStop returns to the scale in force before the stop. The interface and
 * RealTimeSpan run on real time, so they keep moving while the world is stopped.
 */
using UnityEngine;

public class TimeManager : Singleton<TimeManager>
{
	/// <summary>
	/// ワールドの経過時間(時間スケール込み)
	/// </summary>
	public float DeltaTime3D
	{
		get { return Time.deltaTime; }
	}

	/// <summary>
	/// UIの経過時間(時間スケールの影響を受けない)
	/// </summary>
	public float DeltaTimeUI
	{
		get { return m_RealTimeSpan; }
	}

	/// <summary>
	/// 前フレームからの実時間
	/// </summary>
	public float RealTimeSpan
	{
		get { return m_RealTimeSpan; }
	}

	public float TimeScale
	{
		get { return Time.timeScale; }
	}

	public void SetTimeScale(float timeScale)
	{
		Time.timeScale = timeScale;
	}

	public void StopTimeScale()
	{
		// A second stop keeps the scale saved by the first.
		if (Time.timeScale > 0f)
		{
			m_TimeScaleBeforeStop = Time.timeScale;
		}
		Time.timeScale = 0f;
	}

	public void ResetTimeScaleFromStop()
	{
		Time.timeScale = m_TimeScaleBeforeStop;
	}

	protected override void Awake()
	{
		base.Awake();
		m_LastRealTime = Time.realtimeSinceStartup;
	}

	private void Update()
	{
		float now = Time.realtimeSinceStartup;
		m_RealTimeSpan = now - m_LastRealTime;
		m_LastRealTime = now;
	}

	private float m_TimeScaleBeforeStop = 1f;
	private float m_RealTimeSpan;
	private float m_LastRealTime;
}
