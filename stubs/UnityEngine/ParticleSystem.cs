// Part of the Unity engine stand-in: a particle system; it keeps its settings and whether it plays, on Time.time, and emits nothing.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public float duration = 5f;
		// Off by default here, so that nothing waiting for a blank system to stop waits for ever.
		public bool loop;
		public float emissionRate = 10f;
		public Color startColor = Color.white;

		private bool m_Playing;
		private float m_StartTime;

		public bool isPlaying
		{
			get
			{
				if (m_Playing && !loop && Time.time - m_StartTime >= duration) m_Playing = false;
				return m_Playing;
			}
		}

		public void Play(bool withChildren = true)
		{
			foreach (ParticleSystem system in Systems(withChildren))
			{
				system.m_Playing = true;
				system.m_StartTime = Time.time;
			}
		}

		public void Stop(bool withChildren = true)
		{
			foreach (ParticleSystem system in Systems(withChildren)) system.m_Playing = false;
		}

		// There are no particles to remove.
		public void Clear(bool withChildren = true)
		{
		}

		private ParticleSystem[] Systems(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
	}
}
