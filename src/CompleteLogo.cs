using UnityEngine;
using System.Collections;

/// <summary>
/// 建築完了ロゴ
/// Shows the finished building's name under the logo while the logo animation plays, or for
/// displayTime when the logo has no animation.
/// </summary>
public class CompleteLogo : MonoBehaviour
{
	[SerializeField]
	private UILabel nameLabel;
	[SerializeField]
	private float displayTime = 2.0f;

	public IEnumerator PlayLogo(Building target)
	{
		nameLabel.text = target.Data.name;
		Singleton<SoundManager>.I.Play(SoundManager.SE.buildset);

		Animation anim = GetComponent<Animation>();
		if (null != anim && anim.Play())
		{
			while (anim.isPlaying)
			{
				yield return null;
			}
		}
		else
		{
			yield return new WaitForSeconds(displayTime);
		}
	}
}
