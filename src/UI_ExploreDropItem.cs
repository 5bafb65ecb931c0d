/*
 * Shows one reward icon. Ids below COLOR_RUNE_MAX switch on one of the preset colour-rune
 * textures, and any other id loads its item image asynchronously through ResourceManager into the
 * icon texture. SetItemIcon first unloads the previously requested asset and hides every rune
 * texture, and the stored asset path is unloaded again on destroy.
 */
using UnityEngine;
using System.Collections.Generic;

public class UI_ExploreDropItem : MonoBehaviour {

	/// 登録上限色ルーン
	private const int COLOR_RUNE_MAX = 100700;

	[SerializeField]
	private List<UITexture>		m_TexturesColorRune	= null;	// 色ルーン表示用画像リスト

	[SerializeField]
	private UITexture			m_TextureIcon		= null;	// 画像表示用UITexture

	private string				m_pathAsset			= string.Empty;

	/// Destroy時の処理.
	private void OnDestroy() {
		this.ReleaseAsset();
	}

	/// 報酬アイコン設定
	public void SetItemIcon(int itemId) {

		this.ReleaseAsset();

		// とりあえずすべて消す.
		this.HideAllTexture();

		// 色ルーン以下は表示構成が固定なのでUIの子画像で処理.
		if (itemId < COLOR_RUNE_MAX) {
			// 色ルーンの表示.
			this.ShowColorRuneTexture(itemId);
		}
		else {
			// 色ルーン以外はアイテムとして取得し表示する.
			this.ShowItemTexture(itemId);
		}
	}

	/// 表示中の画像をすべて消す.
	private void HideAllTexture() {

		if (this.m_TexturesColorRune == null) {
			return;
		}

		this.m_TexturesColorRune.ForEach((tex) => {
			tex.gameObject.SetActive(false);	// 表示をもどす
		});
	}

	/// 色ルーン画像を表示.
	private void ShowColorRuneTexture(int itemId) {

		int attrId	= 0;

		// 100100:赤 -> 1 等. 末尾2桁切り落とし 10で割りあまりを属性値として扱う.
		attrId = (itemId / 100 % 10) - 1;
		// Worked example: 100310 / 100 = 1003, % 10 = 3, minus 1 gives index 2. A hundreds digit
		// of 0 gives -1 and shows nothing, and an index past the list end is ignored.
		if( attrId < 0 ) {
			return;
		}
		
		if(		this.m_TexturesColorRune != null
			&&	this.m_TexturesColorRune.Count > attrId ) {
			this.m_TexturesColorRune[attrId].gameObject.SetActive(true);
		}
	}

	/// アセットの開放
	private void ReleaseAsset() {

		// 登録されているアセットがあれば開放.
		// 登録されている ResourceManagerが取得できる場合.
		if(		!string.IsNullOrEmpty( this.m_pathAsset )
			&&	Singleton<ResourceManager>.IsValid() ) {
			Singleton<ResourceManager>.I.Unload( this.m_pathAsset, this );
		}
		// The path is cleared even without a ResourceManager, so a later call does not unload it
		// again.
		this.m_pathAsset = string.Empty;
	}

	/// アイテム画像表示.
	private void ShowItemTexture(int itemId) {

		string assetPath = ItemModel.GetImagePath(itemId);

		// 非表示にしておく
		this.m_TextureIcon.gameObject.SetActive(false);

		// 閉じるときにアセットを必要があるので登録しておく
		this.m_pathAsset = assetPath;

		// The path is stored before this check, so it is still released later when no load was
		// requested.
		if( !Singleton<ResourceManager>.IsValid() ) {
			return;
		}

		// リソースのロード
		Singleton<ResourceManager>.I.LoadAsyncRequest( assetPath, this, ( AssetModel asset ) => {
			if( this.m_TextureIcon != null && asset != null && asset.asset != null ) {
				// 指定アセットを表示する
				this.m_TextureIcon.gameObject.SetActive(true);
				this.m_TextureIcon.mainTexture = asset.asset as Texture2D;
			}
		}, true, false, true );
	}
}
