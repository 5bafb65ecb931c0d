/*
 * Plays a named clip on the camera's Animation and ties the camera's BlurEffect spread to that
 * clip's progress, so blur grows during an "in" transition and fades during an "out" one. Play
 * maps each Anim value to a clip name and a blur direction, and chains the caller's callbacks
 * after empty delegates. It then hands them to PlayAnimation, which runs a coroutine that polls
 * the clip every frame. The BlurEffect is looked up lazily on the camera and cached in m_Blur3d.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// クエスト挑戦前のアニメーションクラス.
/// </summary>
public class UI_PortalCounter : MonoBehaviour
{
	/// <summary>
	/// カメラ.
	/// </summary>
	[SerializeField]
	private Camera m_Camera;

	/// <summary>
	/// カメラアニメーション.
	/// </summary>
	[SerializeField]
	private Animation m_AnimationCamera;

	/// <summary>
	/// 3Dブラーエフェクトプロパティ.
	/// </summary>
	private BlurEffect Blur3D
	{
		get
		{
			// The lookup runs only while the cache is null, so a camera without a BlurEffect
			// repeats GetComponent on every access and each caller gets null.
			if (m_Blur3d == null)
			{
				// なければ取得.
				m_Blur3d = m_Camera.GetComponent<BlurEffect>();
			}
			return m_Blur3d;
		}
	}

	/// <summary>
	/// 3Dブラーエフェクト.
	/// </summary>
	private BlurEffect m_Blur3d;

	/// <summary>
	/// 再生中のコルーチン.
	/// </summary>
	private Coroutine m_PlayCoroutine;

	/// <summary>
	/// カメラをセット.
	/// </summary>
	/// <param name="active">Active.</param>
	public void SetCameraActive(bool active)
	{
		m_Camera.enabled = active;
	}

	/// <summary>
	/// 再生.
	/// </summary>
	public void Play(UI_PortalCounter.Anim anim, System.Action<float> userOnUpdate = null, System.Action userOnComplete = null)
	{
		// Seeding with empty lambdas keeps both delegates non-null, so PlayAnimation always takes
		// the coroutine path. A null user callback added with += leaves the chain unchanged.
		System.Action<float> onUpdate = null;
		onUpdate += (ratio) => { };
		onUpdate += userOnUpdate;

		System.Action onComplete = null;
		onComplete += () => { };
		onComplete += userOnComplete;

		// This clip name stays in use if anim matches none of the four cases.
		var index = "nomal";

		switch (anim)
		{
		case UI_PortalCounter.Anim.Normal_In:
			// Blur is switched on before the clip starts, so the spread ramps up visibly from 0
			// during the "in" transition.
			Blur3D.enabled = true;
			onUpdate += OnBlurInUpdate;
			index = "nomal";
			break;
		case UI_PortalCounter.Anim.Normal_Out:
			
			onUpdate += OnBlurOutUpdate;
			// Delegates run in the order they were added, so the caller's onComplete runs before
			// blur is switched off.
			onComplete += () => { Blur3D.enabled = false; };
			index = "nomal_out";
			break;
		case UI_PortalCounter.Anim.Event_In:
			Blur3D.enabled = true;
			onUpdate += OnBlurInUpdate;
			index = "event";
			break;
		case UI_PortalCounter.Anim.Take_0012:
			
			onUpdate += OnBlurOutUpdate;
			onComplete += () => { Blur3D.enabled = false; };
			index = "Take 0012";
			break;
		}
		PlayAnimation(m_AnimationCamera, index, onUpdate, onComplete);
	}

	private void PlayAnimation(Animation anim, string index, System.Action<float> onUpdate = null, System.Action onComplete = null)
	{
		if (onUpdate != null || onComplete != null)
		{
			if (m_PlayCoroutine != null)
			{
				StopCoroutine(m_PlayCoroutine);
			}
			m_PlayCoroutine = StartCoroutine(PlayAnimation_Impl(anim, index, onUpdate, onComplete));
		}
		else
		{
			anim.Play(index);
		}
	}

	private IEnumerator PlayAnimation_Impl(Animation anim, string index, System.Action<float> onUpdate, System.Action onComplete)
	{
		if (onUpdate == null) onUpdate = (val) => { };
		if (onComplete == null) onComplete = () => { };

		anim.Play(index);
		// The anim null check ends the loop if the Animation is destroyed mid-clip. For example,
		// normalizedTime 0.25 gives spread 0.25 on "in" and 0.75 on "out".
		while (anim != null && anim.isPlaying)
		{
			onUpdate(anim[index].normalizedTime);
			yield return new WaitForEndOfFrame();
		}
		// The loop stops once isPlaying turns false, usually before a polled value reaches 1.
		// Sending 1 here leaves "in" at full spread and "out" at exactly 0.
		onUpdate(1f);
		onComplete();
	}

	private void OnBlurInUpdate(float ratio)
	{
		Blur3D.blurSpread = ratio;
	}

	private void OnBlurOutUpdate(float ratio)
	{
		// The spread is mirrored, for example ratio 0.3 gives spread 0.7.
		Blur3D.blurSpread = 1f - ratio;
	}

	/// <summary>
	/// 画面遷移演出種類.
	/// </summary>
	public enum Anim
	{
		/// <summary>
		/// クエスト開始演出.
		/// </summary>
		Normal_In,

		/// <summary>
		/// クエスト挑戦キャンセル時.
		/// </summary>
		Normal_Out,

		/// <summary>
		/// イベントクエスト開始演出.
		/// </summary>
		Event_In,

		/// <summary>
		/// イベントクエストロケーション挑戦キャンセル時（Take 0012）.
		/// </summary>
		Take_0012,
	}
}
