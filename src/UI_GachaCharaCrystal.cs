/*
 * Drives one gacha banner panel. Setup stores the banner and picks the compact layout unless the
 * banner is a single draw with featured cards. Update then runs a step machine: it loads a card's
 * assets, builds that card's preview and idles. In the full layout each card stays on screen for
 * ten seconds while its model turns. An exit action then moves dispCharaInfoId to the next card,
 * wrapping to zero, and returns to Load. The execute button reports back through m_OnButton once
 * the tutorial allows it, and Close destroys any live preview model.
 */
using UnityEngine;
using System;
using System.Linq;

/// <summary>
/// ガチャ用キャラクリスタルUI操作クラス
/// </summary>
public class UI_GachaCharaCrystal : UIController {
    /// <summary>
    /// Load hides the information window, requests the current card's assets and moves to Loading.
    /// Loading waits for the load callback to set Start. Start builds the preview, Open resets the
    /// timer, and Idle runs the ten-second display. Close only waits for the exit action's callback
    /// to go back to Load.
    /// </summary>
    private enum Step {
        Load,
        Loading,
        Start,
        Open,
        Idle,
        Close,
    }
    private Step step = Step.Load;

    /// <summary>
    /// バナー画像表示用スプライト.
    /// </summary>
    [SerializeField]
    private UISprite m_SpriteBG = null;

    /// <summary>
    /// 夢の種数スプライト
    /// </summary>
    [SerializeField]
    private UISprite m_SpriteCost = null;

    /// <summary>
    /// 実行ボタンオブジェクト
    /// </summary>
    [SerializeField]
    private UIButton m_ButtonExec = null;

    /// <summary>
    /// 実行ボタンアイコンスプライト.
    /// </summary>
    [SerializeField]
    private UISprite m_ButtonExecIconSprite = null;

    /// <summary>
    /// 実行ボタンベーススプライト.
    /// </summary>
    [SerializeField]
    private UISprite m_ButtonExecBaseSprite = null;

    /// <summary>
    /// 実行ボタンテキストスプライト.
    /// </summary>
    [SerializeField]
    private UISprite m_ButtonExecTextSprite = null;

    /// <summary>
    /// プレビュー表示中のプレイヤー.
    /// </summary>
    private Player player = null;

    /// <summary>
    /// Created once in setupChara at 512x512 with a 24-bit depth buffer. It is both modelCamera's
    /// target and information.modelView's texture, so the 3D preview is drawn inside the NGUI
    /// panel.
    /// </summary>
    private UnityEngine.RenderTexture m_RenderTextureChara = null;

    /// <summary>
    /// Seconds spent in Idle. It advances by TimeManager's DeltaTime3D and is reset in the Open
    /// step, and it drives both the model's rotation and the ten-second card switch.
    /// </summary>
    private float timer = 0f;
    /// <summary>詳細を表示中のキャラIndex</summary>
    private int dispCharaInfoId = 0;
    /// <summary>
    /// Set in Setup. When true the panel uses the compact layout, with no model, no information
    /// window and no card cycling.
    /// </summary>
    private bool isSimple = false;

	/// <summary>キャラ詳細画面のためにキャラクター情報が欲しいとき</summary>
	public bool IsPlayVoice = false;

	/// <summary>武器ごとのカメラ位置</summary>
	private static Vector3[] CameraPosTable = new Vector3[] {
		new Vector3(0.0f, 45.0f, -140),
		new Vector3(0.0f, 45.0f, -140),
		new Vector3(0.0f, 45.0f, -140),
		new Vector3(0.0f, 45.0f, -140),
		new Vector3(0.0f, 45.0f, -140),
		new Vector3(0.0f, 45.0f, -140),
		new Vector3(0.0f, 45.0f, -140),
		new Vector3(0.0f, 60.0f, -180),
	};


    /// <summary>
    /// Read by every setup step and by Update. Setup must run before the first Update, since the
    /// Load step uses this value without a null check.
    /// </summary>
    public GachaMaster m_GachaMaster
    {
        get;
        set;
    }

