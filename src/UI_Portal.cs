/*
 * Runs the co-op quest portal screen, which moves the player from the top list through difficulty,
 * quest, select, number search and room menus. Open saves data, resets the co-op state, checks
 * asset bundles, fetches the quest list, loads the counter prefab, sets up every submenu and then
 * picks the first place from the static defaults, the auto-open flags or a pending invite. All
 * later navigation goes through ChangePlace, which closes the menu for CurrentPlace before opening
 * the next one. The Select* properties build up the player's choice step by step. The nested Info
 * classes hold inspector-tuned iTween settings and run the slide-in and slide-out animations, each
 * reporting the end through a callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using UnityEngine;

/*
 * クエストメニュー制御クラス
 */
public class UI_Portal : UIController //TopMenu
{
	/// <summary>
	/// Each place maps to one branch in OpenMenu and one in CloseMenu. Quest and Event share
	/// questMenu, and Difficulty can be shown by either of the two difficulty menus.
	/// </summary>
	public enum Place
	{
		Top,
		Difficulty,
		Quest,
		Event,
		Select,
		Search,
		Room,
		MutualFollowerRoom,
	};

	/// <summary>
	/// Passed to searchNumMenu.Open as the digit count when the Search place opens.
	/// </summary>
	private const int roomDigitNum = 5;

	[SerializeField]
	UI_PortalTopMenu		topMenu;
	[SerializeField]
	UI_PortalDifficultMenu	difficultMenu;
	[SerializeField]
	UI_PortalDifficultMenu	difficultMenuEvent;
	[SerializeField]
	GameObject				buttonNews;
	[SerializeField]
	UI_PortalQuestMenu		questMenu;
	[SerializeField]
	UI_PortalSelectMenu		selectMenu;
	[SerializeField]
	UI_PortalSelectMenu		selectMenu2;
	[SerializeField]
	UI_PortalSearchNumMenu	searchNumMenu;
	[SerializeField]
	UI_PortalRoomMenu		roomMenu;
	[SerializeField]
	UI_PortalMutualFollowerRoomMenu mutualFollowerRoomMenu;

	/// <summary>
	/// Half-transparent backdrop whose alpha is driven by OnFadeInBlackBG and OnFadeOutBlackBG
	/// during counter animations.
	/// </summary>
	[SerializeField]
	UISprite blackBG;
	public UISprite BlackBG
	{
		get
		{
			return blackBG;
		}
	}

	/// <summary>
	/// Instantiated from the portal prefab in Open_Imp and destroyed in Close. It stays null until
	/// that load completes, so PortalCount must not be used earlier.
	/// </summary>
	UI_PortalCounter			m_PortalCounter;
	public UnityEngine.Camera	cameraPlayer;

	/// <summary>
	/// Quest-list response from the server, set in Open_Imp. GoMissionList reads its coopLists and
	/// coopQuests.
	/// </summary>
	public CoopQuestModel.Param CoopQuest { get; private set; }
	public CoopQuestModel.EventMission SelectEventMission
		{ get; private set; }
	/// <summary>
	/// Unlike the other selections this one has a public setter, and OnSelectDifficulty may replace
	/// it with a mission built from the selected event mission.
	/// </summary>
	public CoopQuestModel.Mission SelectMission
		{ get; set; }
	public CoopQuestModel.Quest SelectQuest
		{ get; private set; }
	public int SelectDifficult
		{ get; private set; }
	public Place CurrentPlace
		{ get; private set; }

	// 外部の指定の状態から始めたいときに変数をセットしておく
	public static Place m_DefaultPlace;
	public static CoopQuestModel.Quest m_DefaultSelectQuest = null;
	public static CoopQuestModel.Mission m_DefaultSelectMission = null;
	public static CoopQuestModel.EventMission m_DefaultSelectEventMission = null;
	public static int m_DefaultSelectDifficult = 0;
	/// <summary>
	/// Zero means no lobby. A nonzero value is used once, for a room created when Open starts at
	/// Select, and then cleared.
	/// </summary>
	public static int m_DefaultUserLobbyId = 0;

	/// <summary>
	/// Serialized animation groups. In this class m_SearchNumInfo drives the Search transition and
	/// m_LocationInfo's title is hidden after a successful invite join.
	/// </summary>
	public TopInfo					m_TopInfo = new TopInfo();
	public MutualFollowerRoomInfo	m_MutualFollowerRoomInfo = new MutualFollowerRoomInfo();
	public DifficultInfo			m_DifficultInfo = new DifficultInfo();
	public LocationInfo				m_LocationInfo = new LocationInfo();
	public SelectInfo				m_SelectInfo = new SelectInfo();
	public SelectInfo				m_SelectInfo2 = new SelectInfo();
	public SearchNumInfo			m_SearchNumInfo = new SearchNumInfo();
	public RoomInfo					m_RoomInfo = new RoomInfo();

	public UI_PortalCounter PortalCount
	{
		get { return m_PortalCounter; }
	}

	#region Info Class
	/// <summary>
	/// Tween settings for the top list, with a forward (slide-out) animation only.
	/// </summary>
	[Serializable]
	public class TopInfo
	{
		public List<GameObject>	m_ListItems = new List<GameObject>();

		public iTween.EaseType	m_EaseTypeListItemOut;
		public float			m_EaseTimeListItemOut;
		public float			m_DelayTimeListItem;
		public float			m_EaseListItemLeft;

		///<summary>このオブジェクト情報を元に外から前に向かってアニメーションをします.完了時onCompleteを呼ぶ</summary>
		public void AnimateToForward(Action onComplete)
		{
			// Items move left relative to where they are now. For example, an item at x=120 with
			// m_EaseListItemLeft=600 tweens to x=-480.
			Vector3 outRegularOfs = Vector3.left * m_EaseListItemLeft;
			Action onCompleteListsOut_ = () =>
			{
			};
			Action onCompleteListsOut = () =>
			{
				onComplete();
			};

			// ListItems
			foreach (var tpl in m_ListItems.Select((v, i) => new { v, i }))
			{
				float movetoX = tpl.v.transform.localPosition.x + outRegularOfs.x;
				// Items are staggered by index. A delay step of 0.05 over four items gives delays
				// 0, 0.05, 0.10 and 0.15. Only the item with the highest index gets the callback
				// that calls onComplete, so an empty list never calls it.
				iTween.MoveTo(tpl.v, iTween.Hash(
					"x", movetoX,
					"islocal", true,
					"time", m_EaseTimeListItemOut,
					"delay", m_DelayTimeListItem * tpl.i,
					"easetype", m_EaseTypeListItemOut,
					"oncomplete", (tpl.i >= m_ListItems.Count - 1) ? onCompleteListsOut : onCompleteListsOut_
				));
			}
		}
	}

	/// <summary>
	/// Tween settings for the mutual-follower room list. The title moves to an absolute x, while
	/// list items move relative to their current x.
	/// </summary>
	[Serializable]
	public class MutualFollowerRoomInfo
	{
		public List<GameObject>	m_ListItems = new List<GameObject>();
		public GameObject		m_LocationName;
		public GameObject		m_BtnBack;

		public iTween.EaseType	m_EaseTypeListItemOut;
		public iTween.EaseType	m_EaseTypeTitleOut;
		public iTween.EaseType	m_EaseTypeButtonOut;

		public iTween.EaseType	m_EaseTypeListItemIn;
		public iTween.EaseType	m_EaseTypeTitleIn;
		public iTween.EaseType	m_EaseTypeButtonIn;

