// Part of the Unity engine stand-in: the legacy Animation component; it keeps its clips and which plays, on Time.time, and moves nothing.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animation : Behaviour, IEnumerable
	{
		private readonly List<AnimationState> m_States = new List<AnimationState>();
		private readonly List<string> m_Queued = new List<string>();
		private WrapMode m_WrapMode = WrapMode.Default;

		public AnimationClip clip;
		public AnimationCullingType cullingType = AnimationCullingType.AlwaysAnimate;

		public WrapMode wrapMode
		{
			get => m_WrapMode;
			set
			{
				m_WrapMode = value;
				foreach (AnimationState state in m_States) state.wrapMode = value;
			}
		}

		public AnimationState this[string name]
		{
			get
			{
				Refresh();
				return Find(name);
			}
		}

		public bool isPlaying
		{
			get
			{
				Refresh();
				return m_States.Exists(state => state.playing);
			}
		}

		public bool IsPlaying(string name)
		{
			Refresh();
			AnimationState state = Find(name);
			return state != null && state.playing;
		}

		public bool Play()
		{
			if (clip == null) return false;
			if (Find(clip.name) == null) AddClip(clip, clip.name);
			return Play(clip.name);
		}

		public bool Play(string animation)
		{
			AnimationState target = Find(animation);
			if (target == null) return false;
			m_Queued.Clear();
			StartOnly(target, Time.time);
			return true;
		}

		// Fades are not drawn, so a cross-fade starts the clip at once.
		public void CrossFade(string animation) => Play(animation);
		public void CrossFade(string animation, float fadeLength) => Play(animation);

		/// <summary>
		/// Unity queues a new clone of the clip's state and returns that clone. Here the clip's own
		/// state is queued and returned, so the caller gets the same object that the indexer gives.
		/// </summary>
		public AnimationState PlayQueued(string animation)
		{
			AnimationState target = Find(animation);
			if (target == null) return null;
			if (isPlaying) m_Queued.Add(animation);
			else StartOnly(target, Time.time);
			return target;
		}

		public AnimationState CrossFadeQueued(string animation) => PlayQueued(animation);
		public AnimationState CrossFadeQueued(string animation, float fadeLength) => PlayQueued(animation);

		public void Stop()
		{
			m_Queued.Clear();
			foreach (AnimationState state in m_States) state.Stop();
		}

		public void Stop(string name) => Find(name)?.Stop();

		public void AddClip(AnimationClip clip, string newName)
		{
			if (clip == null) return;
			RemoveClip(newName);
			m_States.Add(new AnimationState(clip, newName, m_WrapMode));
		}

		public void RemoveClip(string clipName) => m_States.RemoveAll(state => state.name == clipName);

		public AnimationClip GetClip(string name) => Find(name)?.clip;

		public int GetClipCount() => m_States.Count;

		public IEnumerator GetEnumerator() => m_States.ToArray().GetEnumerator();

		private AnimationState Find(string name) => m_States.Find(state => state.name == name);

		private void StartOnly(AnimationState target, float startTime)
		{
			foreach (AnimationState state in m_States)
			{
				if (state != target) state.Stop();
			}
			target.Start(startTime);
		}

		// Ends the clips that ran out and starts the queued ones from the moment the last one ended.
		private void Refresh()
		{
			// Unity steps clips and queues every frame. Here they move on only when isPlaying,
			// IsPlaying or the indexer is read. A queued clip then starts backdated to when the
			// last clip ended, so a later read sees the right progress.
			while (true)
			{
				float lastEnd = 0f;
				foreach (AnimationState state in m_States)
				{
					if (state.playing) lastEnd = Mathf.Max(lastEnd, state.EndTime);
					state.Advance();
				}
				if (m_Queued.Count == 0 || m_States.Exists(state => state.playing)) return;
				AnimationState next = Find(m_Queued[0]);
				m_Queued.RemoveAt(0);
				if (next == null) continue;
				StartOnly(next, Mathf.Min(lastEnd, Time.time));
				if (next.EndTime >= 0f && next.EndTime <= Time.time && next.length > 0f) continue;
				next.Advance();
				return;
			}
		}
	}

	public enum AnimationCullingType
	{
		AlwaysAnimate = 0,
		BasedOnRenderers = 1,
	}
}
