/*
 * Hosts the shared UI that sits above every screen. It builds each common dialog from a Resources
 * prefab and parents it under a layer root. Awake must run before Open, because Open calls Init on
 * those instances. Each frame, Update runs four indicator helpers (download gauge, connecting
 * label, loading label, waiting animation). Each helper reads the NetworkManager and TimeManager
 * singletons and fades its element with a show value clamped to 0..1. The rest of the class wraps
 * dialog open and close calls, slides a one-line banner with iTween, and fills a loading-hint
 * window from a static table, optionally loading an image asynchronously before sizing the window.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using App;

// 「G12」UI管理マネージャ共通設備コントローラ
// ・ UI管理マネージャ共通設備や共通部のUIの挙動管理の集約。
// ・シーン遷移時に持ち越す共通部
// 
// 管理下にしておきたいもの
// ・前面コリジョン制御
// 　（効果演出と排他処理が起きるのでシーン切り替わるたびくっつけておかなくて良い用に集約）
// ・シーン遷移時の表示非表示
// ・常にユーザーに何かしら表示しているもの（ダウンロード中の表示とかそういうもの）
// ・ローディングアニメーション
// 

public class UI_Common : UIController
{

	/// <summary>
	/// Each member's integer value indexes m_ObjectLayer, and Awake casts members to int to pick a
	/// parent. The dummy members fill positions so that later members such as PriorityHigh (6) and
	/// Overlay (9) keep their indices.
	/// </summary>
	public enum Layer
	{
		NotSystemGUI,
		Filter_Collider,
		WallText,
		dummy3,
		PriorityLow,
		PriorityMiddle,
		PriorityHigh,
		dummy7,
		dummy8,
		Overlay,
		Max,
	}

	/// <summary>
	/// Settings for OpenLineDialog. The banner moves from m_BeginPosition to m_TargetPosition at
	/// m_ScrollSpeed and waits m_ShowTimeSec. It then moves to m_EndPosition, using the in ease
	/// type for the first move and the out ease type for the second.
	/// </summary>
	public class LineDialogOpenInfo
	{
		public float m_ScrollSpeed = 2000.0f;
		public float m_ShowTimeSec = 2.0f;
		public Vector3 m_BeginPosition = Vector3.up * 1300.0f;
		public Vector3 m_TargetPosition = Vector3.down * 250.0f;
		public Vector3 m_EndPosition = Vector3.down * 1300.0f;
		public iTween.EaseType m_InEaseType = iTween.EaseType.easeOutExpo;
		public iTween.EaseType m_OutEaseType = iTween.EaseType.easeInExpo;
	}

	/// <summary>
	/// One hint entry: the message shown and whether an image is loaded with it. When
	/// isImageDownLoad is set, the image path is built from the entry's array index, not from
	/// msgId.
	/// </summary>
	public class Tips
	{
		public Message.Common_msg msgId;
		public Boolean isImageDownLoad;

		public Tips(Message.Common_msg msgId, Boolean isImageDownLoad)
		{
			this.msgId = msgId;
			this.isImageDownLoad = isImageDownLoad;
		}
	}

	/// <summary>
	/// Parent roots indexed by (int)Layer. Awake reaches index 6 (PriorityHigh), so the list needs
	/// at least 7 entries or Awake throws.
	/// </summary>
	[SerializeField] public List<GameObject> m_ObjectLayer;

	// フェード演出
	[SerializeField] private GameObject	m_Fade;
	[SerializeField] private UITexture m_FadeTexture;
	[SerializeField] private UITexture m_CrossFadeTexture;

	[SerializeField] private Collider m_FadeCollider;

	/// <summary>
	/// When true, WaitingInfo keeps fading the waiting animation in, whatever the network and fade
	/// state. Awake resets it to false.
	/// </summary>
	public bool IsShowWaiting;

	/// <summary>
	/// Download overlay state machine, stepped once per frame by UI_Common.Update. The states run
	/// None, Pop (fade in), UpdateGauge, WailProgress (hold), PopOut (fade out) and back to None.
	/// m_ShowValue rises while the network reports a progress of 0 or more and falls otherwise, and
	/// the overlay is shown only while that value is above 0 and not preloading.
	/// </summary>
	[System.Serializable]
	public class DownloadingInfo
	{
		public GameObject	m_SpriteRoot;
		public UISprite m_SpriteBG;
		public UISprite m_SpriteParts;
		public UISprite m_SpriteGauge;
		public UILabel m_LabelMessage;
		public UILabel m_LabelProgress;
		public float m_ShowValue;
		public float m_ShowValueAdd = 1.0f;
		public float m_ShowValueSub = -1.0f;
		/// <summary>
		/// Set through downloadingInfoStopFlagSetTrue. On the next Update, Pop, WailProgress or
		/// PopOut starts its tween again once and clears the flag. The other states leave it set.
		/// </summary>
		public bool m_iTweenStoppedFlag = false;

		private enum State
		{
			None,
			Pop,
			UpdateGauge,
			WailProgress,
			PopOut,
		}
		private State mState = State.None;
		/// <summary>
		/// Keeps a state from starting its tween more than once. It is cleared by the tween's
		/// completion and by each state change.
		/// </summary>
		bool mInTween = false;

		public void setDownloadingInfoFlag(bool setFlag){
			m_iTweenStoppedFlag = setFlag;
		}

		public void Update()
		{
			// A negative progress means no download is reported. Any value of 0 or more makes the
			// background wanted.
			float download_progress = Singleton<NetworkManager>.I.GetDownloadProgress();
			bool is_bg_show = download_progress >= 0.0f;

			// With the default rates of +1 and -1, the value moves by one RealTimeSpan per frame,
			// for example 0.5 + 0.016 = 0.516. Clamp01 then keeps it inside 0..1, so fading in or
			// out from an end takes a total RealTimeSpan of 1.
			m_ShowValue += ( is_bg_show == true ) ? m_ShowValueAdd * Singleton<TimeManager>.I.RealTimeSpan : m_ShowValueSub * Singleton<TimeManager>.I.RealTimeSpan;
			m_ShowValue = Mathf.Clamp01( m_ShowValue );

			// 通信
			bool isShow = 0.0f < m_ShowValue && Singleton<NetworkManager>.I.IsNotPreload();

			// While the background is inactive, an iTween component with an empty id is destroyed
			// on it.
			if (!m_SpriteBG.gameObject.activeSelf){
				if (m_SpriteBG.transform.GetComponent<iTween>() != null && string.IsNullOrEmpty (m_SpriteBG.transform.GetComponent<iTween> ().id)) {
					Destroy(m_SpriteBG.GetComponent<iTween>());
				}
			}

			if (m_SpriteBG != null) {
				// Visibility follows isShow every frame, before the switch runs, so a state's
				// tween can still finish on a hidden object.
				m_SpriteBG.gameObject.SetActive(isShow);
			}

			// Returns the overlay to hidden None with alpha 0 and stops its tweens. The default
			// case calls it every frame while nothing is shown, and PopOut calls it on completion.
			Action onCompleteLoading = () => {
				m_SpriteBG.alpha = 0.0f;
				m_SpriteBG.gameObject.SetActive(isShow);
				m_SpriteBG = m_SpriteBG;
				iTween.Stop(m_SpriteBG.gameObject);
				mState = State.None;
				mInTween = false;
			};

			switch( mState )
			{
			// Covers None. A wanted overlay enters Pop with alpha 0 and no tween yet. Otherwise
			// the overlay is reset on every frame.
			default:
				if( isShow == true ) {
					mState = State.Pop;
					m_SpriteBG.alpha = 0.0f;
					mInTween = false;
				}
				else {
					onCompleteLoading();
				}
				break;
			case State.Pop:
				{
					// When the fade-in ends, alpha and scale are fixed at full and the gauge phase
					// begins.
					Action onComplete = () => {
						m_SpriteBG.alpha = 1.0f;
						m_SpriteBG.transform.localScale = Vector3.one;
						mInTween = false;
						mState = State.UpdateGauge;
						iTween.Stop(m_SpriteBG.gameObject);
					};

					Action<float> onUpdate = (float val) => {
						m_SpriteBG.alpha = val;
					};

					// After an external stop, the fade resumes from the current alpha rather than
					// from 0.
					if( m_iTweenStoppedFlag == true ) {
						m_iTweenStoppedFlag = false;
						iTween.ValueTo (m_SpriteBG.gameObject, iTween.Hash ("from", m_SpriteBG.alpha, "to", 1, "time", 0.5f, "ignoretimescale", true, "onupdate", onUpdate, "oncomplete", onComplete, "easetype", iTween.EaseType.easeOutSine));
					}

					if( mInTween == true )
					{
						break;
					}

					mInTween = true;

					m_SpriteBG.gameObject.SetActive(true);
					// Any tween still on the background is stopped before the 0.5 s unscaled fade
					// from 0 to 1 starts.
					iTween.Stop(m_SpriteBG.gameObject);
					iTween.ValueTo (m_SpriteBG.gameObject, iTween.Hash ("from", 0, "to", 1, "time", 0.5f, "ignoretimescale", true, "onupdate", onUpdate, "oncomplete", onComplete, "easetype", iTween.EaseType.easeOutSine));
				}
				break;
			case State.UpdateGauge:
				{
					// The show value has decayed to 0, or preloading has started. The gauge is
					// left full and PopOut is entered.
					if( isShow == false ) {
						mState = State.PopOut;
						m_SpriteGauge.fillAmount = 1.0f;
						mInTween = false;
					}
					else
					{
						// The overlay is still visible while its show value decays after the
						// progress turned negative, so the gauge is drawn full. For example, a
						// progress of 0.437 gives a fillAmount of 0.437 and puts (int)43.7 = 43
						// into the message format.
						if( download_progress < 0.0f ) download_progress = 1.0f;
						m_SpriteGauge.fillAmount = download_progress;	// 進捗表示
						m_LabelProgress.text = string.Format( Singleton< MessageManager >.I.GetMessage( Message.Common_msg.SYS_DOWNLOAD_PROGRESS ), (int)(download_progress * 100.0f ) );

						// A full gauge moves on to the hold state rather than closing at once.
						if( download_progress >= 1.0f ) {
							mState = State.WailProgress;
							mInTween = false;
						}
					}
				}
				break;

			case State.WailProgress:
				{
					// 余韻を見せるため幕を下ろすのを遅延させる
					Action onComplete = () => {
						mState = State.PopOut;
						mInTween = false;
						iTween.Stop(m_SpriteBG.gameObject);
					};

					// The value tween only serves as a 3-second timer, so the update callback does
					// nothing.
					Action<float> onUpdate = (float v) => {};

					// Progress dropped back into 0..1, for example a new download. The hold is
					// cancelled and the gauge resumes. A negative progress or one of 1 or more
					// keeps the hold running.
					if( download_progress >= 0.0f && download_progress < 1.0f )			// 進捗が満たされていなければゲージ更新に戻す
					{
						iTween.Stop(m_SpriteBG.gameObject);
						mState = State.UpdateGauge;
						mInTween = false;
					}
					else
					{
						if( m_iTweenStoppedFlag == true ) {
							m_iTweenStoppedFlag = false;
			    			iTween.ValueTo (m_SpriteBG.gameObject, iTween.Hash ("from", 0, "to", 1, "time", 3.0f, "onupdate", onUpdate, "oncomplete", onComplete, "ignoretimescale", true ));
						}

						if( mInTween == true )
						{
							break;
						}

						mInTween = true;

			    		// After 3 seconds of unscaled time, onComplete moves the state machine to
			    		// PopOut.
			    		iTween.ValueTo (m_SpriteBG.gameObject, iTween.Hash ("from", 0, "to", 1, "time", 3.0f, "onupdate", onUpdate, "oncomplete", onComplete, "ignoretimescale", true ));
			    	}
		    	}
		    	break;
			case State.PopOut:
				{
					// When the fade-out ends, the background is hidden and all flags are cleared.
					// onCompleteLoading then sets None and alpha 0 again.
					Action onComplete = () => {
						m_SpriteBG.gameObject.SetActive(false);
						mInTween = false;
						mState = State.None;
						iTween.Stop(m_SpriteBG.gameObject);

						m_iTweenStoppedFlag = false;

						onCompleteLoading();
					};

					Action<float> onUpdate = (float val) => {
						m_SpriteBG.alpha = val;
					};

					if( m_iTweenStoppedFlag == true ) {
						m_iTweenStoppedFlag = false;
						iTween.ValueTo (m_SpriteBG.gameObject, iTween.Hash ("from", 1, "to", 0, "time", 0.4f, "ignoretimescale", true, "onupdate", onUpdate, "oncomplete", onComplete, "easetype", iTween.EaseType.easeOutSine));
					}

					if( mInTween == true )
					{
						break;
					}

					mInTween = true;

					// Stops the hold timer or any other tween before the 0.4 s fade of alpha from
					// 1 to 0.
					iTween.Stop(m_SpriteBG.gameObject);
			    	iTween.ValueTo (m_SpriteBG.gameObject, iTween.Hash ("from", 1, "to", 0, "time", 0.4f, "ignoretimescale", true, "onupdate", onUpdate, "oncomplete", onComplete, "easetype", iTween.EaseType.easeOutSine));
				}
				break;
			}
		}
	}

	/// <summary>
	/// Connecting label, which ramps in while NetworkManager reports connecting and out otherwise.
	/// Its alpha equals the clamped show value, so at a value of 0.25 the label is drawn at a
	/// quarter opacity.
	/// </summary>
	[System.Serializable]
	public class ConnectingInfo
	{
		public UILabel m_LabelMessage;
		public float m_ShowValue;
		public float m_ShowValueAdd = 1.0f;
		public float m_ShowValueSub = -1.0f;

		public void Update()
		{
			m_ShowValue += ( Singleton<NetworkManager>.I.IsConnecting() == false) ? m_ShowValueSub * Singleton<TimeManager>.I.RealTimeSpan : m_ShowValueAdd * Singleton<TimeManager>.I.RealTimeSpan;
			m_ShowValue = Mathf.Clamp01( m_ShowValue );

			bool isShow = 0.0f < m_ShowValue && Singleton<NetworkManager>.I.IsNotPreload();
			// Active only while the show value is above 0 and not preloading, so a value of 0
			// hides the label without setting alpha.
			m_LabelMessage.gameObject.SetActive( isShow );
			if( isShow == true )
			{
				m_LabelMessage.alpha = m_ShowValue;
			}
		}
	}

	[System.Serializable]
	public class LoadingInfo
	{
		public UILabel m_LabelMessage;
		public float m_ShowValue;
		public float m_ShowValueAdd = 1.0f;
		public float m_ShowValueSub = -1.0f;
        // ローディング表示は使わないため常に非表示にする
		public void Update()
		{
            m_LabelMessage.gameObject.SetActive(false);
        }
	}

	/// <summary>
	/// Waiting animation driven by several sources. The fade is fully opaque or the frontal
	/// collider is active, unless the normal dialog is open. A cross-fade plane is active.
	/// IsShowWaiting is set. Or the network is connecting outside preload.
	/// </summary>
	[System.Serializable]
	public class WaitingInfo
	{
		public UISprite m_SpriteAnimation;
		public float m_ShowValue;
		public float m_SpriteAnimationDir = 1.0f;
		public float m_ShowValueAdd = 1.0f;
		public float m_ShowValueSub = -1.0f;

		public void Update()
		{
			// フェードで画面が覆われている間や最前面コライダ有効中は出す（ダイアログ表示中は除く）
			bool isShow = ( Singleton<UIManager>.I.CommonUI.FadeTexture.color.a >= 1.0f || Singleton<UIManager>.I.CommonUI.FrontalCollider == true ) && Singleton<UIManager>.I.CommonUI.CurrentDialog.IsEnable() == false;

			// クロスフェードしてるときは出す
			if( Singleton<TransitionManager>.IsValid() == true && Singleton<TransitionManager>.I.crossFadePlane != null )
			{
				// The cross-fade check is OR-ed in after the dialog exclusion, so an active
				// cross-fade shows the animation even while the normal dialog is open.
				isShow |= Singleton<TransitionManager>.I.crossFadePlane.gameObject.activeSelf;
			}

			// A connection that is in progress counts only outside preload, matching the rule used
			// by ConnectingInfo.
			bool isUpdate =	isShow ||
							Singleton< UIManager >.I.CommonUI.IsShowWaiting ||
							(Singleton< NetworkManager >.I.IsConnecting() == true && Singleton< NetworkManager >.I.IsNotPreload() == true);

			// Same ramp as the other helpers: one RealTimeSpan per frame in either direction,
			// clamped to 0..1.
			m_ShowValue += ( isUpdate == false ) ? m_ShowValueSub * Singleton<TimeManager>.I.RealTimeSpan : m_ShowValueAdd * Singleton<TimeManager>.I.RealTimeSpan;
			m_ShowValue = Mathf.Clamp01( m_ShowValue );

			bool isActive = 0.0f < m_ShowValue;

			// The object stays active for any value above 0, and its alpha tracks the value, so
			// the animation fades out before it is hidden.
			m_SpriteAnimation.gameObject.SetActive( isActive );
			m_SpriteAnimation.alpha = m_ShowValue;
		}
	}

	/// <summary>
	/// WaitingInfo reads this texture's alpha and treats 1 or more as a fully covered screen.
	/// </summary>
	public UITexture FadeTexture
	{
		get
		{
			return m_FadeTexture;
		}
	}

	public UITexture CrossFadeTexture
	{
		get
		{
			return m_CrossFadeTexture;
		}
	}

	public Collider	FadeCollider
	{
		get
		{
			return m_FadeCollider;
		}
	}

	[SerializeField] private DownloadingInfo m_DownloadingInfo;
	/// <summary>
	/// The download overlay restarts its current tween on the next frame, for use after something
	/// external has stopped its iTween.
	/// </summary>
	public void downloadingInfoStopFlagSetTrue(){
		m_DownloadingInfo.setDownloadingInfoFlag( true );
	}
	[SerializeField] private ConnectingInfo m_ConnectingInfo;
	[SerializeField] private LoadingInfo m_LoadingInfo;
	[SerializeField] private WaitingInfo m_WaitingInfo;

	/// <summary>
	/// Instances created in Awake. They are null until Awake has run.
	/// </summary>
	private UI_Dialog m_Dialog;				// 通常ダイアログ
	private UI_DialogEvent m_DialogEvent;	// イベント用ダイアログ
	private UI_Dialog m_ContinueDialog;		// 続行ダイアログ
	private UI_LineDialog m_WaitForContinueDialog;	// マルチ対戦コンティニュー待ち
	private UI_CoopContinueDialog m_CoopContinueDialog;	// 協力モードコンティニューダイアログ
	private UI_CoopRetireDialog m_CoopRetireDialog;	// 協力モードリタイヤダイアログ
	private UI_CoopStatus m_CoopStatusDialog;	// マルチ対戦中ステータス
	private UI_DefeatedDialog m_DefeatedDialog;
	private UI_ItemsDialog m_ItemsDialog;
	private UI_TutorialDialog m_TutorialDialog;
	private UI_ScrollDialog m_ScrollDialog;
	private UI_Talk m_Talk;

	/// <summary>
	/// WaitingInfo checks IsEnable on this dialog to suppress the waiting animation.
	/// </summary>
	public UI_Dialog CurrentDialog{ get { return m_Dialog; } }
	public UI_DialogEvent CurrentDialogEvent{ get { return m_DialogEvent; } }
	public UI_Dialog ContinueDialog{ get { return m_ContinueDialog; } }
	public UI_LineDialog WaitForContinueDialog{ get { return m_WaitForContinueDialog; } }
	public UI_CoopContinueDialog CoopContinueDialog{ get { return m_CoopContinueDialog; } }
	public UI_CoopRetireDialog CoopRetireDialog{ get { return m_CoopRetireDialog; } }
	public UI_CoopStatus CoopStatusDialog{ get { return m_CoopStatusDialog; } }
	public UI_DefeatedDialog DefeatedDialog{ get { return m_DefeatedDialog; } }
	public UI_ItemsDialog ItemsDialog{ get { return m_ItemsDialog; } }
	public UI_TutorialDialog TutorialDialog{ get { return m_TutorialDialog; } }
	public UI_ScrollDialog ScrollDialog{ get { return m_ScrollDialog; } }
	public UI_Talk Talk { get { return m_Talk; } }

	[SerializeField] private GameObject m_VoiceIcon;
	/// <summary>
	/// Returns false when no icon is assigned, and the setter does nothing in that case.
	/// </summary>
	public bool VoiceIcon
	{
		get
		{
			return m_VoiceIcon != null ? m_VoiceIcon.activeSelf : false;
		}

		set
		{
			if( m_VoiceIcon != null )
			{
				m_VoiceIcon.gameObject.SetActive( value );
			}
		}
	}
	[SerializeField] private GameObject m_LineDialog;				// 全環境共通・インラインのダイアログ
	[SerializeField] private UILabel m_LineDialogText;				// 全環境共通・インラインのダイアログ用テキスト

	[SerializeField] private Collider m_FrontalCollider;			// 最前面のコライダ
	[SerializeField] private UISprite m_SpriteFrontalCollider;		// 最前面のコライダのスプライト

	// FrontalCollider がtrueならスプライトvisibleをtrueに なぜか直接UI_InGame内のspriteを操作するとエディター上でvisibleがfalseに戻る
	public bool	FrontalCollider
	{
		// Uses activeInHierarchy, so the getter returns false under an inactive parent even after
		// it was set to true.
		get
		{
			return m_FrontalCollider.gameObject.activeInHierarchy;
		}

		set
		{
			m_FrontalCollider.gameObject.SetActive( value );
		}
	}
	/// <summary>
	/// Toggles only the sprite's rendering. The collider's active state is controlled separately
	/// through FrontalCollider.
	/// </summary>
	public bool	FrontalColliderSpriteVisible
	{
		get
		{
			return m_SpriteFrontalCollider.enabled;
		}
		
		set
		{
			m_SpriteFrontalCollider.enabled = value;
		}
	}

	[SerializeField] private UISprite m_WindowHint;					// ロード中のヒント枠
	public bool ShowHintLock = false;								// ロード中のヒントを強制表示させる
	/// <summary>
	/// 61 entries, indices 0 to 60. An entry's index is also its image number: an image-enabled
	/// entry at index 5 loads TexturesDL/Tips/img_hint005.png. PutNewHint, SetNextNoImageHint and
	/// BulkDownloadTips all index this array, so reordering it changes which image goes with which
	/// text.
	/// </summary>
	public static Tips[] HintTable = new Tips[]
	{
		/*  0 */
		new Tips(Message.Common_msg.HINT_00, false),
		/*  1 */
		new Tips(Message.Common_msg.HINT_01, true),
		/*  2 */
		new Tips(Message.Common_msg.HINT_02, true),
		/*  3 */
		new Tips(Message.Common_msg.HINT_03, true),
		/*  4 */
		new Tips(Message.Common_msg.HINT_04, true),
		/*  5 */
		new Tips(Message.Common_msg.HINT_05, true),
		/*  6 */
		new Tips(Message.Common_msg.HINT_06, true),
		/*  7 */
		new Tips(Message.Common_msg.HINT_07, false),
		/*  8 */
		new Tips(Message.Common_msg.HINT_08, false),
		/*  9 */
		new Tips(Message.Common_msg.HINT_09, false),
		/* 10 */
		new Tips(Message.Common_msg.HINT_10, false),
		/* 11 */
		new Tips(Message.Common_msg.HINT_11, false),
		/* 12 */
		new Tips(Message.Common_msg.HINT_12, false),
		/* 13 */
		new Tips(Message.Common_msg.HINT_13, false),
		/* 14 */
		new Tips(Message.Common_msg.HINT_14, false),
		/* 15 */
		new Tips(Message.Common_msg.HINT_15, false),
		/* 16 */
		new Tips(Message.Common_msg.HINT_16, false),
		/* 17 */
		new Tips(Message.Common_msg.HINT_17, false),
		/* 18 */
		new Tips(Message.Common_msg.HINT_18, false),
		/* 19 */
		new Tips(Message.Common_msg.HINT_19, false),
		/* 20 */
		new Tips(Message.Common_msg.HINT_20, false),
		/* 21 */
		new Tips(Message.Common_msg.HINT_21, false),
		/* 22 */
		new Tips(Message.Common_msg.HINT_22, false),
		/* 23 */
		new Tips(Message.Common_msg.HINT_23, false),
		/* 24 */
		new Tips(Message.Common_msg.HINT_24, false),
		/* 25 */
		new Tips(Message.Common_msg.HINT_25, false),
		/* 26 */
		new Tips(Message.Common_msg.HINT_26, false),
		/* 27 */
		new Tips(Message.Common_msg.HINT_27, false),
		/* 28 */
		new Tips(Message.Common_msg.HINT_28, false),
		/* 29 */
		new Tips(Message.Common_msg.HINT_29, false),
		/* 30 */
		new Tips(Message.Common_msg.HINT_30, true),
		/* 31 */
		new Tips(Message.Common_msg.HINT_31, false),

		/* 32 */
		new Tips(Message.Common_msg.HINT_32, true),
		/* 33 */
		new Tips(Message.Common_msg.HINT_33, true),
		/* 34 */
		new Tips(Message.Common_msg.HINT_34, true),
		/* 35 */
		new Tips(Message.Common_msg.HINT_35, true),
		/* 36 */
		new Tips(Message.Common_msg.HINT_36, true),
		/* 37 */
		new Tips(Message.Common_msg.HINT_37, true),
		/* 38 */
		new Tips(Message.Common_msg.HINT_38, true),
		/* 39 */
		new Tips(Message.Common_msg.HINT_39, true),
		/* 40 */
		new Tips(Message.Common_msg.HINT_40, true),
		/* 41 */
		new Tips(Message.Common_msg.HINT_41, true),
		/* 42 */
		new Tips(Message.Common_msg.HINT_42, true),
		/* 43 */
		new Tips(Message.Common_msg.HINT_43, false),
		/* 44 */
		new Tips(Message.Common_msg.HINT_44, false),
		/* 45 */
		new Tips(Message.Common_msg.HINT_45, false),
		/* 46 */
		new Tips(Message.Common_msg.HINT_46, false),
		/* 47 */
		new Tips(Message.Common_msg.HINT_47, false),
		/* 48 */
		new Tips(Message.Common_msg.HINT_48, false),
		/* 49 */
		new Tips(Message.Common_msg.HINT_49, false),
		/* 50 */
		new Tips(Message.Common_msg.HINT_50, false),//期間限定アイテムガチャ回数
		/* 51 */
		new Tips(Message.Common_msg.HINT_51, false),//投げる人の一言ヒント01
		/* 52 */
		new Tips(Message.Common_msg.HINT_52, false),//投げる人の一言ヒント02
		/* 53 */
		new Tips(Message.Common_msg.HINT_53, false),//投げる人の一言ヒント03
		/* 54 */
		new Tips(Message.Common_msg.HINT_54, false),//投げる人の一言ヒント04
		/* 55 */
		new Tips(Message.Common_msg.HINT_55, false),//投げる人の一言ヒント05

		//以下フェスチケット対応
		/* 56 */
		new Tips(Message.Common_msg.HINT_56, false),
		/* 57 */
		new Tips(Message.Common_msg.HINT_57, false),
		/* 58 */
		new Tips(Message.Common_msg.HINT_58, false),
		/* 59 */
		new Tips(Message.Common_msg.HINT_59, false),
		/* 60 */
		new Tips(Message.Common_msg.HINT_60, false),
	};

	/// <summary>
	/// Last visibility requested through ShowHintWindow. LoadHintImageAsync checks it so that a
	/// load finishing after a close does not show the window again.
	/// </summary>
	private bool m_bHint = false;
	/// <summary>
	/// Hint index for LoadHintImageAsync, which is started by name without arguments.
	/// </summary>
	private int m_HintId = 0;

	[SerializeField] private UILabel m_LabelHint;						// ヒント本文
	[SerializeField] private UITexture m_TextureHint;

	[SerializeField] private UI_TouchEffect m_TouchEffect;

	/// <summary>
	/// One shared instance that supplies defaults to the single-argument OpenLineDialog on every
	/// call.
	/// </summary>
	private LineDialogOpenInfo m_GlobalLineDialogOpenInfo = new LineDialogOpenInfo();
	/// <summary>
	/// Hint indices cycled during bulk download: 20 entries, each an index into HintTable.
	/// ShowAndRotateTipsForBulkDownload wraps its argument by this length.
	/// </summary>
	private int[] BulkDownloadTips = new int[]
    {
        0,  // ゲーム内通貨（ブラックストーン）
		1,  // ゲーム内通貨（レッドストーン）
		2,  // フレンド
		3,  // サブ頭装備
		4,  // 限界突破
		5,  // クラフト
		6,  // ガチャ
		30, // プレミアムゲスト
        32, // 投げる人ゲスト
		33, // タップ連打の激増
		34, // 投げる人の優勢勝ち
		35, // 投げる人の敵の倒し方
		36, // 投げる人の貢献度
		37, // 投げる人の得点在庫
		38, // 投げる人の時間切れのペナルティ
		39, // 投げる人の時間切れのペナルティコンボ減少時間
		40, // 投げる人の攻撃力バフ
		41, // 投げる人の得点ボーナス時間
		42, // 投げる人のヒットゾーン移動 (ヒット処理周り)
		48, // トレジャーゲスト
    };

	/// <summary>
	/// Set while a bulk-download tip image loads, so further rotation calls are dropped. Only the
	/// load callback clears it.
	/// </summary>
	private Boolean isTipsImageLoading = false;
	/// <summary>
	/// Builds every common dialog from its Resources prefab. For each one it instantiates the
	/// prefab, parents it under a layer root, resets scale to one, sets a local position and keeps
	/// the component.
	/// </summary>
	void  Awake()
	{
		IsShowWaiting = false;

		// 会話表示
		GameObject go = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("UI/Prefabs/UI_Talk")) as GameObject;
		// Assigning transform.parent keeps the world transform, which is why scale and position
		// are reset right after.
		go.transform.parent = m_ObjectLayer[(int)Layer.NotSystemGUI].transform;	// 最背面に表示
		go.transform.localScale = Vector3.one;
		go.transform.localPosition = Vector3.zero;
		m_Talk = go.GetComponent<UI_Talk>();

		// ダイアログ生成
		GameObject goD = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("UI/Prefabs/UI_Dialog")) as GameObject;
		// The normal dialog, event dialog, defeated dialog, items dialog, tutorial dialog and
		// scroll dialog go under PriorityHigh. The continue dialog, line dialog and coop dialogs
		// go under PriorityLow, and the status panel under WallText.
		goD.transform.parent = m_ObjectLayer[(int)Layer.PriorityHigh].transform;	// 優先度高
		goD.transform.localScale = Vector3.one;
		goD.transform.localPosition = Vector3.zero;
		m_Dialog = goD.GetComponent<UI_Dialog>();

		// ダイアログ生成
		GameObject goDE = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("UI/Prefabs/UI_DialogEvent")) as GameObject;
		goDE.transform.parent = m_ObjectLayer[(int)Layer.PriorityHigh].transform;	// 優先度高
		goDE.transform.localScale = Vector3.one;
		goDE.transform.localPosition = Vector3.zero;
		m_DialogEvent = goDE.GetComponent<UI_DialogEvent>();

		// 続行ダイアログ生成
		GameObject goD2 = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("UI/Prefabs/UI_Dialog")) as GameObject;
		goD2.transform.parent = m_ObjectLayer[(int)Layer.PriorityLow].transform;	// 優先度低
		goD2.transform.localScale = Vector3.one;
		goD2.transform.localPosition = Vector3.zero;
		m_ContinueDialog = goD2.GetComponent<UI_Dialog>();

		// ダイアログ生成
		GameObject goLD = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("UI/Prefabs/UI_LineDialog")) as GameObject;
		goLD.transform.parent = m_ObjectLayer[(int)Layer.PriorityLow].transform;	// 優先度低
		goLD.transform.localScale = Vector3.one;
		goLD.transform.localPosition = Vector3.zero;
		m_WaitForContinueDialog = goLD.GetComponent<UI_LineDialog>();

		GameObject goCCD = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("UI/Prefabs/UI_CoopContinueDialog")) as GameObject;
		goCCD.transform.parent = m_ObjectLayer[(int)Layer.PriorityLow].transform;	// 優先度低
		goCCD.transform.localScale = Vector3.one;
		goCCD.transform.localPosition = Vector3.zero;
		m_CoopContinueDialog = goCCD.GetComponent<UI_CoopContinueDialog>();

		GameObject goCRD = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("UI/Prefabs/UI_CoopRetireDialog")) as GameObject;
		goCRD.transform.parent = m_ObjectLayer[(int)Layer.PriorityLow].transform;	// 優先度低
		goCRD.transform.localScale = Vector3.one;
		goCRD.transform.localPosition = Vector3.zero;
		m_CoopRetireDialog = goCRD.GetComponent<UI_CoopRetireDialog>();

		// マルチ対戦ステータス生成
		GameObject goCS = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("UI/Prefabs/UI_CoopStatus")) as GameObject;
		goCS.transform.parent = m_ObjectLayer[(int)Layer.WallText].transform;
		goCS.transform.localScale = Vector3.one;
		goCS.transform.localPosition = Vector3.zero;
		m_CoopStatusDialog = goCS.GetComponent<UI_CoopStatus>();

		// 撤退ダイアログ生成
		GameObject goDD = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("UI/Prefabs/UI_DefeatedDialog")) as GameObject;
		goDD.transform.parent = m_ObjectLayer[(int)Layer.PriorityHigh].transform;	// 優先度高
		goDD.transform.localScale = Vector3.one;
		goDD.transform.localPosition = Vector3.zero;
		m_DefeatedDialog = goDD.GetComponent<UI_DefeatedDialog>();

		// アイテムダイアログ生成
		GameObject goID = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("UI/Prefabs/UI_ItemsDialog")) as GameObject;
		goID.transform.parent = m_ObjectLayer[(int)Layer.PriorityHigh].transform;	// 優先度高
		goID.transform.localScale = Vector3.one;
		// Offset 200 units up, as is the scroll dialog. The other dialogs sit at the layer origin.
		goID.transform.localPosition = Vector3.up * 200.0f;
		m_ItemsDialog = goID.GetComponent<UI_ItemsDialog>();

		// Tutorial Dialog 生成
		GameObject goTD = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("UI/Prefabs/UI_US/UI_TutorialDialog")) as GameObject;
		goTD.transform.parent = m_ObjectLayer[(int)Layer.PriorityHigh].transform;	// 優先度高
		goTD.transform.localScale = Vector3.one;
		goTD.transform.localPosition = Vector3.zero;
		m_TutorialDialog = goTD.GetComponent<UI_TutorialDialog>();		

		// Scroll Dialog 生成
		GameObject goScD = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("UI/Prefabs/UI_ScrollDialog")) as GameObject;
		goScD.transform.parent = m_ObjectLayer[(int)Layer.PriorityHigh].transform;	// 優先度高
		goScD.transform.localScale = Vector3.one;
		goScD.transform.localPosition = Vector3.up * 200.0f;
		m_ScrollDialog = goScD.GetComponent<UI_ScrollDialog>();
	}

	/// <summary>
	/// Steps the four helpers in a fixed order every frame, even while no dialog is open.
	/// </summary>
	void  Update()
	{
		m_DownloadingInfo.Update();
		m_ConnectingInfo.Update();
		m_LoadingInfo.Update();
		m_WaitingInfo.Update();
	}

	/// <summary>
	/// Shows this object and hides the fade. It Inits the dialogs created in Awake and hides the
	/// talk, line dialog, status panel, frontal collider, hint, touch effect and voice icon.
	/// onComplete is then called synchronously with true.
	/// </summary>
	public override void Open(Action<bool> onComplete)
    {
	    gameObject.SetActive (true);

		m_Fade.SetActive(false);
		m_Dialog.Init();
		m_DialogEvent.Init();
		m_ContinueDialog.Init();
		m_DefeatedDialog.Init();
		m_WaitForContinueDialog.Init();
		m_CoopContinueDialog.Init();
		m_CoopRetireDialog.Init();
		m_ItemsDialog.Init();
		m_ScrollDialog.Init();

		m_Talk.gameObject.SetActive(false);
		m_LineDialog.gameObject.SetActive(false);
		m_CoopStatusDialog.gameObject.SetActive(false);
		m_FrontalCollider.gameObject.SetActive(false);
		m_WindowHint.gameObject.SetActive(false);
		m_TouchEffect.gameObject.SetActive(false);
		m_VoiceIcon.gameObject.SetActive(false);

		if(onComplete != null)
                onComplete (true);
        }

	// 全部閉じる
	public void CloseAll()
	{
		// Closes the normal dialog with No and ends the line dialog tween. It also closes the coop
		// status and the talk. The other dialogs are left as they are.
		CloseDialog( Dialog.Result.No );
		CloseLineDialog();
		CloseCoopStatusDialog();
		CloseTalk();
	}

	// 通信失敗した用のダイアログ
	public void OpenDialog( Dialog.Type type, App.Network.Error errorCode, Action<Dialog.Result> onComplete = null )
	{
		// The message is built from three parts: the mapped error text, the code formatted to
		// eight digits (error 42 gives "00000042"), and, for YesNo dialogs only, the retry suffix.
		string message = GetNetworkErrorMessage(errorCode);
		message += string.Format( Singleton< MessageManager >.I.GetMessage( Message.Common_msg.SYS_DIALOG_ERROR_CODE ), ((int)errorCode).ToString("D8"));
		if ( type == Dialog.Type.YesNo ) {
			message += Singleton< MessageManager >.I.GetMessage( Message.Common_msg.SYS_DIALOG_SUFFIX_RETRY );
		}
		this.OpenDialog( type, message, onComplete );
	}

	// ダイアログ
	public Boolean IsOpenDialog(){
		return m_Dialog.IsEnable();
	}
	public void OpenDialog( Dialog.Type type, string body, Action<Dialog.Result> onComplete = null, Boolean isEncoding = false )
	{
		m_Dialog.Open( type, body, onComplete, isEncoding );
	}

	public void CloseDialog( Dialog.Result result )
	{
		// Does nothing when the dialog is not enabled. The same guard is used by each of the Close
		// wrappers below.
		if( m_Dialog.IsEnable() == true ){
			m_Dialog.Close( result );
		}
	}

	// ダイアログイベント
	public Boolean IsOpenDialogEvent(){
		return m_DialogEvent.IsEnable();
	}
	public void OpenDialogEvent( Dialog.Type type, string body, Action<Dialog.Result> onComplete = null )
	{
		// The window type is read from InGameManager at the moment of opening.
		int win_type = Singleton< InGameManager >.I.dialogWindowType;

		m_DialogEvent.Open( type, body, onComplete, win_type );
	}

	public void CloseDialogEvent( Dialog.Result result )
	{
		if( m_DialogEvent.IsEnable() == true ){
			m_DialogEvent.Close( result );
		}
	}

	public void OpenContinueDialog( string body, Action<Dialog.Result> onComplete = null )
	{
		m_ContinueDialog.Open( Dialog.Type.YesNo, body, onComplete );
	}

	public void CloseContinueDialog(  )
	{
		if( m_ContinueDialog.IsEnable() == true ){
			// Clears m_CompleteHandle before closing with No. CloseDialog leaves the handle in
			// place.
			m_ContinueDialog.m_CompleteHandle = null;
			m_ContinueDialog.Close( Dialog.Result.No );
		}
	}

	public void OpenDefeatedDialog( Action<Dialog.Result> OnClosed = null )
	{
		m_DefeatedDialog.OnButtonClose = OnClosed;
		m_DefeatedDialog.Open();
	}

	public void OpenWaitForContinueDialog()
	{
		// A show time of float.MaxValue keeps the banner on screen until
		// CloseWaitForContinueDialog is called.
		UI_LineDialog.LineDialogOpenInfo lineInfo = new UI_LineDialog.LineDialogOpenInfo()
		{
			m_ShowTimeSec = float.MaxValue,
			m_BeginPosition = Vector3.up * 1300.0f,
			m_TargetPosition = Vector3.down * 250.0f,
			m_EndPosition = Vector3.down * 1300.0f,
		};
		m_WaitForContinueDialog.Open( Singleton< MessageManager >.I.GetMessage( Message.Common_msg.COOP_WAIT_FOR_CONTINUE ), lineInfo, null );
	}

	public void OpenNoContinueDialog()
	{
		// Same layout as OpenWaitForContinueDialog with a different message, shown in the same
		// m_WaitForContinueDialog instance.
		UI_LineDialog.LineDialogOpenInfo lineInfo = new UI_LineDialog.LineDialogOpenInfo()
		{
			m_ShowTimeSec = float.MaxValue,
			m_BeginPosition = Vector3.up * 1300.0f,
			m_TargetPosition = Vector3.down * 250.0f,
			m_EndPosition = Vector3.down * 1300.0f,
		};
		m_WaitForContinueDialog.Open( Singleton< MessageManager >.I.GetMessage( Message.Common_msg.COOP_NO_CONTINUE ), lineInfo, null );
	}

	public void CloseWaitForContinueDialog()
	{
		if( m_WaitForContinueDialog.IsEnable() == true )
		{
			m_WaitForContinueDialog.Close();
		}
	}

	public void OpenCoopContinueDialog( string userName, int jewelNum, int remainContinueCount, Action<UI_CoopContinueDialog.ButtonType> onButton = null, Action onComplete = null )
	{
		m_CoopContinueDialog.Open( userName, jewelNum, remainContinueCount, onButton, onComplete );
	}

	public void CloseCoopContinueDialog()
	{
		if( m_CoopContinueDialog.IsEnable() == true )
		{
			m_CoopContinueDialog.Close();
		}
	}

	public void OpenCoopRetireDialog( Action onButton = null, Action onComplete = null )
	{
		m_CoopRetireDialog.Open( onButton, onComplete );
	}

	public void CloseCoopRetireDialog()
	{
		if( m_CoopRetireDialog.IsEnable() == true )
		{
			m_CoopRetireDialog.Close();
		}
	}

	public void OpenCoopStatusDialog()
	{
		m_CoopStatusDialog.Open();
	}

	public void CloseCoopStatusDialog()
	{
		if( m_CoopStatusDialog.IsEnable() == true )
		{
			m_CoopStatusDialog.Close();
		}
	}

	/// <summary>
	/// Stores the callback and sets auto-destroy before Open. A literal null third argument matches
	/// both overloads, so callers must omit it or cast it.
	/// </summary>
	public UI_Talk OpenTalk( string fileName, GameObject owner, Action onComplete = null )
    {
		m_Talk.gameObject.SetActive(true);
        m_Talk.m_OnComplete = onComplete;
        m_Talk.m_AutoDestroy = true;
	    m_Talk.Open( fileName, owner );
        
        return m_Talk;
    }

	public UI_Talk OpenTalk(string fileName, GameObject owner, Action<bool> onComplete)
	{
		m_Talk.gameObject.SetActive( true );
		// This overload fills m_OnCompleteSkipCheck instead of m_OnComplete, and leaves the other
		// field as it was.
		m_Talk.m_OnCompleteSkipCheck = onComplete;
		m_Talk.m_AutoDestroy = true;
		m_Talk.Open( fileName, owner );
		
		return m_Talk;
	}

	public void CloseTalk()
	{
		// Both callbacks are nulled before Close, so this silent close does not call back into
		// whoever opened the talk.
		m_Talk.m_OnComplete = null;					// ぬるっと閉じるんで呼び出し元に帰らないようヌル流し
		m_Talk.m_OnCompleteSkipCheck = null;		// ぬるっと閉じるんで呼び出し元に帰らないようヌル流し
		m_Talk.Close();
		m_Talk.gameObject.SetActive(false);
	}

	public void OpenLineDialog( string text, Action onComplete = null )
	{
		OpenLineDialog( text, m_GlobalLineDialogOpenInfo, onComplete );
	}

	/// <summary>
	/// Any earlier banner tween is stopped and completed first. The banner is placed at the begin
	/// position, then moved to the target at constant speed. Its completion starts a second tween
	/// to the end after the show delay. With the defaults, the 1550-unit move at 2000 takes about
	/// 0.78 s, the hold lasts 2 s and the 1050-unit exit takes about 0.53 s.
	/// </summary>
	public void OpenLineDialog( string text, LineDialogOpenInfo info, Action onComplete = null )
	{
		iTween.StopAndCompleteByName( m_LineDialog.gameObject, "OpenLineDialog" );
		m_LineDialog.gameObject.SetActive( true );
		m_LineDialog.transform.localPosition = info.m_BeginPosition;
		m_LineDialogText.text = text;

		iTween.MoveTo( m_LineDialog.gameObject, iTween.Hash(
			"name", "OpenLineDialog",
			"position", info.m_TargetPosition,
			"speed", info.m_ScrollSpeed,
			"islocal", true,
			"easetype", info.m_InEaseType,
			"oncomplete", (Action)(() =>
			{
				// Both moves share the name "OpenLineDialog", so a stop by that name reaches
				// whichever move is running.
				iTween.MoveTo( m_LineDialog.gameObject, iTween.Hash(
					"name", "OpenLineDialog",
					"position", info.m_EndPosition,
					"delay", info.m_ShowTimeSec,
					"speed", info.m_ScrollSpeed,
					"islocal", true,
					"easetype", info.m_OutEaseType,
					"oncomplete", (Action)(() =>
					{
						// The callback runs before the banner is deactivated.
						if( onComplete != null )
						{
							onComplete();
						}
						m_LineDialog.gameObject.SetActive( false );
					})));
			})));
	}

	public void CloseLineDialog()
	{
		// Targets the shared "OpenLineDialog" tween name used by both moves.
		iTween.StopAndCompleteByName( m_LineDialog.gameObject, "OpenLineDialog" );
	}

	public void SetActiveLineDialog( bool value )
	{
		if( m_LineDialog != null )
		{
			// Toggles the banner directly and leaves any running tween alone.
			m_LineDialog.SetActive( value );
		}
	}

	public void OpenTouchEffect()
	{
		m_TouchEffect.gameObject.SetActive(true);
	}

	public void CloseTouchEffect()
	{
		m_TouchEffect.gameObject.SetActive(false);
	}

	public void OnClick( GameObject buttonObj )
	{
		string name = buttonObj.name;

		// Dispatches on the clicked object's name. OK and Yes both close with Yes, and any other
		// name is ignored.
		switch( name )
		{
		case "Button (OK) Dialog":
			CloseDialog( Dialog.Result.Yes );
			break;
		case "Button (Yes) Dialog":
			CloseDialog( Dialog.Result.Yes );
			break;
		case "Button (No) Dialog":
			CloseDialog( Dialog.Result.No );
			break;
		}
	}

