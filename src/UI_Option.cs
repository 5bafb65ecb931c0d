/*
 * Runs an options screen. Open copies the stored configuration and player flags into sliders,
 * toggles and selection cursors. OnButton takes each press, chooses a config change by the pressed
 * object's name, and ends by redrawing the screen-layout cursors. The slider callbacks write their
 * values back as they move. Most shared state lives in Singleton<GlobalDataManager>.I.m_Config, so
 * this component keeps only the close callback and the voice preview index. Two-way choices are
 * drawn by SwitchButton, and Open must run first because it stores the callback that Close
 * invokes.
 */
using UnityEngine;
using System.Collections.Generic;
using App;
using App.Network;

//==================================================================================================
//| オプション
//==================================================================================================
public class UI_Option : MonoBehaviour 
{
	// サブオプション
	[SerializeField] private GameObject m_SubOptionSound;						// サウンド関連
	/// <summary>
	/// Each sub-option panel is shown by its open button and hidden by its back or close button in
	/// OnButton; Open hides only the sound, camera and quality panels.
	/// </summary>
	[SerializeField] private GameObject m_SubOptionCamera;						// カメラ関連
	[SerializeField] private GameObject m_SubOptionQuality;						// グラフィック関連
	[SerializeField] private GameObject m_SubOptionScreen;						// 画面レイアウト関連
	[SerializeField] private GameObject m_SubOptionHelper;						// ヘルパー関連
	[SerializeField] private GameObject m_SubOptionShortCut;					// ショートカット

	// 決定ボタン
	[SerializeField] private UISprite m_SpriteFriendIconPosR;					// フレンドアイコン位置右ボタン
	/// <summary>
	/// These sprites are passed in pairs to SwitchButton, and the action-skill three to
	/// UpdateSkillCursor. The matching cursor below takes the chosen sprite's local position, and
	/// the chosen sprite's collider is turned off.
	/// </summary>
	[SerializeField] private UISprite m_SpriteFriendIconPosL;					// フレンドアイコン位置左ボタン
	[SerializeField] private UISprite m_SpriteMiniMapPosR;						// ミニマップ位置右ボタン
	[SerializeField] private UISprite m_SpriteMiniMapPosL;						// ミニマップ位置左ボタン
	[SerializeField] private UISprite m_SpriteSkillButtonPosR;					// スキルボタン位置右ボタン
	[SerializeField] private UISprite m_SpriteSkillButtonPosL;					// スキルボタン位置左ボタン
	[SerializeField] private UISprite m_SpriteStopperON;						// ストッパーON
	[SerializeField] private UISprite m_SpriteStopperOFF;						// ストッパーOFF
	[SerializeField] private UISprite m_SpriteParentON;							// ペアレント許可設定ON
	[SerializeField] private UISprite m_SpriteParentOFF;						// ペアレント許可設定OFF
	[SerializeField] private UISprite m_SpriteMatchingON;						// 自動マッチングON
	[SerializeField] private UISprite m_SpriteMatchingOFF;						// 自動マッチングOFF
	[SerializeField] private UISprite m_SpriteLowMemoryON;						// 低メモリモードON
	[SerializeField] private UISprite m_SpriteLowMemoryOFF;						// 低メモリモードOFF
	[SerializeField] private UISprite m_SpriteActionSkillSLIDE;					// アクションスキル発動方法スライド
	[SerializeField] private UISprite m_SpriteActionSkillBOTH;					// アクションスキル発動方法両方
	[SerializeField] private UISprite m_SpriteActionSkillBUTTON;				// アクションスキル発動方法ボタン
	[SerializeField] private UISprite m_SpriteGraphicsModePerformance;			// グラフィックモード：常時パフォーマンス優先
	[SerializeField] private UISprite m_SpriteGraphicsModeQuality;				// グラフィックモード：臨機応変・画質優先
	
	// カーソル
	[SerializeField] private UISprite m_SpriteGraphicsModeCursor;				// グラフィックモード：カーソル
	[SerializeField] private UISprite m_SpriteFriendIconCursor;					// フレンドアイコン位置カーソル
	[SerializeField] private UISprite m_SpriteMiniMapCursor;					// ミニマップ位置カーソル
	[SerializeField] private UISprite m_SpriteStopperCursor;					// ストッパーカーソル
	[SerializeField] private UISprite m_SpriteParentCursor;						// ペアレント許可カーソル
	[SerializeField] private UISprite m_SpriteSkillButtonCursor;				// スキルボタン位置カーソル
	[SerializeField] private UISprite m_SpriteActionSkillCursor;				// アクションスキル発動方法スライドカーソル
	[SerializeField] private UISprite m_SpriteMatchingCursor;					// 自動マッチングカーソル
	[SerializeField] private UISprite m_SpriteLowMemoryCursor;					// 低メモリカーソル

	/// <summary>
	/// The cursor moves between the Up and Down sprites according to config noHelperLocation,
	/// through UpdateHelperCursor.
	/// </summary>
	[SerializeField] private UISprite m_SpriteNoHelperLocationCursor;			// 範囲外カーソル
	[SerializeField] private UISprite m_SpriteNoHelperLocationUp;				// 範囲外カーソル
	[SerializeField] private UISprite m_SpriteNoHelperLocationDown;				// 範囲外カーソル

	// スライダー
	[SerializeField] private UISlider m_SliderBGM;								// BGM
	[SerializeField] private UISlider m_SliderSE;								// SE
	[SerializeField] private UISlider m_SliderVoice;							// ボイス
	/// <summary>
	/// Played one after another, in list order, each time the voice slider thumb is released, so
	/// the new voice volume can be heard.
	/// </summary>
	[SerializeField] private List<AudioClip> m_VolumeCheckVoices;				// 音量確認用ボイス
	[SerializeField] private UISlider m_SliderCameraRotate;						// カメラ回転
	[SerializeField] private UISlider m_SliderCameraSlide;						// カメラ移動
	[SerializeField] private UI_Toggle m_ToggleCameraShake;						// カメラブレ
	[SerializeField] private UI_Toggle m_ToggleCameraZoom;						// カメラズーム
	[SerializeField] private UI_Toggle m_ToggleCameraAttackHitZoomIn;			// カメラ攻撃ヒットズームイン
	/// <summary>
	/// Recolored by SetCameraAttackHitZoom: normal color while camera zoom is on, grey while it is
	/// off.
	/// </summary>
	[SerializeField] private UILabel[] m_ToggleCameraAttackHitZoomInTexts;		// カメラ攻撃ヒットズームイン文言群
	[SerializeField] private UISlider m_SliderCameraDefaultDistance;			// カメラ初期距離
	[SerializeField] private UI_Toggle m_ToggleScreenSkillCutIn;				// スキルカットイン
	[SerializeField] private UISlider m_SliderQualityFPS;						// フレームレート設定
	