		public float			m_EaseTimeListItemOut;
		public float			m_EaseTimeTitleOut;
		public float			m_EaseTimeButtonOut;

		public float			m_EaseTimeListItemIn;
		public float			m_EaseTimeTitleIn;
		public float			m_EaseTimeButtonIn;

		public float			m_DelayTimeListItem;

		public float			m_EaseTitleLeft;
		public float			m_EaseListItemRight;
		public float			m_EaseListItemLeft;
		public float			m_EaseButtonDown;

		public Vector3			m_BtnBackPos;

		///<summary>外からこのオブジェクト情報を元にメニューに向かって直接アニメーションして、完了時onCompleteを呼ぶ</summary>
		public void AnimateFromBackWard(Action onComplete)
		{
			// Calls onComplete at once, with no tween.
			onComplete();
		}
		///<summary>このオブジェクト情報を元に外から前に向かってアニメーションをします.完了時onCompleteを呼ぶ</summary>
		public void AnimateToForward(Action onComplete)
		{
			// The title is re-shown before it slides, then moved to x = -m_EaseTitleLeft
			// regardless of where it started.
			m_LocationName.SetActive(true);
			// Title
			iTween.MoveTo(m_LocationName, iTween.Hash(
				"x", -m_EaseTitleLeft,
				"islocal", true,
				"time", m_EaseTimeTitleOut,
				"easetype", m_EaseTypeTitleOut)
			);

			Vector3 outRegularOfs = Vector3.left * m_EaseListItemLeft;
			Action onCompleteListsOut = () =>
			{
				onComplete();
			};
			Action onCompleteListsOut_ = () =>
			{
			};

			// ListItems
			foreach (var tpl in m_ListItems.Select((v, i) => new { v, i }))
			{
				float movetoX = tpl.v.transform.localPosition.x + outRegularOfs.x;
				iTween.MoveTo(tpl.v, iTween.Hash(
					"x", movetoX,
					"islocal", true,
					"time", m_EaseTimeListItemOut,
					"delay", m_DelayTimeListItem * tpl.i,
					"easetype", m_EaseTypeListItemOut,
					"oncomplete", (tpl.i >= m_ListItems.Count - 1) ? onCompleteListsOut : onCompleteListsOut_
				));
			}

			// BackButton
			iTween.MoveTo(m_BtnBack.gameObject, iTween.Hash(
				"position", m_BtnBackPos + Vector3.down * m_EaseButtonDown,
				"islocal", true,
				"time", m_EaseTimeButtonOut,
				"easetype", m_EaseTypeButtonOut)
			);
		}

		///<summary>初期座標を保存しておく</summary>
		public void SetupDefaultPos()
		{
			// Must run while the back button is at its resting place. The forward animation
			// offsets from this saved position rather than from the live one.
			m_BtnBackPos = m_BtnBack.transform.localPosition;
		}
	}

	/// <summary>
	/// Same layout and behaviour as MutualFollowerRoomInfo, plus references to the location image
	/// objects.
	/// </summary>
	[Serializable]
	public class DifficultInfo
	{
		public List<GameObject>	m_ListItems = new List<GameObject>();
		public GameObject		m_LocationName;
		public GameObject		m_BtnBack;
		public UITexture		m_TextureImage;
		public GameObject		m_LocationImageBG;

		public iTween.EaseType	m_EaseTypeListItemOut;
		public iTween.EaseType	m_EaseTypeTitleOut;
		public iTween.EaseType	m_EaseTypeButtonOut;

		public iTween.EaseType	m_EaseTypeListItemIn;
		public iTween.EaseType	m_EaseTypeTitleIn;
		public iTween.EaseType	m_EaseTypeButtonIn;

		public float			m_EaseTimeListItemOut;
		public float			m_EaseTimeTitleOut;
		public float			m_EaseTimeButtonOut;

		public float			m_EaseTimeListItemIn;
		public float			m_EaseTimeTitleIn;
		public float			m_EaseTimeButtonIn;

		public float			m_DelayTimeListItem;

		public float			m_EaseTitleLeft;
		public float			m_EaseListItemRight;
		public float			m_EaseListItemLeft;
		public float			m_EaseButtonDown;

		public Vector3			m_BtnBackPos;

		///<summary>外からこのオブジェクト情報を元にメニューに向かって直接アニメーションして、完了時onCompleteを呼ぶ</summary>
		public void AnimateFromBackWard(Action onComplete)
		{
			// Calls onComplete at once, with no tween.
			onComplete();
		}
		///<summary>このオブジェクト情報を元に外から前に向かってアニメーションをします.完了時onCompleteを呼ぶ</summary>
		public void AnimateToForward(Action onComplete)
		{
			m_LocationName.SetActive(true);
			// Title
			iTween.MoveTo(m_LocationName, iTween.Hash(
				"x", -m_EaseTitleLeft,
				"islocal", true,
				"time", m_EaseTimeTitleOut,
				"easetype", m_EaseTypeTitleOut)
			);

			Vector3 outRegularOfs = Vector3.left * m_EaseListItemLeft;
			Action onCompleteListsOut = () =>
			{
				onComplete();
			};
			Action onCompleteListsOut_ = () =>
			{
			};

			// ListItems
			foreach (var tpl in m_ListItems.Select((v, i) => new { v, i }))
			{
				float movetoX = tpl.v.transform.localPosition.x + outRegularOfs.x;
				iTween.MoveTo(tpl.v, iTween.Hash(
					"x", movetoX,
					"islocal", true,
					"time", m_EaseTimeListItemOut,
					"delay", m_DelayTimeListItem * tpl.i,
					"easetype", m_EaseTypeListItemOut,
					"oncomplete", (tpl.i >= m_ListItems.Count - 1) ? onCompleteListsOut : onCompleteListsOut_
				));
			}

			// BackButton
			iTween.MoveTo(m_BtnBack.gameObject, iTween.Hash(
				"position", m_BtnBackPos + Vector3.down * m_EaseButtonDown,
				"islocal", true,
				"time", m_EaseTimeButtonOut,
				"easetype", m_EaseTypeButtonOut)
			);
		}

		///<summary>初期座標を保存しておく</summary>
		public void SetupDefaultPos()
		{
			m_BtnBackPos = m_BtnBack.transform.localPosition;
		}
	}

	/// <summary>
	/// Tween settings for the location and quest list, the only group here with both an entry and
	/// an exit animation for the quest info block.
	/// </summary>
	[Serializable]
	public class LocationInfo
	{
		public List<GameObject>	m_ListItems = new List<GameObject>();
		public GameObject		m_LocationName;

		public GameObject		m_QuestInfo;
		public UILabel			m_LabelBattlePoint;
		public UILabel			m_QuestLabel;
		public UILabel			m_QuestTitle;
		public UILabel			m_QuestClearCondition;
		public UILabel			m_QuestRestrict;

		public GameObject		m_BtnBack;

		public iTween.EaseType	m_EaseTypeListItemOut;
		public iTween.EaseType	m_EaseTypeTitleOut;
		public iTween.EaseType	m_EaseTypeButtonOut;

		public iTween.EaseType	m_EaseTypeListItemIn;
		public iTween.EaseType	m_EaseTypeTitleIn;
		public iTween.EaseType	m_EaseTypeButtonIn;

		public float			m_EaseTimeListItemOut;
		public float			m_EaseTimeTitleOut;
		public float			m_EaseTimeButtonOut;

