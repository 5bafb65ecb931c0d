/*
 * Drives one location marker on the area map, drawn as a sprite or, when Open receives a texture,
 * as a texture. Open must run first: it stores location, status and callback, sets depths, cameras
 * and position, picks the status mark and icon, and applies the bpLevel lock. Button presses
 * forward this component to the stored callback. Two looping iTween effects exist: a slow base
 * pulse from PlayAnimation and a squash-and-spring effect for New quests, each stopped or
 * restarted by its tween name.
 */
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// エリア内ロケーションボタン.
/// </summary>
public class UI_AreaLocation : MonoBehaviour
{
	/// <summary>
	/// The state of a location's quests, in the order of QuestModel.Param.Status (the area casts one to the other).
	/// </summary>
	public enum Status
	{
		None,		// Lock
		Stock,		// New
		New,		// Normal
		Counted,	// ClearedHalfway
		Cleared,	// ClearedComplete
	}

	[SerializeField]
	private UISprite	m_UISprite;
	[SerializeField]
	private UITexture	m_UITexture;
	[SerializeField]
	private UISprite	m_SpriteMarkSprite;
	[SerializeField]
	private UISprite	m_SpriteMarkTexture;
	[SerializeField]
	private UISpriteAnimation	m_SpriteMarkSpriteShine;
	[SerializeField]
	private UISpriteAnimation	m_SpriteMarkTextureShine;
	[SerializeField]
	private List<BillBoard>		m_BillBoards = new List<BillBoard>();
	[SerializeField]
	private CameraDistanceScale m_CameraDistanceScale;
	public Transform m_MonsterLocator;
	public Transform m_EffectLocator;
	[SerializeField]
	private UISprite	m_SpriteLockIcon;
	public LocationModel.Param m_Location;
	[SerializeField]
	private UISprite lockIcon;
	private QuestModel.Param.Status m_Status;
	private bool		m_IsSecret;
	private	bool		m_IsTextureMode;
	[SerializeField]
	private bool		m_IsEventIcon;
	public bool IsTextureMode { get { return m_IsTextureMode; } }
	public bool IsEventLocation { get { return m_IsEventIcon; } }

	System.Action<UI_AreaLocation> m_OnButton;

	[HideInInspector]
	public bool isLock;
	public float m_iconScale;
	private GameObject	m_FingerObj;

	public bool isAvailable { get { return m_Location.IsAvailable; } }

	void OnEnable()
	{
		this.NewAnimation();
	}