    /// <summary>
    /// セットアップ処理.
    /// </summary>
    /// <param name="gm">Gm.</param>
    public void Setup( GachaMaster gm )
    {
        m_GachaMaster = gm;
        // Every new banner starts its cycle from the first card.
        dispCharaInfoId = 0;

        // Only a single draw (num 1) with a non-empty cardAds list gets the full layout. For
        // example, num 11, or num 1 with no cards, gives the compact one.
        if ( m_GachaMaster.num == 1 )
        {
            if ( m_GachaMaster.cardAds.Count > 0 )
            {
                isSimple = false;
            }
            else
            {
                isSimple = true;
            }
        }
        else
        {
            isSimple = true;
        }
    }

	/// <summary>
	/// 汎用テクスチャにアセットを設定する
	/// </summary>
	public void SetupButtonTexture(AssetModel asset) {
		// The overlay is hidden first, so a null asset leaves it hidden instead of showing the
		// previous texture.
		if(m_TextureButtonOverlay != null) {
			m_TextureButtonOverlay.gameObject.SetActive(false);
			
			// 見つかったら適用して画像を表示する
			if(asset != null) {
				m_TextureButtonOverlay.gameObject.SetActive(true);
				// If the asset is not a Texture2D, the cast gives null and the overlay is shown
				// with a null mainTexture.
				m_TextureButtonOverlay.mainTexture = asset.asset as Texture2D;
			}
		}
	}

	/// <summary>
	/// 分離仕込みボトムスプライト
	/// </summary>
	public void SetupSpriteBottom(bool isDisplay) {
		m_IsSeparated = isDisplay;
		if(m_SpriteBottom != null) {
			m_SpriteBottom.gameObject.SetActive(m_IsSeparated);
		}
	}

	private bool m_IsSeparated = false;

    /// <summary>
    /// キャラクター情報セットアップ.
    /// </summary>
    private void setupChara()
    {
        if ( m_GachaMaster == null )
        {
            return;
        }

        // The render texture is built and wired to camera and view only on the first call; later
        // cards reuse it.
        if ( m_RenderTextureChara == null )
        {
            m_RenderTextureChara = new UnityEngine.RenderTexture( 512, 512, 24, UnityEngine.RenderTextureFormat.ARGB32 );
            modelCamera.targetTexture = m_RenderTextureChara;
            information.modelView.mainTexture = m_RenderTextureChara;
        }

        // 以前のプレイヤーソース破棄
        if ( player != null )
        {
            // The previous card's model is destroyed before a new one is made, so only one preview
            // exists at a time.
            UnityEngine.Object.Destroy( player.gameObject );
            player = null;
        }

        if ( isSimple )
        {
            SetupSimple();
        }
        else
        {
            SetupCharaInfo( dispCharaInfoId );
        }

        // Runs in both layouts, so the description, cost and eleven-pull sprite are filled even in
        // compact mode.
        SetupInfoSprite();
    }

