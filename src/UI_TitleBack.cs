/*
 * Watches the title background and logo animations, and once neither is playing, calls
 * m_OnAnimationEnd a single time and then clears it. A MaterialDisposer is added to this object on
 * Awake.
 */
using System;
using UnityEngine;

/// <summary>
/// タイトル背景
/// </summary>
public class UI_TitleBack : MonoBehaviour
{
    /// <summary>
    /// 背景アニメーション
    /// </summary>
    [SerializeField]
    Animation	m_AnimationBG;

    /// <summary>
    /// ロゴアニメーション
    /// </summary>
    [SerializeField]
    Animator    m_AnimatorLogo;
    
    /// <summary>
    /// ロゴ.
    /// </summary>
    [SerializeField]
    GameObject logoObject;

    public GameObject LogoObject {
        get { return logoObject; }
    }

    /// <summary>
    /// 終わったときに呼ばれるコールバック
    /// </summary>
    public System.Action m_OnAnimationEnd;

    public void Awake()
    {
        base.gameObject.AddComponent<MaterialDisposer>();
    }

    /// <summary>
    /// アニメが再生中かどうか
    /// </summary>
    /// <returns></returns>
    public bool IsPlaying()
    {
        // The logo counts as playing only when the Animator's GameObject has an Animation
        // component that is playing.
        return this.m_AnimationBG.isPlaying || (this.m_AnimatorLogo.animation != null && this.m_AnimatorLogo.animation.isPlaying);
    }

    /// <summary>
    /// 更新
    /// </summary>
    void Update()
    {
        // 再生が終わったらコールバックを呼ぶ
        if (this.m_OnAnimationEnd != null)
        {
            if (this.IsPlaying() == false)
            {
                this.m_OnAnimationEnd();
                // The callback is cleared after the call, so a callback assigned later fires on
                // the next frame in which nothing is playing.
                this.m_OnAnimationEnd = null;
            }
        }
    }
}