	public void Open( LocationModel.Param location, QuestModel.Param.Status status, bool isCompletedAndSubMissionComplete, bool isSecret, Texture2D tex, Camera cam, float iconScale, System.Action<UI_AreaLocation> onButton = null, UI_Area.MapInfo mapinfo = null)
	{
		m_iconScale = iconScale;
		m_OnButton = onButton;
		m_Location = location;
		m_Status = status;
		m_IsSecret = isSecret;
		m_IsTextureMode = (tex != null);
		m_UITexture.mainTexture = tex;
		// A non-negative iconDepth moves the texture to that depth while the mark and lock sprites
		// keep their offset from it, e.g. texture 10, mark 12, lock 15 with iconDepth 30 become
		// 30, 32 and 35.
		if( location != null && location.iconDepth >= 0 )
		{
			// オフセットを設ける
			int depthMarkTexture = m_SpriteMarkTexture.depth - m_UITexture.depth;
			int depthLockIcon    = m_SpriteLockIcon.depth    - m_UITexture.depth;
			
			m_UITexture.depth       = location.iconDepth;
			m_SpriteMarkTexture.depth = location.iconDepth + depthMarkTexture;
			m_SpriteLockIcon.depth    = location.iconDepth + depthLockIcon;
		}
		m_UITexture.gameObject.SetActive( m_IsTextureMode );
		m_UISprite.gameObject.SetActive( ! m_IsTextureMode );
		
		// The distance-scaling camera is cleared for an Xmas map, while the billboards still get
		// cam.
		m_CameraDistanceScale.m_Camera = mapinfo != null && mapinfo.IsXmasArea ? null : cam;
		foreach( BillBoard billBoard in m_BillBoards )
		{
			billBoard.m_Camera = cam;
		}
        // Texture mode lowers the marker by half the texture height from its current position,
        // e.g. a 100-tall texture moves it down 50.
        if ( m_IsTextureMode )
		{
			Vector3 pos = transform.localPosition;
			pos.y -= m_UITexture.localSize.y / 2.0f;
			transform.localPosition = pos;
		}


		// Lock hides every mark, Normal shows one only for secret locations, and the other listed
		// statuses always show one; the sprite or texture variant follows the drawing mode.
		switch( m_Status )
		{
		case QuestModel.Param.Status.Lock:
			m_SpriteMarkSprite.gameObject.SetActive( false );
			m_SpriteMarkSpriteShine.gameObject.SetActive( false );
			m_SpriteMarkTexture.gameObject.SetActive( false );
			m_SpriteMarkTextureShine.gameObject.SetActive( false );
			break;
		case QuestModel.Param.Status.Normal:
			m_SpriteMarkSprite.gameObject.SetActive( m_IsSecret && ! m_IsTextureMode );
			m_SpriteMarkSpriteShine.gameObject.SetActive( m_IsSecret && ! m_IsTextureMode );
			m_SpriteMarkTexture.gameObject.SetActive( m_IsSecret && m_IsTextureMode );
			m_SpriteMarkTextureShine.gameObject.SetActive( m_IsSecret && m_IsTextureMode );
			break;
		case QuestModel.Param.Status.New:
		case QuestModel.Param.Status.ClearedHalfway:
		case QuestModel.Param.Status.ClearedComplete:
			m_SpriteMarkSprite.gameObject.SetActive( ! m_IsTextureMode );
			m_SpriteMarkSpriteShine.gameObject.SetActive( ! m_IsTextureMode );
			m_SpriteMarkTexture.gameObject.SetActive( m_IsTextureMode );
			m_SpriteMarkTextureShine.gameObject.SetActive( m_IsTextureMode );
			break;
		}


		// ClearedComplete picks complete or cleared by whether sub missions are also done,
		// ClearedHalfway the question mark, and every other status secret or new.
		string textureName =
			m_Status == QuestModel.Param.Status.ClearedComplete ? ( isCompletedAndSubMissionComplete ? "txt_complete" : "txt_cleared" ) :
			m_Status == QuestModel.Param.Status.ClearedHalfway ? "txt_cleared_question" :
			m_IsSecret ? "txt_secret" : "txt_new";
		
		m_SpriteMarkSprite.spriteName = textureName;
		m_SpriteMarkTexture.spriteName = textureName;
		// Marks are sized to the sprite's native pixels and then halved, e.g. 64×32 becomes 32×16.
		m_SpriteMarkSprite.MakePixelPerfect();
		m_SpriteMarkSprite.width /= 2;
		m_SpriteMarkSprite.height /= 2;
		m_SpriteMarkTexture.MakePixelPerfect();
		m_SpriteMarkTexture.width /= 2;
		m_SpriteMarkTexture.height /= 2;
		if( ! m_IsTextureMode )
		{
			m_UISprite.spriteName = 
				m_Status == QuestModel.Param.Status.ClearedComplete ? "icn_questsign_cleared" :
			m_Status == QuestModel.Param.Status.ClearedHalfway ? "icn_questsign_cleared" :
			m_IsSecret ? "icn_questsign_secret" :
				"icn_questsign_new";
			// Hard and Nightmare append a suffix and force 48×48, e.g. ClearedHalfway on Nightmare
			// gives icn_questsign_cleared_nightmare; Normal keeps the base name and size.
			switch (Singleton<GlobalDataManager>.I.m_CommonSaveData.LastQuestDifficulty)
			{
				case AreaModel.Param.Difficulty.Hard:
					m_UISprite.spriteName += "_hard";
                    m_UISprite.width = 48;
					m_UISprite.height = 48;
					break;
				case AreaModel.Param.Difficulty.Nightmare:
					m_UISprite.spriteName += "_nightmare";
					m_UISprite.width = 48;
					m_UISprite.height = 48;
					break;
			}
		}

		//BPレベルによるロックコエフィチエント
		if (m_Location != null && Singleton<GlobalDataManager>.I.m_Player.status.bpLevel < m_Location.lockBpLv)
		{
			// Open only ever sets this to true, so a lock applied earlier stays even if bpLevel
			// later reaches lockBpLv.
			isLock = true;
		}

		if (lockIcon != null)
		{
			lockIcon.gameObject.SetActive(isLock);
		}

        // Repeated here because OnEnable may run before Open sets the status, in which case its
        // call found no New status.
        this.NewAnimation();
	}