		public float			m_EaseTimeListItemIn;
		public float			m_EaseTimeTitleIn;
		public float			m_EaseTimeButtonIn;

		public float			m_DelayTimeListItem;

		public float			m_EaseTitleLeft;
		public float			m_EaseListItemRight;
		public float			m_EaseListItemLeft;
		public float			m_EaseButtonDown;

		public Vector3			m_BtnBackPos;

		///<summary>外からこのオブジェクト情報を元にメニューに向かって直接アニメーションして、完了時onCompleteを呼ぶ</summary>
		public void AnimateFromBackWard(Action onComplete)
		{
			// The location name is hidden for the entry, and the quest info block takes the
			// title's place.
			m_LocationName.SetActive(false);

			// Title
			m_QuestInfo.transform.localPosition += Vector3.left * m_EaseTitleLeft;

			// The block was first pushed left by m_EaseTitleLeft and now tweens back to x=0, so
			// x=0 is taken as its resting x.
			iTween.MoveTo(m_QuestInfo, iTween.Hash(
				"x", 0,
				"islocal", true,
				"time", m_EaseTimeTitleIn,
				"easetype", m_EaseTypeTitleIn)
			);

			Action onCompleteListsIn = () =>
			{
				onComplete();
			};
			Action onCompleteListsIn_ = () =>
			{
			};

			// ListItems
			foreach (var tpl in m_ListItems.Select((v, i) => new { v, i }))
			{
				// Each item is pushed right by m_EaseListItemRight and tweens back to x=0 with the
				// same index-based stagger as the exit. Only the last item calls onComplete.
				tpl.v.transform.localPosition += Vector3.right * m_EaseListItemRight;

				iTween.MoveTo(tpl.v, iTween.Hash(
					"x", 0,
					"islocal", true,
					"time", m_EaseTimeListItemIn,
					"delay", m_DelayTimeListItem * tpl.i,
					"easetype", m_EaseTypeListItemIn,
					"oncomplete", (tpl.i >= m_ListItems.Count - 1) ? onCompleteListsIn : onCompleteListsIn_
				));
			}

			// BackButton
			m_BtnBack.transform.localPosition = m_BtnBackPos + Vector3.down * m_EaseButtonDown;

			// The button starts m_EaseButtonDown below the position saved by SetupDefaultPos and
			// rises back to it, so SetupDefaultPos must have run first.
			iTween.MoveTo(m_BtnBack.gameObject, iTween.Hash(
				"position", m_BtnBackPos,
				"islocal", true,
				"time", m_EaseTimeButtonIn)
			);
		}
		///<summary>このオブジェクト情報を元に外から前に向かってアニメーションをします.完了時onCompleteを呼ぶ</summary>
		public void AnimateToForward(Action onComplete)
		{
			// Title
			iTween.MoveTo(m_QuestInfo, iTween.Hash(
				"x", -m_EaseTitleLeft,
				"islocal", true,
				"time", m_EaseTimeTitleOut,
				"easetype", m_EaseTypeTitleOut)
			);

			// The exit moves items left relative to their current x, so a second exit without an
			// entry in between pushes them further out.
			Vector3 outRegularOfs = Vector3.left * m_EaseListItemLeft;
			Action onCompleteListsOut = () =>
			{
				onComplete();
			};
			Action onCompleteListsOut_ = () =>
			{
			};

			// ListItems
			foreach (var tpl in m_ListItems.Select((v, i) => new { v, i }))
			{
				float movetoX = tpl.v.transform.localPosition.x + outRegularOfs.x;
				iTween.MoveTo(tpl.v, iTween.Hash(
					"x", movetoX,
					"islocal", true,
					"time", m_EaseTimeListItemOut,
					"delay", m_DelayTimeListItem * tpl.i,
					"easetype", m_EaseTypeListItemOut,
					"oncomplete", (tpl.i >= m_ListItems.Count - 1) ? onCompleteListsOut : onCompleteListsOut_
				));
			}

			// BackButton
			iTween.MoveTo(m_BtnBack.gameObject, iTween.Hash(
				"position", m_BtnBackPos + Vector3.down * m_EaseButtonDown,
				"islocal", true,
				"time", m_EaseTimeButtonOut,
				"easetype", m_EaseTypeButtonOut)
			);
		}
		///<summary>初期座標を保存しておく</summary>
		public void SetupDefaultPos()
		{
			m_BtnBackPos = m_BtnBack.transform.localPosition;
		}
	}

	/// <summary>
	/// Tween settings for the create/join select screen. Completion is counted across several
	/// tweens rather than tied to the last list item.
	/// </summary>
	[Serializable]
	public class SelectInfo
	{
		public GameObject m_QuestInfo;
		public GameObject m_CreateButton;
		public GameObject m_JoinButton;
		public GameObject m_BackButton;
		public GameObject m_RandomJoinButton;
		public GameObject m_FollowJoinButton;

		public iTween.EaseType	m_EaseTypeLocationOut;
		public iTween.EaseType	m_EaseTypeLocationIn;
		public iTween.EaseType	m_EaseTypeButtonOut;
		public iTween.EaseType	m_EaseTypeButtonIn;
		public iTween.EaseType	m_EaseTypeBackButtonOut;
		public iTween.EaseType	m_EaseTypeBackButtonIn;

		public float			m_EaseTimeLocationOut;
		public float			m_EaseTimeLocationIn;
		public float			m_EaseTimeButtonOut;
		public float			m_EaseTimeButtonIn;
		public float			m_EaseTimeBackButtonOut;
		public float			m_EaseTimeBackButtonIn;

		public float			m_EaseLocationOffset;
		public float			m_EaseButtonOffset;
		public float			m_EaseClaseButtonOffset;


		///<summary>外からこのオブジェクト情報を元にメニューに向かって直接アニメーションして、完了時onCompleteを呼ぶ</summary>
		public void AnimateFromBackWard(Action onComplete)
		{
			// The quest info tween always counts, plus one for each button that is present. For
			// example, with create and back buttons but no join button the count is 3, and the
			// third completion calls onComplete.
			int remainTweenCount = 1 + (m_CreateButton != null ? 1 : 0) + (m_JoinButton != null ? 1 : 0) + (m_BackButton != null ? 1 : 0);
			Action function = () =>
			{
				--remainTweenCount;
				if (remainTweenCount == 0)
				{
					onComplete();
				}
			};
			// Quest
			m_QuestInfo.transform.localPosition = Vector3.left * m_EaseLocationOffset;
			// Start positions are assigned outright rather than offset, so the entry works from
			// any prior position.
			iTween.MoveTo(m_QuestInfo, iTween.Hash(
				"x", 0,
				"islocal", true,
				"time", m_EaseTimeLocationOut,
				"easetype", m_EaseTypeLocationOut,
				"oncomplete", function
			));
			// CreateButton
			if (m_CreateButton != null)
			{
				m_CreateButton.transform.localPosition = Vector3.right * m_EaseButtonOffset;
				iTween.MoveTo(m_CreateButton, iTween.Hash(
					"x", 0,
					"islocal", true,
					"time", m_EaseTimeButtonOut,
					"easetype", m_EaseTypeButtonOut,
					"oncomplete", function
				));
			}
			// JoinButton
			if (m_JoinButton != null)
			{
				m_JoinButton.transform.localPosition = Vector3.right * m_EaseButtonOffset;
				iTween.MoveTo(m_JoinButton, iTween.Hash(
					"x", 0,
					"islocal", true,
					"time", m_EaseTimeButtonOut,
					"easetype", m_EaseTypeButtonOut,
					"oncomplete", function
				));
			}
			// BackButton
			if (m_BackButton != null)
			{
				m_BackButton.transform.localPosition = Vector3.down * m_EaseClaseButtonOffset;
				iTween.MoveTo(m_BackButton, iTween.Hash(
					"y", 0,
					"islocal", true,
					"time", m_EaseTimeBackButtonOut,
					"easetype", m_EaseTypeBackButtonOut,
					"oncomplete", function
				));
			}
		}

