/*
 * Plays a paged talk window, in which each page shows an optional face icon and reveals its body
 * text letter by letter. Open sets the background color, hides the window and starts LoadPageData.
 * That coroutine blocks input with the front collider, loads every distinct image and mask path in
 * one request, then shows the window, opens page 0 and slides the window in from 50 units to the
 * right. OpenPage runs a "body" tween that reveals the text and, if set, an "auto" tween that
 * moves on to the next page. A click either finishes the reveal or advances. Opening a page past
 * the last one calls the completion callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class UI_SimpleTalk : MonoBehaviour {
	[SerializeField]
	GameObject m_ObjWindow;

	[SerializeField]
	UISprite m_SpriteBG;
	
	[SerializeField]
	UISprite m_SpriteBodyBG;

	[SerializeField]
	UILabel m_LabelBody;

	[SerializeField]
	UI_FaceIcon m_FaceIcon;


	#region OpenParam
	[Serializable]
	public class PageInfo {
		public string m_Image = string.Empty;
		public string m_ImageMask = string.Empty;
		public string m_Body = string.Empty;
		/// <summary>
		/// Position of the body background for this page, applied in OpenPage.
		/// </summary>
		public Vector2 m_WindowPos = new Vector2(0, 300);
		/// <summary>
		/// Seconds before the page advances on its own; zero or below turns auto advance off.
		/// </summary>
		public float m_AutoEndTimer = -1;

		public Refer.WeaponType m_ImageWeaponType;

		public System.Action m_OnStart;
		public System.Action m_OnEnd;

        /// <summary>
        /// キャラクター指定
        /// </summary>
        public void SetCharacter(int cId)
        {
            m_Image = CardModel.Param.GetImagePath(CardModel.Param.ImageKind.Icon, cId);
            m_ImageMask = CardModel.Param.GetIconMaskPath(cId);
            m_ImageWeaponType = CardModel.Param.cIdToWeaponType(cId);
        }

        /// <summary>
        /// NPC指定
        /// </summary>
        public void SetCharacter(CardModel.Param.NPCIndex npcIndex)
        {
            m_Image = CardModel.Param.GetNPCTalkIconPath(npcIndex);
            m_ImageMask = CardModel.Param.GetNPCTalkIconMaskPath(npcIndex);
            m_ImageWeaponType = CardModel.Param.GetNPCTalkIconWeaponType(npcIndex);
        }
	}

	[Serializable]
	public class OpenInfo {
		/// <summary>
		/// By default, black at 25% opacity.
		/// </summary>
		public Color m_ColorBG = new Color(0, 0, 0, 0.25f);

		public List<PageInfo> m_PageInfos = new List<PageInfo>();
	}
	#endregion

	public OpenInfo m_OpenInfo;
		
	System.Action m_OnComplete;
	
	int m_Page;
	string m_Body;
	/// <summary>
	/// Passed as the iTween speed while the tweened value counts characters, so at 20 a
	/// 40-character body takes about 2 seconds.
	/// </summary>
	public float m_TestBodySpeed = 20;
	
	AssetsModel assets;
	
	public void Open( OpenInfo openInfo, System.Action onComplete ) {
		m_OpenInfo =  openInfo;
		m_OnComplete = onComplete;

		m_SpriteBG.color = m_OpenInfo.m_ColorBG;
		m_ObjWindow.SetActive( false );

		StartCoroutine ( LoadPageData( () => {
			m_ObjWindow.SetActive( true );

			OpenPage( 0 );

			m_ObjWindow.transform.localPosition = Vector3.right * 50;
			iTween.MoveTo(m_ObjWindow, iTween.Hash(
				"position", Vector3.zero,
				"time", 0.75f,
				"islocal", true,
				"ignoretimescale", true
			));
		}));
	}

	IEnumerator LoadPageData( System.Action onComplete ) {
		// ローディングコリジョんオンにして操作できないようにしておく.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

		var paths = new List<string>();
		foreach ( var info in m_OpenInfo.m_PageInfos ) {
			// Empty paths are skipped, and a path used on several pages is requested only once.
			if ( ! string.IsNullOrEmpty(info.m_Image)     && ! paths.Contains(info.m_Image) )
				paths.Add( info.m_Image );
			if ( ! string.IsNullOrEmpty(info.m_ImageMask) && ! paths.Contains(info.m_ImageMask) )
				paths.Add( info.m_ImageMask );
		}

		bool isWait = true;
        // The results land in the assets field, which IconUpdate later reads by path, so no page
        // may open before this load completes.
        Singleton<ResourceManager>.I.LoadAsyncRequest( paths, this,
			(AssetsModel a) => {
				assets = a;
				isWait = false;
			},
			true, false, true
		);
		// Checks once per frame until the load callback clears isWait.
		while ( isWait ) {
			yield return new WaitForEndOfFrame();
		}

		// ロードが終わったらコリジョンを解除.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

		if ( onComplete != null )  {
			onComplete();
		}
	}
	
	public void OpenPage( int page ) {
		m_Page = page;
		
		// An index at or past the page count ends the talk instead of showing a page.
		if ( m_Page < m_OpenInfo.m_PageInfos.Count ) {
			var pageInfo =  m_OpenInfo.m_PageInfos[ m_Page ];
			
			m_SpriteBodyBG.gameObject.SetActive( true );
			m_SpriteBodyBG.transform.localPosition = (Vector3)pageInfo.m_WindowPos;
			
			m_Body = pageInfo.m_Body;
			
			System.Action onStart = () => {
				if ( pageInfo.m_OnStart != null )
					pageInfo.m_OnStart();
			};
			// The tweened float is truncated to the number of characters shown. The sound plays
			// only when the text grows and that count is a multiple of 3, for example on reaching
			// 3, 6 or 9.
			System.Action<float> onBodyUpdate = (float v) => {
				int value = (int)v;
				if ( value > m_LabelBody.text.Length && value % Mathf.Max(1,3) == 0 )
					Singleton<SoundManager>.I.Play ( SoundManager.SE.text, false, 0f );
				m_LabelBody.text = m_Body.Substring(0, value);
			};
			System.Action onEnd = () => {
				if ( pageInfo.m_OnEnd != null )
					pageInfo.m_OnEnd();
				// Forcing the full length means a finished reveal, including one finished early by
				// a click, always leaves the whole body on screen.
				onBodyUpdate( m_Body.Length );
			};
			
			// Clears the label before the tween begins, so text from the previous page never stays
			// visible.
			onBodyUpdate( 0 );
			
			// 文字送り.
			iTween.StopByName(m_ObjWindow, "body");
			// The stop before this tween keeps an earlier page's reveal from writing into the
			// label while this one runs.
			iTween.ValueTo(m_ObjWindow, iTween.Hash(
				"name", "body",
				"from", 0,
				"to", m_Body.Length,
				"speed", m_TestBodySpeed,
				"ignoretimescale", true,
				"onstart", onStart,
				"onupdate", onBodyUpdate,
				"oncomplete", onEnd
			));

			// 自動終了処理.
			iTween.StopByName(m_ObjWindow, "auto");
			// When the timer ends, it completes any reveal still running and then opens the next
			// page.
			if ( pageInfo.m_AutoEndTimer > 0 ) {
				System.Action onComplete = () => {
					if ( iTween.IsRunningByName(m_ObjWindow, "body") ) {
						iTween.StopAndCompleteByName(m_ObjWindow, "body");
					}
					OpenPage( m_Page + 1 );
				};
				iTween.ValueTo(m_ObjWindow, iTween.Hash(
					"name", "auto",
					"from", 0,
					"to", 1,
					"time", pageInfo.m_AutoEndTimer,
					"ignoretimescale", true,
					"onupdate", "dummy",
					"oncomplete", onComplete
				));
			}

			// 顔アイコンの設定.
			m_FaceIcon.gameObject.SetActive( ! string.IsNullOrEmpty(pageInfo.m_Image) );
			// OpenPage has just shown the icon when the page names an image. IconUpdate hides it
			// again and shows it only when both textures are found among the loaded assets.
			IconUpdate( pageInfo );
		} else {
			if ( m_OnComplete != null ) {
				m_OnComplete();
			}
		}
	}
	void IconUpdate( PageInfo pageInfo ) {
		var paths = new List<string>();
		paths.Add(pageInfo.m_Image);
		paths.Add(pageInfo.m_ImageMask);

		m_FaceIcon.gameObject.SetActive( false );
		
		// The image and the mask are looked up by the same paths that LoadPageData requested.
		var assetModel = assets.results[ pageInfo.m_Image ];
		if ( assetModel == null )
			return;
		var assetMaskModel = assets.results[ pageInfo.m_ImageMask ];
		if ( assetMaskModel == null )
			return;	
		
		m_FaceIcon.Setup(assetModel.asset as Texture2D, assetMaskModel.asset as Texture2D, -1);
		m_FaceIcon.SetBG(pageInfo.m_ImageWeaponType);
		m_FaceIcon.SetEvol(0);
		m_FaceIcon.SetRare(0);

		m_FaceIcon.gameObject.SetActive( true );
	}

	#region UIEvent
	static readonly Dictionary<string, int> s_button2Index = new Dictionary<string, int> {
		{ "BG Collider", 0 },
	};
	/// <summary>
	/// Every click, whichever object it comes from, goes through the logic below; the "BG Collider"
	/// case adds nothing of its own.
	/// </summary>
	public void OnButton( GameObject buttonObj ) {
		string buttonName = buttonObj.name;
		if ( s_button2Index.ContainsKey( buttonName ) ) {
			switch ( s_button2Index[buttonName] ) {
			case 0 : // BG Collider
				break;
			}
		}
		
		// The first click during a reveal shows the whole text; a click after the reveal moves on
		// to the next page.
		if ( iTween.IsRunningByName(m_ObjWindow, "body") ) {
			iTween.StopAndCompleteByName(m_ObjWindow, "body");
		} else {
			OpenPage( m_Page + 1 );
		}
	}
	#endregion
}
