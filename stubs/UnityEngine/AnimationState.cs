// Part of the Unity engine stand-in: one clip of an Animation and its play time, which runs on Time.time.
namespace UnityEngine
{
	public sealed class AnimationState
	{
		private float m_Time;
		private float m_Speed = 1f;
		private float m_LastUpdate;

		internal AnimationState(AnimationClip clip, string name, WrapMode wrapMode)
		{
			this.clip = clip;
			this.name = name;
			this.wrapMode = wrapMode;
		}

		public AnimationClip clip { get; }
		public string name { get; set; }
		public WrapMode wrapMode { get; set; }
		internal bool playing { get; private set; }

		public float length => clip != null ? clip.length : 0f;

		public float speed
		{
			get => m_Speed;
			set
			{
				Advance();
				m_Speed = value;
			}
		}

		public float time
		{
			get
			{
				Advance();
				return m_Time;
			}
			set
			{
				m_Time = value;
				m_LastUpdate = Time.time;
			}
		}

		public float normalizedTime
		{
			get => length > 0f ? time / length : 1f;
			set => time = value * length;
		}

		private WrapMode EffectiveWrapMode => wrapMode != WrapMode.Default ? wrapMode : clip != null ? clip.wrapMode : WrapMode.Default;

		// Time at which a clip that plays once comes to its end, or -1 while it goes on.
		internal float EndTime
		{
			get
			{
				WrapMode mode = EffectiveWrapMode;
				if (mode == WrapMode.Loop || mode == WrapMode.PingPong || mode == WrapMode.ClampForever) return -1f;
				if (m_Speed <= 0f) return -1f;
				return m_LastUpdate + Mathf.Max(0f, length - m_Time) / m_Speed;
			}
		}

		internal void Start(float startTime)
		{
			playing = true;
			m_Time = 0f;
			m_LastUpdate = startTime;
		}

		internal void Stop()
		{
			playing = false;
			m_Time = 0f;
			m_LastUpdate = Time.time;
		}

		// Runs the clock up to now; a clip that plays once stops at its end.
		internal void Advance()
		{
			float now = Time.time;
			if (playing)
			{
				float end = EndTime;
				if (end >= 0f && now >= end)
				{
					playing = false;
					m_Time = 0f;
				}
				else
				{
					m_Time += (now - m_LastUpdate) * m_Speed;
				}
			}
			m_LastUpdate = now;
		}
	}
}