	/// <summary>
	/// Toggles the collider and UIButton on both the sprite and the texture, whatever the drawing
	/// mode.
	/// </summary>
	public void SetButtonEnable( bool enable )
	{
		UIButton uiButton = m_UISprite.GetComponent<UIButton>();
		m_UISprite.collider.enabled = enable;
		uiButton.isEnabled = enable;

		UIButton uiButtonOfTexture = m_UITexture.GetComponent<UIButton>();
		m_UITexture.collider.enabled = enable;
		uiButtonOfTexture.isEnabled = enable;
	}

	public void SetTutorialFingerEnable( bool enable )
	{
		if( m_FingerObj != null )
		{
			m_FingerObj.SetActive( enable );
		}
	}

	private void OnButton( GameObject buttonObj )
	{
		if( m_OnButton != null )
		{
			m_OnButton( this );
		}
	}

	//アニメーションの呼び出し
	public void NewAnimation()
	{
		// Only New status animates; the mark of the active drawing mode is targeted, with a first
		// delay of 1 second.
		if( m_Status == QuestModel.Param.Status.New )
		{
			NewAnimation( m_IsTextureMode ? m_SpriteMarkTexture.gameObject : m_SpriteMarkSprite.gameObject, m_IsTextureMode ? m_SpriteMarkTextureShine : m_SpriteMarkSpriteShine, 1.0f );
		}
	}

	public void PlayAnimation()
	{
		PlayBaseAnimation( m_IsTextureMode ? m_UITexture.gameObject : m_UISprite.gameObject );
	}

	public void StopAnimation()
	{
		StopBaseAnimation( m_IsTextureMode ? m_UITexture.gameObject : m_UISprite.gameObject );
	}

	//ロケーションの常時アニメーション.

	private void PlayBaseAnimation( GameObject obj )
	{
		// Stopping first keeps only one named BaseAnimation chain per object; the loop grows to
		// 1.1 over 3 s, shrinks back to 1 over 3 s, then restarts, a 6-second cycle until
		// StopBaseAnimation.
		StopBaseAnimation( obj );

		Vector3 startScale = new Vector3( 1.1f, 1.1f, 1.0f );
		System.Action onComplete = () => {
			System.Action recursive = () => {
				this.PlayBaseAnimation( obj );
			};
			obj.transform.localScale = startScale;
			iTween.ScaleTo( obj, iTween.Hash( 
				"name", "BaseAnimation",
				"scale", Vector3.one,
				"islocal", true,
				"time", 3.0f,
				"easetype", iTween.EaseType.linear,
				"oncomplete", recursive
				) );
		};
		iTween.ScaleTo( obj, iTween.Hash( 
			"name", "BaseAnimation",
			"scale", startScale,
			"islocal", true,
			"time", 3.0f,
			"easetype", iTween.EaseType.linear,
			"oncomplete", onComplete
			) );
	}

	/// <summary>
	/// Stops by the shared tween name and resets scale to 1, so a stopped marker never stays
	/// mid-pulse.
	/// </summary>
	private void StopBaseAnimation( GameObject obj )
	{
		iTween.StopByName( obj, "BaseAnimation" );
		obj.transform.localScale = Vector3.one;
	}

	//ロケーションアニメーションのNEW.

	public void NewAnimation( GameObject obj, UISpriteAnimation spriteAnimation, float delay )
	{
		// After the delay the object snaps to a squashed 1.25×0.5 in 0.01 s, springs back to 1
		// over 0.75 s with elastic easing, then repeats with a 1.75 s delay; stopping the named
		// tween first prevents overlapping loops.
		spriteAnimation.Reset();

		iTween.StopByName( obj, "NewAnimation" );

		Vector3 startScale = new Vector3( 1.25f, 0.5f, 1.0f );
		System.Action onComplete = () => {
			System.Action wait = () => {
				this.NewAnimation( obj, spriteAnimation, 1.75f );
			};
			obj.transform.localScale = startScale;
			iTween.ScaleTo( obj, iTween.Hash( 
				"name", "NewAnimation",
				"scale", Vector3.one,
				"islocal", true,
				"time", 0.75f,
				"easetype", iTween.EaseType.easeOutElastic,
				"oncomplete", wait
				) );
		};
		iTween.ScaleTo( obj, iTween.Hash( 
			"name", "NewAnimation",
			"scale", startScale,
			"islocal", true,
			"time", 0.01f,
			"delay", delay,
			"oncomplete", onComplete
			) );
	}
}
