/*
 * Animates a warp arrow from Start, fading its material toward transparent and back every second
 * and spinning it about x once per four seconds. SetupEvil recolors it and adds an EvilWarp object
 * beside it.
 */
using UnityEngine;

/// <summary>
/// ワープ矢印
/// </summary>
public class WarpArrow : MonoBehaviour
{
	/// <summary>
	/// 悪ステージ用のセットアップ
	/// </summary>
	public void SetupEvil()
	{
		renderer.material.color = new Color( 47.0f / 255.0f, 0.0f, 68.0f / 255.0f );

		GameObject evilwarp = ( GameObject ) Instantiate( Resources.Load( "Common/Prefabs/EvilWarp" ) );
		evilwarp.transform.parent = transform.parent;
		// The new object sits at the parent's origin at unit scale.
		evilwarp.transform.localPosition = Vector3.zero;
		evilwarp.transform.localScale = Vector3.one;
	}


	/// <summary>
	/// 開始
	/// </summary>
	void Start()
	{
		// The color is read once, so the fade keeps SetupEvil's colour only if SetupEvil ran
		// before Start.
		Color color = renderer.material.color;

		iTween.ColorTo( gameObject, iTween.Hash(
			"color", new Color( color.r, color.g, color.b, 0.0f ),
			"time", 1.0f,
			"looptype", iTween.LoopType.pingPong
		) );
		iTween.RotateAdd( gameObject, iTween.Hash(
			"x", -360.0f,
			"time", 4.0f,
			"looptype", iTween.LoopType.loop,
			"easetype", iTween.EaseType.linear
		) );
	}
}