    /// <summary>
    /// キャラクター情報設定.
    /// </summary>
    /// <param name="id">Identifier.</param>
    private void SetupCharaInfo( int id )
    {
        // An index past the end of the list falls back to the information window's compact form
        // and builds no model.
        if ( id >= m_GachaMaster.cardAds.Count )
        {
            information.SetupSimple();
            return;
        }

        GachaMaster.CardAd card = m_GachaMaster.cardAds[id];
        // Called only from the Start step, after RequestLoadGachaChara for this cId has reported
        // back.
        player = Singleton<CharacterManager>.I.PopGachaPreviewPlayer( card.cId, card.motionType );
        if ( player != null )
        {
			// The camera table is indexed by type minus one. A type of 1 reads entry 0, and only a
			// type of 8 gets the higher, farther camera (y 60, z -180 instead of 45, -140). A type
			// of 0 or above 8 falls outside the table.
			playerWeaponType = (int)card.WeaponType();

			// 武器ごとにカメラ位置を変えておく
			modelCamera.transform.localPosition = CameraPosTable[playerWeaponType - 1];

            player.dispCamera = modelCamera;
            player.transform.parent = modelRoot.transform;
            player.transform.localScale = Vector3.one * 100;
            player.transform.localPosition = Vector3.forward;
            // The model starts facing 135 degrees on Y; the Idle step then turns TargetRotate
            // toward 225 over the display time.
            player.transform.localRotation = player.TargetRotate = Quaternion.Euler( 0, 135, 0 );
			player.HideWeapon();
			// The weapon is hidden first. The appear action has a separate rider variant, chosen
			// by the equipped weapon's type.
			var action = player.PlayActionPath( player.EquipWeapon.type == Refer.WeaponType.RiderLance?"act_00000009_rider":"act_00000009" , Character.ActingActionMode.Normal, false );
            action.onCompleteAction = () =>
            {
                // The player is checked again because Close or a card switch may have destroyed
                // the model before the action ends.
                if ( player != null )
                {
                    if ( IsPlayVoice )
                    {
                        player.PlayVoice( card.cId, SoundManager.VoiceType.Appear );
                    }
                    player.SetShadowRootVisible(false);
                }
            };
            action.ApplyFirstMotion();
        }
        information.Setup( card );


        // Description and cost are written here and again by SetupInfoSprite, which setupChara
        // calls right after.
        if ( m_LabelDescription != null )
        {
            m_LabelDescription.text = m_GachaMaster.description;
        }

        if ( m_NumJewel != null )
        {
            m_NumJewel.Num = m_GachaMaster.crystalNum;
        }

        Vector3 pos = m_SpriteBottom.transform.localPosition;
        // In the full layout the bottom sprite sits BG_HEIGHT_NORMAL (895) below the information
        // window. For example, a window at y 300 puts it at y -595.
        pos.y = this.information.transform.localPosition.y - BG_HEIGHT_NORMAL;
        m_SpriteBottom.transform.localPosition = pos;
    }

    private void SetupInfoSprite()
    {
        if ( m_GachaMaster == null )
        {
            return;
        }

        if ( m_SpriteRenzokuEleven != null )
        {
            m_SpriteRenzokuEleven.gameObject.SetActive( true );
            // The eleven-pull sprite stays visible only when num is exactly 11; num 1 and every
            // other count hide it.
            switch ( m_GachaMaster.num )
            {
                case 1:
                    m_SpriteRenzokuEleven.gameObject.SetActive( false );
                    break;
                case 11:
                    break;
                default:
                    m_SpriteRenzokuEleven.gameObject.SetActive( false );
                    break;
            }
        }

        if ( m_LabelDescription != null )
        {
            m_LabelDescription.text = m_GachaMaster.description;
        }

        if ( m_NumJewel != null )
        {
            m_NumJewel.Num = m_GachaMaster.crystalNum;
        }
    }

    private void SetupSimple()
	{
		player = null;
		// In the Idle step isSimple returns at once, so the compact layout never times out or
		// cycles cards.
		step = Step.Idle;

		modelRoot.gameObject.SetActive( false );
        information.transform.gameObject.SetActive( false );
        m_SpriteTop.transform.gameObject.SetActive( false );
        m_objTapCollider.SetActive( false );

        // These are fixed positions for the compact 300-high background: buttons at y -160, bottom
        // sprite at y -310.
        buttonRoot.transform.localPosition = new Vector3( 0, -160, 0 );

        m_SpriteBottom.transform.localPosition = new Vector3( 0, -310, 0 );

        m_SpriteBG.height = BG_HEIGHT_SIMPLE;
    }

    // Loads the next card. The index wraps to zero after the last card; with three cards the order
    // is 0, 1, 2, 0.
    private void StepToNextCard()
    {
        step = Step.Load;
        dispCharaInfoId++;
        if ( dispCharaInfoId >= m_GachaMaster.cardAds.Count )
        {
            dispCharaInfoId = 0;
        }
    }