		///<summary>外からこのオブジェクト情報を元にメニューに戻ってくるアニメーションをします.完了時onCompleteを呼ぶ</summary>
		public void AnimateListsFromBackWard(Action onComplete)
		{
			// Counts quest info, create, join, random join and back, plus follow-join when
			// present, so 5 or 6. Every one of these except follow-join is dereferenced and must
			// be set.
			int remainTweenCount = (null != m_FollowJoinButton) ? 6 : 5;

			Action function = () =>
			{
				--remainTweenCount;
				if (remainTweenCount == 0)
				{
					onComplete();
				}
			};

			// Each element moves to its off-screen offset: quest info to negative x, the buttons
			// to positive x and the back button below.
			iTween.MoveTo(m_QuestInfo, iTween.Hash(
				"x", -m_EaseLocationOffset,
				"islocal", true, 
				"time", m_EaseTimeLocationOut,
				"easetype", m_EaseTypeLocationOut,
				"oncomplete", function
			));

			iTween.MoveTo(m_CreateButton, iTween.Hash(
				"x", m_EaseButtonOffset,
				"islocal", true, 
				"time", m_EaseTimeButtonOut,
				"easetype", m_EaseTypeButtonOut,
				"oncomplete", function
			));
			iTween.MoveTo(m_JoinButton, iTween.Hash(
				"x", m_EaseButtonOffset,
				"islocal", true, 
				"time", m_EaseTimeButtonOut,
				"easetype", m_EaseTypeButtonOut,
				"oncomplete", function
			));

			iTween.MoveTo(m_RandomJoinButton, iTween.Hash(
				"x", m_EaseButtonOffset,
				"islocal", true, 
				"time", m_EaseTimeButtonOut,
				"easetype", m_EaseTypeButtonOut,
				"oncomplete", function
			));
			// Only tweened when assigned, which matches the 6-versus-5 count above.
			if (null != m_FollowJoinButton)
			{
				iTween.MoveTo(m_FollowJoinButton, iTween.Hash(
					"x", m_EaseButtonOffset,
					"islocal", true, 
					"time", m_EaseTimeButtonOut,
					"easetype", m_EaseTypeButtonOut,
					"oncomplete", function
				));
			}

			iTween.MoveTo(m_BackButton, iTween.Hash(
				"y", -m_EaseClaseButtonOffset,
				"islocal", true, 
				"time", m_EaseTimeBackButtonOut,
				"easetype", m_EaseTypeBackButtonOut,
				"oncomplete", function
			));

			// 所属ギルドがなければ不参加
			m_JoinButton.gameObject.GetComponent<UIButton>().isEnabled = Singleton<GlobalDataManager>.I.m_Player.status.isJoinGuild;
		}
	}


	/// <summary>
	/// Tween settings for the room-number search screen. All three parts always animate, so each
	/// direction waits for exactly three completions.
	/// </summary>
	[Serializable]
	public class SearchNumInfo
	{
		//外から出ていくアニメーション
		public iTween.EaseType	m_EaseTypeHeaderOut;
		public iTween.EaseType	m_EaseTypePanelOut;
		public iTween.EaseType	m_EaseTypeFooterOut;

		//前から入ってくるアニメーション
		public iTween.EaseType	m_EaseTypeHeaderIn;
		public iTween.EaseType	m_EaseTypePanelIn;
		public iTween.EaseType	m_EaseTypeFooterIn;

		//アニメーションにかける時間
		public float m_EaseTimeHeaderOut;
		public float m_EaseTimePanelOut;
		public float m_EaseTimeFooterOut;

		public float m_EaseTimeHeaderIn;
		public float m_EaseTimePanelIn;
		public float m_EaseTimeFooterIn;

		public float m_EaseHeaderOffset;
		public float m_EasePanelOffset;
		public float m_EaseFooterOffset;

		public GameObject m_HeaderInfo;
		public GameObject m_NumPanel;
		public GameObject m_FooterInfo;


		///<summary>外からこのオブジェクト情報を元にメニューに向かって直接アニメーションして、完了時onCompleteを呼ぶ</summary>
		public void AnimateFromBackWard(Action onComplete)
		{
			// Header starts left, panel right and footer below, then each tweens to 0 on its own
			// axis.
			m_HeaderInfo.transform.localPosition = Vector3.left  * m_EaseHeaderOffset;
			m_NumPanel.transform.localPosition   = Vector3.right * m_EasePanelOffset;
			m_FooterInfo.transform.localPosition = Vector3.down  * m_EaseFooterOffset;

			// Three tweens, each decrementing this counter, and onComplete fires when it reaches
			// 0.
			int remainTweenCount = 3;
			Action function = () =>
			{
				--remainTweenCount;
				if (remainTweenCount == 0)
				{
					onComplete();
				}
			};
			// Header
			iTween.MoveTo(m_HeaderInfo, iTween.Hash(
				"x", 0,
				"islocal", true,
				"time", m_EaseTimeHeaderIn,
				"easetype", m_EaseTypeHeaderIn,
				"oncomplete", function
			));
			// Panel
			iTween.MoveTo(m_NumPanel, iTween.Hash(
				"x", 0,
				"islocal", true,
				"time", m_EaseTimePanelIn,
				"easetype", m_EaseTypePanelIn,
				"oncomplete", function
			));
			// Footer
			iTween.MoveTo(m_FooterInfo, iTween.Hash(
				"y", 0,
				"islocal", true,
				"time", m_EaseTimeFooterIn,
				"easetype", m_EaseTypeFooterIn,
				"oncomplete", function
			));
		}
		///<summary>このオブジェクト情報を元に外から前に向かってアニメーションをします.完了時onCompleteを呼ぶ</summary>
		public void AnimateToForward(Action onComplete)
		{
			int remainTweenCount = 3;
			Action function = () =>
			{
				--remainTweenCount;
				if (remainTweenCount == 0)
				{
					onComplete();
				}
			};
			// The exit mirrors the entry offsets with negative targets, moving header and panel to
			// negative x and the footer to negative y.
			iTween.MoveTo(m_HeaderInfo, iTween.Hash(
				"x", -m_EaseHeaderOffset,
				"islocal", true,
				"time", m_EaseTimePanelOut,
				"easetype", m_EaseTypeHeaderOut,
				"oncomplete", function
			));
			iTween.MoveTo(m_NumPanel, iTween.Hash(
				"x", -m_EasePanelOffset,
				"islocal", true,
				"time", m_EaseTimePanelOut,
				"easetype", m_EaseTypePanelOut,
				"oncomplete", function
			));
			iTween.MoveTo(m_FooterInfo, iTween.Hash(
				"y", -m_EaseFooterOffset,
				"islocal", true,
				"time", m_EaseTimeFooterOut,
				"easetype", m_EaseTypeFooterOut,
				"oncomplete", function
			));
		}
	}