public void ShowHintWindow( Boolean isShow, Boolean isText = false )
	{
		// The requested state is recorded even when nothing changes, for LoadHintImageAsync to
		// check later.
		m_bHint = isShow;

		// Returns early when the window is already in the requested state, so showing it again
		// does not pick a new hint.
		if( m_WindowHint.gameObject.activeSelf == isShow )
		{
			return;
		}

		if( isShow == false )
		{
			CloseHintWindow();
		}
		else
		{
			PutNewHint(isText);
		}
	}

    // すごくしずかにクローズします、アニメーションなし
	private void CloseHintWindow()
	{
		{
			if( m_WindowHint != null )
			{
				// Releases the resources loaded for the window, such as the hint image, before
				// hiding it.
				Singleton< ResourceManager >.I.Unload( m_WindowHint );
				m_WindowHint.gameObject.SetActive(false);
			}
		}
	}

	// ポップアニメを廃止
	private void PutNewHint(Boolean isText)
	{
		// The hint shown is HintIfQuestHas modulo the table length, for example 65 % 61 = 4. The
		// value must not be negative, because C# % keeps the sign.
		int selectHintId = Singleton<GlobalDataManager>.I.m_CommonSaveData.showParam.HintIfQuestHas % HintTable.Length;

		// The saved rotation counter is wrapped to 0 when it is out of range. If it equals the
		// chosen hint it advances by one: a counter of 4 with hint 4 becomes 5. The hint displayed
		// does not depend on the counter.
		if(Singleton<GlobalDataManager>.I.m_CommonSaveData.showParam.hint >= HintTable.Length)
		{
			Singleton<GlobalDataManager>.I.m_CommonSaveData.showParam.hint = 0;
		}

		if(Singleton<GlobalDataManager>.I.m_CommonSaveData.showParam.hint == selectHintId)
		{
			Singleton<GlobalDataManager>.I.m_CommonSaveData.showParam.hint = (Singleton<GlobalDataManager>.I.m_CommonSaveData.showParam.hint + 1) % HintTable.Length;
		}

		Message.Common_msg messageId = HintTable[selectHintId].msgId;

		Boolean isImageDownload = false;		// 画像のダウンロード

		// When isText is true, the hint is text only even for image-enabled entries.
		if( isText == false )
		{
			isImageDownload = HintTable[selectHintId].isImageDownLoad;
		}
		
		// Without an account token, or during the dream quest, HINT_31 is shown as text only.
		if( string.IsNullOrEmpty( Singleton< GlobalDataManager >.I.m_Account.token ) || Singleton< GlobalDataManager >.I.m_Tutorial.IsQuestDream() )
		{
			messageId = Message.Common_msg.HINT_31;
			isImageDownload = false;
		}

		m_LabelHint.text = Singleton< MessageManager >.I.GetMessage( messageId );
		// The previous image is released and cleared before the new hint, so a text-only hint
		// never shows a stale picture.
		Singleton< ResourceManager >.I.Unload( m_WindowHint );
		m_TextureHint.mainTexture = null;

		// The image path lays the window out when loading finishes. The text path lays it out now.
		if( isImageDownload == true ) {
			LoadHintImage(selectHintId);
		} else {
			UpdateTipsWindowSizePosition();
		}
	}

	private void LoadHintImage(int index)
	{
		// Stored for the coroutine, which is started by name and takes no argument.
		m_HintId = index;

		string routineName = "LoadHintImageAsync";

		// Stopping by name first means a new request replaces a pending load instead of running
		// beside it.
		StopCoroutine(routineName);
		StartCoroutine(routineName);
	}

	private IEnumerator LoadHintImageAsync()
	{
		Boolean bSuccess = false;
		Boolean bError = false;

		// The index is padded to three digits, so index 7 loads img_hint007.png.
		string path = "TexturesDL/Tips/img_hint" + m_HintId.ToString( "000" ) + ".png";
		Singleton< ResourceManager >.I.LoadAsyncRequest( path, m_WindowHint , (AssetModel r) =>
		{
			Texture2D t = r.asset as Texture2D;

			if( t != null )
			{
				bSuccess = true;

				if( m_TextureHint != null )
				{
					m_TextureHint.mainTexture = t;
				}
			}
			else
			{
				bError = true;
			}
		}
		, true, false, false);

		// Polls once per frame until the callback reports either a texture or a failure.
		while( bSuccess == false && bError == false)
		{
			yield return null;
		}

		// On failure, layout never runs, so the window is not activated for this hint.
		if( bError == true ) {
			yield break;
		}

		// Lays the window out only if the hint is still wanted, because layout activates the
		// window.
		if (m_bHint) {
			UpdateTipsWindowSizePosition();
		}
	}

	public void SetNextNoImageHint() {
		// Clamps the counter into range, then steps forward until it reaches an entry without an
		// image, at most one pass over the table. From 1, entries 1 to 6 have images, so it stops
		// at 7.
		Singleton<GlobalDataManager>.I.m_CommonSaveData.showParam.hint = Mathf.Clamp(Singleton<GlobalDataManager>.I.m_CommonSaveData.showParam.hint, 0, HintTable.Length-1);
		for( int i = 0; HintTable[Singleton<GlobalDataManager>.I.m_CommonSaveData.showParam.hint].isImageDownLoad && i < HintTable.Length; ++i ) {
			Singleton<GlobalDataManager>.I.m_CommonSaveData.showParam.hint = (Singleton<GlobalDataManager>.I.m_CommonSaveData.showParam.hint + 1 ) % HintTable.Length;
		}
	}

	public void ShowAndRotateTipsForBulkDownload( int index, Boolean imageTips )
	{
		// Calls made while an image is loading are dropped rather than queued.
		if (isTipsImageLoading) {
			return;
		}

		// The index wraps over the 20 bulk entries: 27 % 20 = 7, which selects HintTable[30].
		int selectHintId = BulkDownloadTips[index % BulkDownloadTips.Length];
		Tips hint = HintTable[selectHintId];

		// The image path is taken only when the entry has an image and imageTips is true. The text
		// is swapped inside the callback, so the label and picture change together.
		if (hint.isImageDownLoad && imageTips != false) {
			isTipsImageLoading = true;
			Singleton< ResourceManager >.I.LoadAsyncRequest( "TexturesDL/Tips/img_hint" + selectHintId.ToString( "000" ) + ".png", m_WindowHint , (AssetModel r) =>
				{
					m_LabelHint.text = Singleton< MessageManager >.I.GetMessage(hint.msgId);
					Singleton< ResourceManager >.I.Unload( m_WindowHint );
					m_TextureHint.mainTexture = null;
					Texture2D t = r.asset as Texture2D;
					if( t != null && m_TextureHint != null )
					{
						m_TextureHint.mainTexture = t;
					}
					// Runs even when no texture arrived, which gives the text-only layout, and
					// then allows the next rotation.
					UpdateTipsWindowSizePosition();
					isTipsImageLoading = false;
				}, true, false, true);
		} else {
			// The text-only path releases any earlier image and lays the window out at once.
			m_LabelHint.text = Singleton< MessageManager >.I.GetMessage(hint.msgId);
			Singleton< ResourceManager >.I.Unload( m_WindowHint );
			m_TextureHint.mainTexture = null;
			UpdateTipsWindowSizePosition();
		}
	}

	/// <summary>
	/// Stacks the image and label downward from y -49 and sizes the hint frame to fit them.
	/// </summary>
	private void UpdateTipsWindowSizePosition() {

		if( m_WindowHint != null )
		{
			m_WindowHint.gameObject.SetActive(true);
		}
		if( m_TextureHint != null )
		{
			if( m_TextureHint.mainTexture != null )
			{
				m_TextureHint.gameObject.SetActive(true);
				m_TextureHint.MakePixelPerfect();
				m_TextureHint.transform.localPosition = new Vector3(0, -49, 0);
				// The label sits 24 units below the image. An image 200 high at -49 puts the label
				// at -49 - 200 - 24 = -273.
				m_LabelHint.transform.localPosition = m_TextureHint.transform.localPosition + new Vector3(0, -m_TextureHint.height - 24.0f, 0);
			}
			else
			{
				m_TextureHint.gameObject.SetActive(false);
				m_LabelHint.transform.localPosition = new Vector3(0, -49, 0);
			}
		}

		if( m_WindowHint != null )
		{
			// Height is |label y - (label height + 48)|. A label at -273 that is 60 high gives
			// |-273 - 108| = 381, so the frame is 381 high and placed at y 190.5. For text only,
			// with the label at -49, the result is 157 and the frame sits at 78.5.
			float h = Mathf.Abs(m_LabelHint.transform.localPosition.y - (m_LabelHint.height+48.0f));
			m_WindowHint.height = (int)h;
			m_WindowHint.transform.localPosition = new Vector3(0, h * 0.5f, 0);
		}
	}

	public static String GetNetworkErrorMessage(App.Network.Error errorCode) {
		string errorSignature = string.Empty;
		Message.Common_msg messageId;
		// Maps an error code to a message name. The listed codes, None included, share
		// "ERR_COMUNICATION", TimeOut uses "ERR_TIMEOUT", and any other code uses its own enum
		// name.
		switch (errorCode) {
		case App.Network.Error.SignatureIsNull:
		case App.Network.Error.VerifySignatureFailed:
		case App.Network.Error.InvalidSignature:
		case App.Network.Error.Unknown:
		case App.Network.Error.InvalidURL:
		case App.Network.Error.NullRequest:
		case App.Network.Error.DecodeFailed:
		case App.Network.Error.EmptyRecord:
		case App.Network.Error.AssetNotFound:
		case App.Network.Error.AssetLoadFailed:
		case App.Network.Error.DecryptFailed:
		case App.Network.Error.DecryptResponceIsNull:
		case App.Network.Error.None:
		case App.Network.Error.UncompressFailed:
		case App.Network.Error.DebugForceError:
		case App.Network.Error.DetectHttpError:
		case App.Network.Error.DetectAssetHttpError:
			errorSignature = "ERR_COMUNICATION";
			break;
		case App.Network.Error.TimeOut:
			errorSignature = "ERR_TIMEOUT";
			break;
		default:
			errorSignature = errorCode.ToString();
			break;
		}

		messageId = Message.Common_msg.ERR_UNKNOWN;
		// Enum.Parse throws when no Common_msg member has that name, and the catch then falls back
		// to ERR_UNKNOWN.
		try {
			messageId = (Message.Common_msg)Enum.Parse( typeof(Message.Common_msg), errorSignature );
		} catch {
			messageId = Message.Common_msg.ERR_UNKNOWN;
		}

		string message = Singleton< MessageManager >.I.GetMessage( messageId );
		// An empty text for the parsed id also falls back to the ERR_UNKNOWN text.
		if (string.IsNullOrEmpty (message)) {
			message = Singleton< MessageManager >.I.GetMessage( Message.Common_msg.ERR_UNKNOWN );
		}
		return message;
	}

	public Boolean IsOpenItemsDialog(){
		return m_ItemsDialog.IsEnable();
	}
	public void OpenItemsDialog( Dialog.Type type, string title, string body, List<GlobalDataManager.Item> items, Action<Dialog.Result> onComplete = null ) {
		m_ItemsDialog.Open (type, title, body, items, onComplete);
	}

	public void CloseItemsDialog( Dialog.Result result )
	{
		if( m_ItemsDialog.IsEnable() == true ){
			// Clears the handle before closing, as CloseContinueDialog does, and passes the given
			// result through.
			m_ItemsDialog.m_CompleteHandle = null;
			m_ItemsDialog.Close( result );
		}
	}

	public Boolean IsOpenScrollDialog(){
		return m_ScrollDialog.IsEnable();
	}

	public void OpenScrollDialog( string title, string body, Action onComplete = null ) {
		m_ScrollDialog.Open (title, body, onComplete );
	}

	public void CloseScrollDialog( ) {
		if( m_ScrollDialog.IsEnable() == true ){
			// Clears the handle before closing, as the items and continue dialogs do.
			m_ScrollDialog.m_CompleteHandle = null;
			m_ScrollDialog.Close();
		}
	}
}