	/// <summary>
	/// Index of the next preview voice; OnButtonRelease advances it and wraps it by the list count.
	/// </summary>
	private int m_VolumeCheckVoiceIndex;	// 音量確認用ボイスインデックス
	/// <summary>
	/// Stored by Open and invoked by Close; while it is null, Close does nothing.
	/// </summary>
	private System.Action m_OnClose;		// 閉じるイベント

	/// <summary>
	/// Its height is set to 490 by Open when the screen is opened in game.
	/// </summary>
	[SerializeField] private UISprite bg;
	[SerializeField] private UISprite buttonHelper;
	[SerializeField] private UISprite buttonShortCut;
	[SerializeField] private UISprite buttonAccount;
	[SerializeField] private UISprite buttonCache;
	[SerializeField] private GameObject groupQualityFPS;
	/// <summary>
	/// Open hides groupParent and groupStopper whenever isInGame is true.
	/// </summary>
	[SerializeField] private GameObject groupParent;
	[SerializeField] private GameObject groupStopper;
	[SerializeField] private GameObject groupMatching;
	[SerializeField] private GameObject groupLowMemory;
	/// <summary>
	/// Open hides these three groups in game only when an InGameManager exists and reports that the
	/// layout cannot be changed.
	/// </summary>
	[SerializeField] private GameObject groupFriendIcon;
	[SerializeField] private GameObject groupMiniMap;
	[SerializeField] private GameObject groupHandedness;

	//----------------------------------------------------------------------------------------------
	//! @brief ショートカット関連
	//----------------------------------------------------------------------------------------------
	// トグルボタン
	[SerializeField] private UI_Toggle m_ToggleShortCutExplore;					//! エリア探索
	/// <summary>
	/// Both toggles are redrawn only when pressed in OnButton, after the config flag they mirror is
	/// flipped.
	/// </summary>
	[SerializeField] private UI_Toggle m_ToggleShortCutTownMission;				//! 街クエスト
	// 対象オブジェクト
	[SerializeField] private List<GameObject> m_ShortCutContent;				//! ショートカット内容

	//----------------------------------------------------------------------------------------------
	//! @brief Initialize data.
	//! @param isInGame		インゲームかどうかフラグ
	//! @param onClose		終了時処理
	//----------------------------------------------------------------------------------------------
	public void Open(bool isInGame, System.Action onClose)
	{
		// Kept for Close, which the "Button Back" press also reaches.
		m_OnClose = onClose;

		// 1つも開いてない状態を開く
		m_SubOptionSound.gameObject.SetActive(false);
		m_SubOptionCamera.gameObject.SetActive(false);
		m_SubOptionQuality.gameObject.SetActive(false);

		// スライダー反映
		m_SliderBGM.value = Singleton<GlobalDataManager>.I.m_Config.volumeBgm;
		m_SliderSE.value = Singleton<GlobalDataManager>.I.m_Config.volumeSe;
		m_SliderVoice.value = Singleton<GlobalDataManager>.I.m_Config.volumeVoice;

		// カメラ系
		m_SliderCameraRotate.value = Singleton<GlobalDataManager>.I.m_Config.cameraRotate;
		m_SliderCameraSlide.value = Singleton<GlobalDataManager>.I.m_Config.cameraSlide;
		// The toggle shows on for any CameraShake value other than None, so every nonzero shake
		// level reads as on.
		m_ToggleCameraShake.SetValid( Singleton<GlobalDataManager>.I.m_Config.CameraShake != ConfigModel.Param.CameraShakeType.None );
		m_ToggleCameraZoom.SetValid( Singleton<GlobalDataManager>.I.m_Config.cameraZoom );
		// Called after the zoom toggle is set, because the hit zoom-in toggle and its labels
		// depend on cameraZoom as well as on their own flag.
		SetCameraAttackHitZoom();
		m_SliderCameraDefaultDistance.value = Singleton<GlobalDataManager>.I.m_Config.cameraDefaultDistanceRate;
		m_ToggleScreenSkillCutIn.SetValid( Singleton<GlobalDataManager>.I.m_Config.isValidSkillProduction );

		// Only the slider is set here; Application.targetFrameRate is changed only in
		// OnChangeSliderQualityFPS.
		m_SliderQualityFPS.value = Singleton<GlobalDataManager>.I.m_Config.qualityFPS;

		// ショートカット：街クエストを解放しているかは街クエストボタン自体を無効にするのと同じなので有効無効の扱いが異なる
		bool isValidTMQuest = (Singleton<GlobalDataManager>.I.isShowTownMissionShortCut) && (!Singleton<GlobalDataManager>.I.m_Tutorial.IsTutorial());
		// Indexed in parallel with m_ShortCutContent: index 0 is the area explore entry and index
		// 1 the town mission entry. The town mission entry also needs the tutorial to be over.
		bool[] flags = {
			Singleton<GlobalDataManager>.I.isExploreOpen,
			isValidTMQuest,
		};

		// 有効になっているものを配置位置調整して表示
		const int FULL_SIZE = 64;	// 要素が1つ分だけ下げる
		// Enabled entries are stacked downward from -135 in steps of 64. With both flags true they
		// land at y = -135 and y = -199. With only the town mission flag true, it alone goes to
		// -135. Entries whose flag is false are left untouched.
		float home_pos = -135.0f;	// ホームポジション
		int active_count = 0;
		for (int i = 0; i < m_ShortCutContent.Count; i++)
		{
			if (flags[i])
			{
				GameObject cObj = m_ShortCutContent[i];
				cObj.transform.localPosition = new Vector3(cObj.transform.localPosition.x, home_pos, cObj.transform.localPosition.z);
				home_pos -= FULL_SIZE;
				active_count++;

				// オンに
				cObj.SetActive(true);
			}
		}

		// Each call passes the current boolean setting with its ON sprite, OFF sprite and cursor.
		// The graphics row counts Performance as its ON side and Quality as its OFF side.
		SwitchButton(Singleton<GlobalDataManager>.I.m_Config.graphicsMode == ConfigModel.Param.GraphicsModeType.Performance,	m_SpriteGraphicsModePerformance,	m_SpriteGraphicsModeQuality,	m_SpriteGraphicsModeCursor);
		SwitchButton(Singleton<GlobalDataManager>.I.m_Player.info.IsStopperSet,												m_SpriteStopperON,					m_SpriteStopperOFF,				m_SpriteStopperCursor);
		SwitchButton(Singleton<GlobalDataManager>.I.m_Player.info.IsParentPassSet,											m_SpriteParentON,					m_SpriteParentOFF,				m_SpriteParentCursor);
		SwitchButton(Singleton<GlobalDataManager>.I.m_Config.isAlwaysRandomMatching,										m_SpriteMatchingON,					m_SpriteMatchingOFF,			m_SpriteMatchingCursor);
		SwitchButton(Singleton<GlobalDataManager>.I.m_Config.isLowMemoryMode,												m_SpriteLowMemoryON,				m_SpriteLowMemoryOFF,			m_SpriteLowMemoryCursor);

		// Radio-style rows are redrawn from config: helper location, screen layout positions, and
		// the action-skill method.
		UpdateHelperCursor();
		UpdateScreenCursors();
		UpdateSkillCursor();


		// インゲーム用はサイズを小さく、プラスで今は使わないボタンを消しておく
		if( isInGame )
		{
			// 背景サイズ調整
			bg.height = 490;	// 元696
			// In game the account and cache buttons and the parent and stopper groups are hidden,
			// and the background is shrunk to fit the shorter list.
			buttonAccount.gameObject.SetActive(false);
			buttonCache.gameObject.SetActive(false);
			groupParent.SetActive(false);
			groupStopper.SetActive(false);

			// インゲーム上ならUIレイアウト変更可否を見てやっているので
			// クエスト選択シーンだったり
			// 悪魔合体やら台帳まわりだった場合はUIが機能自体が動いてないので非表示にしておく
			if (Singleton<InGameManager>.IsValid() && !Singleton<InGameManager>.I.IsValidLayoutChange())
			{
				// IsValid is checked first, so outside a running InGameManager the layout rows
				// stay visible and the screen panel keeps its size.
				m_SubOptionScreen.GetComponent<UISprite>().height = 228;	// 元564
				groupFriendIcon.SetActive(false);
				groupMiniMap.SetActive(false);
				groupHandedness.SetActive(false);
			}
		}
	}