    /// <summary>
    /// キャラクター情報を閉じる処理.
    /// </summary>
    /// <param name="onComplete">On complete.</param>
    private void CloseCharaInfo( Action onComplete )
    {
        // Only the bust fade starts here. information.Close calls onComplete immediately, not when
        // the fade ends.
        information.Close( () =>
        {
            if ( onComplete != null )
            {
                onComplete();
            }
        } );
    }


    /// <summary>
    /// Weapon type of the current card, used only to pick the camera position.
    /// </summary>
    private int playerWeaponType = 0;

    private void Update()
	{
        switch ( step )
        {
            case Step.Load:
                // Bust, model view and name are blanked so the next card is not seen half-built
                // while it loads.
                information.Hide();
                step = Step.Loading;
                // Assets are requested only while the index lies within cardAds. With an empty
                // list the step stays at Loading.
                if ( 0 < m_GachaMaster.cardAds.Count && m_GachaMaster.cardAds.Count > dispCharaInfoId )
                {
                    Singleton<CharacterManager>.I.RequestLoadGachaChara( m_GachaMaster.cardAds[dispCharaInfoId].cId, ( assets ) =>
                    {
                        step = Step.Start;
                    } );
                }
                break;
            case Step.Loading:
                break;
            case Step.Start:
                setupChara();

                // The next card's assets are requested while this one is on screen. After the last
                // card, the first card is not requested ahead.
                if ( dispCharaInfoId < m_GachaMaster.cardAds.Count - 1 )
                {
                    Singleton<CharacterManager>.I.RequestLoadGachaChara( m_GachaMaster.cardAds[dispCharaInfoId + 1].cId, ( assets ) =>
                    {
                    } );
                }

                step = Step.Open;
                break;
            case Step.Open:
                step = Step.Idle;
                // The timer restarts for each card, so every card gets the full ten seconds and
                // starts its turn from 135 degrees.
                timer = 0.0f;
                break;
            case Step.Idle:
                if ( isSimple )
                {
                    break;
                }

                const float waitTime = 10.0f;

                if ( timer > waitTime )
                {
                    // The step switches to Close at once, so this branch runs only once per card.
                    // Load is set again in the exit action's callback, or at once when there is no model.
                    step = Step.Close;
                    if ( null != player )
                    {
                        var action = player.PlayActionPath( player.EquipWeapon.type == Refer.WeaponType.RiderLance?"act_00000010_rider":"act_00000010" , Character.ActingActionMode.Normal, false );
                        action.onCompleteAction = () =>
                        {
                            StepToNextCard();

                            if ( player != null )
                            {
                                UnityEngine.Object.Destroy( player.gameObject );
                                player = null;
                            }
                        };
                        // The bust fades out while the exit action plays.
                        CloseCharaInfo( () =>
                        {

                        } );
                    }
                    else
                    {
                        StepToNextCard();
                    }
                }
                else if ( player != null )
                {
                    // The model turns from 135 to 225 degrees over the ten seconds. For example,
                    // timer 5 gives 135 + 5/10*90 = 180.
                    player.TargetRotate = Quaternion.Euler( 0, 135 + ( timer / waitTime * 90 ), 0 );
                }
                timer += Singleton<TimeManager>.I.DeltaTime3D;
                break;
            // Nothing happens here; only the exit action's callback moves the machine back to
            // Load.
            case Step.Close:

                break;
        }
    }


    /// <summary>
    /// 閉じる時に呼ばれる処理.
    /// </summary>
    public void Close()
    {
        // Destroys the preview model so it does not outlive the panel.
        if ( player != null )
        {
            UnityEngine.Object.Destroy( player.gameObject );
            player = null;
        }

        if ( m_RenderTextureChara != null )
        {
            modelCamera.targetTexture = null;
            information.modelView.mainTexture = null;
            m_RenderTextureChara.Release();
            UnityEngine.Object.Destroy( m_RenderTextureChara );
            m_RenderTextureChara = null;
        }
    }

