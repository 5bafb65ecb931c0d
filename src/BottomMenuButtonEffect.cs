/*
 * Plays a flip-and-jump animation on a button and then restores it. PlayOpen keeps the callback
 * and starts a chain of iTween steps. After a 1 s delay the button squashes to zero width. It then
 * grows to double size while rising 100 units, and snaps back to its base scale and position. Each
 * step's oncomplete starts the next one. Every target is worked out from the scale and position
 * held in m_TransformCache, which Awake builds, so Awake must run before PlayOpen.
 */
using UnityEngine;

public class BottomMenuButtonEffect : MonoBehaviour {
	[SerializeField]
	ParticleRenderTexture effectOnOpened;

	UIButton m_UIButtion;
	TransformCache m_TransformCache;
	System.Action m_OnEffectCompleted;

	void Awake () {
		m_UIButtion = GetComponent<UIButton>();
		// Every tween target is a multiple or offset of these cached values, not of the live
		// transform, so the chain does not drift when it runs more than once.
		m_TransformCache = new TransformCache(gameObject, TransformCache.Enables.LocalTransforms);
	}

	public void PlayOpen (System.Action onEffectCompleted = null)
	{
		m_OnEffectCompleted = onEffectCompleted;
		// The button colour is set with the first flag false for the squash phase, and set again
		// with true once the squash ends.
		m_UIButtion.UpdateColor(false, true);

		StartPlayOpen();
	}

	void StartPlayOpen()
	{
		iTween.ScaleTo(
			gameObject,
			iTween.Hash(
			"x", m_TransformCache.LocalScale.x * 0f,
			"y", m_TransformCache.LocalScale.y * 1.25f,
				"delay", 1.0f,
			"time", 0.15f,
			"easetype", iTween.EaseType.easeInOutQuad,
			"oncomplete", new System.Action(OnTweenFlipToBackCompleted)
		));
	}

	void OnTweenFlipToBackCompleted()
	{
		m_UIButtion.UpdateColor(true, true);

		// The scale and move tweens run together for 0.5 s. Only the scale tween carries
		// oncomplete, so the next step starts from the scale tween alone.
		iTween.ScaleTo(
			gameObject,
			iTween.Hash(
			"x", m_TransformCache.LocalScale.x * 2f,
			"y", m_TransformCache.LocalScale.y * 2f,
			"time", 0.5f,
			"easetype", iTween.EaseType.easeOutExpo,
			"oncomplete", new System.Action(OnTweenFlipToFrontAndJumpUpCompleted)
		));

		iTween.MoveTo(
			gameObject,
			iTween.Hash(
			"y", m_TransformCache.LocalPosition.y + 100f,
			"time", 0.5f,
			"islocal", true,
			"easetype", iTween.EaseType.easeOutExpo
		));
	}

	void OnTweenFlipToFrontAndJumpUpCompleted()
	{
		// The button returns to its cached scale and position in 0.05 s.
		iTween.ScaleTo(
			gameObject,
			iTween.Hash(
			"x", m_TransformCache.LocalScale.x,
			"y", m_TransformCache.LocalScale.y,
			"time", 0.05f,
			"easetype", iTween.EaseType.easeOutQuad,
			"oncomplete", new System.Action(OnTweenDownCompleted)
		));

		iTween.MoveTo(
			gameObject,
			iTween.Hash(
			"y", m_TransformCache.LocalPosition.y,
			"time", 0.05f,
			"islocal", true,
			"easetype", iTween.EaseType.easeOutExpo
		));
	}

	void OnTweenDownCompleted()
	{
		// The callback fires before the particle effect starts and before the transform is reset.
		if (m_OnEffectCompleted != null)
			m_OnEffectCompleted();

		if (effectOnOpened != null)
			effectOnOpened.Play();

		// Restoring the cache puts the transform back to its stored values, whatever the tweens
		// ended on.
		m_TransformCache.Restore(gameObject);
	}

}