	/// <summary>
	/// Tween settings for the room screen, with an entry animation only. m_InfoFooterPos must be
	/// captured by SetupDefaultPos before use.
	/// </summary>
	[Serializable]
	public class RoomInfo
	{
		public List<GameObject>	m_ListItems = new List<GameObject>();
		public GameObject		m_LocationName;

		public GameObject		m_InfoFooter;
		public GameObject		m_MemberNum;
		public GameObject		m_ChangeButtons;
		public GameObject		m_EmotionObject;

		public iTween.EaseType	m_EaseTypeListItemOut;
		public iTween.EaseType	m_EaseTypeTitleOut;
		public iTween.EaseType	m_EaseTypeInfoFooterOut;
		public iTween.EaseType	m_EaseTypePopupOut;

		public iTween.EaseType	m_EaseTypeListItemIn;
		public iTween.EaseType	m_EaseTypeTitleIn;
		public iTween.EaseType	m_EaseTypeInfoFooterIn;
		public iTween.EaseType	m_EaseTypePopupIn;

		public float			m_EaseTimeListItemOut;
		public float			m_EaseTimeTitleOut;
		public float			m_EaseTimeInfoFooterOut;

		public float			m_EaseTimeListItemIn;
		public float			m_EaseTimeTitleIn;
		public float			m_EaseTimeInfoFooterIn;
		public float			m_EaseTimePopupIn;

		public float			m_DelayTimeListItem;

		public float			m_EaseTitleLeft;
		public float			m_EaseListItemRight;
		public float			m_EaseListItemLeft;
		public float			m_EaseInfoFooterDown;
		public float			m_EasePopupLeft;

		public float			m_EaseMemberNum;
		public float			m_EaseChange;
		public float			m_EaseEmotion;

		public Vector3			m_InfoFooterPos;

		///<summary>外からこのオブジェクト情報を元にメニューに向かって直接アニメーションして、完了時onCompleteを呼ぶ</summary>
		public void AnimateFromBackWard(Action onComplete)
		{
			// The title is re-shown, shifted left by m_EaseTitleLeft from its current position,
			// and tweened to x=0.
			m_LocationName.SetActive(true);
			// Title
			m_LocationName.transform.localPosition += Vector3.left * m_EaseTitleLeft;
			iTween.MoveTo(m_LocationName, iTween.Hash(
				"x", 0,
				"islocal", true,
				"time", m_EaseTimeTitleIn,
				"easetype", m_EaseTypeTitleIn)
			);

			Action onCompleteListsIn = () =>
			{
				onComplete();
			};
			Action onCompleteListsIn_ = () =>
			{
			};

			// ListItems
			foreach (var tpl in m_ListItems.Select((v, i) => new { v, i }))
			{
				// List items are staggered by index as in the other groups, and only the last one
				// calls onComplete. The footer and popup tweens are not waited for.
				tpl.v.transform.localPosition += Vector3.right * m_EaseListItemRight;

				iTween.MoveTo(tpl.v, iTween.Hash(
					"x", 0,
					"islocal", true,
					"time", m_EaseTimeListItemIn,
					"delay", m_DelayTimeListItem * tpl.i,
					"easetype", m_EaseTypeListItemIn,
					"oncomplete", (tpl.i >= m_ListItems.Count - 1) ? onCompleteListsIn : onCompleteListsIn_
				));
			}

			// InfoFooter
			m_InfoFooter.transform.localPosition = m_InfoFooterPos + Vector3.down * m_EaseInfoFooterDown;

			// The footer starts m_EaseInfoFooterDown below its saved rest position and rises back
			// to it, with no easetype given.
			iTween.MoveTo(m_InfoFooter.gameObject, iTween.Hash(
				"position", m_InfoFooterPos,
				"islocal", true,
				"time", m_EaseTimeInfoFooterIn)
			);

			// Popup
			if (Singleton<CoopManager>.I.isAutoMatchingOpen 
			    && Singleton<CoopManager>.I.IsRoomOwner())
			{				
				// When auto-matching is open and the player owns the room, the member-count popup
				// rests at x=0 and the change buttons at x=-30. The else branch swaps these two
				// resting x values.
				m_MemberNum.transform.localPosition += Vector3.left * m_EaseMemberNum;
				iTween.MoveTo(m_MemberNum, iTween.Hash(
					"x", 0,
					"islocal", true,
					"time", m_EaseTimePopupIn,
					"easetype", m_EaseTypePopupIn)
				);
				m_ChangeButtons.transform.localPosition += Vector3.right * m_EaseChange;
				iTween.MoveTo(m_ChangeButtons, iTween.Hash(
					"x", -30,
					"islocal", true,
					"time", m_EaseTimePopupIn,
					"easetype", m_EaseTypePopupIn)
				);
			}
			else
			{
				// In this branch the member-count popup settles at x=-30 and the change buttons at
				// x=0.
				m_MemberNum.transform.localPosition += Vector3.left * m_EaseMemberNum;
				iTween.MoveTo(m_MemberNum, iTween.Hash(
					"x", -30,
					"islocal", true,
					"time", m_EaseTimePopupIn,
					"easetype", m_EaseTypePopupIn)
				);
				m_ChangeButtons.transform.localPosition += Vector3.right * m_EaseChange;
				iTween.MoveTo(m_ChangeButtons, iTween.Hash(
					"x", 0,
					"islocal", true,
					"time", m_EaseTimePopupIn,
					"easetype", m_EaseTypePopupIn)
				);
			}
			// The emotion object slides in from the left in both cases, using the popup timing.
			m_EmotionObject.transform.localPosition += Vector3.left * m_EaseEmotion;
			iTween.MoveTo(m_EmotionObject, iTween.Hash(
				"x", 0,
				"islocal", true,
				"time", m_EaseTimePopupIn,
				"easetype", m_EaseTypePopupIn)
			);
		}
		///<summary>初期座標を保存しておく</summary>
		public void SetupDefaultPos()
		{
			// Must run while the footer is at rest, because AnimateFromBackWard offsets from this
			// saved value.
			m_InfoFooterPos = m_InfoFooter.transform.localPosition;
		}
	}
	#endregion

	#region Open/Close/Menu
	/// <summary>
	/// Releases whatever ResourceManager holds under this object, which is the owner passed to
	/// LoadAsync in Open_Imp. It is skipped when the singleton is no longer valid.
	/// </summary>
	public void OnDestroy()
	{
		if (Singleton<ResourceManager>.IsValid())
		{
			Singleton<ResourceManager>.I.Unload(this);
		}
	}
	/// <summary>
	/// Synchronous setup runs before the coroutine, so the co-op state is already cleared when the
	/// quest list is requested.
	/// </summary>
	public override void Open(System.Action<bool> onComplete)
	{
		Singleton<GlobalDataManager>.I.SaveApplicationData();

		// 念のため
		Singleton<CoopManager>.I.Clear();

		// マネージャの設定変更
		// クエストから帰ってきたりエリアマップを移動したりで可視カリングを超大きくしているのを戻しておく
		Singleton<CameraManager>.I.outlineMinDistanceSize = 0.003f;

		// onComplete is only called at the end of Open_Imp. An early exit on a bundle or network
		// failure leaves it uncalled.
		StartCoroutine(Open_Imp(onComplete));
	}

