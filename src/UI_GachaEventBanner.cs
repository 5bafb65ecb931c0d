/*
 * Shows a gacha event banner texture, sizes a box collider to it and reports presses to a handler.
 * Setup(string) loads a texture asynchronously and only resizes it. Setup(AssetModel) applies an
 * asset that is already loaded. SetupRequest builds a path and starts a coroutine that waits for
 * the load, applies the texture and collider, then calls the stored completion action. Height adds
 * the bar sprite to the texture, so it is meaningful once setup has sized the texture.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ガチャ系のイベントバナー.
/// </summary>
public class UI_GachaEventBanner : MonoBehaviour
{
	#region SerializeField
	[SerializeField] private UISprite spriteBar;
	[SerializeField] private UITexture textureBanner;
	[SerializeField] private BoxCollider boxCollider;
	#endregion

	public CharaBannerInfo charaBannerInfo = new CharaBannerInfo();
	public WeaponBannerInfo weaponBannerInfo = new WeaponBannerInfo();

	public Action<UI_GachaEventBanner> m_OnButton;
	private Action m_OnCompleteSetup;
	/// <summary>
	/// Set by SetupRequest and read when the coroutine starts, so each run loads the path stored by
	/// its own request.
	/// </summary>
	private string m_bannerPath = string.Empty;

	/// <summary>
	/// キャラガチャのバナー情報.
	/// </summary>
	public class CharaBannerInfo
	{
		public GachaMaster.LINK_TYPE LinkType;
		public string LinkUrl = string.Empty;
		public GachaMaster master;
	}

	/// <summary>
	/// 武器ガチャのバナー情報.
	/// </summary>
	public class WeaponBannerInfo
	{
		public GachaWeaponInfoModel.Param.Info.LINK_TYPE LinkType;
		public string LinkUrl = string.Empty;
		public GachaWeaponInfoModel.Param.Info master;
	}

	/// <summary>
	/// 直接指定する場合.
	/// </summary>
	public void Setup(string path)
	{
		gameObject.SetActive(true);
		// Clears the previous image so an old banner is not shown while the load is pending.
		textureBanner.mainTexture = null;

		// テクスチャ取得
        Singleton<ResourceManager>.I.LoadAsyncRequest(path, this, (asset) =>
        {
            if (null != textureBanner)
            {
                textureBanner.mainTexture = asset.asset as Texture2D;
            }
			textureBanner.MakePixelPerfect();
        });
	}

	public void Setup(AssetModel asset)
	{
		gameObject.SetActive(true);
		textureBanner.mainTexture = null;

		// テクスチャ取得
		if (null != textureBanner)
		{
			textureBanner.mainTexture = asset.asset as Texture2D;
		}
		textureBanner.MakePixelPerfect();

		// ボックス設定
		if (null != boxCollider && null != textureBanner)
		{
			// The collider is centred half the texture height below the texture's local y. For
			// example, height 200 at y 10 gives a centre y of -90. Its size copies the texture's
			// width and height, with a depth of 1.
			Vector3 centerPos = new Vector3(
				0.0f,
				-textureBanner.localSize.y / 2.0f + textureBanner.transform.localPosition.y,
				0.0f);
			Vector3 size = new Vector3(
				textureBanner.localSize.x,
				textureBanner.localSize.y,
				1.0f);

			boxCollider.gameObject.SetActive(true);
			boxCollider.center = centerPos;
			boxCollider.size = size;
		}
    }

	public void SetupRequest(string fileName, Action onComplete, Action<UI_GachaEventBanner> onButton = null)
	{
		// Fixed folder prefix; the caller passes only the file name.
		m_bannerPath = "TexturesDL/Gacha/Banner/" + fileName;
		m_OnCompleteSetup = onComplete;
		// Omitting onButton stores null, which clears any handler set earlier.
		m_OnButton = onButton;

		StartCoroutine(StartSetupProc());
	}

	public void SetEnableHit(bool isEnable)
	{
		if( boxCollider != null ) boxCollider.enabled = isEnable;
	}


	private IEnumerator StartSetupProc()
	{
		// 何かの描画がされて時間がたってしまっているとき券売が遅延してしまうので念のため
		gameObject.SetActive(true);
		textureBanner.mainTexture = null;

		// テクスチャ取得(終わるまで待つ)
		bool isLoading = true;
		AssetModel asset = null;
		Singleton<ResourceManager>.I.LoadAsyncRequest(m_bannerPath, this, (_asset) =>
		{
			asset = _asset;
			isLoading = false;
		});
		while(isLoading)
		{
			yield return new WaitForEndOfFrame();
		}
		
		// テクスチャ設定
		if (asset != null && null != textureBanner)
		{
			textureBanner.mainTexture = asset.asset as Texture2D;

			// ピクセルパーフェクトでサイズ設定
			textureBanner.MakePixelPerfect();
		}

		// ボックス設定
		if (null != boxCollider && null != textureBanner)
		{
			Vector3 centerPos = new Vector3(
				0.0f,
				-textureBanner.localSize.y / 2.0f + textureBanner.transform.localPosition.y,
				0.0f);
			Vector3 size = new Vector3(
				textureBanner.localSize.x,
				textureBanner.localSize.y,
				1.0f);

			boxCollider.gameObject.SetActive(true);
			boxCollider.center = centerPos;
			boxCollider.size = size;
		}

		// コールバック
		if (m_OnCompleteSetup != null)
		{
			m_OnCompleteSetup();
		}
	}

	public void Close()
	{
		gameObject.SetActive(false);
	}

	/// <summary>
	/// 高さ取得.
	/// </summary>
	public float Height
	{
		get
		{
			return spriteBar.height + textureBanner.height;
		}
	}

	#region call back

	/// <summary>
	/// ボタン.
	/// </summary>
	private void OnButton(GameObject buttonObj)
	{
		// A press with no handler set is ignored.
		if (m_OnButton != null)
		{
			m_OnButton(this);
		}
	}
	#endregion
}
