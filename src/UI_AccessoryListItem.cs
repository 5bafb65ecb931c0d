/*
 * Shows one accessory as a list cell: its thumbnail, rarity stars, an unusable mask, and markers
 * for selected, favorite and equipped, plus an optional price label. The thumbnail is loaded when
 * a collider named "Collider Cull" enters this object's trigger, and unloaded when it leaves or
 * the object is destroyed. So only cells inside that collider hold a texture. Clicks go to
 * m_OnClick or m_OnClickDisable, depending on m_IsEnable, but only once the thumbnail has arrived.
 * SetEquiped and SetFavorite store their flags and go through UpdateMarker, which also redraws the
 * label. That label reads m_Accessory, so Setup is expected to run first.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
///  アクセサリーリストアイテム
/// </summary>
public class UI_AccessoryListItem : MonoBehaviour
{
    /// <summary>
    /// Display mode of m_LabelValue: Price shows the sale price followed by " G", and None hides
    /// the label.
    /// </summary>
    public enum InfoType {
        Price       = 0,
        None        = 1,    // ラベル非表示
    }
    
    [SerializeField]
    public UITexture m_TextureImage;
    [SerializeField]
    List<UISprite> m_Starts;                // レアリティ
    [SerializeField]
    public UISprite m_SpriteMask;           // 使用不可マスク
    [SerializeField]
    public UISprite m_SpriteIcnEquiped;     // 装備済みマーク
    [SerializeField]
    public UILabel m_LabelValue;            // 売却価格
    [SerializeField]
    public UISprite m_SpriteFrame;          // フレーム
    [SerializeField]
    public UISprite m_SpriteOverlay;        // 装備済みマーク時のオーバーレイ
    [SerializeField]
    GameObject m_ObjSelectedMarker;         // 選択中マーク
    [SerializeField]
    GameObject m_ObjFavoriteMarker;         // お気に入りマーク

    GameObject m_AccessoryObject;
    /// <summary>
    /// Path of the thumbnail currently requested or loaded, and the key later passed to Unload. An
    /// empty value means no thumbnail is held.
    /// </summary>
    string m_LastPath = string.Empty;

    public bool m_IsEnable;                  // ボタン使用の有無
    /// <summary>
    /// Set only by the load callback and cleared on unload. OnButton ignores clicks while it is
    /// false.
    /// </summary>
    bool m_IsReady;
    /// <summary>
    /// Remembered label mode, which starts as None so the label stays hidden until PutLabel(Price)
    /// is called. Later calls with the default argument reuse it.
    /// </summary>
    InfoType m_InfoType = InfoType.None;

    public AccessoryModel.Param m_Accessory;
    public UnitModel.Param m_EquipedUnit;
    bool m_IsEquiped;
    bool m_IsFavorite;

    public System.Action<UI_AccessoryListItem> m_OnClick = null;
    public System.Action<UI_AccessoryListItem> m_OnClickDisable = null;

    //==============================
    // MonoBehaviour functions
    //==============================
    /// <summary>
    /// 初回.
    /// </summary>
    public void Awake()
    {
        // Clicks stay blocked until the first thumbnail load completes.
        m_IsReady = false;
    }

    /// <summary>
    /// 終了処理.
    /// </summary>
    public void OnDestroy()
    {
        // The ResourceManager may already be torn down when this object is destroyed. The unload
        // only runs while it is still valid.
        if( Singleton<ResourceManager>.IsValid() )
        {
            UnLoadAccessoryThumbnail();
        }
    }

    /// <summary>
    /// ひたすらにSetUp
    /// </summary>
    public void Setup( AccessoryModel.Param accessory, bool isEnable )
    {
        m_Accessory = accessory;
        m_IsEnable = isEnable;
        // A cell reused for another accessory starts unselected.
        OnSelect( false );
        // The "unusable" mask is shown exactly when the button is disabled.
        m_SpriteMask.gameObject.SetActive( !m_IsEnable );
        // Also refreshes the equipped and favorite markers and the label, through UpdateMarker.
        SetFavorite( accessory.favorite );
    }

    /// <summary>
    /// アクセサリラベル設定
    /// </summary>
    public void PutLabel( InfoType type = InfoType.None )
    {
        // Passing None keeps the previous mode. Once Price has been chosen, calls through the
        // markers keep showing the price.
        if( type != InfoType.None ) m_InfoType = type;
        bool isEmpty = m_Accessory.UaId == 0 ? true : false;
        switch( m_InfoType )
        {
        case InfoType.Price:
            if( m_LabelValue.gameObject.activeSelf == false ) m_LabelValue.gameObject.SetActive( true );
            // For example, sMoney 1500 gives "1500 G".
            m_LabelValue.text = string.Format("{0} G", m_Accessory.sMoney.ToString());
            break;
        case InfoType.None:
            m_LabelValue.gameObject.SetActive( false ); 
            break;
        }
    }

    // 可視対象されたアクセサリーサムネイルを読み込みます。
    void OnTriggerEnter( Collider col )
    {
        // Only the culling collider matters; every other collider name is ignored.
        switch( col.name )
        {
        case "Collider Cull": LoadAccessoryThumbnail(); break;
        default: break;
        }
    }

    // 非可視となったアクセサリーサムネイルをアンロードします。
    void OnTriggerExit( Collider col )
    {
        switch( col.name )
        {
        case "Collider Cull": UnLoadAccessoryThumbnail(); break;
        default: break;
        }
    }

    // 装備Unitの更新
    void IconUpdate()
    {
        UnitModel.Param unit = m_EquipedUnit;
    }
    //==========================================================
    // アクセサリ サムネイル
    //==========================================================
    // リソースからアクセサリーサムネイルを読み込みます。
    private void LoadAccessoryThumbnail()
    {
        string path = m_Accessory.GetThumbnailImagePath();

        // A repeated enter for the same path does nothing, so the thumbnail is not requested
        // twice.
        if( m_LastPath != path )
        {
            // Releases the previous accessory's thumbnail before requesting a new path, so a
            // reused cell does not keep holding the old asset.
            if( m_LastPath != string.Empty ) UnLoadAccessoryThumbnail();

            // The request is made with this component as owner, matching the Unload call. The
            // callback assigns the texture and only then allows clicks.
            Singleton<ResourceManager>.I.LoadAsyncRequest( path, this, ( AssetModel asset ) =>
                {
                    m_TextureImage.mainTexture = asset.asset as Texture2D;
                    m_IsReady = true;
                }, true, false, true);

            // Recorded right away, before the load completes. Because of that, IsFinishLoading
            // reports false until the texture arrives.
            m_LastPath = path;
        }
    }

    // アクセサリーサムネイルをアンロードします。
    private void UnLoadAccessoryThumbnail()
    {
        // With no recorded path there is nothing to release, so repeated unloads are harmless.
        if( Singleton<ResourceManager>.I != null && m_LastPath != string.Empty )
        {
            m_TextureImage.mainTexture = null;
            Singleton<ResourceManager>.I.Unload( m_LastPath, this );

            m_LastPath = string.Empty;
            m_IsReady = false;
        }
    }

    //==============================
    // External functions
    //==============================
    /// <summary>
    /// ボタン(プレートUI)
    /// </summary>
    public void OnButton( GameObject buttonObj )
    {
        // Clicks before the thumbnail is shown, or after it was unloaded, are dropped.
        if ( !m_IsReady ) return;

        if( m_IsEnable )
        {
            // 有効化されている場合
            if( m_OnClick != null ) m_OnClick( this );
        }
        else
        {
            // 無効化されている場合
            if( m_OnClickDisable != null ) m_OnClickDisable( this );
        }
    }

    /// <summary>
    /// 選択中のマーク設定
    /// </summary>
    public void OnSelect( bool isChecked )
    {
        if( m_ObjSelectedMarker == null ) return;
        m_ObjSelectedMarker.gameObject.SetActive( isChecked );
    }

    /// <summary>
    /// オーバーレイ設定
    /// </summary>
    public void SetOverlay( bool isOverlay )
    {
        m_SpriteOverlay.gameObject.SetActive( isOverlay );
    }

    /// <summary>
    /// 装備中のマーク設定
    /// </summary>
    public void SetEquiped( bool isEquiped, UnitModel.Param equipedUnit = null )
    {
        m_IsEquiped = isEquiped;
        m_EquipedUnit = equipedUnit;
        // Redraws both markers, so the favorite state is reapplied along with the equipped one.
        UpdateMarker();
    }

    /// <summary>
    /// お気に入りのマーク設定
    /// </summary>
    public void SetFavorite( bool isFavorite )
    {
        m_IsFavorite = isFavorite;
        // Writes the flag back into the accessory data, so anything else holding the same Param
        // sees the change. It tolerates being called before Setup.
        if( m_Accessory != null )
        {
            m_Accessory.favorite = isFavorite;
        }
        UpdateMarker();
    }

    /// <summary>
    /// マーク更新
    /// </summary>
    private void UpdateMarker()
    {
        SetMarkerEquiped( m_IsEquiped );
        SetMarkerFavorite( m_IsFavorite );
        SetMarkerFavorite( m_IsFavorite );
    }

    ///　マーク：設定中
    private void SetMarkerEquiped( bool bEnable )
    {
        m_SpriteIcnEquiped.gameObject.SetActive( bEnable );
        // The overlay follows the equipped state here; SetOverlay can change it separately
        // afterwards.
        m_SpriteOverlay.gameObject.SetActive( bEnable );
        if( bEnable == true )
        {
            if( m_EquipedUnit != null ) IconUpdate();
        }

        // 装備状態の変更でもLabelは更新させる
        PutLabel();
    }

    /// マーク：お気に入り
    private void SetMarkerFavorite(bool bEnable)
    {
        if( m_ObjFavoriteMarker == null ) return;

        m_ObjFavoriteMarker.gameObject.SetActive(bEnable);
    }

    /// <summary>
    /// ロードの終了を待つ
    /// </summary>
    public bool IsFinishLoading()
    {
        // No path means nothing is pending, so loading counts as finished. Otherwise it is
        // finished once the callback has set the texture.
        if( string.IsNullOrEmpty( m_LastPath ) ) { return true;}
        
        if( m_TextureImage.mainTexture != null )
        {
            return true;
        }
        return false;
    }
}
