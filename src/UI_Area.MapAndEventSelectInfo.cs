/*
 * Holds the inspector-set state and tween routines for three area screens: the area map with its
 * blur transition, an event location list, and a location's quest list. MapInfo blurs the 3D map
 * into a render texture and back by tweening one value that drives both the BlurEffect spread and
 * the overlay texture's alpha. CreateBlurRtTexture links the render camera to a texture that those
 * blur tweens then show. EventSelectInfo and LocationInfo push their title, buttons and list items
 * off their default positions, then tween them back with a per-index delay, calling the caller's
 * onComplete from a chosen item's tween. Their exit routines slide the same objects away again;
 * EventSelectInfo speeds its exit up with a private timescale.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using System.Linq;

/// <summary>
/// UI制御：エリア
/// </summary>
public partial class UI_Area : UIController
{
	#region "Definitions"

	/// <summary>
	/// エリア名表示
	/// </summary>
	public partial class ChapterTitleInfo
	{
		/// <summary>
		/// Tween settings for the chapter title, grouped by phase: title entry, a hold time, title
		/// exit, then background exit.
		/// </summary>
		[SerializeField]
		public float m_EaseTimeTitleIn = 0.5f;
		[SerializeField]
		public iTween.EaseType m_EaseTypeTitleIn = iTween.EaseType.linear;
		[SerializeField]
		public float m_KeepTime = 1.2f;
		[SerializeField]
		public float m_EaseTimeTitleOut = 0.8f;
		[SerializeField]
		public iTween.EaseType m_EaseTypeTitleOut = iTween.EaseType.linear;
		[SerializeField]
		public float m_EaseTimeBGOut = 0.8f;
		[SerializeField]
		public iTween.EaseType m_EaseTypeBGOut = iTween.EaseType.linear;
	}

	/// <summary>
	/// マップ情報
	/// </summary>
	[Serializable]
	public class MapInfo
	{
		/// <summary>
		/// イベント場所情報
		/// </summary>
		public class MapEvent
		{
			/// <summary>
			/// Location number of one map event, kept in m_Events; the parameterless constructor
			/// leaves it at 0.
			/// </summary>
			public int m_LocationNo;        // 場所番号

			/// <summary>
			/// デフォルト
			/// </summary>
			public MapEvent()
			{
			}

			/// <summary>
			/// 生成
			/// </summary>
			/// <param name="locationNo">場所番号</param>
			public MapEvent(int locationNo)
			{
				this.m_LocationNo = locationNo;
			}
		}

		public GameObject		m_Buttons;
		public UIButton			m_ButtonWorld;
		public UIButton			m_ButtonEventExit;

		public UIButton			m_ButtonCoop;
		public UIButton			m_ButtonCrusade;
		public UIButton			m_ButtonExplore;
		public GameObject		m_ButtonTownMission;

		public UILabel			m_LabelExploreBadge;
		public GameObject		m_ExploreBadgeObj;

		public UI_EventBanner	m_EventBanner;
		public QuestListModel.Param.Banner m_Banner;
		public UIPanel			m_3DRoot;
		public Camera			m_3DCamera;
		/// <summary>
		/// Its BlurEffect component is what AnimateToForWard and AnimateFromForWard drive, and its
		/// target texture is set by CreateBlurRtTexture.
		/// </summary>
		public Camera			m_3DCameraRenderTexture;		// レンダーテクスチャ用カメラ
		public Camera			m_2DCamera;
		public UITexture		m_BG;							// 背景(全てのエリア共通の空画像)
		public GameObject		m_scrollView;
		public UITexture		m_Map;							// マップテクスチャ
		public UITexture		m_Holizon;						// マップ上テクスチャ
		public float			m_PinchThreshold = 1.0f;		// ピンチでないと判定するずれ量

		public RenderTexture	m_BlurRtRes;					// RenderTextureの実体
		/// <summary>
		/// Shows m_BlurRtRes over the map; its alpha is tweened together with the blur spread.
		/// </summary>
		public UITexture		m_BlurRT;						// 作成したぼかしテクスチャ
		public UITexture		m_BlurBack;						// ぼかし後の背景

		// キャラクター表示
		public GameObject		m_CharacterAdjust;				// キャラ座標調整用
		public float			m_CharaSlantDefault = -66;		// 傾き量(エリアデフォルト)
		public float			m_CharaSlantSpecify = -45;		// 傾き量(指定地形)
		/// <summary>
		/// Compared against the current area's id in IsSpecifyArea to choose the character slant.
		/// </summary>
		public int				m_SpecifyAreaID = 7;			// 指定エリアID(海底遺跡)
		private int				m_XmasAreaID = 1000031;		// クリスマスエリアのID
		public Vector3			m_TestCharaPosAdjust = new Vector3(40.0f, -40.0f, 0.0f);		// テスト用キャラクター座標補正
		public iTweenPath		m_TweenPath;					// パス移動コンポーネント
		public Player			m_Character;						// ユーザーキャラクター
		public GameObject		m_EpicBoss;
		public Collider			m_FrontalCollider;

		// Animation
		[SerializeField]
		public float				m_EaseTimeBlurIn = 0.3f;
		[SerializeField]			
		public iTween.EaseType	m_EaseTypeBlurIn = iTween.EaseType.linear;
		[SerializeField]			
		public float				m_EaseTimeBlurOut = 0.2f;
		[SerializeField]			
		public iTween.EaseType	m_EaseTypeBlurOut = iTween.EaseType.linear;

		private string			mBlurShaderName = "Hidden/BlurEffectConeTap";

		/// <summary>
		/// 指定地形か
		/// </summary>
		public bool IsSpecifyArea
		{
			// Read from GlobalDataManager on each access, so the result follows area changes
			// without any cached value.
			get { return GlobalDataManager.I.m_CurrentArea.areaId == m_SpecifyAreaID; }
		}

		/// <summary>
		/// クリスマスエリアか
		/// </summary>
		public bool IsXmasArea
		{
			get { return GlobalDataManager.I.m_CurrentArea.areaId == m_XmasAreaID; }
		}

		/// <summary>
		/// 傾き量(指定地形に応じて変更)
		/// </summary>
		public float m_CharaSlant
		{
			// With the defaults, area 7 gives -45 and any other area gives -66.
			get { return (this.IsSpecifyArea) ? this.m_CharaSlantSpecify : this.m_CharaSlantDefault; }
		}

		public List<MapEvent> m_Events = new List<MapEvent>();

		/// <summary>
		/// テクスチャを未設定に戻す.
		/// </summary>
		public void ResetTexture()
		{
			// Only the references are cleared; the textures themselves are not destroyed here.
			m_BG.mainTexture = null;
			m_Map.mainTexture = null;
			m_Holizon.mainTexture = null;
		}

		/// <summary>
		/// Reverses AnimateToForWard: the blur and the overlay alpha fall together from 1 to 0,
		/// then the blur is disabled, the overlay hidden and the 2D camera shown before onComplete
		/// is invoked, so onComplete must not be null.
		/// </summary>
		public void AnimateFromForWard(Action onComplete)
		{
			float		time		= m_EaseTimeBlurOut;
			BlurEffect	blur3d		= m_3DCameraRenderTexture.gameObject.GetComponent<BlurEffect>();

			m_3DCameraRenderTexture.gameObject.SetActive( true );
			// The static blurred background is hidden so the live render-texture view is what
			// fades out.
			m_BlurBack.gameObject.SetActive( false );
			// ぼかしシェーダ取得
			blur3d.blurShader = Shader.Find( mBlurShaderName );
			blur3d.blurSpread = 1.0f;
			blur3d.iterations = 3;
			
			// Matches the tween's from value, so the first frame does not jump.
			m_BlurRT.alpha = 1.0f;

			// One tweened value serves as both blur spread and alpha, so at halfway both are 0.5.
			Action<float>	onUpdate
			    =	( float val ) =>
					{
						blur3d.blurSpread	= val;
						m_BlurRT.alpha		= val;
					};

			Action			oncomplete
				=	() =>
					{
						blur3d.enabled = false;
						m_BlurRT.gameObject.SetActive( false );
						m_2DCamera.gameObject.SetActive( true );
						
						onComplete();
					};
			
			// iTween runs the tween on the blur camera's GameObject; the numbers go 1 to 0 over
			// m_EaseTimeBlurOut seconds.
			iTween.ValueTo( blur3d.gameObject,
				iTween.Hash( "from", 1,
							 "to", 0, 
							 "time", time,
							 "easeType", m_EaseTypeBlurOut,
							 "oncomplete", oncomplete,
							 "onupdate", onUpdate ));
		}

		/// <summary>
		/// Turns blur on with spread and overlay alpha at 0, tweens both to 1, then stops the
		/// render camera and shows m_BlurBack before calling onComplete.
		/// </summary>
		public void AnimateToForWard(Action onComplete)
		{
			float		time		= m_EaseTimeBlurIn;
			BlurEffect	blur3d		= m_3DCameraRenderTexture.gameObject.GetComponent<BlurEffect>();

			m_3DCameraRenderTexture.gameObject.SetActive( true );
			blur3d.enabled = true;
			m_BlurRT.gameObject.SetActive( true );
			m_BlurBack.gameObject.SetActive( false );
			// The 2D camera stays off until AnimateFromForWard turns it back on at its end.
			m_2DCamera.gameObject.SetActive( false );
			// ぼかしシェーダ取得
			blur3d.blurShader = Shader.Find( mBlurShaderName );
			blur3d.blurSpread = 0.0f;
			blur3d.iterations = 3;
			
			m_BlurRT.alpha = 0.0f;

			Action<float>	onUpdate
			    =	( float val ) =>
					{
						blur3d.blurSpread	= val;
						m_BlurRT.alpha 		= val;
					};

			Action			oncomplete
				=	() =>
					{
						// Once fully blurred, the render camera no longer has to run, and
						// m_BlurBack stands in for its output.
						m_3DCameraRenderTexture.gameObject.SetActive( false );
						m_BlurBack.gameObject.SetActive( true );
						
						onComplete();
					};

			
			iTween.ValueTo( blur3d.gameObject,
				iTween.Hash( "from", 0,
							 "to", 1, 
							 "time", time,
							 "easeType", m_EaseTypeBlurIn,
							 "oncomplete", oncomplete,
							 "onupdate", onUpdate ));

		}

		public void AnimateFromBackWard(Action onComplete)
		{
		}

		public void AnimateToBackWard(Action onComplete)
		{
		}

		/// <summary>
		/// ぼかしRT用のテクスチャを作成する.
		/// </summary>
		public void CreateBlurRtTexture()
		{
			/// 前のテクスチャがあれば削除.
			DestroyBlurRtTexture();

			/// メモリを指定して作成.
			m_BlurRtRes = new RenderTexture( 1024, 1024, 24, RenderTextureFormat.ARGB32 );
			
			// The camera now draws into the new 1024 by 1024 texture, and m_BlurRT displays that
			// same texture.
			Camera	rt		= m_3DCameraRenderTexture.gameObject.GetComponent<Camera>();
			rt.targetTexture	= m_BlurRtRes;
			m_BlurRT.mainTexture	= m_BlurRtRes;
		}
		
		/// <summary>
		/// ぼかしRT用のテクスチャを破棄する.
		/// </summary>
		public void DestroyBlurRtTexture()
		{
			Camera	rt		= m_3DCameraRenderTexture.gameObject.GetComponent<Camera>();

			// A second call finds m_BlurRtRes null and only clears the references again.
			if( m_BlurRtRes != null )
			{
				GameObject.Destroy( m_BlurRtRes );
			}
			m_BlurRtRes	= null;

			// With no target texture the camera renders to the screen again, and the overlay no
			// longer points at the destroyed texture.
			rt.targetTexture		= null;
			m_BlurRT.mainTexture = null;
		}
		
	}

	/// <summary>
	/// イベントLocation選択情報
	/// </summary>
	[Serializable]
	public class EventSelectInfo : IHasLocationPrefabObject
	{
		public UIPanel		m_EventLocationList;				// エリアリストパネル
		public UILabel		m_LabelNotFound;
		
		public List<UITexture>	m_TextureAdvertiseBG		= new List<UITexture>();	// エリア広告背景画像
		public List<BoxCollider> m_ColliderAdvertiseBG		= new List<BoxCollider>();	// エリア広告背景コライダー

		// Animation
		public iTween.EaseType	m_EaseTypeImageOut;
		public iTween.EaseType	m_EaseTypeBGOut;
		public iTween.EaseType	m_EaseTypeListItemOut;
		public iTween.EaseType	m_EaseTypeTitleOut;
		public iTween.EaseType	m_EaseTypeButtonOut;
		
		public iTween.EaseType	m_EaseTypeImageIn;
		public iTween.EaseType	m_EaseTypeBGIn;
		public iTween.EaseType	m_EaseTypeListItemIn;
		public iTween.EaseType	m_EaseTypeTitleIn;
		public iTween.EaseType	m_EaseTypeButtonIn;

		public float			m_EaseTimeImageOut;
		public float			m_EaseTimeBGOut;
		public float			m_EaseTimeListItemOut;
		public float			m_EaseTimeTitleOut;
		public float			m_EaseTimeButtonOut;
		
		public float			m_EaseTimeImageIn;
		public float			m_EaseTimeBGIn;
		public float			m_EaseTimeListItemIn;
		public float			m_EaseTimeTitleIn;
		public float			m_EaseTimeButtonIn;
		
		/// <summary>
		/// Seconds added per list index, so with 0.05 the item at index 4 starts 0.2 s after the
		/// first.
		/// </summary>
		public float			m_DelayTimeListItem;
		public float			m_EaseTitleLeft;
		public float			m_EaseListItemRight;
		public float			m_EaseListItemLeft;
		public float			m_EaseButtonDown;
		public float			m_EaseBGDown;

		/// <summary>
		/// アニメーション対象
		/// </summary>
		public GameObject			m_LocationName;
		public GameObject			m_WindowImageBG;
		public GameObject			m_WindowImage;
		public GameObject			m_WindowList;
		public GameObject			m_BtnBack;
		public UISprite				m_ColliderBG;

		public GameObject			CommonBG;
		public int					CommonBGHeight;

		/// <summary>
		/// ボタン類の座標(デフォルト)
		/// </summary>
		public Vector3				m_BtnBackPos;
		public Vector3				m_BtnDetailPos;
		public Vector3				m_WindowListPos;

		// LocationParam List
		public List<UI_EventLocationListItem>	m_EventLocationListItems = new List<UI_EventLocationListItem>();

		/// <summary>
		/// イベント開催中お知らせURL
		/// </summary>
		public String	NewsUrl = String.Empty;

		/// <summary>
		/// リスト順序のCount数
		/// </summary>
		public int		EventLocationListItemTweenCount = 5;

		/// <summary>
		/// パネル
		/// </summary>
		public UIPanel		m_QuestList;						// クエストリストパネル

		/// <summary>
		/// 表示クエスト開始インデックス
		/// </summary>
		public int				m_ShowParamIndex;

		/// <summary>
		/// ロケーションの名前の下地画像を背景サイズから算出するための情報
		/// </summary>
		public UISprite	m_SpriteNameBG;
		public UILabel	m_LabelName;

		/// <summary>
		/// ロケーション背景
		/// </summary>
		public UITexture		m_TextureImage;						// 背景(場所毎のビル画像)
		public RenderTexture	m_RenderTexture;					// 背景3D
		public Shader			m_RenderShader;						// 背景3D表示用シェーダー
		
		/// <summary>
		/// クエスト一覧
		/// </summary>
		public List<UI_QuestListItem>	m_QuestListItems = new List<UI_QuestListItem>();

		/// <summary>
		/// Multiplies the exit times and delays in AnimateToForward; a 0.5 s item tween becomes 0.2
		/// s.
		/// </summary>
		private float timescale = 0.4f;

		/// <summary>
		/// ロケーションのプレハブGameObject
		/// </summary>
		public GameObject LocationPrefabObject { get; set; }

		/// <summary>
		/// エリアロケーションリスト初期アニメーション
		/// </summary>
		public void AnimateFromBackWard( Action onComplete )
		{
			/// リストのアニメーション
			m_BtnBack.transform.localPosition					 = m_BtnBackPos		+ Vector3.down		* m_EaseButtonDown;
			// The shift is relative to the current position, but the tween below targets local x
			// 0, so the title ends at x 0 whatever the offset.
			m_LocationName.transform.localPosition				+= Vector3.left		* m_EaseTitleLeft;
			foreach (var value in m_EventLocationListItems.Select((v, i) => new { v, i }))
			{
				// Only the first EventLocationListItemTweenCount items are pushed right; later
				// ones keep their x but are still tweened to x 0 below.
				if (value.i < EventLocationListItemTweenCount)
				{
					value.v.transform.localPosition += Vector3.right * m_EaseListItemRight;
				}
			}

			iTween.MoveTo( m_LocationName,
							 iTween.Hash( "x", 0,
										  "islocal", true,		// ローカル座標でのアニメーションです
										  "time", m_EaseTimeTitleIn,
										  "easetype", m_EaseTypeTitleIn ));

			/// 全アニメーション正常終了時処理

			Action CompleteSafe = () =>
			{
				/// iTweenを止める
				iTween.Stop( m_BtnBack);
				// Stopping these tweens halts any item or back-button move still running, leaving
				// that object where it is.
				foreach( var item in m_EventLocationListItems )
				{
					iTween.Stop( item.gameObject );
				}
				
				onComplete();
			};
			
			/// ボタン.ダミー
			Action nop = () =>
			{
			};

			// An empty list completes at once, while the back-button tween below still starts.
			if (m_EventLocationListItems.Count < 1)
			{
				CompleteSafe();
			}
			else
			{
				/// ダミー終了位置
				var NumEnd = m_EventLocationListItems.Count >=
					EventLocationListItemTweenCount
					? EventLocationListItemTweenCount - 1
					: m_EventLocationListItems.Count - 1;

				/// ボタン
				foreach (var item in m_EventLocationListItems.Select((v, i) => new { v, i }))
				{
					// Items whose index is at least NumEnd carry CompleteSafe; with 3 items NumEnd
					// is 2, so only the last, most delayed item calls it.
					iTween.MoveTo(
						item.v.gameObject,
						iTween.Hash(
							"x", 0,
							"islocal", true,// ローカル座標でのアニメーションです
							"time", m_EaseTimeListItemIn,
							"delay", m_DelayTimeListItem * item.i,
							"easetype", m_EaseTypeListItemIn,
							"oncomplete", (item.i >= NumEnd) ? CompleteSafe : nop)
						);
				}
			}
			// This tween has no callback, so completion depends only on the item tweens.
			iTween.MoveTo( m_BtnBack.gameObject,
							 iTween.Hash( "position", m_BtnBackPos,
										  "islocal", true,		// ローカル座標でのアニメーションです
										  "time", m_EaseTimeButtonIn
											));
		}

		/// <summary>
		/// No exit animation: the caller is called back at once.
		/// </summary>
		public void AnimateToBackward( Action onComplete )
		{
			onComplete();
		}

		/// <summary>
		/// エリアロケーションリスト退場アニメーション
		/// </summary>
		public void AnimateToForward( Action onComplete )
		{
			Vector3 cshift = Vector3.left * m_EaseListItemLeft;

			/// 全アニメーション正常終了時処理
			Action EndFunc = () =>
			{
				/// iTweenを止める
				iTween.Stop( m_BtnBack);
				foreach( var item in m_EventLocationListItems )
				{
					iTween.Stop( item.gameObject );
				}

				onComplete();
			};
			
			
			/// ボタン.ダミー
			Action nop = () =>
			{
			};
			
			/// ダミー終了位置
			var NumEnd = m_EventLocationListItems.Count >= EventLocationListItemTweenCount ? EventLocationListItemTweenCount - 1 : m_EventLocationListItems.Count - 1;

			// With no items the callback runs here, and the loop below has nothing to tween.
			if( m_EventLocationListItems.Count < 1 )
			{
				EndFunc();
			}
			
			/// ボタン
			foreach (var item in m_EventLocationListItems.Select((v, i) => new { v, i }))
			{
				// The target is relative: an item at x 0 with m_EaseListItemLeft of 600 slides to
				// -600.
				float x = item.v.gameObject.transform.localPosition.x + cshift.x;
				
				// Time and delay are both scaled by timescale, so the exit runs at 0.4 of the
				// entry's pace settings.
				iTween.MoveTo(
					item.v.gameObject,
					iTween.Hash(
						"x", x,
						"islocal", true,		// ローカル座標でのアニメーションです
						"time", m_EaseTimeListItemOut * timescale,
						"delay", m_DelayTimeListItem * item.i * timescale,
						"easetype", m_EaseTypeListItemOut ,
						"oncomplete", (item.i >= NumEnd) ? EndFunc : nop ));
			}
			// Battle BackButton
			iTween.MoveTo( m_BtnBack.gameObject,
							 iTween.Hash( "position", m_BtnBackPos + Vector3.down *		m_EaseButtonDown,
										  "islocal", true,		// ローカル座標でのアニメーションです
										  "time", m_EaseTimeButtonOut  * timescale,
										  "easetype", m_EaseTypeButtonOut
										));
		}

		/// <summary>
		/// No animation: the caller is called back at once.
		/// </summary>
		public void AnimateFromForward( Action onComplete )
		{
			onComplete();
		}

		/// <summary>
		/// 初期配置とアニメーションパラメータに使用するデフォルトポジションをセットする.
		/// </summary>
		public void SetupDefaultPos()
		{
			// Must run while the objects sit at their rest layout; if called after an offset, that
			// offset becomes the target of later tweens.
			m_BtnBackPos		= m_BtnBack.transform.localPosition;
			m_WindowListPos		= m_WindowList.transform.localPosition;
		}

		/// <summary>
		/// ロケーション名をリソースから設定する.
		/// </summary>
		public void SetLocationName( string locationName )
		{
			m_LabelName.text		= locationName;
			// The backing width follows the text: a 200-wide label gives 350, clamped to 450; 400
			// gives 550; 500 gives 650, clamped to 600.
			var		nameSpriteWidth	= Mathf.Clamp( 150 + m_LabelName.width, 450, 600 );			// 文字の横サイズに合わせる
			m_SpriteNameBG.width	= nameSpriteWidth;
		}

		/// <summary>
		/// Read-only access to the serialized background fields.
		/// </summary>
		public UITexture TextureImage
		{
			get { return m_TextureImage; }
		}

		public RenderTexture RenderTexture
		{
			get { return m_RenderTexture; }
		}

		public Shader RenderShader
		{
			get { return m_RenderShader; }
		}

	}

	/// <summary>
	/// ロケーション情報
	/// </summary>
	[Serializable]
	public partial class LocationInfo : IHasLocationPrefabObject
	{
		/// <summary>
		/// ロケーションのプレハブGameObject
		/// </summary>
		public GameObject LocationPrefabObject { get; set; }

		// Animation
		public iTween.EaseType	m_EaseTypeImageOut;
		public iTween.EaseType	m_EaseTypeBGOut;
		public iTween.EaseType	m_EaseTypeListItemOut;
		public iTween.EaseType	m_EaseTypeTitleOut;
		public iTween.EaseType	m_EaseTypeButtonOut;
		
		public iTween.EaseType	m_EaseTypeImageIn;
		public iTween.EaseType	m_EaseTypeBGIn;
		public iTween.EaseType	m_EaseTypeListItemIn;
		public iTween.EaseType	m_EaseTypeTitleIn;
		public iTween.EaseType	m_EaseTypeButtonIn;

		public float			m_EaseTimeImageOut;
		public float			m_EaseTimeBGOut;
		public float			m_EaseTimeListItemOut;
		public float			m_EaseTimeTitleOut;
		public float			m_EaseTimeButtonOut;
		
		public float			m_EaseTimeImageIn;
		public float			m_EaseTimeBGIn;
		public float			m_EaseTimeListItemIn;
		public float			m_EaseTimeTitleIn;
		public float			m_EaseTimeButtonIn;
		
		public float			m_DelayTimeListItem;
		public float			m_EaseTitleLeft;
		public float			m_EaseListItemRight;
		public float			m_EaseListItemLeft;
		public float			m_EaseButtonDown;
		public float			m_EaseBGDown;

		/// <summary>
		/// アニメーション対象
		/// </summary>
		public GameObject		m_LocationName;
		public GameObject		m_WindowImageBG;
		public GameObject		m_WindowImage;
		public GameObject		m_WindowList;
		public GameObject		m_BtnBack;
		public GameObject		m_BtnDetail;
		public GameObject		m_ObjWarnNoQuest;				// クエスト無し時表示メッセージ
		public UISprite			m_ColliderBG;

		public GameObject		m_BtnMultibattle;

		public HelperViewInfo	nextHelperViewInfo;

		public GameObject		CommonBG;
		public int				CommonBGHeight;

		public Transform m_DropWeaponLocator;
		/// <summary>
		/// Position the drop-weapon locator is put back to before its slide-in tween in
		/// AnimateFromBackWard.
		/// </summary>
		private Vector3 m_DropWeaponLocatorDefaultPosition;

		/// <summary>
		/// ボタン類の座標(デフォルト)
		/// </summary>
		public Vector3				m_BtnBackPos;
		public Vector3				m_BtnDetailPos;
		public Vector3				m_WindowListPos;

		public List<QuestModel.Param>	m_Quests			= new List<QuestModel.Param>();

		/// <summary>
		/// リスト順序のCount数
		/// </summary>
		public int		QuestListItemTweenCount = 5;

		/// <summary>
		/// パネル
		/// </summary>
		public UIPanel		m_QuestList;						// クエストリストパネル

		/// <summary>
		/// 表示クエスト開始インデックス
		/// </summary>
		public int				m_ShowParamIndex;

		/// <summary>
		/// ロケーションの名前の下地画像を背景サイズから算出するための情報
		/// </summary>
		public UISprite	m_SpriteNameBG;
		public UILabel	m_LabelName;

		
		/// <summary>
		/// ロケーション背景
		/// </summary>
		public UITexture		m_TextureImage;						// 背景(場所毎のビル画像)
		public RenderTexture	m_RenderTexture;					// 背景3D
		public Shader			m_RenderShader;						// 背景3D表示用シェーダー
		
		// クエスト一覧
		public List<UI_QuestListItem>	m_QuestListItems = new List<UI_QuestListItem>();

		/// <summary>
		/// While true, AnimateToBackward skips every exit tween and only hides the no-quest message
		/// before calling back.
		/// </summary>
		private bool m_isShorcutAnimationBackward = true;

		private float timescale = 0.4f;

		/// <summary>
		/// エリアロケーションリスト初期アニメーション
		/// </summary>
		public void AnimateFromBackWard( Action onComplete, bool locationImageFade = true )
		{
			/// リストのアニメーション
			m_WindowList.transform.localPosition				= m_WindowListPos	+ Vector3.down		* m_EaseBGDown;
			m_BtnBack.transform.localPosition					 = m_BtnBackPos		+ Vector3.down		* m_EaseButtonDown;
			m_BtnDetail.transform.localPosition					 = m_BtnDetailPos	+ Vector3.down		* m_EaseButtonDown;
			m_LocationName.transform.localPosition				+= Vector3.left		* m_EaseTitleLeft;
			// Unlike EventSelectInfo, every quest item is pushed right here, not only the first
			// QuestListItemTweenCount.
			foreach( var item in m_QuestListItems )
			{
				item.transform.localPosition	+= Vector3.right * m_EaseListItemRight;
			}

			/// 背景のアニメーション
			m_ColliderBG.color = new Color( 0.0f, 0.0f, 0.0f, 0.0f );

			Action<float> UpdateLocation;

			// With locationImageFade false the image keeps its current alpha, so an image already
			// on screen is not faded in again.
			if( locationImageFade )
			{
				m_TextureImage.alpha = 0.0f;

				UpdateLocation	= (float value) =>
				{
					m_TextureImage.alpha = value;
				};

				iTween.ValueTo(		m_TextureImage.gameObject,
									iTween.Hash( "from", 0.0f,
												 "to", 1.0f,
												 "time", m_EaseTimeImageIn,
												 "onupdate", (Action<float>)UpdateLocation,
												 "easetype", m_EaseTypeImageIn  ));
												 
			}
			
			/// ウインドウ背景表示
			Action showBackgroundWindow = new Action( () =>
			{
				// エリア名
				iTween.MoveTo( m_LocationName,
								 iTween.Hash( "x", 0,
											  "islocal", true,		// ローカル座標でのアニメーションです
											  "time", m_EaseTimeTitleIn,
											  "easetype", m_EaseTypeTitleIn ));

				/// 全アニメーション正常終了時処理
				Action CompleteSafe = new Action( () =>
				{
					onComplete();
				});

				/// ボタン.ダミー
				Action nop = new Action( () =>
				{
					
				});

				// With no quests the warning object, if assigned, is shown and completion is
				// immediate, while title and buttons still tween in.
				if( m_QuestListItems.Count < 1 )
				{
					if( m_ObjWarnNoQuest != null )
					{
						m_ObjWarnNoQuest.SetActive( true );
					}
					CompleteSafe();
				}
				else
				{
					/// ダミー終了位置
					var NumEnd = m_QuestListItems.Count >= QuestListItemTweenCount ? QuestListItemTweenCount - 1 : m_QuestListItems.Count - 1;

					/// クエストボタン
					foreach( var item in m_QuestListItems.Select((v,i) => new{v,i}))
					{
						// With 8 quests and the default count of 5, NumEnd is 4, so completion
						// follows item 4 while items 5 to 7, which start later, may still be
						// moving.
						iTween.MoveTo( item.v.gameObject,
										 iTween.Hash( "x", 0,
													  "islocal", true,		// ローカル座標でのアニメーションです
													  "time", m_EaseTimeListItemIn,
													  "delay", m_DelayTimeListItem * item.i,
													  "easetype", m_EaseTypeListItemIn,
													  "oncomplete", (item.i == NumEnd) ?  CompleteSafe : nop
														));
					}
				}

				iTween.MoveTo( m_BtnBack.gameObject,
								 iTween.Hash( "position", m_BtnBackPos,
											  "islocal", true,		// ローカル座標でのアニメーションです
											  "time", m_EaseTimeButtonIn
												));
				iTween.MoveTo( m_BtnDetail.gameObject,
								 iTween.Hash( "position", m_BtnDetailPos,
											  "islocal", true,		// ローカル座標でのアニメーションです
											  "time", m_EaseTimeBGIn
												));
			});

			Action<float> UpdateCommonBG;
			
			// The background component is fetched on each call and its location-image height is
			// set before the height tween starts.
			var commonBG = CommonBG.GetComponent<UI_CommonBG>();

			commonBG.HeightLocationImg = CommonBGHeight;

			UpdateCommonBG = (float val) =>
			{
				commonBG.Height = val;
			};

			// The background grows from 0 to CommonBGHeight, and only when it finishes does
			// showBackgroundWindow start the title, list and buttons; with m_EaseTimeBGIn of 0.3
			// the title starts at 0.3 s.
			iTween.ValueTo(	CommonBG.gameObject,
								iTween.Hash( "from", 0f,
											 "to",  CommonBGHeight,
											 "time", m_EaseTimeBGIn,
											 "onupdate", (Action<float>)UpdateCommonBG,
											 "oncomplete", (Action)(showBackgroundWindow),
											 "easetype", m_EaseTypeBGIn  ));

			// Drop Weapon
			m_DropWeaponLocator.localPosition = m_DropWeaponLocatorDefaultPosition;
			// MoveFrom starts the locator at local x 800 and returns it to its position after 0.5
			// s over 0.25 s, running apart from the onComplete chain.
			iTween.MoveFrom(m_DropWeaponLocator.gameObject,
							iTween.Hash("time", 0.25f,
							"delay", 0.5f,
							"x", 800f,
							"islocal", true,
							"easetype", iTween.EaseType.easeInOutQuad,
							"looptype", iTween.LoopType.none));
		}

		public void AnimateToBackward( Action onComplete )
		{
			// Shortcut path: no tweens run, and onComplete is invoked synchronously.
			if( m_isShorcutAnimationBackward ){
				if( m_ObjWarnNoQuest != null ){
					m_ObjWarnNoQuest.SetActive( false );
				}
				onComplete();
				return;
			}

			// The target is absolute, the same distance left of x 0 that the entry animation used
			// as its offset.
			iTween.MoveTo( m_LocationName,
							 iTween.Hash( "x", -m_EaseTitleLeft,
										  "islocal", true,		// ローカル座標でのアニメーションです
										  "time", m_EaseTimeTitleOut,
										  "easetype", m_EaseTypeTitleOut
											));

			/// 全アニメーション正常終了時処理
			Vector3 cshift = Vector3.right * m_EaseListItemRight;

			/// 背景ダミー表示
			Action CompleteSafe = new Action( () =>
			{
				// Runs after the last quest item leaves; the image fade and the background shrink
				// run in parallel, and onComplete is attached only to the background tween.
				m_TextureImage.alpha = 1.0f;
				if( m_ObjWarnNoQuest != null ){
					m_ObjWarnNoQuest.SetActive( false );
				}

				/// ロケーション背景
				Action<float> UpdateLocation = (float value) =>
				{
					m_TextureImage.alpha = value;
				};
				
				iTween.ValueTo(		m_TextureImage.gameObject,
									iTween.Hash( "from", 1.0f,
												 "to", 0.0f,
												 "time", m_EaseTimeImageOut,
												 "onupdate", (Action<float>)UpdateLocation,
												 "easetype", m_EaseTypeImageOut  ));
			

				Action<float> UpdateBackgrounds;

				var commonBG = CommonBG.GetComponent<UI_CommonBG>();

				commonBG.HeightLocationImg = CommonBGHeight;

				UpdateBackgrounds = (float val) =>
				{
					commonBG.Height = val;
				};

				iTween.ValueTo(	CommonBG.gameObject,
									iTween.Hash( "from", CommonBGHeight,
												 "to",  0,
												 "time", m_EaseTimeBGOut,
												 "onupdate", (Action<float>)UpdateBackgrounds,
												 "oncomplete", onComplete,
												 "easetype", m_EaseTypeBGOut  ));

			});
			

			/// クエスト項目がなければすぐ終わらせる
			if( m_QuestListItems.Count == 0 )
			{
				// With no quest items the fade-out starts at once, and the loop below has nothing
				// to tween.
				CompleteSafe();
			}

			/// ボタン.ダミー
			Action nop = () =>
			{
				
			};
			
			/// クエストボタン
			foreach( var item in m_QuestListItems.Select((v,i) => new{v,i}))
			{
				// Relative target: each item slides right by m_EaseListItemRight from its current
				// x.
				float x = item.v.gameObject.transform.localPosition.x + cshift.x;
				
				// Only the item at index Count - 1 carries CompleteSafe; with 3 items that is
				// index 2, started after a delay of twice m_DelayTimeListItem.
				iTween.MoveTo( item.v.gameObject,
								 iTween.Hash( "x", x,
											  "islocal", true,		// ローカル座標でのアニメーションです
											  "time", m_EaseTimeListItemOut,
											  "delay", m_DelayTimeListItem * item.i,
											  "easetype", m_EaseTypeListItemOut,
											  "oncomplete", (item.i >= m_QuestListItems.Count - 1) ? CompleteSafe : nop
												));
			}
			
			// Both buttons drop by m_EaseButtonDown in parallel with the list, and neither tween
			// affects when onComplete runs.
			iTween.MoveTo( m_BtnBack.gameObject,
							 iTween.Hash( "position", m_BtnBackPos + Vector3.down *		m_EaseButtonDown,
										  "islocal", true,		// ローカル座標でのアニメーションです
										  "time", m_EaseTimeButtonOut
											));
			iTween.MoveTo( m_BtnDetail.gameObject,
							 iTween.Hash( "position", m_BtnDetailPos + Vector3.down *		m_EaseButtonDown,
										  "islocal", true,		// ローカル座標でのアニメーションです
										  "time", m_EaseTimeButtonOut
											));
		}
	}
	#endregion	// Definitions
}
