/*
 * Shows one dropped item on the result screen. Awake hides the texture, count label and grade
 * background, so nothing shows until Open is called. Open puts the caller's texture on screen and
 * can show an "x" count label that stays transparent. It then pops the icon in from 1.2 times its
 * size and reveals the count when that tween finishes. SetTimeAttackGrade can be called separately
 * to swap the normal background for a grade sprite, or to restore it.
 */
using System;
using UnityEngine;

public class UI_ResultDropItem : MonoBehaviour {
	/// <summary>
	/// Filled by the caller. Open only assigns texture and never reads texturePath, so the texture
	/// must already be loaded.
	/// </summary>
	public class DropItemInfo
	{
		/// <summary>
		/// The numeric values are fixed and not consecutive; only Weapon changes behaviour in this
		/// class.
		/// </summary>
		public enum Type
		{
			Card      = 1,         // カード
			Weapon    = 6,        // 武器
			Building  = 7,    // 街オブジェ
			Item      = 8,     // アイテム
			Accessory = 10
		}

		public Type  type;
		public int   num;
		public string texturePath;
		public Texture2D texture;
	}

	
	[SerializeField]
	private UISprite                m_SpriteBG;
	
	[SerializeField]
	public  UITexture               m_Texture;
	
	[SerializeField]
	private UILabel                 m_LabelNum;

	[SerializeField]
	private UISprite				m_SpriteTimeAttackBG;

	private DropItemInfo            m_DropItemInfo;
	
	private void Awake() {
		m_Texture.gameObject.SetActive( false );
		m_LabelNum.gameObject.SetActive( false );
		m_SpriteTimeAttackBG.gameObject.SetActive( false );
	}
	
	/// <summary>
	/// When showNum is false the count label stays hidden as Awake left it, and the completion
	/// callback then has no visible effect.
	/// </summary>
	public void Open (DropItemInfo dropItemInfo, bool showNum = true) {
		m_DropItemInfo        = dropItemInfo;
		float duration        = 0.1f;
		
		// テクスチャセット
		m_Texture.gameObject.SetActive( true );
		m_Texture.mainTexture = m_DropItemInfo.texture;
		m_Texture.color       = Color.white;
		
		// 武器の場合は、サイズ調整（横3:縦2）
		if (m_DropItemInfo.type == DropItemInfo.Type.Weapon) {
			// Weapon art is shown at a 3:2 aspect using integer math, for example width 150 gives
			// height 100 and width 100 gives 66.
			m_Texture.height = m_Texture.width * 2 / 3;
		}

		// 演出
		if (showNum) {
			m_LabelNum.gameObject.SetActive ( true );
			m_LabelNum.text = "x" + m_DropItemInfo.num; // 所持個数
			// Alpha starts at 0 so the count appears only once the pop-in tween completes.
			m_LabelNum.alpha = 0f;
		}
		
		Action callback = () => {
			m_LabelNum.alpha = 1f;
		};
		// ScaleFrom starts the icon at 1.2 times its current local scale and shrinks it back over
		// 0.1 seconds.
		iTween.ScaleFrom (m_Texture.gameObject, iTween.Hash (
			"scale", Vector3.one * 1.2f,
			"time",  duration,
			"islocal", true,
			"oncomplete", callback));
	}

	/// <summary>
	/// Grades 0 to 9 map in order to the g, f, e, d, c, b, a, s, ss and sss sprites and hide the
	/// normal background. Any other value, including negatives, hides the grade sprite and shows
	/// the normal background again, which also resets an earlier grade.
	/// </summary>
	public void SetTimeAttackGrade(int grade)
	{
		switch (grade)
		{
		//G~B
		case 0:
			m_SpriteBG.gameObject.SetActive(false);
			m_SpriteTimeAttackBG.gameObject.SetActive(true);
			m_SpriteTimeAttackBG.spriteName = "bg_item_g";
			break;
		case 1:
			m_SpriteBG.gameObject.SetActive(false);
			m_SpriteTimeAttackBG.gameObject.SetActive(true);
			m_SpriteTimeAttackBG.spriteName = "bg_item_f";
			break;
		case 2:
			m_SpriteBG.gameObject.SetActive(false);
			m_SpriteTimeAttackBG.gameObject.SetActive(true);
			m_SpriteTimeAttackBG.spriteName = "bg_item_e";
			break;
		case 3:
			m_SpriteBG.gameObject.SetActive(false);
			m_SpriteTimeAttackBG.gameObject.SetActive(true);
			m_SpriteTimeAttackBG.spriteName = "bg_item_d";
			break;
		case 4:
			m_SpriteBG.gameObject.SetActive(false);
			m_SpriteTimeAttackBG.gameObject.SetActive(true);
			m_SpriteTimeAttackBG.spriteName = "bg_item_c";
			break;
		case 5:
			m_SpriteBG.gameObject.SetActive(false);
			m_SpriteTimeAttackBG.gameObject.SetActive(true);
			m_SpriteTimeAttackBG.spriteName = "bg_item_b";
			break;

		//A~SSS
		case 6:
			m_SpriteBG.gameObject.SetActive(false);
			m_SpriteTimeAttackBG.gameObject.SetActive(true);
			m_SpriteTimeAttackBG.spriteName = "bg_item_a";
			break;
		case 7:
			m_SpriteBG.gameObject.SetActive(false);
			m_SpriteTimeAttackBG.gameObject.SetActive(true);
			m_SpriteTimeAttackBG.spriteName = "bg_item_s";
			break;
		case 8:
			m_SpriteBG.gameObject.SetActive(false);
			m_SpriteTimeAttackBG.gameObject.SetActive(true);
			m_SpriteTimeAttackBG.spriteName = "bg_item_ss";
			break;
		case 9:
			m_SpriteBG.gameObject.SetActive(false);
			m_SpriteTimeAttackBG.gameObject.SetActive(true);
			m_SpriteTimeAttackBG.spriteName = "bg_item_sss";
			break;
		default:
			m_SpriteBG.gameObject.SetActive(true);
			m_SpriteTimeAttackBG.gameObject.SetActive(false);
			break;
		}
	}
}