	/// <summary>
	/// Sequence: clear BGM names, check bundles, fetch the quest list, load the counter prefab,
	/// initialise the menus and choose the first place. Each step depends on the one before it, and
	/// a failure stops the coroutine.
	/// </summary>
	IEnumerator Open_Imp(System.Action<bool> onComplete)
	{
		// BGMをクリアしておく
		if (Singleton<CoopManager>.IsValid())
		{
			// Both names are emptied so later lobby or clear screens do not reuse tracks from a
			// previous session.
			Singleton<CoopManager>.I.bgmNameClear = string.Empty;
			Singleton<CoopManager>.I.bgmNameLobby = string.Empty;
		}

		bool IsValidAssetBundle = false;
		// The callback reports whether the startup bundles are usable. If it reports false,
		// nothing further is loaded and the portal stays closed.
		yield return StartCoroutine(Singleton<OutGameManager>.I.CheckVersionStartupDownloadBundles(this, (bool isValid) => { IsValidAssetBundle = isValid; }));
		if (!IsValidAssetBundle)
		{
			yield break;
		}
		// Set only on a successful response. On error the callback returns first, so the coroutine
		// exits after this request.
		bool isGetQuestListComplete = false;
		yield return StartCoroutine (
			Singleton<NetworkManager>.I.RequestCoroutine<CoopQuestModel>(
				"ajax/coop/questlist",
				(ret) => 
				{
					App.Network.Error error = ret.Error;
					if (error != App.Network.Error.NONE)
					{
						// Yes re-runs Open from the start, including the data save and state
						// reset. No leaves for the fatal out-game scene.
						Singleton<UIManager>.I.CommonUI.OpenDialog(
							Dialog.Type.YesNo,
							ret.Error,
							(Dialog.Result sel) => 
							{ 
								if (sel == Dialog.Result.Yes) 
								{
									Open(onComplete);
								} 
								else
								{
									SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
								}
							}
						);
						return;
					}
					// The response also refreshes the player's badge status and sets the co-op
					// flags for online matching and character change in restricted quests.
					this.CoopQuest = ret.result;
					Singleton<GlobalDataManager>.I.m_Player.badgeStatus = ret.result.badgeStatus;
					isGetQuestListComplete = true;
					Singleton<CoopManager>.I.isAutoMatchingOpen = ret.result.enableOnlineMatch;
					Singleton<CoopManager>.I.isEnableChangeCharaInRestrictedQuest = ret.result.changeChara;
				},
				string.Empty
			) 
		);
		if (!isGetQuestListComplete)
		{
			yield break;
		}
		// The final argument is marked persist, and the instantiated counter is parented under
		// OutGameManager rather than this object.
		yield return StartCoroutine(
			Singleton<ResourceManager>.I.LoadAsync(
				"OutGame/Portal/Portal_v2.prefab",
				this as UnityEngine.Object,
				delegate(AssetModel asset)
				{
					GameObject portalCounterObject = GameObject.Instantiate(asset.asset) as GameObject;
					portalCounterObject.transform.parent = Singleton<OutGameManager>.I.transform;
					portalCounterObject.transform.localScale = Vector3.one;
					// Placed 50 units right of the parent origin at unit scale.
					portalCounterObject.transform.localPosition = Vector3.right * 50f;
					// 念のため BootMenu から引き継いだKeepもDestroy
					// prefab と同じパスでBundleなしのAssetを読み込んだため
					portalCounterObject.AddComponent<MaterialDisposer>();
                    m_PortalCounter = portalCounterObject.GetComponent<UI_PortalCounter>();
                    // Kept hidden until all submenus are set up below, then shown just before the
                    // first place opens.
                    m_PortalCounter.gameObject.SetActive(false);
				},
				true/*b*/,
				false/*n*/
				, true/*t*/	// persist
			)
		);
		// Every submenu gets this portal as owner and starts inactive, so only the menu that
		// OpenMenu activates is visible.
		topMenu.Owner = this;
		topMenu.gameObject.SetActive(false);

		difficultMenu.Owner = this;
		difficultMenu.gameObject.SetActive(false);

		difficultMenuEvent.Owner = this;
		difficultMenuEvent.gameObject.SetActive(false);
		
		questMenu.Owner = this;
		questMenu.gameObject.SetActive(false);
		
		selectMenu.Owner = this;
		selectMenu.gameObject.SetActive(false);

		selectMenu2.Owner = this;
		selectMenu2.gameObject.SetActive(false);
		
		searchNumMenu.Owner = this;
		searchNumMenu.gameObject.SetActive(false);
		
		roomMenu.Owner = this;
		roomMenu.gameObject.SetActive(false);

		mutualFollowerRoomMenu.Owner = this;
		mutualFollowerRoomMenu.gameObject.SetActive(false);
		
		// Set to Top before ChangePlace runs, so the CloseMenu inside it closes the
		// already-inactive top menu instead of a stale place from an earlier session.
		CurrentPlace = Place.Top;

		gameObject.SetActive(true);

		m_PortalCounter.gameObject.SetActive(true);
		Singleton<OutGameManager>.I.Menu.OpenTopMenu();
		Singleton<OutGameManager>.I.Menu.OpenBottomMenu();

		Singleton<SoundManager>.I.Play(SoundManager.BGM.Portal, true, null, false);
		
		// The stored selections are copied only when starting somewhere other than Top. Starting
		// at Top lets OpenMenu clear them.
		if(m_DefaultPlace != Place.Top)
		{
			this.SelectQuest = m_DefaultSelectQuest;
			this.SelectMission = m_DefaultSelectMission;
			this.SelectEventMission = m_DefaultSelectEventMission;
			this.SelectDifficult = m_DefaultSelectDifficult;
		}
		// Each auto-open flag is consumed here so it fires once. GoMissionList matches missions
		// whose names contain the given text.
		if(Singleton<GlobalDataManager>.I.m_Environment.autoOpenCoop2)
		{
			Singleton<GlobalDataManager>.I.m_Environment.autoOpenCoop2 = false;
			GoMissionList("2");
		}
		else if (Singleton<GlobalDataManager>.I.m_Environment.autoOpenCoop4)
		{
			Singleton<GlobalDataManager>.I.m_Environment.autoOpenCoop4 = false;
			GoMissionList("4");
		}
		else {
			// Only this branch applies m_DefaultPlace, resets it and subscribes OnConfirm.
			ChangePlace(m_DefaultPlace);
			// With a pending lobby id at the Select place, the counter plays in while the backdrop
			// fades, then selectMenu creates a room for that lobby.
			if(m_DefaultPlace == Place.Select && m_DefaultUserLobbyId != 0)
			{
				PortalCount.Play(
					UI_PortalCounter.Anim.Normal_In,
					OnFadeInBlackBG,
					delegate
					{
						selectMenu.CreateRoom(false, m_DefaultUserLobbyId);
						// Cleared inside the callback so the same lobby is not reused on the next
						// Open.
						m_DefaultUserLobbyId = 0;
					});
			}
			// Reset so the next Open starts at Top unless a caller sets a place again.
			m_DefaultPlace = Place.Top;
			Singleton<CoopManager>.I.OnConfirm += OnConfirm;
		}

		// Reports success to the caller once the first place has been chosen.
		if(onComplete != null)
			onComplete (true);
	}

