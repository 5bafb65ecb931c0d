using UnityEngine;

/// <summary>
/// 演出ロゴ (MISSION FAILED, RANK UP ...). The logo plays its own animation; the owner asks
/// targetAnimation whether it is still playing and destroys the logo when done.
/// </summary>
public class Logo : MonoBehaviour
{
	/// <summary>
	/// 再生中か調べるアニメーション. The logo's own Animation when none is set.
	/// </summary>
	public Animation targetAnimation;

	void Awake()
	{
		if (targetAnimation == null)
		{
			targetAnimation = animation;
		}
	}
}
