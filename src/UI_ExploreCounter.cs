using UnityEngine;
using System.Collections;

/// <summary>
/// 探索の画面切り替えアニメーション
/// Plays the camera clip for the transition and reports its progress (0 to 1) every frame, then
/// calls back.
/// </summary>
public class UI_ExploreCounter : MonoBehaviour
{
	public enum Anim
	{
		Normal_In,
		Normal_Out,
	}

	[SerializeField]
	private Animation m_AnimationCamera;

	public void Play(Anim anim, System.Action<float> onUpdate = null, System.Action onComplete = null)
	{
		string index = anim == Anim.Normal_In ? "nomal" : "nomal_out";
		StartCoroutine(PlayAnimation(index, onUpdate, onComplete));
	}

	private IEnumerator PlayAnimation(string index, System.Action<float> onUpdate, System.Action onComplete)
	{
		m_AnimationCamera.Play(index);
		while (m_AnimationCamera != null && m_AnimationCamera.isPlaying)
		{
			if (onUpdate != null) onUpdate(m_AnimationCamera[index].normalizedTime);
			yield return new WaitForEndOfFrame();
		}
		if (onUpdate != null) onUpdate(1f);
		if (onComplete != null) onComplete();
	}
}
