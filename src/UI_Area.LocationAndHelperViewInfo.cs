/*
 * Drives the tween-based transitions between an area screen's panels: a location view with a quest
 * list, a helper view with a friend list, and a deck view with quest info. Each panel holds its
 * own ease types, durations and offsets. Moving forward, a panel slides its title, list items and
 * buttons out, then tweens the shared background height from its own CommonBGHeight to the next
 * panel's height before calling onComplete. The location panel reads that height from
 * nextHelperViewInfo, and the helper panel reads it from nextDeckInfo. SetupDefaultPos must run
 * before any animation, because the tweens move buttons to and from the positions it records.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public partial class UI_Area : UIController {

	public partial class LocationInfo : IHasLocationPrefabObject{
		/// <summary>
		/// Slides the title left, the quest items left and both buttons down, all at the same time.
		/// The background height tween starts only when the chosen quest item finishes, and
		/// onComplete fires only when that tween ends. The drop weapon locator is reset at once,
		/// not at the end.
		/// </summary>
		public void AnimateToForward( System.Action onComplete) {
			// Title
			iTween.MoveTo( m_LocationName, iTween.Hash( "x", -m_EaseTitleLeft, "islocal", true, "time", m_EaseTimeTitleOut * timescale, "easetype", m_EaseTypeTitleOut) );
			
			// ListItem
			var A_ListItemVec3 = Vector3.left * m_EaseListItemLeft;
			
			// Runs from one quest item's completion and tweens the background from this panel's
			// height to the helper view's height. Each interpolated value is written into both
			// Height and HeightLocationImg.
			Action onCompleteBG = () => {
				var B_uiCommonBG =  CommonBG.GetComponent<UI_CommonBG>();
				
				Action<float> B_onUpdate= ( val) => {
					B_uiCommonBG.Height = val;
					B_uiCommonBG.HeightLocationImg = val;
				};
				iTween.ValueTo( CommonBG.gameObject, iTween.Hash( "from", CommonBGHeight, "to", nextHelperViewInfo.CommonBGHeight, "time", m_EaseTimeBGOut * timescale, "onupdate", B_onUpdate , "oncomplete" , onComplete, "easetype", m_EaseTypeBGOut ));
			};
			
			Action onCompleteListItem =  () => {};
			// Index of the item whose tween starts the background step, capped by
			// QuestListItemTweenCount. With a cap of 5 and 8 items it is 4; with 3 items it is 2.
			// Items past the cap still move, but they only call the empty callback.
			int lastCountIndex = m_QuestListItems.Count >= QuestListItemTweenCount ? QuestListItemTweenCount-1 : m_QuestListItems.Count - 1;
			foreach( var tuple in m_QuestListItems.Select( (v, i) => new WithIndex<UI_QuestListItem, int>(v, i) )) {
				// The target is relative to the item's current x, so each call moves the item a
				// further m_EaseListItemLeft to the left.
				var targetX = tuple.v.gameObject.transform.localPosition.x + A_ListItemVec3.x;
				// Items are staggered by m_DelayTimeListItem * i * timescale. With a delay of 0.1
				// and a timescale of 0.4, item 3 starts after 0.12 seconds.
				iTween.MoveTo( tuple.v.gameObject, iTween.Hash( "x", targetX, "islocal", true, "time", m_EaseTimeListItemOut * timescale, "delay", m_DelayTimeListItem * tuple.i * timescale , "easetype", m_EaseTypeListItemOut, "oncomplete", tuple.i == lastCountIndex ? onCompleteBG : onCompleteListItem ) );
			}

			// Back
			iTween.MoveTo( m_BtnBack.gameObject, iTween.Hash( "position", m_BtnBackPos + Vector3.down * m_EaseButtonDown, "islocal", true, "time", m_EaseTimeButtonOut * timescale, "easetype", m_EaseTypeButtonOut ) );
			
			// Detail
			iTween.MoveTo( m_BtnDetail.gameObject, iTween.Hash( "position", m_BtnDetailPos + Vector3.down * m_EaseButtonDown, "islocal", true, "time", m_EaseTimeButtonOut * timescale, "easetype", m_EaseTypeButtonOut ) );
			
			// Drop Weapon Position
			m_DropWeaponLocator.localPosition = m_DropWeaponLocatorDefaultPosition;
		}
		
		/// <summary>
		/// Reverses AnimateToForward. When the shortcut flag is set, it only resets the drop weapon
		/// locator and reports completion at once, without moving anything.
		/// </summary>
		public void AnimateFromForward(System.Action onComplete) {
			if( m_isShorcutAnimationBackward ) {
				m_DropWeaponLocator.localPosition = m_DropWeaponLocatorDefaultPosition;
				onComplete();
				return;
			}
			
			// ListItem
			var A_ListItemVec3 = Vector3.left * m_EaseListItemLeft;
			// Items are first shifted a further offset to the left, so the later tween to x = 0
			// slides them in from the left.
			foreach( var tuple in m_QuestListItems.Select( (v, i) => new WithIndex<UI_QuestListItem, int>(v, i) )) {
				tuple.v.gameObject.transform.localPosition += A_ListItemVec3;
			}
			
			// Called by the last quest item. It starts the button tweens back to their recorded
			// positions and calls onComplete without waiting for those tweens.
			Action onCompleteListItem = () => {
				iTween.MoveTo( m_BtnBack.gameObject, iTween.Hash( "position", m_BtnBackPos, "islocal", true, "time", m_EaseTimeButtonIn) );
				iTween.MoveTo( m_BtnDetail.gameObject, iTween.Hash( "position", m_BtnDetailPos, "islocal", true, "time", m_EaseTimeButtonIn) );
				onComplete();
				return;
			};
				
			// Starts only once the title is back at x = 0, so the quest items slide in after the
			// title. The background tween below runs alongside the title instead.
			Action onCompleteTitle = () => {
				Action onCompleteListItemLast = () => {};
				foreach( var tuple in m_QuestListItems.Select( (v, i) => new WithIndex<UI_QuestListItem, int>(v, i) )) {
					// The test i >= Count - 1 is true only for the last item, so
					// onCompleteListItem fires once.
					iTween.MoveTo( tuple.v.gameObject, iTween.Hash( "x", 0, "islocal", true, "time", m_EaseTimeListItemIn, "delay", m_DelayTimeListItem * tuple.i, "easetype", iTween.EaseType.easeInBack, "oncomplete", tuple.i >= m_QuestListItems.Count - 1 ? onCompleteListItem : onCompleteListItemLast ) );
				}
			};
			
			// CommonBG
			{
				var B_uiCommonBG =  CommonBG.GetComponent<UI_CommonBG>();
				
				Action<float> onUpdate = ( val) => {
					B_uiCommonBG.Height = val;
					B_uiCommonBG.HeightLocationImg = val;
				};
				// Grows the background back from the helper view's height to this panel's height.
				// These in-direction tweens use the raw durations, without timescale.
				iTween.ValueTo( CommonBG.gameObject, iTween.Hash( "from", nextHelperViewInfo.CommonBGHeight, "to", CommonBGHeight, "time", m_EaseTimeBGIn, "onupdate", onUpdate, "easetype", m_EaseTypeBGIn ));
			}
			
			// Title
			iTween.MoveTo( m_LocationName, iTween.Hash( "x", 0, "islocal", true, "time", m_EaseTimeTitleIn, "easetype", iTween.EaseType.easeInBack, "oncomplete", onCompleteTitle ) );
			
			// Drop Weapon Position
			m_DropWeaponLocator.localPosition = m_DropWeaponLocatorDefaultPosition;
		}
		
		/// <summary>
		/// Records the resting local positions that the tweens move the buttons away from and back
		/// to. Until this runs, those fields still hold zero vectors.
		/// </summary>
		public void SetupDefaultPos() {
			m_BtnBackPos = m_BtnBack.transform.localPosition;
			m_BtnDetailPos = m_BtnDetail.transform.localPosition;
			m_WindowListPos = m_WindowList.transform.localPosition;
			
			m_DropWeaponLocatorDefaultPosition = m_DropWeaponLocator.transform.localPosition;
		}
		
		/// <summary>
		/// Sizes the name background to the label width plus 150, clamped to the range 450 to 600.
		/// A label width of 200 gives 350, which is raised to 450; 400 gives 550; 500 gives 650,
		/// which is cut to 600.
		/// </summary>
		public void SetLocationName( string locationName) {
			m_LabelName.text = locationName;
			int newWidth = Mathf.Clamp( 150 + m_LabelName.width, 450, 600);
			m_SpriteNameBG.width = newWidth;
		}
		

		#region IHasLocationPrefabObject members
		public UITexture TextureImage {
			get {
				return m_TextureImage;
			}
		}
		public RenderTexture RenderTexture {
			get {
				return m_RenderTexture;
			}
		}
		public Shader RenderShader {
			get {
				return m_RenderShader;
			}
		}
		/// <summary>
		/// Destroys any existing texture first, so only one is held at a time. The new texture is
		/// 1024 by 512, with a 24-bit depth buffer, in ARGB32 format.
		/// </summary>
		public void CreateRenderTexture() {
			DestroyRenderTexture();
			
			m_RenderTexture = new RenderTexture( 1024, 512, 24, RenderTextureFormat.ARGB32);
		}
		
		/// <summary>
		/// Clearing the field after Destroy lets later calls see that no texture is held.
		/// </summary>
		public void DestroyRenderTexture() {
			if( m_RenderTexture != null) {
				GameObject.Destroy( m_RenderTexture);
				m_RenderTexture = null;
			}
		}
		#endregion IHasLocationPrefabObject members
	}
	
	[System.Serializable]
	public class DetailInfo{
		public UILabel m_DetailLabelTitle;
		public UILabel m_DetailLabelTime;
		public UILabel m_DetailLabelDescription;
		public UITexture m_DetailTextureNPC;
		public UILabel m_DetailLabelStamina;
	}
	
	/// <summary>
	/// Helper panel. It follows the same transition pattern as the location panel, but on the
	/// backward exit its friend items slide right instead of left.
	/// </summary>
	[System.Serializable]
	public class HelperViewInfo{
		public UIPanel m_FriendList;
		public UI_Area.DeckInfo nextDeckInfo;
		
		public iTween.EaseType m_EaseTypeImageOut;
		public iTween.EaseType m_EaseTypeBGOut;
		public iTween.EaseType m_EaseTypeListItemOut;
		public iTween.EaseType m_EaseTypeTitleOut;
		public iTween.EaseType m_EaseTypeButtonOut;
		
		public iTween.EaseType m_EaseTypeImageIn;
		public iTween.EaseType m_EaseTypeBGIn;
		public iTween.EaseType m_EaseTypeListItemIn;
		public iTween.EaseType m_EaseTypeTitleIn;
		public iTween.EaseType m_EaseTypeButtonIn;
		
		public float m_EaseTimeImageOut;
		public float m_EaseTimeBGOut;
		public float m_EaseTimeListItemOut;
		public float m_EaseTimeTitleOut;
		public float m_EaseTimeButtonOut;
		
		public float m_EaseTimeImageIn;
		public float m_EaseTimeBGIn;
		public float m_EaseTimeListItemIn;
		public float m_EaseTimeTitleIn;
		public float m_EaseTimeButtonIn;
		
		public float m_DelayTimeListItem;
		public float m_EaseTitleLeft;
		public float m_EaseListItemRight;
		public float m_EaseListItemLeft;
		public float m_EaseButtonDown;
		public float m_EaseBGDown;
		
		public GameObject CommonBG;
		public Int32 CommonBGHeight;
		
		public GameObject m_LocationName;
		public GameObject m_WindowList;
		public GameObject m_BtnBack;
		
		/// <summary>
		/// Filled by SetupDefaultPos, so these fields are hidden from the Inspector.
		/// </summary>
		[HideInInspector]
		public Vector3 m_BtnBackPos;
		[HideInInspector]
		public Vector3 m_WindowListPos;
		
		/// <summary>
		/// While true, AnimateToBackward and AnimateFromForward skip their tweens and call
		/// onComplete at once.
		/// </summary>
		bool m_isShorcutAnimationBackward = true;
		
		/// <summary>
		/// Scales the out-direction durations and delays: with 0.4, a 1 second ease lasts 0.4
		/// seconds.
		/// </summary>
		float timescale = 0.4f;
		
		public List<HelperInfo> m_HelperInfos = new List<HelperInfo>();
		
		public List<UI_FriendListItem> m_FriendListItems = new List<UI_FriendListItem>();
		
		/// <summary>
		/// Entry from the previous panel. It first places the back button below its rest position,
		/// the title one offset left and each friend item one offset right, then tweens them all
		/// back. onComplete waits only for the last friend item, so the title and button tweens may
		/// still be running when it fires.
		/// </summary>
		public void AnimateFromBackWard(System.Action onComplete){
			m_BtnBack.transform.localPosition = m_BtnBackPos + Vector3.down * m_EaseButtonDown;
			
			m_LocationName.transform.localPosition += Vector3.left * m_EaseTitleLeft;
			foreach( var v in m_FriendListItems){
				v.transform.localPosition += Vector3.right * m_EaseListItemRight;
			}

			Action onCompleteBG = () => {
				iTween.MoveTo( m_LocationName, iTween.Hash( "x", 0, "islocal", true, "time", m_EaseTimeTitleIn * timescale, "easetype", m_EaseTypeTitleIn ) );
				
				Action onCompleteListItem = () => {
					onComplete();
				};
				if( m_FriendListItems.Count == 0) {
					onCompleteListItem();
				}
				Action onCompleteListItemLast = () => {};
				foreach( var tuple in m_FriendListItems.Select( (v, i) => new WithIndex<UI_FriendListItem, int>(v, i) )) {
					// Only the last friend item calls onComplete. With an empty list it is called
					// at once above.
					iTween.MoveTo( tuple.v.gameObject, iTween.Hash( "x", 0, "islocal", true, "time", m_EaseTimeListItemIn * timescale, "delay", m_DelayTimeListItem * tuple.i * timescale, "easetype", m_EaseTypeListItemIn, "oncomplete", tuple.i >= m_FriendListItems.Count - 1 ? onCompleteListItem : onCompleteListItemLast ) );
				}
				iTween.MoveTo( m_BtnBack.gameObject, iTween.Hash( "position", m_BtnBackPos, "islocal", true, "time", m_EaseTimeButtonIn * timescale ) );
			};
			
			// Called directly, with no background tween before it, so the title, items and button
			// all start moving immediately.
			onCompleteBG();
		}
		
		/// <summary>
		/// Slides the title left, the friend items right and the back button down. onComplete waits
		/// only for the last friend item, or runs at once when there are no items.
		/// </summary>
		public void AnimateToBackward(System.Action onComplete){
			if( m_isShorcutAnimationBackward) {
				onComplete();
				return;
			}
			
			// Title
			iTween.MoveTo( m_LocationName, iTween.Hash( "x", -m_EaseTitleLeft, "islocal", true, "time", m_EaseTimeTitleOut * timescale, "easetype", m_EaseTypeTitleOut) );
			
			// ListItem
			var A_ListItemVec3 = Vector3.right * m_EaseListItemRight;
			
			Action onCompleteListItem = () => {
				onComplete();
				return;
			};
			
			if( m_FriendListItems.Count == 0) {
				onCompleteListItem();
			}
			
			Action onCompleteListItemLast = () => {};
			foreach( var tuple in m_FriendListItems.Select( (v, i) => new WithIndex<UI_FriendListItem, int>(v, i) )) {
				// The target is relative to the current x, so each call moves the item a further
				// m_EaseListItemRight to the right.
				var targetX = tuple.v.gameObject.transform.localPosition.x + A_ListItemVec3.x;
				iTween.MoveTo( tuple.v.gameObject, iTween.Hash( "x", targetX, "islocal", true, "time", m_EaseTimeListItemOut, "delay", m_DelayTimeListItem * tuple.i * timescale, "easetype", m_EaseTypeListItemOut, "oncomplete", tuple.i >= m_FriendListItems.Count - 1 ? onCompleteListItem : onCompleteListItemLast ) );
			}
			
			// Back
			iTween.MoveTo( m_BtnBack.gameObject, iTween.Hash( "position", m_BtnBackPos + Vector3.down * m_EaseButtonDown, "islocal", true, "time", m_EaseTimeButtonOut ) );
		}
		
		/// <summary>
		/// Same sequence as the location panel's forward exit, except that every friend item is
		/// tweened. The background tween runs from this panel's height to the deck view's height
		/// and ends with onComplete.
		/// </summary>
		public void AnimateToForward( System.Action onComplete) {
			// Title
			iTween.MoveTo( m_LocationName, iTween.Hash( "x", -m_EaseTitleLeft, "islocal", true, "time", m_EaseTimeTitleOut * timescale, "easetype", m_EaseTypeTitleOut) );
			
			// ListItem
			var A_ListItemVec3 = Vector3.left * m_EaseListItemLeft;
			
			Action onCompleteBG = () => {
				var B_uiCommonBG =  CommonBG.GetComponent<UI_CommonBG>();
				
				Action<float> B_onUpdate= ( val) => {
					B_uiCommonBG.Height = val;
					B_uiCommonBG.HeightLocationImg = val;
				};
				// onComplete is the background tween's callback, so the caller is told only after
				// the height change finishes.
				iTween.ValueTo( CommonBG.gameObject, iTween.Hash( "from", CommonBGHeight, "to", nextDeckInfo.CommonBGHeight, "time", m_EaseTimeBGOut * timescale, "onupdate", B_onUpdate , "oncomplete" , onComplete, "easetype", m_EaseTypeBGOut ));
			};
			
			Action onCompleteListItem =  () => {};
			if( m_FriendListItems.Count == 0) {
				onCompleteBG();
			}
			foreach( var tuple in m_FriendListItems.Select( (v, i) => new WithIndex<UI_FriendListItem, int>(v, i) )) {
				var targetX = tuple.v.gameObject.transform.localPosition.x + A_ListItemVec3.x;
				// Only the last friend item starts the background step. With an empty friend list
				// it is started at once above.
				iTween.MoveTo( tuple.v.gameObject, iTween.Hash( "x", targetX, "islocal", true, "time", m_EaseTimeListItemOut * timescale, "delay", m_DelayTimeListItem * tuple.i * timescale , "easetype", m_EaseTypeListItemOut, "oncomplete", tuple.i >= m_FriendListItems.Count - 1 ? onCompleteBG : onCompleteListItem ) );
			}

			iTween.MoveTo( m_BtnBack.gameObject, iTween.Hash( "position", m_BtnBackPos + Vector3.down * m_EaseButtonDown, "islocal", true, "time", m_EaseTimeButtonOut * timescale, "easetype", m_EaseTypeButtonOut ) );
		}
		
		public void AnimateFromForward(System.Action onComplete) {
			if( m_isShorcutAnimationBackward ) {
				onComplete();
				return;
			}
			// ListItem
			var A_ListItemVec3 = Vector3.left * m_EaseListItemLeft;
			// Pre-shifts the friend items a further offset left, so the later move to x = 0 slides
			// them in.
			foreach( var tuple in m_FriendListItems.Select( (v, i) => new WithIndex<UI_FriendListItem, int>(v, i) )) {
				tuple.v.gameObject.transform.localPosition += A_ListItemVec3;
			}
			
			// The back button tween is started but not awaited before onComplete is called.
			Action onCompleteListItem = () => {
				iTween.MoveTo( m_BtnBack.gameObject, iTween.Hash( "position", m_BtnBackPos, "islocal", true, "time", m_EaseTimeButtonIn) );
				onComplete();
				return;
			};
				
			Action onCompleteTitle = () => {
				Action onCompleteListItemLast = () => {};
				foreach( var tuple in m_FriendListItems.Select( (v, i) => new WithIndex<UI_FriendListItem, int>(v, i) )) {
					iTween.MoveTo( tuple.v.gameObject, iTween.Hash( "x", 0, "islocal", true, "time", m_EaseTimeListItemIn, "delay", m_DelayTimeListItem * tuple.i, "easetype", iTween.EaseType.easeInBack, "oncomplete", tuple.i >= m_FriendListItems.Count - 1 ? onCompleteListItem : onCompleteListItemLast ) );
				}
			};
			
			// CommonBG
			{
				var B_uiCommonBG =  CommonBG.GetComponent<UI_CommonBG>();
				
				Action<float> onUpdate = ( val) => {
					B_uiCommonBG.Height = val;
					B_uiCommonBG.HeightLocationImg = val;
				};
				// Grows from the deck view's height back to this panel's height, running alongside
				// the title tween.
				iTween.ValueTo( CommonBG.gameObject, iTween.Hash( "from", nextDeckInfo.CommonBGHeight, "to", CommonBGHeight, "time", m_EaseTimeBGIn, "onupdate", onUpdate, "easetype", m_EaseTypeBGIn ));
			}
			
			// Title
			iTween.MoveTo( m_LocationName, iTween.Hash( "x", 0, "islocal", true, "time", m_EaseTimeTitleIn, "easetype", iTween.EaseType.easeInBack, "oncomplete", onCompleteTitle ) );
		}
		
		/// <summary>
		/// Records the back button and list window rest positions that the animations use.
		/// </summary>
		public void SetupDefaultPos() {
			m_BtnBackPos = m_BtnBack.transform.localPosition;
			m_WindowListPos = m_WindowList.transform.localPosition;
		}
	}
	
	
	[System.Serializable]
	public partial class DeckInfo{
		public UIPanel m_DeckList;
		public UICenterOnChild m_UICenterOfChild;
		public Int32 m_CurrentDeckNo;
		
		public UISprite m_SpriteArrowL;
		public UISprite m_SpriteArrowR;
		public List<UISprite> m_SpritePageIcons;
		
		public UIPanel m_QuestInfo;
		public GameObject m_QuestInfoWindow;
		public GameObject m_QuestInfoDetailWindow;
		UI_QuestListItem m_QuestListItem;
		public UILabel m_QuestLabel;
		public UILabel m_QuestTitle;
		public UILabel m_QuestClearCondition;
		public UILabel m_QuestClearConditionTitle;
		public UILabel m_QuestRestrict;
		
		public List<UISprite> m_Crown;
		public List<UISprite> m_CrownShine;
		public List<UISprite> m_CrownDetail;
		public List<UISprite> m_CrownDetailShaines;
		
		public List<UILabel> m_LabelSubMissions;
		
		public UITexture m_LocationTextureImage;
		public UILabel m_LocationNameLabel;
		
		public UIButton m_ButtonOK;
		public UISprite m_SpriteButtonOK;
		public UILabel m_SpriteButtonOKText;
		public UISprite m_SpriteButtonOKSweep;
		
		public GameObject CommonBG;
		public Int32 CommonBGHeight;
		
		public GameObject m_LocationName;
		public GameObject m_QuestList;
		public GameObject m_DeckWindow;
		public GameObject m_DeckParts;
		public GameObject m_BtnBack;
		public GameObject m_BtnOk;
		public Color m_RestrictedLabelColor;
		public Color m_DefaultLabelColor;
		
		public UI_QuestDropLIst m_QuestDropList;
		
		/// <summary>
		/// Rest positions set by SetupDefaultPos. Because these fields are private, Unity does not
		/// serialize them.
		/// </summary>
		Vector3 m_LocationNamePos;
		Vector3 m_DeckPartsPos;
		Vector3 m_BtnBackPos;
		Vector3 m_BtnOkPos;
		
		public iTween.EaseType m_EaseTypeListItemOut;
		public iTween.EaseType m_EaseTypeTitleOut;
		public iTween.EaseType m_EaseTypeButtonOut;
		
		public iTween.EaseType m_EaseTypeListItemIn;
		public iTween.EaseType m_EaseTypeTitleIn;
		public iTween.EaseType m_EaseTypeButtonIn;
		public iTween.EaseType m_EaseTypeDeckIn;
		public iTween.EaseType m_EaseTypeDeckOut;
		
		public float m_EaseTimeListItemOut;
		public float m_EaseTimeTitleOut;
		public float m_EaseTimeButtonOut;
		public float m_EaseTimeDeckOut;
		
		public float m_EaseTimeListItemIn;
		public float m_EaseTimeTitleIn;
		public float m_EaseTimeButtonIn;
		public float m_EaseTimeDeckIn;
		
		public float m_DelayTimeListItem;
		public float m_EaseTitleLeft;
		public float m_EaseDeckRight;
		public float m_EaseDeckLeft;
		public float m_EaseListItemRight;
		public float m_EaseListItemLeft;
		public float m_EaseButtonDown;
		public float m_EaseBGDown;
		
		bool m_isShorcutAnimationBackward = true;
		
		float timescale = 0.4f;
		
		public List<UI_DeckListItem> m_DeckListItems = new List<UI_DeckListItem>();
		
		/// <summary>
		/// Entry animation in three chained steps. First the title slides in from the left; next
		/// the hidden deck window is shown and scaled open vertically; last both buttons rise.
		/// onComplete is attached to the OK button tween, so it fires when that tween ends.
		/// </summary>
		public void AnimateFromBackWard(System.Action onComplete){
			m_BtnBack.transform.localPosition = m_BtnBackPos + Vector3.down * m_EaseButtonDown;
			m_BtnOk.transform.localPosition = m_BtnOkPos + Vector3.down * m_EaseButtonDown;

			Action onCompleteDeck = () => {
				iTween.MoveTo( m_BtnBack.gameObject, iTween.Hash( "position", m_BtnBackPos, "islocal", true, "time", m_EaseTimeButtonIn * timescale, "easetype", m_EaseTypeButtonIn ) );
				iTween.MoveTo( m_BtnOk.gameObject, iTween.Hash( "position", m_BtnOkPos, "islocal", true, "time", m_EaseTimeButtonIn * timescale, "easetype", m_EaseTypeButtonIn, "oncomplete", onComplete ) );
			};
			
			// The window stays inactive until the title arrives, then reappears with a flattened
			// scale.
			m_DeckWindow.SetActive( false);
			Action onCompleteTitle = () => {
				m_DeckWindow.SetActive( true);
				// Starts almost flat in y, so the ScaleTo to 1 opens it vertically.
				m_DeckWindow.transform.localScale = new Vector3( 1, 0.001f, 1);
				iTween.ScaleTo( m_DeckWindow.gameObject, iTween.Hash( "y", 1, "islocal", true, "time", m_EaseTimeDeckIn * timescale, "easetype", m_EaseTypeDeckIn, "oncomplete", onCompleteDeck ) );
			};

			m_LocationName.transform.localPosition = m_LocationNamePos + Vector3.left * m_EaseTitleLeft;
			iTween.MoveTo( m_LocationName.gameObject, iTween.Hash( "position", m_LocationNamePos, "islocal", true, "time", m_EaseTimeTitleIn * timescale, "easetype", m_EaseTypeTitleIn, "oncomplete", onCompleteTitle ) );
		}

		/// <summary>
		/// Exit animation. The title slides left after a delay of twice m_DelayTimeListItem, the
		/// buttons drop, and the deck window flattens. onComplete is tied only to the title tween,
		/// so the window may be deactivated before or after it fires.
		/// </summary>
		public void AnimateToBackward(System.Action onComplete){
			if( m_isShorcutAnimationBackward ) {
				onComplete();
				return;
			}
			
			// Deck Info Close
			Vector3 A_newLocationNamePos = m_LocationNamePos + Vector3.left * m_EaseTitleLeft;
			Vector3 A_newBtnBackPos = m_BtnBackPos + Vector3.down * m_EaseButtonDown;
			Vector3 A_newBtnOkPos = m_BtnOkPos + Vector3.down * m_EaseButtonDown;

			iTween.MoveTo( m_LocationName.gameObject, iTween.Hash( "delay", m_DelayTimeListItem * 2, "position", A_newLocationNamePos, "islocal", true, "time", m_EaseTimeTitleOut * timescale, "easetype", m_EaseTypeTitleOut,"oncomplete", onComplete) );
			iTween.MoveTo( m_BtnBack.gameObject, iTween.Hash( "position", A_newBtnBackPos, "islocal", true, "time", m_EaseTimeButtonOut * timescale, "easetype", m_EaseTypeButtonOut ) );
			iTween.MoveTo( m_BtnOk.gameObject, iTween.Hash( "position", A_newBtnOkPos, "islocal", true, "time", m_EaseTimeButtonOut * timescale, "easetype", m_EaseTypeButtonOut ) );

			Action onCompleteDeck = () => {
				m_DeckWindow.SetActive( false);
			};
			// Closes to the same near-zero y scale used when opening, and deactivates the window
			// when that tween ends.
			iTween.ScaleTo( m_DeckWindow.gameObject, iTween.Hash( "y", 0.001f, "islocal", true, "time", m_EaseTimeDeckOut * timescale, "easetype", m_EaseTypeDeckOut, "oncomplete", onCompleteDeck ) );
		}
		
		public void clearQuestDrops() {
			m_QuestDropList.clearObjects();
		}
		
		public void SetupDefaultPos() {
			// The title's rest position is a fixed value, not read from its transform as the
			// buttons' positions are.
			m_LocationNamePos = new Vector3( -10, 767);
			m_BtnBackPos = m_BtnBack.transform.localPosition;
			m_BtnOkPos = m_BtnOk.transform.localPosition;
		}
		
		/// <summary>
		/// Switches from the summary window to the detail window. Together with ShowQuestInfo, it
		/// keeps exactly one of the two active.
		/// </summary>
		public void ShowQuestDetail() {
			m_QuestInfoWindow.gameObject.SetActive( false);
			m_QuestInfoDetailWindow.gameObject.SetActive( true);
		}
		
		public void ShowQuestInfo() {
			m_QuestInfoWindow.gameObject.SetActive( true);
			m_QuestInfoDetailWindow.gameObject.SetActive( false);
		}
	}
}