	/// <summary>
	/// CloseMenu runs first while CurrentPlace still names the open menu. The portal counter is
	/// then destroyed and the atlas unloaded before collection.
	/// </summary>
	public override void Close()
	{
		CloseMenu();
		if (m_PortalCounter != null)
		{
			GameObject.Destroy(m_PortalCounter.gameObject);
			m_PortalCounter = null;
		}
		Singleton<CoopManager>.I.OnConfirm -= OnConfirm;
		gameObject.SetActive(false);
		Util.UnloadAtlasMaterial("Portal Atlas");
		Util.GCCollect();
	}
	/// <summary>
	/// Closes whichever menu matches CurrentPlace and then the wait-status dialog. It does not
	/// change CurrentPlace; OpenMenu does that.
	/// </summary>
	void CloseMenu()
	{
		switch(CurrentPlace)
		{
			case Place.Top:
				topMenu.Close();
				topMenu.gameObject.SetActive(false);
				break;
			// Both difficulty menus are closed because OpenMenu may have opened either the event
			// or the regular one.
			case Place.Difficulty:
				difficultMenu.Close();
				difficultMenu.gameObject.SetActive(false);
				difficultMenuEvent.Close();
				difficultMenuEvent.gameObject.SetActive(false);
				break;
			case Place.Quest:
				questMenu.Close();
				questMenu.gameObject.SetActive(false);
				break;
			case Place.Event:
				questMenu.Close();
				questMenu.gameObject.SetActive(false);
				break;
			// selectMenu2 is closed here too, although OpenMenu only opens selectMenu.
			case Place.Select:
				selectMenu.Close();
				selectMenu.gameObject.SetActive(false);
				selectMenu2.Close ();
				selectMenu2.gameObject.SetActive (false);
				break;
			// Search and Room slid the bottom menu out when they opened, so leaving either slides
			// it back in over 0.4.
			case Place.Search:
				searchNumMenu.Close();
				searchNumMenu.gameObject.SetActive(false);
				Singleton<OutGameManager>.I.Menu.ScreenInBottomMenu(0.4f);
				break;
			case Place.Room:
				roomMenu.Close();
				roomMenu.gameObject.SetActive(false);
				// 募集中ならメッセージをクエスト画面に戻るときのために閉じておく
				UI_WaitStatusDialog.CloseConfirmWaitngMessage();
				Singleton<OutGameManager>.I.Menu.ScreenInBottomMenu(0.4f);
				break;
			case Place.MutualFollowerRoom:
				mutualFollowerRoomMenu.Close(true);
				mutualFollowerRoomMenu.gameObject.SetActive(false);
				break;
		}
		// Runs for every place, including one that has no case.
		UI_WaitStatusDialog.CloseWaitStatusDialog();
	}
	/// <summary>
	/// CurrentPlace is updated before the switch, so code called from the branches sees the new
	/// place.
	/// </summary>
	void OpenMenu(Place place)
	{
		CurrentPlace = place;
		switch(place)
		{
			case Place.Top:
			// A valid pending invite replaces the normal top menu. InviteToMulti falls back to
			// ChangePlace(Top) when its own checks fail.
			if (Singleton<GlobalDataManager>.I.IsValidInviteToMulti())
			{
				InviteToMulti();
			}
			else
			{
				// Returning to Top clears every selection, so a new path starts empty.
				SelectQuest = null;
				SelectMission = null;
				SelectEventMission = null;
				SelectDifficult = 0;
				topMenu.gameObject.SetActive(true);
				topMenu.Open();
				Singleton<OutGameManager>.I.Menu.ScreenInBottomMenu(0f);
			}
			break;
			// An event mission with a background image uses the event variant. Otherwise the
			// regular menu opens for the event or plain mission; if both are null it is activated
			// but not opened.
			case Place.Difficulty:
				if(SelectEventMission != null && SelectEventMission.hasBgImg())
				{
					difficultMenuEvent.gameObject.SetActive(true);
					difficultMenuEvent.Open(SelectEventMission);
				} else {
					difficultMenu.gameObject.SetActive(true);
					if(SelectEventMission != null)
					{
						difficultMenu.Open(SelectEventMission);
					} else if(SelectMission != null){
						difficultMenu.Open(SelectMission);
					}
				}
				break;
			// The quest is reset so the Select place only ever sees a quest picked from this list.
			case Place.Quest:
				SelectQuest = null;
				questMenu.gameObject.SetActive(true);
				questMenu.Open(SelectMission);
				break;
			case Place.Event:
				questMenu.gameObject.SetActive(true);
				questMenu.Open(SelectEventMission);
				break;
			case Place.Select:
				selectMenu.gameObject.SetActive(true);
				selectMenu.Open();
				break;
			// SelectQuest is dereferenced here and must be set, as it is when arriving through
			// OnSelectCoopQuest.
			case Place.Search:
				searchNumMenu.gameObject.SetActive(true);
				// The first callback moves to Room and the second back to Select.
				this.searchNumMenu.Open
				(
					roomDigitNum
					,SelectQuest.questId
					,SelectQuest.name
					,delegate
					{
						OnSelectCoopRoom();
					}
					,delegate
					{
						ChangePlace(Place.Select);
					}
				);
				// Entry tweens with an empty completion, so the menu is usable without waiting for
				// them.
				this.m_SearchNumInfo.AnimateFromBackWard(delegate{});
				Singleton<OutGameManager>.I.Menu.ScreenOutBottomMenu(0.4f);
				break;
			case Place.Room:
				roomMenu.gameObject.SetActive(true);
				roomMenu.Open();
				Singleton<OutGameManager>.I.Menu.ScreenOutBottomMenu(0.4f);
				break;
			case Place.MutualFollowerRoom:
				mutualFollowerRoomMenu.gameObject.SetActive(true);
				mutualFollowerRoomMenu.Open();
				break;
		}
	}

	/// <summary>
	/// Every navigation goes through close-then-open, so exactly one submenu is active afterwards.
	/// </summary>
	public void ChangePlace(Place place)
	{
		CloseMenu();
		OpenMenu(place);
	}

	public void OnSelectRoomList()
	{
		ChangePlace(Place.MutualFollowerRoom);
	}

	/// <summary>
	/// CoopManager is told about the choice before the difficulty menu opens.
	/// </summary>
	public void OnSelectCoopMission(CoopQuestModel.Mission mission)
	{
		SelectMission = mission;
		Singleton<CoopManager>.I.OnMissionSelected(SelectMission);
		ChangePlace(Place.Difficulty);
	}

	public void OnSelectCoopEventMission(CoopQuestModel.EventMission eventMission)
	{
		SelectEventMission = eventMission;

		Singleton<CoopManager>.I.OnMissionSelected(SelectEventMission);
		ChangePlace(Place.Difficulty);
	}

	public void OnSelectCoopQuest(CoopQuestModel.Quest quest)
	{
		SelectQuest = quest;
		ChangePlace(Place.Select);
	}

	/// <summary>
	/// The difficulty is always stored, but the menu only changes when an event mission or a
	/// mission is selected.
	/// </summary>
	public void OnSelectDifficulty(int difficulty)
	{
		SelectDifficult = difficulty;
		if (SelectEventMission != null)
		{
			// The event mission is turned into a plain Mission carrying its location id and name,
			// so Place.Quest can open questMenu with SelectMission.
			SelectMission = new CoopQuestModel.Mission{ locationId = SelectEventMission.locationId, name = SelectEventMission.name };
			ChangePlace(Place.Quest);
		}
		else if (SelectMission != null)
		{
			ChangePlace(Place.Quest);
		}
	}

	public void OnSelectCoopTop()
	{
		ChangePlace(Place.Top);
	}