    /// <summary>
    /// Invoked with this panel when the execute button is pressed and the tutorial allows it.
    /// </summary>
    public Action<UI_GachaCharaCrystal> m_OnButton = null;

    /// <summary>
    /// ボタンが押されたときに呼ばれるメソッド.
    /// </summary>
    /// <param name="buttonObj">Button object.</param>
    private void OnButton( GameObject buttonObj )
    {
        // Until the tutorial enables this gacha, an OK dialog with the locked-menu message is
        // shown and m_OnButton is not called.
        if( !Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableGachaChara() )
        {
            Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage( Message.Common_msg.MENU_WARN_LOCKED ), null );
            return;
        }

        {
            // Every button name falls to the default case, so any button wired to OnButton
            // triggers m_OnButton.
            switch ( ( buttonObj ).name )
            {
                default:
                    if ( m_OnButton != null )
                    {
                        m_OnButton( this );
                    }
                    break;
            }
        }
    }

    private void OnClickModeChange( GameObject buttonObj )
    {
        if ( information != null )
        {
            // Swaps which of the bust and the model is drawn in front.
            information.ChangeDispMode();
        }
    }

    /// <summary>
    /// falseで夢の種数の表示切り替え.
    /// </summary>
    /// <param name="isFree">If set to <c>true</c> is free.</param>
    public void SetFreeGacha( bool isFree )
    {
        // The cost sprite is hidden when the draw is free and shown otherwise.
        m_SpriteCost.gameObject.SetActive( !isFree );
    }

    /// <summary>
    /// チュートリアル用の実行ボタンに指を配置する
    /// </summary>
    public void CreateFinger()
    {
        // Places the tutorial finger on the execute button with zero offsets and no text.
        CreateFinger( m_ButtonExec.gameObject, true, true, true, 0f, 0f, string.Empty );
    }

    /// <summary>
    /// ガチャ実行ボタンに対する入力を無効にする
    /// </summary>
    /// <param name="state">等しく設定されるUIButtonのisEnabled</param>
    public void SetButton( bool state )
    {
        m_ButtonExec.isEnabled = state;
    }

    /// <summary>
    /// 各ウィンドウの高さ.
    /// </summary>
    public float Height
    {
        get
        {
            // Matches the layout chosen in Setup: 300 for compact, 895 for full.
            return isSimple ? BG_HEIGHT_SIMPLE : BG_HEIGHT_NORMAL;
        }
    }

    private const int BG_HEIGHT_SIMPLE = 300;
    private const int BG_HEIGHT_NORMAL = 895;

    /// <summary>
    /// モデル用ルート.
    /// </summary>
    [SerializeField]
    private GameObject modelRoot = null;

    /// <summary>
    /// モデル描画用カメラ.
    /// </summary>
    [SerializeField]
    private UnityEngine.Camera modelCamera = null;

    /// <summary>
    /// ボタンルート.
    /// </summary>
    [SerializeField]
    private GameObject buttonRoot = null;

    /// <summary>
    /// キャラクター情報ウィンドウ.
    /// </summary>
    [SerializeField]
    private UI_GachaCharaInformation information = null;

    /// <summary>
    /// 連続11回の時に表示するスプライト
    /// </summary>
    [SerializeField]
    private UISprite m_SpriteRenzokuEleven = null;

	/// <summary>
	/// ガチャボタンの表示用テクスチャ
	/// </summary>
	[SerializeField]
	private UITexture m_TextureButtonOverlay = null;

	/// <summary>
	/// フリーガチャ時に押せるようにする
	/// </summary>
	[SerializeField]
	private GameObject m_objTapCollider = null;

	[SerializeField]
	private UISprite m_SpriteTop = null;

    [SerializeField]
    private UISprite m_SpriteBottom = null;

    /// <summary>
    /// 説明.
    /// </summary>
    [SerializeField]
    private UILabel m_LabelDescription = null;

    /// <summary>
    /// 宝石数.
    /// </summary>
    [SerializeField]
    private UI_GachaWeaponResultMulti.NumSprite m_NumJewel = null;
}