	//----------------------------------------------------------------------------------------------
	//! @brief Request paired stopper.
	//----------------------------------------------------------------------------------------------
	private void RequestSetStopper( System.Action<bool> onSuccess )
	{
		// Send model.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		// Raises the common front collider before sending, which blocks other UI input. Both known
		// result paths lower it before showing their dialog. The server answer decides what
		// onSuccess receives.
		Singleton<NetworkManager>.I.Request(UserSetStopperModel.URL,
			delegate( UserSetStopperModel ret )
			{
				switch( ret.Error )
				{
				// Either stopper database error shows the error and reports false, so the caller
				// leaves IsStopperSet unchanged.
				case Error.ERR_USER_SETSTOPPER_DB_ERROR:
				case Error.ERR_USER_RESETSTOPPER_DB_ERROR:
					Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error,
						delegate( Dialog.Result result ) {
							onSuccess( false );
						}
					);
					break;
				// On success, onSuccess(true) runs only after the player closes the confirmation
				// dialog. The caller's flag update and cursor move therefore wait for that dialog.
				case Error.None:
					Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage( Message.Common_msg.OVERUSE_STOPPER_ON ),
						delegate( Dialog.Result c ) {
							onSuccess( true );	// ストッパー設定成功で返す
						},
						false
					);
					break;
				// For any other error the player picks: Yes re-sends the same request with the
				// same onSuccess, and No leaves for the fatal out-game scene.
				default:
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error,
						delegate( Dialog.Result sel ){
							if( sel == Dialog.Result.Yes ){
								RequestSetStopper( onSuccess );
							}else{
								SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
							}
						}
					);
					break;
				}
			},
			string.Empty
		);
	}

	//----------------------------------------------------------------------------------------------
	//! @brief Request paired stopper.
	//----------------------------------------------------------------------------------------------
	private void RequestResetStopper( System.Action<bool> onSuccess )
	{
		// Send model.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		// Same flow as RequestSetStopper, but it sends the reset model and shows the stopper-off
		// message on success. Its retry path re-sends the reset request.
		Singleton<NetworkManager>.I.Request(UserResetStopperModel.URL,
			delegate( UserResetStopperModel ret )
			{
				switch( ret.Error )
				{
				case Error.ERR_USER_SETSTOPPER_DB_ERROR:
				case Error.ERR_USER_RESETSTOPPER_DB_ERROR:
					Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error,
						delegate( Dialog.Result result ) {
							onSuccess( false );
						}
					);
					break;
				case Error.None:
					Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage( Message.Common_msg.OVERUSE_STOPPER_OFF ),
						delegate( Dialog.Result c ) {
							onSuccess( true );	// ストッパー解除成功で返す
						},
						false
					);
					break;
				default:
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error,
						delegate( Dialog.Result sel ){
							if( sel == Dialog.Result.Yes ){
								RequestResetStopper( onSuccess );
							}else{
								SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
							}
						}
					);
					break;
				}
			},
			string.Empty
		);
	}

	//----------------------------------------------------------------------------------------------
	//! @brief キャッシュクリア
	//----------------------------------------------------------------------------------------------
	private void ClearCache()
	{
		// ダイアログ表示
		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_DELETE_CACHE), delegate(Dialog.Result sel) {
			// Any answer other than Yes closes the dialog without clearing anything.
			if (sel != Dialog.Result.Yes) {
				return;
			}
			// Clears through GlobalDataManager with false as its argument; this screen keeps no
			// cache of its own.
			Singleton<GlobalDataManager>.I.ClearCache(false);
		}, false);
	}

	//----------------------------------------------------------------------------------------------
	//! @brief Switch button.
	//----------------------------------------------------------------------------------------------
	private void SwitchButton( bool isON, UISprite on, UISprite off, UISprite cursor )
	{
		// If any of the three sprites is missing, nothing changes, which lets callers pass
		// unassigned fields.
		if( on != null && off != null && cursor != null )
		{
		// The chosen sprite's collider is turned off so it cannot be pressed again, and the other
		// one is turned on. For example, isON true puts the cursor on `on`, disables on's collider
		// and enables off's.
		cursor.transform.localPosition	= isON ? on.transform.localPosition : off.transform.localPosition;
		on.collider.enabled				= !isON;
		off.collider.enabled			= isON;
		}
	}

	//----------------------------------------------------------------------------------------------
	//! @brief Close.
	//----------------------------------------------------------------------------------------------
	public void Close()
	{
		// Invoking the callback is all Close does; hiding or destroying this screen is left to
		// whoever passed onClose.
		if( m_OnClose != null )
		{
			m_OnClose();
		}
	}

	//----------------------------------------------------------------------------------------------
	//! @brief Click button.
	//----------------------------------------------------------------------------------------------
	private void OnButton( GameObject buttonObj )
	{
	  	// The buttons are matched by GameObject name, so renaming a button in the scene or prefab
	  	// silently cuts it off from its case. Unknown names fall through to the
	  	// UpdateScreenCursors call at the end.
	  	switch( buttonObj.name )
		{
		case "Button Back":					// 閉じるボタン
			Close();
			break;
		case "Button Sound":				// サウンドメニュー展開
			m_SubOptionSound.gameObject.SetActive(true);
			break;
		case "Button Back Sound":			// サウンドメニュー削除
			m_SubOptionSound.gameObject.SetActive(false);
			break;
		case "Button Camera":				// カメラメニュー展開
			m_SubOptionCamera.gameObject.SetActive(true);
			break;
		case "Button Back Camera":			// カメラメニュー削除
			m_SubOptionCamera.gameObject.SetActive(false);
			break;
		case "Button Helper":				// ヘルパーメニュー展開
			m_SubOptionHelper.gameObject.SetActive(true);
			break;
		case "Button Helper Close":			// ヘルパーメニュー削除
			m_SubOptionHelper.gameObject.SetActive(false);
			break;
		case "Button Short Cut":			// ショートカットメニュー展開
			m_SubOptionShortCut.gameObject.SetActive(true);
			break;
		case "Button Back Short Cut":		// ショートカットメニュー削除
			m_SubOptionShortCut.gameObject.SetActive(false);
			break;
		case "Button Quality":				// グラフィックメニュー展開
			m_SubOptionQuality.gameObject.SetActive(true);
			break;
		case "Button Back Quality":			// グラフィックメニュー削除
			m_SubOptionQuality.gameObject.SetActive(false);
			break;
		case "Button Screen":				// 画面レイアウトメニュー展開
			m_SubOptionScreen.gameObject.SetActive(true);
			break;
		case "Button Back Screen":			// 画面レイアウトメニュー削除
			m_SubOptionScreen.gameObject.SetActive(false);
			break;
		case "Button FriendIcon R":			// フレンドアイコン位置右ボタン押下
			// The R/L position cases only write config; their cursors are moved by the
			// UpdateScreenCursors call after the switch.
			Singleton<GlobalDataManager>.I.m_Config.friendIcon = ConfigModel.Param.FriendIconPos.R;
			break;
		case "Button FriendIcon L":			// フレンドアイコン位置左ボタン押下
			Singleton<GlobalDataManager>.I.m_Config.friendIcon = ConfigModel.Param.FriendIconPos.L;
			break;
		case "Button MiniMap R":			// ミニマップ位置右ボタン押下
			Singleton<GlobalDataManager>.I.m_Config.miniMap = ConfigModel.Param.MiniMapPos.R;
			break;
		case "Button MiniMap L":			// ミニマップ位置左ボタン押下
			Singleton<GlobalDataManager>.I.m_Config.miniMap = ConfigModel.Param.MiniMapPos.L;
			break;
		case "Button Handedness R":			// オブジェクト配置左右：
			// Choosing a hand overwrites all three position settings at once, so earlier per-item
			// choices are replaced by the chosen side.
			Singleton<GlobalDataManager>.I.m_Config.handednessType	= ConfigModel.Param.HandednessType.R;	// オブジェクト配置：右利きボタン
			Singleton<GlobalDataManager>.I.m_Config.miniMap			= ConfigModel.Param.MiniMapPos.R;		// ミニマップ：右
			Singleton<GlobalDataManager>.I.m_Config.friendIcon		= ConfigModel.Param.FriendIconPos.R;	// フレンドアイコン：右
			Singleton<GlobalDataManager>.I.m_Config.skillButton		= ConfigModel.Param.SkillButtonPos.R;	// スキル：右
			break;
		case "Button Handedness L":			// オブジェクト配置左右：
			Singleton<GlobalDataManager>.I.m_Config.handednessType	= ConfigModel.Param.HandednessType.L;	// オブジェクト配置：左利きボタン
			Singleton<GlobalDataManager>.I.m_Config.miniMap			= ConfigModel.Param.MiniMapPos.L;		// ミニマップ：左
			Singleton<GlobalDataManager>.I.m_Config.friendIcon		= ConfigModel.Param.FriendIconPos.L;	// フレンドアイコン：左
			Singleton<GlobalDataManager>.I.m_Config.skillButton		= ConfigModel.Param.SkillButtonPos.L;	// スキル：左
			break;
		case "Button ActionSkill Slide":	// アクションスキル発動方法ボタン押下
			Singleton<GlobalDataManager>.I.m_Config.skillActivateType = ConfigModel.Param.SkillActivateType.Slide;
			// The action-skill cases redraw right away because UpdateScreenCursors does not cover
			// the three-way skill row.
			UpdateSkillCursor();
			break;
		case "Button ActionSkill Both":		// アクションスキル発動方法ボタン押下
			Singleton<GlobalDataManager>.I.m_Config.skillActivateType = ConfigModel.Param.SkillActivateType.Both;
			UpdateSkillCursor();
			break;
		case "Button ActionSkill Button":	// アクションスキル発動方法ボタン押下
			Singleton<GlobalDataManager>.I.m_Config.skillActivateType = ConfigModel.Param.SkillActivateType.Button;
			UpdateSkillCursor();
			break;
		case "Button SkillButton R":		// スキル発動ボタン位置右ボタン押下
			Singleton<GlobalDataManager>.I.m_Config.skillButton = ConfigModel.Param.SkillButtonPos.R;
			break;
		case "Button SkillButton L":		// スキル発動ボタン位置左ボタン押下
			Singleton<GlobalDataManager>.I.m_Config.skillButton = ConfigModel.Param.SkillButtonPos.L;
			break;
		case "Button Graphics Mode Performance":		// グラフィックモード：常時パフォーマンス優先
			{
				// isChanged is read before the write, so GraphicsManager is told only when the
				// mode really changes; pressing the current mode only redraws.
				bool isChanged = (Singleton<GlobalDataManager>.I.m_Config.graphicsMode !=  ConfigModel.Param.GraphicsModeType.Performance);
				Singleton<GlobalDataManager>.I.m_Config.graphicsMode = ConfigModel.Param.GraphicsModeType.Performance;
				SwitchButton(Singleton<GlobalDataManager>.I.m_Config.graphicsMode == ConfigModel.Param.GraphicsModeType.Performance, m_SpriteGraphicsModePerformance, m_SpriteGraphicsModeQuality, m_SpriteGraphicsModeCursor);
				if (isChanged) {
					Singleton<GraphicsManager>.I.OnChangeGraphicsMode();
				}
			}
			break;
		case "Button Graphics Mode Quality":			// グラフィックモード：臨機応変・画質優先
			{
				bool isChanged = (Singleton<GlobalDataManager>.I.m_Config.graphicsMode !=  ConfigModel.Param.GraphicsModeType.Quality);
				Singleton<GlobalDataManager>.I.m_Config.graphicsMode = ConfigModel.Param.GraphicsModeType.Quality;
				// The Performance comparison is false here, so SwitchButton puts the cursor on the
				// Quality sprite.
				SwitchButton(Singleton<GlobalDataManager>.I.m_Config.graphicsMode == ConfigModel.Param.GraphicsModeType.Performance, m_SpriteGraphicsModePerformance, m_SpriteGraphicsModeQuality, m_SpriteGraphicsModeCursor);
				if (isChanged) {
					Singleton<GraphicsManager>.I.OnChangeGraphicsMode();
				}
			}
			break;
		case "Button Stopper ON":
			// The local flag and cursor change only after a successful server response, so a
			// failed request keeps the old display.
			RequestSetStopper
			(
				delegate (bool success)
				{
					if( success )
					{
						Singleton<GlobalDataManager>.I.m_Player.info.IsStopperSet = true;
						SwitchButton(Singleton<GlobalDataManager>.I.m_Player.info.IsStopperSet, m_SpriteStopperON, m_SpriteStopperOFF, m_SpriteStopperCursor);
					}
				}
			);
			break;
		case "Button Stopper OFF":
			RequestResetStopper
			(
				delegate (bool success)
				{
					if( success )
					{
						Singleton<GlobalDataManager>.I.m_Player.info.IsStopperSet = false;
						SwitchButton(Singleton<GlobalDataManager>.I.m_Player.info.IsStopperSet, m_SpriteStopperON, m_SpriteStopperOFF, m_SpriteStopperCursor);
					}
				}
			);
			break;
		case "Button NoHelper Location Up":	// ヘルパー不在時の配置：上
			Singleton<GlobalDataManager>.I.m_Config.noHelperLocation = ConfigModel.Param.NoHelperLocation.Up;
			UpdateHelperCursor();
			break;
		case "Button NoHelper Location Down":	// ヘルパー不在時の配置：下
			Singleton<GlobalDataManager>.I.m_Config.noHelperLocation = ConfigModel.Param.NoHelperLocation.Down;
			UpdateHelperCursor();
			break;
		case "Button Parent ON":			// ペアレント設定ボタン押下
			{
				// ペアレント設定画面を生成
				GameObject originObj = Instantiate(Resources.Load("UI/Prefabs/UI_ParentalLock")) as GameObject;
				// The parental lock screen is parented to the common UI's PriorityMiddle layer,
				// not to this object, and then reset to unit scale at the parent's origin.
				originObj.transform.parent			= Singleton<UIManager>.I.CommonUI.m_ObjectLayer[(int)UI_Common.Layer.PriorityMiddle].transform;	// 親設定
				originObj.transform.localScale		= Vector3.one;	// スケール
				originObj.transform.localPosition	= Vector3.zero;	// ポジション
				UI_ParentalLock parentalLock		= originObj.GetComponent<UI_ParentalLock>();
				// 初期化
				parentalLock.Open(UI_ParentalLock.Type.Register);
				// The callback is set after Open and sets IsParentPassSet only on success; the
				// password it receives is not used here.
				parentalLock.m_OnClose = delegate(bool success, string password) {
					if (success) {
						Singleton<GlobalDataManager>.I.m_Player.info.IsParentPassSet = true;
						SwitchButton(Singleton<GlobalDataManager>.I.m_Player.info.IsParentPassSet, m_SpriteParentON, m_SpriteParentOFF, m_SpriteParentCursor);
					}
				};
			}
			break;
		case "Button Parent OFF":			// ペアレント解除ボタン押下
			{
	            // ペアレント解除画面を生成
	            GameObject originObj = Instantiate(Resources.Load("UI/Prefabs/UI_ParentalLock")) as GameObject;
				originObj.transform.parent			= Singleton<UIManager>.I.CommonUI.m_ObjectLayer[(int)UI_Common.Layer.PriorityMiddle].transform;	// 親設定
				originObj.transform.localScale		= Vector3.one;	// スケール
				originObj.transform.localPosition	= Vector3.zero;	// ポジション
				UI_ParentalLock parentalLock		= originObj.GetComponent<UI_ParentalLock>();
				// 初期化
				parentalLock.Open(UI_ParentalLock.Type.Unregister);
				parentalLock.m_OnClose = delegate(bool success, string password) {
					if (success) {
						Singleton<GlobalDataManager>.I.m_Player.info.IsParentPassSet = false;
						SwitchButton(Singleton<GlobalDataManager>.I.m_Player.info.IsParentPassSet, m_SpriteParentON, m_SpriteParentOFF, m_SpriteParentCursor);
					}
				};
			}
			break;
		case "Button Matching ON":
			Singleton<GlobalDataManager>.I.m_Config.isAlwaysRandomMatching = true;
			SwitchButton(Singleton<GlobalDataManager>.I.m_Config.isAlwaysRandomMatching, m_SpriteMatchingON, m_SpriteMatchingOFF, m_SpriteMatchingCursor);
			break;
		case "Button Matching OFF":
			Singleton<GlobalDataManager>.I.m_Config.isAlwaysRandomMatching = false;
			SwitchButton(Singleton<GlobalDataManager>.I.m_Config.isAlwaysRandomMatching, m_SpriteMatchingON, m_SpriteMatchingOFF, m_SpriteMatchingCursor);
			break;
		case "Button Account":
			{
				// The account screen becomes a child of this object and takes world position zero
				// instead of a local offset.
				GameObject originObj = Instantiate(Resources.Load("UI/Prefabs/UI_AccountRegister")) as GameObject;
				originObj.transform.parent			= this.transform;	// 親設定
				originObj.transform.localScale		= Vector3.one;	// スケール
				originObj.transform.position		= Vector3.zero;	// ポジション
			}
			break;
		case "Button Cache":
			ClearCache();
			break;
		case "Toggle Screen Skill CutIn":	// スキルカットインのボタン押下
			// The skill cut-in setting is a plain flip of the stored flag, and the toggle is
			// redrawn from the new value.
			Singleton<GlobalDataManager>.I.m_Config.isValidSkillProduction = !Singleton<GlobalDataManager>.I.m_Config.isValidSkillProduction;
			m_ToggleScreenSkillCutIn.SetValid( Singleton<GlobalDataManager>.I.m_Config.isValidSkillProduction );
			break;
		case "Toggle CameraShake":			// カメラブレONOFF
			// The property CameraShake decides the direction and the field cameraShake receives 3
			// or 0. The toggle is then redrawn from the property again.
			Singleton<GlobalDataManager>.I.m_Config.cameraShake = (Singleton<GlobalDataManager>.I.m_Config.CameraShake == ConfigModel.Param.CameraShakeType.None) ? 3 : 0;	// ゼロ以外ならOS設定値を一律とみなして3に、ゼロならゼロに
			m_ToggleCameraShake.SetValid( Singleton<GlobalDataManager>.I.m_Config.CameraShake != ConfigModel.Param.CameraShakeType.None );
			break;
		case "Toggle CameraZoom":			// カメラズームON/OFF
			Singleton<GlobalDataManager>.I.m_Config.cameraZoom = !Singleton<GlobalDataManager>.I.m_Config.cameraZoom;
			m_ToggleCameraZoom.SetValid( Singleton<GlobalDataManager>.I.m_Config.cameraZoom );
			SetCameraAttackHitZoom();
			break;
		case "Toggle CameraAttackHitZoomIn":// カメラ攻撃ヒットズームインON/OFF
			// The hit zoom-in flag can be flipped only while camera zoom is on. While zoom is off,
			// presses are ignored and the stored flag is kept for when zoom returns.
			if (Singleton<GlobalDataManager>.I.m_Config.cameraZoom) {
				Singleton<GlobalDataManager>.I.m_Config.cameraAttackHitZoomIn = !Singleton<GlobalDataManager>.I.m_Config.cameraAttackHitZoomIn;
				SetCameraAttackHitZoom();
			}
			break;
		case "Toggle Short Cut Explore":	// エリアの探索ショートカットON/OFF
			{
				// Flips the explore shortcut setting and redraws its toggle. If the area scene is
				// showing, its live button is updated too.
				Singleton<GlobalDataManager>.I.m_Config.isShowExploreShortCut = !Singleton<GlobalDataManager>.I.m_Config.isShowExploreShortCut;
				m_ToggleShortCutExplore.SetValid(Singleton<GlobalDataManager>.I.m_Config.isShowExploreShortCut);
				// エリア画面表示中ならボタンにも反映
				if (Singleton<OutGameManager>.IsValid() && Singleton<OutGameManager>.I.GetCurrentScene() == OutGameManager.Scene.Area) {
					// "UI_Area(Clone)" is the name Unity gives an instantiated UI_Area prefab. A
					// missing object or component just skips the live update.
					GameObject areaObj = GameObject.Find("UI_Area(Clone)");
					if (areaObj != null) {
						UI_Area area = areaObj.GetComponent<UI_Area>();
						if (area != null) {
							// The explore button needs both the unlocked explore area and the
							// shortcut setting. The town mission button below follows the shortcut
							// setting alone.
							area.m_MapInfo.m_ButtonExplore.gameObject.SetActive(Singleton<GlobalDataManager>.I.isExploreOpen && Singleton<GlobalDataManager>.I.m_Config.isShowExploreShortCut);
						}
					}
				}
			}
			break;
		case "Toggle Short Cut TownMission":// 街のクエストショートカットON/OFF
			{
				Singleton<GlobalDataManager>.I.m_Config.isShowTownMissionShortCut = !Singleton<GlobalDataManager>.I.m_Config.isShowTownMissionShortCut;
				m_ToggleShortCutTownMission.SetValid(Singleton<GlobalDataManager>.I.m_Config.isShowTownMissionShortCut);
				// エリア画面表示中ならボタンにも反映
				if (Singleton<OutGameManager>.IsValid() && Singleton<OutGameManager>.I.GetCurrentScene() == OutGameManager.Scene.Area) {
					GameObject areaObj = GameObject.Find("UI_Area(Clone)");
					if (areaObj != null) {
						UI_Area area = areaObj.GetComponent<UI_Area>();
						if (area != null) {
							area.m_MapInfo.m_ButtonTownMission.gameObject.SetActive(Singleton<GlobalDataManager>.I.m_Config.isShowTownMissionShortCut);
						}
					}
				}
			}
			break;
		// Both low-memory buttons only open confirmation dialogs; the setting is not written here.
		case "BTN_LOWMEM_OFF":
			OnPressLowMemoryConfig(false);
			break;
		case "BTN_LOWMEM_ON":
			OnPressLowMemoryConfig(true);
			break;
		}
		// Runs after every press, matched or not, so the friend icon, minimap and skill button
		// cursors stay in line with config even when a case changed them indirectly, as the
		// handedness cases do.
		UpdateScreenCursors();
	}

	//----------------------------------------------------------------------------------------------
	//! @brief Click button release.
	//----------------------------------------------------------------------------------------------
	public void OnButtonRelease( GameObject buttonObj )
	{
		switch( buttonObj.name )
		{
		case "Slider Voice Thumb":			// ボイスボタンを離す
			// The clip plays first, then the index moves on. With three clips, releases play
			// indexes 0, 1, 2, 0 and so on.
			Singleton<SoundManager>.I.PlayVoice(m_VolumeCheckVoices[m_VolumeCheckVoiceIndex], null);
			m_VolumeCheckVoiceIndex = ( m_VolumeCheckVoiceIndex + 1 ) % m_VolumeCheckVoices.Count;
			break;
		}
	}


	//----------------------------------------------------------------------------------------------
	//! @brief カメラ攻撃ヒットズームイン状態の反映
	//----------------------------------------------------------------------------------------------
	private void SetCameraAttackHitZoom()
	{
		// The toggle shows on only when both zoom and hit zoom-in are on, so turning zoom off
		// makes it read off without clearing cameraAttackHitZoomIn.
		bool isValid = Singleton<GlobalDataManager>.I.m_Config.cameraZoom && Singleton<GlobalDataManager>.I.m_Config.cameraAttackHitZoomIn;
		m_ToggleCameraAttackHitZoomIn.SetValid( isValid );

		// カメラズームOFFの場合は文言の色を灰色にする
		foreach (UILabel stateObj in m_ToggleCameraAttackHitZoomInTexts) {
			// Label color follows cameraZoom alone: RGB 120/82/58 over 255 while zoom is on, and
			// 200/200/200 over 255 while it is off.
			if (Singleton<GlobalDataManager>.I.m_Config.cameraZoom) {
				stateObj.color = new Color(120.0f/255.0f, 82.0f/255.0f, 58.0f/255.0f);	// 通常色
			} else {
				stateObj.color = new Color(200.0f/255.0f, 200.0f/255.0f, 200.0f/255.0f);	// 無効色
			}
		}
	}

	//----------------------------------------------------------------------------------------------
	//! @brief 画面レイアウト設定反映
	//----------------------------------------------------------------------------------------------
	private void UpdateScreenCursors()
	{
		// フレンドアイコン位置
		bool isRight = true;
		// Unknown means no per-item choice was stored, so the side comes from handednessType. For
		// example, Unknown with handedness L gives isRight false and the cursor goes to the L
		// sprite. The minimap and skill button blocks below follow the same rule.
		if (Singleton<GlobalDataManager>.I.m_Config.friendIcon == ConfigModel.Param.FriendIconPos.Unknown) {
			isRight = Singleton<GlobalDataManager>.I.m_Config.handednessType == ConfigModel.Param.HandednessType.R;
		} else {
			isRight = Singleton<GlobalDataManager>.I.m_Config.friendIcon == ConfigModel.Param.FriendIconPos.R;
		}
		SwitchButton(isRight, m_SpriteFriendIconPosR, m_SpriteFriendIconPosL, m_SpriteFriendIconCursor);

		// ミニマップ位置
		isRight = true;
		if (Singleton<GlobalDataManager>.I.m_Config.miniMap == ConfigModel.Param.MiniMapPos.Unknown) {
			isRight = Singleton<GlobalDataManager>.I.m_Config.handednessType == ConfigModel.Param.HandednessType.R;
		} else {
			isRight = Singleton<GlobalDataManager>.I.m_Config.miniMap == ConfigModel.Param.MiniMapPos.R;
		}
		SwitchButton(isRight, m_SpriteMiniMapPosR, m_SpriteMiniMapPosL, m_SpriteMiniMapCursor);

		// スキルボタン位置
		isRight = true;
		if (Singleton<GlobalDataManager>.I.m_Config.skillButton == ConfigModel.Param.SkillButtonPos.Unknown) {
			isRight = Singleton<GlobalDataManager>.I.m_Config.handednessType == ConfigModel.Param.HandednessType.R;
		} else {
			isRight = Singleton<GlobalDataManager>.I.m_Config.skillButton == ConfigModel.Param.SkillButtonPos.R;
		}
		SwitchButton(isRight, m_SpriteSkillButtonPosR, m_SpriteSkillButtonPosL, m_SpriteSkillButtonCursor);
	}

	//----------------------------------------------------------------------------------------------
	//! @brief ヘルパーの位置設定反映
	//----------------------------------------------------------------------------------------------
	private void UpdateHelperCursor()
	{
		// Any value other than Up, including unset values, puts the cursor on the Down sprite.
		bool isUp = Singleton<GlobalDataManager>.I.m_Config.noHelperLocation == ConfigModel.Param.NoHelperLocation.Up;
		SwitchButton(isUp, m_SpriteNoHelperLocationUp, m_SpriteNoHelperLocationDown, m_SpriteNoHelperLocationCursor);
	}

	//----------------------------------------------------------------------------------------------
	//! @brief アクションスキルの発動方法の設定反映
	//----------------------------------------------------------------------------------------------
	private void UpdateSkillCursor()
	{
		// Any type other than Slide or Button puts the cursor on the Both sprite. The collider
		// lines below still disable only the sprite whose type matches exactly.
		ConfigModel.Param.SkillActivateType type = Singleton<GlobalDataManager>.I.m_Config.skillActivateType;
		// カーソル調整
		UISprite cursorObj = m_SpriteActionSkillCursor;
		if (type == ConfigModel.Param.SkillActivateType.Slide) {
			cursorObj.transform.localPosition = m_SpriteActionSkillSLIDE.transform.localPosition;
		} else if (type == ConfigModel.Param.SkillActivateType.Button) {
			cursorObj.transform.localPosition = m_SpriteActionSkillBUTTON.transform.localPosition;
		} else {
			cursorObj.transform.localPosition = m_SpriteActionSkillBOTH.transform.localPosition;
		}
		// 有効部分をOFFに
		m_SpriteActionSkillBOTH.collider.enabled	= !(type == ConfigModel.Param.SkillActivateType.Both);
		m_SpriteActionSkillSLIDE.collider.enabled	= !(type == ConfigModel.Param.SkillActivateType.Slide);
		m_SpriteActionSkillBUTTON.collider.enabled	= !(type == ConfigModel.Param.SkillActivateType.Button);
	}


	//----------------------------------------------------------------------------------------------
	//! @brief BGMボリュームスライド
	//----------------------------------------------------------------------------------------------
	public void OnChangeSliderBGM()
	{
		// Sound volumes go straight to SoundManager; these three handlers do not write m_Config.
		Singleton<SoundManager>.I.ChangeBGMVolume(m_SliderBGM.value);
	}

	//----------------------------------------------------------------------------------------------
	//! @brief SEボリュームスライド
	//----------------------------------------------------------------------------------------------
	public void OnChangeSliderSE()
	{
		Singleton<SoundManager>.I.ChangeSEVolume(m_SliderSE.value);
	}

	//----------------------------------------------------------------------------------------------
	//! @brief ボイスボリュームスライド
	//----------------------------------------------------------------------------------------------
	public void OnChangeSliderVoice()
	{
		Singleton<SoundManager>.I.ChangeVoiceVolume(m_SliderVoice.value);
	}

	//----------------------------------------------------------------------------------------------
	//! @brief カメラ回転スライド
	//----------------------------------------------------------------------------------------------
	public void OnChangeSliderCameraRotate()
	{
		// Camera rotate, slide and default distance are written straight into m_Config;
		// OnChangeSliderCameraShake writes the slide value.
		Singleton<GlobalDataManager>.I.m_Config.cameraRotate = m_SliderCameraRotate.value;
	}

	//----------------------------------------------------------------------------------------------
	//! @brief カメラ移動スライド
	//----------------------------------------------------------------------------------------------
	public void OnChangeSliderCameraShake()
	{
		Singleton<GlobalDataManager>.I.m_Config.cameraSlide = m_SliderCameraSlide.value;
	}

	//----------------------------------------------------------------------------------------------
	//! @brief カメラ初期距離スライド
	//----------------------------------------------------------------------------------------------
	public void OnChangeSliderCameraDefaultDistance()
	{
		Singleton<GlobalDataManager>.I.m_Config.cameraDefaultDistanceRate = m_SliderCameraDefaultDistance.value;
	}

	//----------------------------------------------------------------------------------------------
	//! @brief フレームレートスライド
	//----------------------------------------------------------------------------------------------
	public void OnChangeSliderQualityFPS()
	{
		// The raw slider value is stored first. GetTargetFrameRate then turns the stored config
		// into the rate given to Application.targetFrameRate.
		Singleton<GlobalDataManager>.I.m_Config.qualityFPS = m_SliderQualityFPS.value;

		// スライダーで調整した値を反映
		Application.targetFrameRate = Singleton<GlobalDataManager>.I.m_Config.GetTargetFrameRate();
	}


	// ---------------------------------------------------------------------------
	//! @brief 低メモリモードボタン押した時の処理。
	//! @note	実際に値を変えるのは再起動中のロード前
	// ---------------------------------------------------------------------------
	public void OnPressLowMemoryConfig( bool isLowMem )
	{
		// 同じ値を変えようとした場合は無視しておく
		if( Singleton<GlobalDataManager>.I.m_Config.isLowMemoryMode == isLowMem ){
			// Pressing the button for the current mode does nothing, so no dialog and no reset
			// follow.
			return;
		}

		// The message IDs pick between the on and off wording. msg_id and msg are captured by the
		// dialog callback and reused for the second dialog.
		Message.Common_msg msg_id = isLowMem ? Message.Common_msg.SYS_LMM_NOTICE_YES: Message.Common_msg.SYS_LMM_NOTICE_NO;
		string msg = Singleton<MessageManager>.I.GetMessage( msg_id );
		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, msg,
			delegate( Dialog.Result result )
		{
			// 何もしない
			if( result == Dialog.Result.No ){
				// Only No cancels; any other result goes on to the result dialog.
				return;
			}
			//再起動すると変更が適用される旨のダイアログを出して、帰ってきたら値を更新してリセットする
			msg_id	= isLowMem ? Message.Common_msg.SYS_LMM_RESULT_YES: Message.Common_msg.SYS_LMM_RESULT_NO;
			msg	= Singleton<MessageManager>.I.GetMessage( msg_id );
			// Closing this OK dialog is the only point where the flag is written, and SoftReset
			// runs right after it.
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, msg,
				delegate(Dialog.Result r) {
					// 値更新してソフトリセット
					Singleton<GlobalDataManager>.I.m_Config.isLowMemoryMode = isLowMem;
					// The new low-memory value is stored before SoftReset, so it is in place when
					// the reset reloads.
					Singleton<GlobalDataManager>.I.SoftReset();
				}, false
			);
		}, false
		);
	}
}