	public void OnSelectCoopRoom()
	{
		ChangePlace(Place.Room);
	}
	public void SetSelectQuest(CoopQuestModel.Quest quest)
	{
		SelectQuest = quest;
	}

	/// <summary>
	/// Maps ratio 0–1 to alpha 0–0.5. For example, ratio 0.4 gives alpha 0.2.
	/// </summary>
	public void OnFadeInBlackBG(float ratio)
	{
		BlackBG.alpha = 0.5f * ratio;
	}

	/// <summary>
	/// The reverse mapping: ratio 0.4 gives alpha 0.5 × 0.6 = 0.3, and ratio 1 gives 0.
	/// </summary>
	public void OnFadeOutBlackBG(float ratio)
	{
		BlackBG.alpha = 0.5f * (1f - ratio);
	}

	/// <summary>
	/// Dispatches on the clicked object's name. Only the top back button is handled, and any other
	/// name is ignored.
	/// </summary>
	public void OnButton(GameObject buttonObj)
	{
		var name = buttonObj.name;
		switch(name)
		{
		case "Button Top Back":
			{
				SceneManager.ChangeOutGame(OutGameManager.Scene.Area);
			}
			break;
		}
	}

	/// <summary>
	/// Subscribed to CoopManager.OnConfirm in Open_Imp. It closes the room overlay and any unit
	/// detail so the waiting message is not hidden behind them.
	/// </summary>
	void OnConfirm()
	{
		roomMenu.ForceCloseOverlayWindow();
		if(Singleton<OutGameManager>.I.Menu.IsUnitDetailOpen)
		{
			Singleton<OutGameManager>.I.Menu.CloseUnitDetail();
		}
		UI_WaitStatusDialog.ShowConfirmWaitingMessage();
	}
	/// <summary>
	/// Waits for the counter to play in, then picks missions by name from the loaded quest list.
	/// </summary>
	void GoMissionList(string missionNamePart)
	{
		PortalCount.Play(
			UI_PortalCounter.Anim.Normal_In,
			OnFadeInBlackBG,
			delegate
			{
				foreach(var m in CoopQuest.coopLists)
				{
					// Matching is by substring of the mission name. Every mission containing missionNamePart
					// is handled, in list order.
					if(m.name.Contains(missionNamePart))
					{
						// A stored difficulty above 0 skips the difficulty menu when a quest with
						// that difficulty exists. Otherwise the difficulty menu opens as usual.
						if(Singleton<GlobalDataManager>.I.m_Environment.coopDifficulty > 0)
						{
							SelectMission = m;
							// For example, with a stored difficulty of 3 and a quest of difficulty
							// 3 present, SelectDifficult becomes 3 and the flow goes straight to
							// the Quest place.
							CoopQuestModel.Quest setQuest = CoopQuest.coopQuests.Find(q => q.difficulty == Singleton<GlobalDataManager>.I.m_Environment.coopDifficulty);
							if(setQuest != null)
							{
								SelectDifficult = Singleton<GlobalDataManager>.I.m_Environment.coopDifficulty;
								OnSelectDifficulty(SelectDifficult);
							}
							else
							{
								OnSelectCoopMission(m);
							}
							// Reset after the first matching mission, so any later match takes the
							// plain OnSelectCoopMission path.
							Singleton<GlobalDataManager>.I.m_Environment.coopDifficulty = 0;
						}
						else
						{
							OnSelectCoopMission(m);
						}
					}
				}
			}
		);
	}

	public void OpenButtonNews()
	{
		buttonNews.SetActive(true);
	}

	public void CloseButtonNews()
	{
		buttonNews.SetActive(false);
	}

	/// <summary>
	/// Three checks, each falling back to Top: the portal tutorial step, the app-argument key and a
	/// non-empty stored code.
	/// </summary>
	void InviteToMulti()
	{
		if (!Singleton<GlobalDataManager>.I.m_Tutorial.IsEnablePortal())
		{
			ChangePlace(Place.Top);
			return;
		}
		if (!Singleton<GlobalDataManager>.I.m_AppArgKeys.ContainsKey(GlobalDataManager.APPARGKEY_INVITETOMULTI))
		{
			ChangePlace(Place.Top);
			return;
		}
		string argKey = Singleton<GlobalDataManager>.I.m_AppArgKeys[GlobalDataManager.APPARGKEY_INVITETOMULTI];
		string inviteCode = PlayerPrefs.GetString(argKey);
		if(string.IsNullOrEmpty(inviteCode))
		{
			ChangePlace(Place.Top);
			return;
		}

		// The stored code is deleted before joining, so a code is tried at most once. On failure
		// the player lands on Top.
		PlayerPrefs.DeleteKey(argKey);
		IntoRoomWithInviteCode(inviteCode, () => { ChangePlace(Place.Top); });
	}

	/// <summary>
	/// On success the counter plays in and the Room place opens with the room's quest info copied.
	/// On failure the room is cancelled and an OK dialog shows a message chosen by error before
	/// onError runs.
	/// </summary>
	public void IntoRoomWithInviteCode(string inviteCode, Action onError)
	{
		// The first character of the code is parsed as the game type. For example, a code starting
		// with "2" sets type value 2, and a non-digit first character makes int.Parse throw.
		Singleton<CoopManager>.I.gameType = (CoopManager.GameType)int.Parse(inviteCode.Substring(0,1));
		if (Singleton<OutGameManager>.IsValid())
		{
			Singleton<OutGameManager>.I.Menu.RefreshBottomMenu();
		}
		// Raised before the join request and lowered on both the success path (after the counter
		// finishes) and the failure path.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<CoopManager>.I.JoinRoomWithCode(inviteCode, RoomModel.SlotInfo.Status.WAITING, joinRet =>
		{
			if (joinRet == App.Network.Error.NONE)
			{
				// The location title is hidden before the room menu appears.
				m_LocationInfo.m_LocationName.SetActive(false);

				PortalCount.Play(
					UI_PortalCounter.Anim.Normal_In,
					OnFadeInBlackBG,
					delegate
					{
						SetQuestInfo();
						OnSelectCoopRoom();
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
					}
				);
				return;
			}
			// Lowered before the message is chosen, so the failure dialog is not covered by it.
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			var message = string.Empty;
			switch (joinRet)
			{
				case App.Network.Error.ERR_COOP_SEARCH_NOT_FOUND_LOBBY:
					message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PORTAL_FAILED_SEARCH);
					break;
				case App.Network.Error.ERR_COOP_APPLY_ERR_ALREADY_NO_SLOT:
					message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PORTAL_FAILED_NO_SLOT);
					break;
				default:
					message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PORTAL_FAILED_JOIN);
					break;
			}
			// The room is cancelled first, and the dialog opens from its callback. onError runs
			// only after the dialog is dismissed.
			Singleton<CoopManager>.I.CancelRoom((ret) =>
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, message, retDialog => onError(), false );
			});
		});
	}

	/// <summary>
	/// Copies the joined room's location and quest into the global current location and quest, and
	/// does nothing when CoopManager has no room info.
	/// </summary>
	void SetQuestInfo()
	{
		if (Singleton<CoopManager>.I.RoomInfo != null)
		{
			Singleton<GlobalDataManager>.I.m_CurrentLocation = Singleton<CoopManager>.I.RoomInfo.locationInfo;
			Singleton<GlobalDataManager>.I.m_CurrentQuest = Singleton<CoopManager>.I.RoomInfo.questInfo;
		}
	}
	#endregion
}
