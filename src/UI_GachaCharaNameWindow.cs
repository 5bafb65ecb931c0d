/*
 * Fills the name strip for one card: prefix and name text, rarity stars and a weapon icon. The
 * weapon type is read from one digit of the card id. The icon then enters by shrinking from four
 * times its size while fading in.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// ガチャ：キャラクター紹介ウィンドウ：キャラクター名.
/// </summary>
public class UI_GachaCharaNameWindow : MonoBehaviour {
    /// <summary>
    /// 名前（プレ）ラベル.
    /// </summary>
    [SerializeField]
    private UILabel preName = null;

    /// <summary>
    /// 名前ラベル.
    /// </summary>
    [SerializeField]
    private UILabel labelName = null;

    /// <summary>
    /// 星スプライト.
    /// </summary>
    [SerializeField]
    private List<UISprite> stars = new List<UISprite>();

    /// <summary>
    /// 武器属性アイコン.
    /// </summary>
    [SerializeField]
    private UISprite weapon = null;

    /// <summary>
    /// 背景スプライト.
    /// </summary>
    [SerializeField]
    private UISprite bg = null;

    /// <summary>
    /// 右端座標.
    /// </summary>
    [SerializeField]
    public float rightX = 0;

    /// <summary>
    /// 左端座標.
    /// </summary>
    [SerializeField]
    public float leftX = 0;

    /// <summary>
    /// 呼び出し施設のパネル.
    /// </summary>
    public UIPanel panel = null;

    /// <summary>
    /// セットアップ.
    /// </summary>
    public void Setup( GachaMaster.CardAd card )
    {
        // Reactivated here because Close only deactivates the object.
        gameObject.SetActive( true );
        preName.text = card.preName;
        labelName.text = card.name;

        // Stars below the rarity value are shown, and every star uses that rarity's sprite. For
        // example, rar 3 shows stars 0 to 2 with icn_raritystar_03.
        foreach ( var sprt in stars.Select((v,i) => new {v,i}) )
        {
            sprt.v.gameObject.SetActive( sprt.i < card.rar );
            sprt.v.spriteName = string.Format( "icn_raritystar_{0:D2}", card.rar );
        }

		{
			// The weapon type is the hundred-thousands digit of cId: for 1234567, 1234567 / 100000
			// = 12 and 12 % 10 = 2. A type with no case below keeps the previous sprite name.
			var wt = ( Refer.WeaponType )( card.cId / 100000 % 10 );
			// セットアップ時にアニメーションを設定するように変更
			switch ( wt )
			{
				case Refer.WeaponType.Sword:
					weapon.spriteName = "elm_swd";
					break;
				case Refer.WeaponType.Glove:
					weapon.spriteName = "elm_glv";
					break;
				case Refer.WeaponType.Spear:
					weapon.spriteName = "elm_lnc";
					break;
				case Refer.WeaponType.Axe:
					weapon.spriteName = "elm_axe";
					break;
				case Refer.WeaponType.Bow:
					weapon.spriteName = "elm_bow";
					break;
				case Refer.WeaponType.Rod:
					weapon.spriteName = "elm_rod";
					break;
				case Refer.WeaponType.DoubleSword:
					weapon.spriteName = "elm_wswd";
					break;
				case Refer.WeaponType.RiderLance:
					weapon.spriteName = "elm_ride";
					break;
			}

			// ビー玉切替のフェードあわせで登場
			{
				// 設定されたTweenColorを剥がす
				var tween = weapon.gameObject.GetComponent<TweenColor>();
				if ( tween != null )
				{
					Destroy( tween );
				}

				// 新規でTweenColorを設定する
				tween = weapon.gameObject.AddComponent<TweenColor>();
				// The icon fades from transparent white to opaque over 0.3 seconds, the same time
				// as the scale-down.
				tween.from = new Color( 1, 1, 1, 0f );
				tween.to = Color.white;
				tween.duration = 0.3f;

				//スケールを戻しながらフェードインさせる
				weapon.transform.localScale = Vector3.one * 4f;
				iTween.ScaleTo( weapon.gameObject, iTween.Hash( "scale", Vector3.one, "time", 0.3f, "easetype", iTween.EaseType.easeInQuad ) );
			}
		}
    }

    /// <summary>
    /// 閉じる処理.
    /// </summary>
    public void Close()
    {
        // Hides the whole strip; Setup shows it again.
        gameObject.SetActive( false );
    }

	private void Start()
	{
	}

	private void Update()
	{
	}
}
