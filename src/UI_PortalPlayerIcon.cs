/*
 * Fills one player icon from a card: frame, weapon background and weapon sprites, a rarity star,
 * and the character texture loaded asynchronously. The star at index rarity is hidden when that
 * index exists; for example, rarity 2 with five star sprites hides starIcons[2], and rarity 7
 * changes nothing.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// アイコン表示基盤
/// </summary>
public class UI_PortalPlayerIcon : MonoBehaviour 
{
	[SerializeField]
	private UITexture playerTexture;
	[SerializeField]
	private UISprite frame;
	[SerializeField]
	private UISprite weaponBG;
	[SerializeField]
	private UISprite weaponIcon;
	// 性格 レアリティ
	[SerializeField]
	private List<UISprite> starIcons;

	/// <summary>
	/// セットアップ
	/// </summary>
	/// <param name="card">Card.</param>
	public void Setup(CardModel.Param card)
	{
		frame.spriteName = card.GetFrameSpriteName();
		weaponBG.spriteName = card.GetWeaponBGSpriteName();
		weaponIcon.spriteName = card.GetWeaponIconSpriteName();
		if(card.rarity < starIcons.Count){
			starIcons[card.rarity].gameObject.SetActive(false);
		}
		
		// キャラクター画像
		StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(card.GetImagePath(CardModel.Param.ImageKind.Icon), this, (asset) => {
			if(asset == null) return;
			var texture = asset.asset as Texture2D;
			// The texture is applied in a callback after the load, so the target is checked at
			// that time.
			if(null != playerTexture)
			{

				playerTexture.mainTexture = texture;
			}
		}));		
	}
}
