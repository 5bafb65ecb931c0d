/*
 * Runs the weapon list screen: it shows one page of the weapons it was given, mirrors the
 * highlighted weapon's stats into labels and a 3D preview, and collects picks according to the
 * active MODE. Open resets the selection, builds the list, and only after the unit's character
 * model has loaded does it attach the first weapon and slide the panels in through the
 * GameObjectEase helpers. Taps arrive by name through OnButton; swipes are read in Update and go
 * through SwitchListPageRoutine, which rebuilds the list for the new page. Favourite changes are
 * held locally and sent to the server once, before closing or switching to accessories. Close
 * hands m_TempWeapon to m_OnClose only when the choice is confirmed.
 */
using Message;
using Refer;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class UI_WeaponEditList : UIController
{
	/// <summary>
	/// Chooses which labels, buttons and selection rules apply; SELL and TRADE_MATERIAL collect
	/// several weapons in m_SelectWeapons, while the other modes work on the single highlighted
	/// weapon.
	/// </summary>
	public enum MODE
	{
		EQUIPMENT,
		SHOP,
		ENHANCE,
		SELL,
		EVOL,
		TRADE_PRIZE,
		TRADE_MATERIAL
	}

	protected enum State
	{
		INIT,
		EASEIN,
		WAIT,
		EASEOUT
	}

	/// <summary>
	/// Slides one panel between its hidePos and local zero with iTween. Every EaseIn or EaseOut
	/// finishes by snapping the target to its end position and then calling onComplete
	/// unconditionally, so callers pass an empty delegate rather than null. Tweens are named so
	/// that Skip can complete just these two.
	/// </summary>
	[System.Serializable]
	public class GameObjectEase
	{
		public GameObject target;

		/// <summary>
		/// Local position the panel sits at while hidden; shown panels always rest at local zero.
		/// </summary>
		public Vector3 hidePos;

		public iTween.EaseType easeInType;

		public float easeInTime;

		public float easeInDelay;

		public iTween.EaseType easeOutType;

		public float easeOutTime;

		public float easeOutDelay;

		private string easeInName = "easein";

		private string easeOutName = "easeout";

		/// <summary>
		/// Cleared when a tween starts and set again in the completion callback, so Tweening
		/// reports whether an ease is still running.
		/// </summary>
		private bool isFinishTween = true;

		public bool Tweening => !isFinishTween;

		public void EaseIn(System.Action onComplete)
		{
			EaseIn(onComplete, hidePos);
		}

		/// <summary>
		/// Stops any running tween, jumps to spos and then moves to local zero after easeInDelay;
		/// passing an off-screen spos lets the list slide in from either side.
		/// </summary>
		public void EaseIn(System.Action onComplete, Vector3 spos)
		{
			if (target == null)
			{
				return;
			}
			iTween.Stop(target.gameObject);
			target.transform.localPosition = spos;
			isFinishTween = false;
			System.Action onFinish = delegate
			{
				isFinishTween = true;
				target.transform.localPosition = Vector3.zero;
				onComplete();
			};
			iTween.MoveTo(target.gameObject, iTween.Hash("name", easeInName, "position", Vector3.zero, "islocal", true, "delay", easeInDelay, "time", easeInTime, "easetype", easeInType, "oncomplete", onFinish));
		}

		/// <summary>
		/// Snaps to zero first, so the ease-out always starts from the shown position even if an
		/// ease-in was still running.
		/// </summary>
		public void EaseOut(System.Action onComplete)
		{
			if (target == null)
			{
				return;
			}
			target.transform.localPosition = Vector3.zero;
			EaseOut(onComplete, hidePos);
		}

		/// <summary>
		/// Tweens towards epos but the completion callback parks the target at hidePos;
		/// SwitchListPageRoutine relies on this, easing the list off one side and then easing it
		/// back in from the other.
		/// </summary>
		public void EaseOut(System.Action onComplete, Vector3 epos)
		{
			if (target == null)
			{
				return;
			}
			iTween.Stop(target.gameObject);
			isFinishTween = false;
			System.Action onFinish = delegate
			{
				isFinishTween = true;
				target.transform.localPosition = hidePos;
				onComplete();
			};
			iTween.MoveTo(target.gameObject, iTween.Hash("name", easeOutName, "position", epos, "islocal", true, "delay", easeOutDelay, "time", easeOutTime, "easetype", easeOutType, "oncomplete", onFinish));
		}

		public void ReadyToEaseIn()
		{
			if (target == null)
			{
				return;
			}
			target.transform.localPosition = hidePos;
		}

		/// <summary>
		/// Destroys any iTween component on the target instead of completing it, so the pending
		/// completion callback never runs, then places the panel at its shown position.
		/// </summary>
		public void ResetPosition()
		{
			isFinishTween = false;
			if (target == null)
			{
				return;
			}
			iTween tween = target.GetComponent<iTween>();
			if (tween != null)
			{
				Object.Destroy(tween);
			}
			target.transform.localPosition = Vector3.zero;
		}

		/// <summary>
		/// Completing by name runs each tween's oncomplete, so the target lands at its final
		/// position and its callback fires straight away.
		/// </summary>
		public void Skip()
		{
			iTween.StopAndCompleteByName(target.gameObject, easeInName);
			iTween.StopAndCompleteByName(target.gameObject, easeOutName);
		}
	}

	/// <summary>
	/// Same value as the literal 9 used in PrevPage's start offset.
	/// </summary>
	private const int LIST_VISIBLE_MAX = 9;

	private const int ONE_LISTPAGE_NUM = 1;

	private const float LIST_CHANGE_SWIPE_DISTANCE = 100f;

	/// <summary>
	/// Preview transforms for the floating weapon model, indexed by (int)WeaponType - 1 in
	/// LoadWeaponObject; all three tables must keep eight entries in the same order as the weapon
	/// type values.
	/// </summary>
	private static Vector3[] WeaponPositionTable = new Vector3[]
	{
		new Vector3(-80f, -40f, 0f),
		new Vector3(0f, 120f, 0f),
		new Vector3(-30f, 20f, 0f),
		new Vector3(-110f, -20f, 0f),
		new Vector3(0f, 0f, 0f),
		new Vector3(0f, 0f, 0f),
		new Vector3(-70f, 220f, -20f),
		new Vector3(-100f, 20f, 0f)
	};

	private static Vector3[] WeaponScaleTable = new Vector3[]
	{
		new Vector3(400f, 400f, 400f),
		new Vector3(750f, 750f, 750f),
		new Vector3(250f, 250f, 250f),
		new Vector3(250f, 250f, 250f),
		new Vector3(440f, 440f, 440f),
		new Vector3(400f, 400f, 400f),
		new Vector3(500f, 500f, 500f),
		new Vector3(250f, 250f, 250f)
	};

	private static Quaternion[] WeaponRotationTable = new Quaternion[]
	{
		Quaternion.AngleAxis(-90f, Vector3.right) * Quaternion.AngleAxis(60f, Vector3.up),
		Quaternion.AngleAxis(-90f, Vector3.right) * Quaternion.AngleAxis(-50f, Vector3.up),
		Quaternion.AngleAxis(-90f, Vector3.right) * Quaternion.AngleAxis(60f, Vector3.up),
		Quaternion.AngleAxis(-90f, Vector3.right) * Quaternion.AngleAxis(50f, Vector3.up),
		Quaternion.AngleAxis(90f, Vector3.right) * Quaternion.AngleAxis(120f, Vector3.up),
		Quaternion.AngleAxis(-90f, Vector3.right) * Quaternion.AngleAxis(40f, Vector3.up),
		Quaternion.AngleAxis(-90f, Vector3.right) * Quaternion.AngleAxis(-42f, Vector3.up),
		Quaternion.AngleAxis(-90f, Vector3.right) * Quaternion.AngleAxis(40f, Vector3.up)
	};

	/// <summary>
	/// Transforms for the second model loaded for DoubleSword weapons, indexed the same way as the
	/// main tables; only one entry moves, scales or turns the object.
	/// </summary>
	private static Vector3[] SubWeaponPositionTable = new Vector3[]
	{
		new Vector3(0f, 0f, 0f),
		new Vector3(0f, 0f, 0f),
		new Vector3(0f, 0f, 0f),
		new Vector3(0f, 0f, 0f),
		new Vector3(0f, 0f, 0f),
		new Vector3(0f, 0f, 0f),
		new Vector3(70f, 220f, 20f),
		new Vector3(0f, 0f, 0f)
	};

	private static Vector3[] SubWeaponScaleTable = new Vector3[]
	{
		new Vector3(1f, 1f, 1f),
		new Vector3(1f, 1f, 1f),
		new Vector3(1f, 1f, 1f),
		new Vector3(1f, 1f, 1f),
		new Vector3(1f, 1f, 1f),
		new Vector3(1f, 1f, 1f),
		new Vector3(500f, 500f, 500f),
		new Vector3(1f, 1f, 1f)
	};

	private static Quaternion[] SubWeaponRotationTable = new Quaternion[]
	{
		Quaternion.AngleAxis(0f, Vector3.right) * Quaternion.AngleAxis(0f, Vector3.up),
		Quaternion.AngleAxis(0f, Vector3.right) * Quaternion.AngleAxis(0f, Vector3.up),
		Quaternion.AngleAxis(0f, Vector3.right) * Quaternion.AngleAxis(0f, Vector3.up),
		Quaternion.AngleAxis(0f, Vector3.right) * Quaternion.AngleAxis(0f, Vector3.up),
		Quaternion.AngleAxis(0f, Vector3.right) * Quaternion.AngleAxis(0f, Vector3.up),
		Quaternion.AngleAxis(0f, Vector3.right) * Quaternion.AngleAxis(0f, Vector3.up),
		Quaternion.AngleAxis(-90f, Vector3.right) * Quaternion.AngleAxis(42f, Vector3.up),
		Quaternion.AngleAxis(0f, Vector3.right) * Quaternion.AngleAxis(0f, Vector3.up)
	};

	/// <summary>
	/// Mode is read throughout the screen, so it is set before Open is called.
	/// </summary>
	[SerializeField]
	public MODE mMode = MODE.ENHANCE;

	[SerializeField]
	protected GameObjectEase m_EaseUnitName;

	[SerializeField]
	protected GameObjectEase m_EaseParam;

	[SerializeField]
	protected GameObjectEase m_EaseGold;

	[SerializeField]
	protected GameObjectEase m_EaseModel;

	[SerializeField]
	protected GameObjectEase m_EaseList;

	[SerializeField]
	protected GameObjectEase m_EaseWeaponName;

	[SerializeField]
	protected GameObjectEase m_EaseWeaponObject;

	[SerializeField]
	protected GameObjectEase m_EaseBottom;

	[SerializeField]
	protected UILabel m_LabelName;

	[SerializeField]
	protected UILabel m_LabelHeader;

	[SerializeField]
	protected UILabel m_LabelLevel;

	[SerializeField]
	protected List<UISprite> m_SpriteRare;

	[SerializeField]
	protected List<UISprite> m_SpriteEvolFrame;

	[SerializeField]
	protected List<UISprite> m_SpriteEvolIcon;

	[SerializeField]
	protected UILabel m_LabelAtk;

	[SerializeField]
	protected UILabel m_LabelAtkChara;

	[SerializeField]
	protected UILabel m_LabelDef;

	[SerializeField]
	protected UILabel m_LabelDefChara;

	[SerializeField]
	protected UILabel m_LabelHit;

	[SerializeField]
	protected UILabel m_LabelHitChara;

	[SerializeField]
	protected UILabel m_LabelAgi;

	[SerializeField]
	protected UILabel m_LabelAgiChara;

	[SerializeField]
	protected UILabel m_LabelElmName;

	[SerializeField]
	protected UILabel m_LabelElm;

	[SerializeField]
	protected UISprite m_SpriteElm;

	[SerializeField]
	protected UILabel m_LabelBadName;

	[SerializeField]
	protected UILabel m_LabelBad;

	[SerializeField]
	protected UISprite m_SpriteBad;

	[SerializeField]
	protected UILabel m_LabelWeaponSkill1;

	[SerializeField]
	protected UIPanel m_WeaponList;

	[SerializeField]
	protected UISprite m_SpriteCursor;

	[SerializeField]
	protected UILabel m_LabelWeaponCount;

	[SerializeField]
	protected UILabel m_LabelWeaponMax;

	[SerializeField]
	protected UILabel m_LabelPageCount;

	[SerializeField]
	protected UISprite m_SpriteWeaponElm;

	[SerializeField]
	protected UISprite m_SpriteCursorLeft;

	[SerializeField]
	protected UISprite m_SpriteCursorRight;

	[SerializeField]
	protected UILabel m_InnWeaponLabelNickName;

	[SerializeField]
	protected UILabel m_InnWeaponLabelName;

	[SerializeField]
	protected UILabel m_InnWeaponLabelPlayerLV;

	[SerializeField]
	protected UISprite[] m_InnWeaponSpritePlayerRarities;

	[SerializeField]
	protected UISprite m_InnWeaponSpritePlayerElm;

	[SerializeField]
	protected UISprite m_InnWeaponSpritePlayerElmFoot;

	[SerializeField]
	protected UILabel m_LabelMoney;

	[SerializeField]
	public GameObject m_ModelRoot;

	[SerializeField]
	public GameObject m_WeaponObjectParent;

	[SerializeField]
	protected UIButton m_ButtonOK;

	[SerializeField]
	protected UIScrollBar m_ScrollBar;

	/// <summary>
	/// Rarity threshold for selling: ProcessCheckRare asks for confirmation at rar &gt;= this
	/// value, while OnAttachWeaponSellList warns on selection only at rar &gt; this value. With the
	/// default 3, a rarity-3 weapon gets only the final confirmation and a rarity-4 weapon gets
	/// both.
	/// </summary>
	[SerializeField]
	private int RARITY_SELL_WARN = 3;

	public Camera cameraPlayer;

	public int ROW_MAX = 3;

	/// <summary>
	/// In TRADE_MATERIAL the OK button is enabled only when exactly this many weapons are selected,
	/// and more cannot be added.
	/// </summary>
	public int TRADE_SELECT_MAX;

	/// <summary>
	/// Maximum number of weapons that can be selected at once in SELL mode.
	/// </summary>
	public int SEQ_SELL_MAX = 10;

	[SerializeField]
	protected UILabel m_LabelSort;

	[SerializeField]
	protected UILabel m_LabelNoItem;

	[SerializeField]
	protected UIButton m_ButtonDescription;

	[SerializeField]
	protected GameObject m_ObjButtonFavorite;

	[SerializeField]
	protected GameObject m_ObjButtonUnFavorite;

	[SerializeField]
	protected UIButton m_buttonSkillDetail;

	[SerializeField]
	protected UISprite m_spriteWeaponSkillNone;

	[SerializeField]
	private UIButton m_ButtonAccessory;

	/// <summary>
	/// Weapon the unit held when Open was called; it is passed to every list rebuild.
	/// </summary>
	private WeaponModel.Param m_EquipWeapon;

	private List<WeaponModel.Param> m_Weapons;

	private List<UnitModel.Param> m_Equipments;

	/// <summary>
	/// Zero-based index of the last page, so a value of 2 means three pages.
	/// </summary>
	private int m_MaxListPageNum;

	private int m_CurrentListPageNum;

	private int m_TotalWeaponCount;

	private UIScrollView m_ScrollView;

	private bool m_IsFiltered;

	private Transform m_EquipIconParent;

	public System.Action<WeaponModel.Param> m_OnClose;

	public System.Action<WeaponModel.Param> m_OnClickAccessory;

	public System.Action<WeaponModel.Param> m_OnUpdateWeapon;

	public System.Action m_OnSwitchAccessory;

	/// <summary>
	/// Multi-selection for SELL and TRADE_MATERIAL. Open and OnCancelEvent clear it; entries are
	/// compared by reference in UpdateSelectIcons.
	/// </summary>
	public List<WeaponModel.Param> m_SelectWeapons;

	/// <summary>
	/// Weapon equipped when the screen opened; IsModifyWeapon compares m_TempWeapon against it to
	/// decide whether to ask before leaving.
	/// </summary>
	public WeaponModel.Param m_EquipedWeapon;

	/// <summary>
	/// Screen position of the last press; the horizontal difference to the release position decides
	/// a page swipe.
	/// </summary>
	private Vector3 m_InputDownPos = Vector3.zero;

	protected List<UI_WeaponEditListItem> m_WeaponListItems = new List<UI_WeaponEditListItem>();

	/// <summary>
	/// Weapon currently highlighted and shown in the detail labels; Close passes it to m_OnClose
	/// when decided. SELL and TRADE modes start with it null so nothing is preselected.
	/// </summary>
	protected WeaponModel.Param m_TempWeapon;

	/// <summary>
	/// List item tapped last; ProcessEquipedWeapon and GetSnatchedUnit read its m_EquipedUnit to
	/// know which other unit holds that weapon.
	/// </summary>
	protected UI_WeaponEditListItem m_WeaponListItemLast;

	protected Player m_Player;

	protected UnitModel.Param m_Unit;

	/// <summary>
	/// Model paths currently held for the player's equipped-weapon preview; each is unloaded only
	/// after the next load has succeeded.
	/// </summary>
	protected string m_TempWeaponPathMain;

	protected string m_TempWeaponPathSub;

	protected GameObject m_FilterActiveButtonObject;

	public Player Player => m_Player;

	public bool isCrusade;

	protected State mState;

	protected UI_Finger m_Finger;

	/// <summary>
	/// Sort list close callback, built in SetupSortList with the weapon list from that call; it
	/// applies new sort and filter settings and rebuilds the list.
	/// </summary>
	protected System.Action<ConfigModel.Param.SortTypeWeapon, ConfigModel.Param.SortOrder, List<ConfigModel.Param.FilterTypeWeapon>> m_OnSortListClose;

	protected UI_WeaponSortList m_SortList;

	/// <summary>
	/// Position of m_Unit in m_UnitList, or -1 when it is not in the list, in which case
	/// GetNextUnit returns null.
	/// </summary>
	private int m_UnitListIndex;

	private List<UnitModel.Param> m_UnitList;

	/// <summary>
	/// True while a page switch animation runs; page buttons, swipes and other buttons are ignored
	/// meanwhile, and OnUpdatePageInfo does nothing.
	/// </summary>
	private bool isMovingPage;

	private GameObject m_WeaponObject;

	private GameObject m_WeaponObjectSub;

	/// <summary>
	/// Collider hit when the press began; a release only turns pages if this press started on the
	/// list's scroll or cull collider.
	/// </summary>
	private GameObject m_StartDraggingObject;

	[SerializeField]
	private UISprite m_SpriteOK;

	[SerializeField]
	private UISprite m_SpriteOKText;

	public System.Action m_OnClickDescription;

	/// <summary>
	/// Set when a favourite flag changes locally; Close and the accessory transitions send the
	/// whole favourite state to the server while it is set.
	/// </summary>
	private bool m_HasUpdateFavorite;

	/// <summary>
	/// Model path of the floating preview that is already shown; LoadWeaponObject skips loading
	/// when it asks for this same path. OnDisable and OnDestroy clear both paths after destroying
	/// the objects so a later call loads again.
	/// </summary>
	private string m_LastPathMain = string.Empty;

	private string m_LastPathSub = string.Empty;

	/// <summary>
	/// Sort type, order and filters are stored on the shared save data rather than on this screen,
	/// so they carry over between openings.
	/// </summary>
	protected ConfigModel.Param.SortTypeWeapon SortType
	{
		get
		{
			return Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.weaponEditType;
		}
		set
		{
			Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.weaponEditType = value;
		}
	}

	protected ConfigModel.Param.SortOrder SortOrder
	{
		get
		{
			return Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.weaponEditOrder;
		}
		set
		{
			Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.weaponEditOrder = value;
		}
	}

	protected List<ConfigModel.Param.FilterTypeWeapon> FilterTypes
	{
		get
		{
			return Singleton<GlobalDataManager>.I.m_CommonSaveData.filter.weaponEditFilterTypes;
		}
		set
		{
			Singleton<GlobalDataManager>.I.m_CommonSaveData.filter.weaponEditFilterTypes = value;
		}
	}

	/// <summary>
	/// The arrow sprites get a 70 by 160 collider and a UIButtonMessage pointing at OnButton, so
	/// they act as buttons; OnButton tells them apart by GameObject name.
	/// </summary>
	private void Awake()
	{
		UIButtonMessage buttonMessage = null;
		m_SpriteCursorLeft.gameObject.AddComponent<BoxCollider>().size = new Vector3(70f, 160f, 1f);
		buttonMessage = m_SpriteCursorLeft.gameObject.AddComponent<UIButtonMessage>();
		buttonMessage.target = base.gameObject;
		buttonMessage.functionName = "OnButton";
		m_SpriteCursorRight.gameObject.AddComponent<BoxCollider>().size = new Vector3(70f, 160f, 1f);
		buttonMessage = m_SpriteCursorRight.gameObject.AddComponent<UIButtonMessage>();
		buttonMessage.target = base.gameObject;
		buttonMessage.functionName = "OnButton";
		m_EquipIconParent = base.transform.FindChild("Anchor UnitName/Sprite Status/Sprite Equip");
	}

	/// <summary>
	/// Destroys the floating preview objects; clearing the cached paths stops LoadWeaponObject from
	/// reusing a path whose object no longer exists.
	/// </summary>
	private void OnDisable()
	{
		if (m_WeaponObject != null)
		{
			Object.Destroy(m_WeaponObject);
			m_WeaponObject = null;
		}
		if (m_WeaponObjectSub != null)
		{
			Object.Destroy(m_WeaponObjectSub);
			m_WeaponObjectSub = null;
		}
		m_LastPathMain = string.Empty;
		m_LastPathSub = string.Empty;
	}

	private void OnDestroy()
	{
		if (m_WeaponObject != null)
		{
			Object.Destroy(m_WeaponObject);
			m_WeaponObject = null;
		}
		if (m_WeaponObjectSub != null)
		{
			Object.Destroy(m_WeaponObjectSub);
			m_WeaponObjectSub = null;
		}
		m_LastPathMain = string.Empty;
		m_LastPathSub = string.Empty;
	}

	/// <summary>
	/// Steps run in a fixed order: hide panels, reset selection and page, build the list and sort
	/// callback, then load the unit model. Delegate c attaches the first weapon and eases the
	/// panels in only after PopCharacter finishes, so labels and the list never slide in before the
	/// character exists. Without a unit, c runs immediately. modelPosition is only used when a unit
	/// is given.
	/// </summary>
	public void Open(List<WeaponModel.Param> weapons, Vector3 modelPosition, List<UnitModel.Param> equipments = null, UnitModel.Param unit = null)
	{
		bool isEnableAccessory = Singleton<GlobalDataManager>.I.m_Player.IsEnableAccessory;
		Transform accessoryButtonTransform = base.gameObject.transform.FindChild("Anchor WeaponName/Button Accessory");
		if (accessoryButtonTransform != null)
		{
			m_ButtonAccessory = accessoryButtonTransform.GetComponent<UIButton>();
		}
		if (m_ButtonAccessory != null)
		{
			// The accessory button appears only in SELL or EQUIPMENT mode, when accessories are
			// enabled for the player and no tutorial is running.
			if (isEnableAccessory && (mMode == MODE.SELL || mMode == MODE.EQUIPMENT) && !Singleton<GlobalDataManager>.I.m_Tutorial.IsTutorial())
			{
				m_ButtonAccessory.gameObject.SetActive(true);
			}
			else
			{
				m_ButtonAccessory.gameObject.SetActive(false);
			}
		}
		// Panels are moved to their hidden positions before anything is filled in, so the later
		// ease-in starts off screen.
		ReadyToEaseInUI();
		WeaponModel.Param unitWeapon = ((unit != null) ? unit.Weapon : null);
		m_TempWeapon = (m_EquipedWeapon = unitWeapon);
		if (m_SelectWeapons != null)
		{
			m_SelectWeapons.Clear();
		}
		else
		{
			m_SelectWeapons = new List<WeaponModel.Param>();
		}
		m_ScrollView = m_WeaponList.gameObject.GetComponent<UIScrollView>();
		m_ScrollView.enabled = false;
		isMovingPage = false;
		m_EquipWeapon = unitWeapon;
		m_Weapons = weapons;
		m_Equipments = equipments;
		m_CurrentListPageNum = 0;
		if (mMode == MODE.SELL || mMode == MODE.TRADE_PRIZE || mMode == MODE.TRADE_MATERIAL)
		{
			m_TempWeapon = null;
		}
		// The last argument is true only when the unit has a weapon.
		SetupWeapoList(weapons, unitWeapon, equipments, !(unitWeapon == null));
		SetupSortList(weapons, unitWeapon, equipments);
		System.Action c = delegate
		{
			OnUpdateWeaponList(unitWeapon);
			OnAttachWeapon(m_TempWeapon);
			EaseInUI();
			UpdateTutorialFinger();
		};
		if (cameraPlayer != null)
		{
			// Applies a skewed projection to the character camera; CleanUp restores zero
			// obliqueness.
			cameraPlayer.ResetProjectionMatrix();
			FieldCamera.SetObliqueness(cameraPlayer, -0.6f, -0.4f);
		}
		if (unit == null)
		{
			c();
			return;
		}
		SetUnit(unit, modelPosition, c);
		// SetUnit has already stored m_Unit synchronously, so the equip icons can be set while the
		// model is still loading.
		UpdateUnitEquipIcons();
	}

	/// <summary>
	/// distance is press x minus release x, so dragging left gives a positive value and moves to
	/// the next page. Movement must exceed 100 in either direction; smaller drags, an edge page or
	/// a page change already running end the routine. The page index changes before the animation
	/// starts, so the rebuild inside SwitchListPageRoutine builds the new page.
	/// </summary>
	private IEnumerator UpdateListPageRoutine(float distance)
	{
		float to = 0f;
		Vector3 spos = Vector3.zero;
		if (isMovingPage)
		{
			yield break;
		}
		if (distance < -100f)
		{
			if (m_CurrentListPageNum - 1 < 0)
			{
				yield break;
			}
			m_CurrentListPageNum--;
			yield return StartCoroutine(PrevPage());
		}
		else
		{
			if (!(distance > 100f))
			{
				yield break;
			}
			if (m_CurrentListPageNum + 1 > m_MaxListPageNum)
			{
				yield break;
			}
			m_CurrentListPageNum++;
			yield return StartCoroutine(NextPage());
		}
	}

	/// <summary>
	/// Start offset for the list after the rebuild: with ROW_MAX 3 the integer division 9 / 3 gives
	/// 3, so -236 * (3 - 2) + 236 = 0; with ROW_MAX 1 it is -236 * 7 + 236 = -1416. The list eases
	/// out towards +2200 and comes back in from -2200.
	/// </summary>
	private IEnumerator PrevPage()
	{
		float to = -2200f;
		Vector3 spos = new Vector3(0f - 236f * (float)(9 / ROW_MAX - 2) + 236f, 0f, 0f);
		isMovingPage = true;
		yield return StartCoroutine(SwitchListPageRoutine(spos, to));
		isMovingPage = false;
		OnUpdatePageInfo();
	}

	/// <summary>
	/// The list eases out towards -2200 and back in from +2200, with no scroll offset.
	/// </summary>
	private IEnumerator NextPage()
	{
		float to = 2200f;
		Vector3 spos = Vector3.zero;
		isMovingPage = true;
		yield return StartCoroutine(SwitchListPageRoutine(spos, to));
		isMovingPage = false;
		OnUpdatePageInfo();
	}

	/// <summary>
	/// Drops any running iTween on each panel and shows it at its rest position; Resume uses this
	/// so the screen appears straight away instead of animating.
	/// </summary>
	private void ResetEaseObjectPosition()
	{
		if (m_EaseUnitName != null)
		{
			m_EaseUnitName.ResetPosition();
		}
		if (m_EaseParam != null)
		{
			m_EaseParam.ResetPosition();
		}
		if (m_EaseGold != null)
		{
			m_EaseGold.ResetPosition();
		}
		if (m_EaseModel != null)
		{
			m_EaseModel.ResetPosition();
		}
		if (m_EaseList != null)
		{
			m_EaseList.ResetPosition();
		}
		if (m_EaseWeaponName != null)
		{
			m_EaseWeaponName.ResetPosition();
		}
		if (m_EaseWeaponObject != null)
		{
			m_EaseWeaponObject.ResetPosition();
		}
		if (m_EaseBottom != null)
		{
			m_EaseBottom.ResetPosition();
		}
	}

	/// <summary>
	/// Brings the screen back after another screen was on top: refreshes equipped markers in
	/// EQUIPMENT mode, shows all panels and clears a page move that may have been left unfinished.
	/// </summary>
	public void Resume()
	{
		if (mMode == MODE.EQUIPMENT)
		{
			ResumeEquip();
		}
		else if (mMode == MODE.SELL)
		{
			ResumeSell();
		}
		ResetEaseObjectPosition();
		isMovingPage = false;
		UpdateUnitEquipIcons();
	}

	/// <summary>
	/// The unit's weapon may have changed elsewhere, so both the original and highlighted weapon
	/// are reset to it. Every list item's equipped marker is then rebuilt from the units in all of
	/// the player's decks; units whose UwId is "0" are left out, so they never mark an item.
	/// </summary>
	private void ResumeEquip()
	{
		if (m_Unit == null)
		{
			return;
		}
		m_EquipedWeapon = (m_TempWeapon = m_Unit.Weapon);
		List<UnitModel.Param> unitlist = new List<UnitModel.Param>();
		Singleton<GlobalDataManager>.I.m_Player.decks.ForEach(delegate(DeckModel.Param deck)
		{
			IEnumerable<UnitModel.Param> source = from u in deck.units
				where u.UwId != "0"
				select u;
			unitlist.AddRange(source);
		});
		for (int i = 0; i < m_WeaponListItems.Count; i++)
		{
			WeaponModel.Param weapon = m_WeaponListItems[i].m_Weapon;
			UnitModel.Param equipedUnit = GetEquipedUnit(weapon, unitlist);
			m_WeaponListItems[i].SetEquiped(equipedUnit != null, equipedUnit);
		}
	}

	private void ResumeSell()
	{
	}

	/// <summary>
	/// Returns the first unit whose UwId equals the weapon's uwId, or null when no unit matches or
	/// the list is null.
	/// </summary>
	private UnitModel.Param GetEquipedUnit(WeaponModel.Param weapon, List<UnitModel.Param> units)
	{
		UnitModel.Param equipedUnit = null;
		if (units != null)
		{
			IEnumerable<UnitModel.Param> source = from u in units
				where u.UwId == weapon.uwId
				select u;
			if (source.Count() > 0)
			{
				equipedUnit = source.First();
			}
		}
		return equipedUnit;
	}

	/// <summary>
	/// Page switch sequence. Arrows, item colliders, cursor and scrolling are turned off so nothing
	/// can be tapped mid-switch. Any SpringPanel is destroyed so leftover scroll momentum does not
	/// fight the reposition. The routine waits for all items to finish loading before rebuilding,
	/// eases the list off screen, waits until its iTween component is gone, rebuilds the list for
	/// m_CurrentListPageNum, restores selection marks, shifts the scroll by startPos and eases back
	/// in.
	/// </summary>
	private IEnumerator SwitchListPageRoutine(Vector3 startPos, float toX)
	{
		m_SpriteCursorRight.gameObject.SetActive(false);
		m_SpriteCursorLeft.gameObject.SetActive(false);
		foreach (UI_WeaponEditListItem item in m_WeaponListItems)
		{
			BoxCollider itemCollider = item.GetComponentInChildren<BoxCollider>();
			if (itemCollider != null)
			{
				itemCollider.enabled = false;
			}
		}
		m_SpriteCursor.gameObject.SetActive(false);
		m_ScrollView.enabled = false;
		SpringPanel springPanel = m_WeaponList.gameObject.GetComponent<SpringPanel>();
		if (springPanel != null)
		{
			Object.Destroy(springPanel);
		}
		// Rebuilding destroys the current items, so waiting here keeps an item from being removed
		// while its icon is still loading.
		while (!IsFinishItemLoading())
		{
			yield return 0;
		}
		m_EaseList.EaseOut(delegate
		{
		}, new Vector3(0f - toX, 0f, 0f));
		// EaseOut's callback is empty, so completion is detected by polling for the iTween
		// component that is removed when the tween ends.
		while (m_EaseList.target.GetComponent<iTween>() != null)
		{
			yield return 0;
		}
		SetupWeapoList(m_Weapons, m_EquipWeapon, m_Equipments);
		UpdateSelectIcons();
		Util.GCCollect();
		yield return new WaitForSeconds(0.01f);
		// The scroll view stays disabled; this applies the start offset directly to the panel.
		m_ScrollView.Press(true);
		m_ScrollView.MoveRelative(startPos);
		m_EaseList.EaseIn(delegate
		{
		}, new Vector3(toX, 0f, 0f));
		while (m_EaseList.target.GetComponent<iTween>() != null)
		{
			yield return 0;
		}
		yield return new WaitForEndOfFrame();
	}

	/// <summary>
	/// True when every current list item reports its loading finished; an empty list counts as
	/// finished.
	/// </summary>
	private bool IsFinishItemLoading()
	{
		foreach (UI_WeaponEditListItem weaponListItem in m_WeaponListItems)
		{
			if (!weaponListItem.IsFinishLoading())
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Does nothing when unit is null, so onComplete is then never called; Open only calls this
	/// with a non-null unit.
	/// </summary>
	public void SetUnit(UnitModel.Param unit, Vector3 position, System.Action onComplete)
	{
		if (unit != null)
		{
			m_Unit = unit;
			PutPlayerInfo();
			StartCoroutine(PopCharacter(m_Unit, position, onComplete));
		}
	}

	/// <summary>
	/// Stores the unit only, without loading a model or updating labels.
	/// </summary>
	public void SetUnit(UnitModel.Param unit)
	{
		m_Unit = unit;
	}

	/// <summary>
	/// Ignored until m_Unit is set, so SetUnit must come first. If m_Unit is missing from the list
	/// the index stays -1.
	/// </summary>
	public void SetUnitList(List<UnitModel.Param> units)
	{
		if (m_Unit == null)
		{
			return;
		}
		if (units == null)
		{
			return;
		}
		m_UnitListIndex = -1;
		m_UnitList = units;
		if (m_UnitList.Contains(m_Unit))
		{
			m_UnitListIndex = m_UnitList.IndexOf(m_Unit);
		}
	}

	/// <summary>
	/// Returns the unit dir steps away, wrapping at both ends. With five units and index 0, dir -1
	/// gives (0 + 5 - 1) % 5 = 4; at index 4, dir +1 gives (4 + 5 + 1) % 5 = 0. Adding Count keeps
	/// the sum non-negative for steps of up to Count backwards. dir 0 or a list of fewer than two
	/// returns the current unit.
	/// </summary>
	private UnitModel.Param GetNextUnit(int dir)
	{
		if (m_Unit == null)
		{
			return null;
		}
		if (m_UnitList == null)
		{
			return null;
		}
		if (m_UnitListIndex < 0)
		{
			return null;
		}
		if (dir == 0 || m_UnitList.Count < 2)
		{
			return m_Unit;
		}
		int index = (m_UnitListIndex + m_UnitList.Count + dir) % m_UnitList.Count;
		return m_UnitList[index];
	}

	/// <summary>
	/// Loads the unit's assets, waits a frame, then replaces any earlier player model with a new
	/// one holding the unit's weapon. The model is parented under m_ModelRoot, placed at position
	/// and turned 180 degrees about y. onComplete runs even when no player could be created.
	/// </summary>
	private IEnumerator PopCharacter(UnitModel.Param unit, Vector3 position, System.Action onComplete)
	{
		yield return StartCoroutine(Singleton<CharacterManager>.I.LoadUnitForEquip(unit));
		yield return new WaitForEndOfFrame();
		if (m_Player != null)
		{
			Object.Destroy(m_Player.gameObject);
			m_Player = null;
		}
		m_Player = Singleton<CharacterManager>.I.PopWeaponEquipPlayer(unit.Card, unit.Weapon);
		if (m_Player != null)
		{
			m_Player.gameObject.transform.parent = m_ModelRoot.transform;
			m_Player.gameObject.transform.localScale = Vector3.one;
			m_Player.gameObject.transform.localPosition = position;
			m_Player.gameObject.transform.eulerAngles = new Vector3(0f, 180f, 0f);
		}
		onComplete();
	}

	/// <summary>
	/// Adopts a player model created elsewhere; only its parent and local position are changed
	/// here.
	/// </summary>
	public void SetModelParent(Player player, Vector3 pos)
	{
		m_Player = player;
		if (m_Player != null)
		{
			m_Player.gameObject.transform.parent = m_ModelRoot.transform;
			m_Player.gameObject.transform.localPosition = pos;
		}
	}

	/// <summary>
	/// Picks which value each list item displays from the current sort type; other sort types show
	/// the favourite mark in SELL mode and nothing elsewhere.
	/// </summary>
	protected UI_WeaponEditListItem.InfoType GetItemInfoType()
	{
		switch (SortType)
		{
		case ConfigModel.Param.SortTypeWeapon.Level:
			return UI_WeaponEditListItem.InfoType.Lv;
		case ConfigModel.Param.SortTypeWeapon.ATK:
			return UI_WeaponEditListItem.InfoType.AtkParam;
		case ConfigModel.Param.SortTypeWeapon.DEF:
			return UI_WeaponEditListItem.InfoType.DefParam;
		case ConfigModel.Param.SortTypeWeapon.HIT:
			return UI_WeaponEditListItem.InfoType.HitParam;
		case ConfigModel.Param.SortTypeWeapon.Sell:
			return UI_WeaponEditListItem.InfoType.Price;
		default:
		{
			return ((mMode == MODE.SELL) ? UI_WeaponEditListItem.InfoType.Favorite : UI_WeaponEditListItem.InfoType.None);
		}
		}
	}

	/// <summary>
	/// Key used for sorting; sort types without their own case, such as Date and Total, use the
	/// owned-weapon id.
	/// </summary>
	protected System.Func<WeaponModel.Param, int> SortTypeToSortFunc(ConfigModel.Param.SortTypeWeapon s)
	{
		switch (s)
		{
		default:
			return (WeaponModel.Param w) => (int)w.UwId;
		case ConfigModel.Param.SortTypeWeapon.Level:
			return (WeaponModel.Param w) => w.level;
		case ConfigModel.Param.SortTypeWeapon.ATK:
			return (WeaponModel.Param w) => w.atk;
		case ConfigModel.Param.SortTypeWeapon.DEF:
			return (WeaponModel.Param w) => w.def;
		case ConfigModel.Param.SortTypeWeapon.HIT:
			return (WeaponModel.Param w) => w.hit;
		case ConfigModel.Param.SortTypeWeapon.Rare:
			return (WeaponModel.Param w) => w.rarity;
		case ConfigModel.Param.SortTypeWeapon.Evol:
			return (WeaponModel.Param w) => w.evolStep;
		case ConfigModel.Param.SortTypeWeapon.Sell:
			return (WeaponModel.Param w) => w.sMoney;
		case ConfigModel.Param.SortTypeWeapon.Style:
			return (WeaponModel.Param w) => (int)(w.WeaponType);
		}
	}

	/// <summary>
	/// Returns true to keep a weapon. Weapon-type filters are ignored in EQUIPMENT mode, while
	/// rarity filters always apply: rarity r is looked up as filter value r + 10, so rarity 1
	/// checks 11 and rarity 3 checks 13.
	/// </summary>
	protected bool FilterWeapon(WeaponModel.Param w)
	{
		bool isFilteredOut = mMode != MODE.EQUIPMENT && FilterTypes.Contains((ConfigModel.Param.FilterTypeWeapon)w.WeaponType);
		isFilteredOut = isFilteredOut || FilterTypes.Contains((ConfigModel.Param.FilterTypeWeapon)(w.rarity + 11 - 1));
		return !isFilteredOut;
	}

	/// <summary>
	/// Builds the items of page m_CurrentListPageNum from the filtered and sorted weapons. A page
	/// holds LIST_VISIBLE_MAX items, ROW_MAX to a column and 236 apart. With isShowEquipedPage the
	/// page holding the equipped weapon is shown.
	/// </summary>
	protected void SetupWeapoList(List<WeaponModel.Param> weapons, WeaponModel.Param equipedWeapon, List<UnitModel.Param> equipments = null, bool isShowEquipedPage = false)
	{
		ClearList();
		System.Func<WeaponModel.Param, int> sortFunc = SortTypeToSortFunc(SortType);
		IEnumerable<WeaponModel.Param> filtered = weapons.Where((WeaponModel.Param w) => FilterWeapon(w));
		List<WeaponModel.Param> sortedWeapons = ((SortOrder == ConfigModel.Param.SortOrder.ASC) ? filtered.OrderBy(sortFunc) : filtered.OrderByDescending(sortFunc)).ToList();
		m_IsFiltered = sortedWeapons.Count < weapons.Count;
		m_LabelNoItem.gameObject.SetActive(sortedWeapons.Count == 0);
		m_TotalWeaponCount = sortedWeapons.Count;
		// m_MaxListPageNum is the zero-based index of the last page: 18 items give pages 0 and 1.
		m_MaxListPageNum = (sortedWeapons.Count > 0) ? (sortedWeapons.Count - 1) / LIST_VISIBLE_MAX : 0;
		if (isShowEquipedPage && equipedWeapon != null)
		{
			int index = sortedWeapons.FindIndex((WeaponModel.Param w) => w.uwId == equipedWeapon.uwId);
			if (index >= 0)
			{
				m_CurrentListPageNum = index / LIST_VISIBLE_MAX;
			}
		}
		if (m_CurrentListPageNum > m_MaxListPageNum)
		{
			m_CurrentListPageNum = 0;
		}
		int start = m_CurrentListPageNum * LIST_VISIBLE_MAX;
		int end = Mathf.Min(start + LIST_VISIBLE_MAX, sortedWeapons.Count);
		UI_WeaponEditListItem.InfoType infoType = GetItemInfoType();
		for (int i = start; i < end; i++)
		{
			WeaponModel.Param weapon = sortedWeapons[i];
			GameObject itemObject = Object.Instantiate(Resources.Load("UI/Prefabs/UI_WeaponEditListItem")) as GameObject;
			itemObject.transform.parent = m_WeaponList.transform;
			itemObject.transform.localScale = Vector3.one;
			int slot = i - start;
			itemObject.transform.localPosition = new Vector3(236f * (float)(slot / ROW_MAX - 1), -236f * ((float)(slot % ROW_MAX) - (float)(ROW_MAX - 1) * 0.5f), 0f);
			UI_WeaponEditListItem item = itemObject.GetComponent<UI_WeaponEditListItem>();
			item.Open(weapon, true);
			UnitModel.Param equipedUnit = GetEquipedUnit(weapon, equipments);
			item.SetEquiped(equipedUnit != null, equipedUnit);
			item.SetExchanged(weapon.mTradeType == WeaponModel.Param.TradeType.IsExchanged);
			item.PutLabel(infoType);
			item.m_OnClick = OnClickWeaponListItem;
			m_WeaponListItems.Add(item);
		}
	}

	/// <summary>
	/// A tapped item becomes the highlighted weapon.
	/// </summary>
	private void OnClickWeaponListItem(UI_WeaponEditListItem item)
	{
		if (isMovingPage)
		{
			return;
		}
		m_WeaponListItemLast = item;
		m_TempWeapon = item.m_Weapon;
		OnAttachWeapon(m_TempWeapon);
	}

	/// <summary>
	/// The sort list prefab is created once and reused. The close callback built here captures this
	/// call's weapons, so each Open replaces it.
	/// </summary>
	protected void SetupSortList(List<WeaponModel.Param> weapons, WeaponModel.Param equipedWeapon, List<UnitModel.Param> equipments = null)
	{
		if (m_SortList == null)
		{
			GameObject sortListObject = Object.Instantiate(Resources.Load("UI/Prefabs/UI_WeaponSortList")) as GameObject;
			sortListObject.transform.parent = base.transform;
			GameObjectHelper.SetLayerRecursively(sortListObject, sortListObject.transform.parent.gameObject.layer);
			sortListObject.transform.localScale = Vector3.one;
			sortListObject.transform.localPosition = Vector3.zero;
			m_SortList = sortListObject.GetComponent<UI_WeaponSortList>();
			m_SortList.gameObject.SetActive(false);
		}
		m_LabelSort.text = SortTypeToMessage(SortType);
		m_OnSortListClose = delegate(ConfigModel.Param.SortTypeWeapon type, ConfigModel.Param.SortOrder order, List<ConfigModel.Param.FilterTypeWeapon> filters)
		{
			if (m_SortList == null)
			{
				return;
			}
			m_SortList.gameObject.SetActive(false);
			if (m_WeaponObjectParent != null)
			{
				m_WeaponObjectParent.gameObject.SetActive(true);
			}
			// The list is rebuilt only when the type, order or filters changed; SequenceEqual is
			// order-sensitive, so the same filters in another order count as a change. Any change
			// returns to page 0.
			if (SortType != type || SortOrder != order || !FilterTypes.SequenceEqual(filters))
			{
				m_CurrentListPageNum = 0;
				SortType = type;
				SortOrder = order;
				FilterTypes = filters;
				// Multi-select modes drop the highlighted weapon after a rebuild, since it may no
				// longer be on page 0.
				if (mMode == MODE.SELL || mMode == MODE.TRADE_PRIZE || mMode == MODE.TRADE_MATERIAL)
				{
					m_TempWeapon = null;
				}
				SetupWeapoList(weapons, equipedWeapon, equipments);
				OnUpdateWeaponList(equipedWeapon);
				if (mMode == MODE.SELL || mMode == MODE.TRADE_PRIZE || mMode == MODE.TRADE_MATERIAL)
				{
					// isDraw keeps the OK button enabled when earlier selections exist, instead of
					// disabling it because nothing is highlighted.
					OnAttachWeapon(m_TempWeapon, isDraw: true);
				}
				else
				{
					OnAttachWeapon(m_TempWeapon);
				}
				m_LabelSort.text = SortTypeToMessage(SortType);
			}
		};
	}

	/// <summary>
	/// Places each panel used by the current mode at its hidden position: EQUIPMENT uses the unit
	/// name and model panels, the other modes use the gold panel.
	/// </summary>
	public void ReadyToEaseInUI()
	{
		if (mMode == MODE.EQUIPMENT)
		{
			m_EaseUnitName.ReadyToEaseIn();
			m_EaseModel.ReadyToEaseIn();
		}
		else
		{
			m_EaseGold.ReadyToEaseIn();
		}
		m_EaseParam.ReadyToEaseIn();
		m_EaseList.ReadyToEaseIn();
		m_EaseWeaponName.ReadyToEaseIn();
		m_EaseWeaponObject.ReadyToEaseIn();
		m_EaseBottom.ReadyToEaseIn();
		m_SpriteCursor.gameObject.SetActive(false);
	}

	/// <summary>
	/// Slides in the same set of panels that ReadyToEaseInUI hid, all with empty completion
	/// callbacks.
	/// </summary>
	public void EaseInUI()
	{
		if (mMode == MODE.EQUIPMENT)
		{
			m_EaseUnitName.EaseIn(delegate
			{
			});
			m_EaseModel.EaseIn(delegate
			{
			});
		}
		if (mMode != MODE.EQUIPMENT)
		{
			m_EaseGold.EaseIn(delegate
			{
			});
		}
		m_EaseParam.EaseIn(delegate
		{
		});
		m_EaseList.EaseIn(delegate
		{
		});
		m_EaseWeaponName.EaseIn(delegate
		{
		});
		m_EaseWeaponObject.EaseIn(delegate
		{
		});
		m_EaseBottom.EaseIn(delegate
		{
		});
	}

	/// <summary>
	/// Shows the unit card's own attack, defence and hit next to the weapon values.
	/// </summary>
	private void PutPlayerInfo()
	{
		if (m_Unit != null)
		{
			m_LabelAtkChara.text = m_Unit.Card.atk.ToString();
			m_LabelDefChara.text = m_Unit.Card.def.ToString();
			m_LabelHitChara.text = m_Unit.Card.hit.ToString();
			SetUnitParam(m_Unit);
		}
	}

	/// <summary>
	/// Shows one rarity sprite per rarity point: with rarity 3, sprites 0 to 2 are shown and the
	/// rest hidden. Reads unitParam.Weapon for the element sprites, so the unit must have a weapon.
	/// </summary>
	public void SetUnitParam(UnitModel.Param unitParam)
	{
		for (int i = 0; i < m_InnWeaponSpritePlayerRarities.Count(); i++)
		{
			if (i < unitParam.Card.rarity)
			{
				m_InnWeaponSpritePlayerRarities[i].gameObject.SetActive(true);
				m_InnWeaponSpritePlayerRarities[i].spriteName = unitParam.Card.GetRaritySpriteName();
			}
			else
			{
				m_InnWeaponSpritePlayerRarities[i].gameObject.SetActive(false);
			}
		}
		m_InnWeaponLabelName.text = unitParam.Card.name;
		m_InnWeaponLabelPlayerLV.text = unitParam.Level.ToString();
		m_InnWeaponSpritePlayerElm.spriteName = unitParam.Weapon.GetSpriteElmName();
		m_InnWeaponSpritePlayerElmFoot.spriteName = unitParam.Weapon.GetSpriteElmName();
	}

	/// <summary>
	/// Unit that currently holds the last tapped weapon, or null when nothing was tapped.
	/// </summary>
	public UnitModel.Param GetSnatchedUnit()
	{
		if (m_WeaponListItemLast == null)
		{
			return null;
		}
		return m_WeaponListItemLast.m_EquipedUnit;
	}

	/// <summary>
	/// Confirms an equip choice before onComplete runs. Only EQUIPMENT mode checks anything. An
	/// exclusive weapon for a different card shows a message and stops, never calling onComplete. A
	/// weapon held by another unit asks whether to take it, and continues on any answer except No.
	/// A weapon held by this unit or by nobody continues at once.
	/// </summary>
	private void ProcessEquipedWeapon(System.Action onComplete)
	{
		if (mMode != MODE.EQUIPMENT)
		{
			onComplete();
			return;
		}
		if (m_TempWeapon != null && m_Unit != null && m_TempWeapon.exclusiveUseCardId > 0 && m_TempWeapon.exclusiveUseCardId != m_Unit.Card.cId)
		{
			string message = string.Format(Singleton<MessageManager>.I.GetMessage(Common_msg.EXCLUSIVE_USE_WEAPON), m_TempWeapon.exclusiveUseCardName);
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message, null);
		}
		else
		{
			if (m_WeaponListItemLast == null)
			{
				onComplete();
				return;
			}
			UnitModel.Param equipedUnit = m_WeaponListItemLast.m_EquipedUnit;
			if (equipedUnit == null)
			{
				onComplete();
				return;
			}
			if (m_Unit != null && m_Unit.ucId == equipedUnit.ucId)
			{
				onComplete();
				return;
			}
			string swapMessage = string.Format(Singleton<MessageManager>.I.GetMessage(Common_msg.WEAPON_EQUIP_CONFIRM_SWAP), equipedUnit.Name);
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, swapMessage, delegate(Dialog.Result sel)
			{
				if (sel != Dialog.Result.No)
				{
					onComplete();
				}
			});
		}
	}

	/// <summary>
	/// Only SELL mode checks: if any selected weapon has rar at or above RARITY_SELL_WARN, a Yes/No
	/// dialog decides. Answering No re-enables the OK button, which OnButton disabled when Decide
	/// was pressed.
	/// </summary>
	private void ProcessCheckRare(System.Action onComplete)
	{
		if (mMode != MODE.SELL)
		{
			onComplete();
		}
		else
		{
			if (m_SelectWeapons == null)
			{
				onComplete();
				return;
			}
			List<WeaponModel.Param> rareWeapons = m_SelectWeapons.Where((WeaponModel.Param x) => x.rar >= RARITY_SELL_WARN).ToList();
			if (rareWeapons.Count == 0)
			{
				onComplete();
				return;
			}
			string message = Singleton<MessageManager>.I.GetMessage(Common_msg.WEAPON_WARN_SELL_RARE);
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, message, delegate(Dialog.Result sel)
			{
				if (sel == Dialog.Result.No)
				{
					SetButtonOKEnable(bEnable: true);
				}
				else
				{
					onComplete();
				}
			});
		}
	}

	/// <summary>
	/// Outside TRADE_MATERIAL mode it passes straight through.
	/// </summary>
	private void ProcessCheckTradeMaterial(System.Action onComplete)
	{
		if (mMode != MODE.TRADE_MATERIAL)
		{
			onComplete();
		}
		else
		{
			if (m_SelectWeapons == null)
			{
				onComplete();
			}
		}
	}

	/// <summary>
	/// Releases the character camera skew, the player model, every resource this screen loaded and
	/// the list items. Close calls it before the panels ease out.
	/// </summary>
	public void CleanUp()
	{
		if (cameraPlayer != null)
		{
			cameraPlayer.ResetProjectionMatrix();
			FieldCamera.SetObliqueness(cameraPlayer, 0f, 0f);
		}
		if (m_Player != null)
		{
			Object.Destroy(m_Player.gameObject);
		}
		Singleton<ResourceManager>.I.Unload(this);
		ClearList();
	}

	/// <summary>
	/// The favourite state is sent first when it changed, then the sort list closes and the panels
	/// ease out. m_OnClose fires when the list's ease-out completes and receives m_TempWeapon only
	/// when isDecide is true, otherwise null.
	/// </summary>
	public void Close(bool isDecide)
	{
		CleanUp();
		System.Action onClose = delegate
		{
			CloseSortListForce();
			m_SpriteCursor.gameObject.SetActive(false);
			System.Action oncomplete = delegate
			{
				if (m_OnClose != null)
				{
					m_OnClose(isDecide ? m_TempWeapon : null);
				}
			};
			if (mMode == MODE.EQUIPMENT)
			{
				m_EaseUnitName.EaseOut(delegate
				{
				});
			}
			else
			{
				m_EaseGold.EaseOut(delegate
				{
				});
			}
			m_EaseParam.EaseOut(delegate
			{
			});
			m_EaseList.EaseOut(delegate
			{
				oncomplete();
			});
			m_EaseWeaponName.EaseOut(delegate
			{
			});
			m_EaseWeaponObject.EaseOut(delegate
			{
			});
			m_EaseBottom.EaseOut(delegate
			{
			});
		};
		if (m_HasUpdateFavorite)
		{
			RequestWeaponUpdateFavorite(delegate
			{
				m_HasUpdateFavorite = false;
				onClose();
			});
		}
		else
		{
			onClose();
		}
	}

	/// <summary>
	/// Sends the full favourite state and blocks input with the frontal collider until the request
	/// ends. On error, Yes retries recursively with input still blocked, any other answer goes to
	/// the fatal scene. On success the player's stock weapons are replaced by the server's list and
	/// decks refreshed, so weapon objects held from before may no longer be the stored ones.
	/// </summary>
	public void RequestWeaponUpdateFavorite(System.Action onComplete = null)
	{
		WeaponUpdateFavoriteSendParam weaponUpdateFavoriteSendParam = new WeaponUpdateFavoriteSendParam();
		weaponUpdateFavoriteSendParam.SetupParam();
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request(WeaponUpdateFavoriteModel.URL, weaponUpdateFavoriteSendParam, delegate(WeaponUpdateFavoriteModel ret)
		{
			if (ret.Error != App.Network.Error.None)
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, delegate(Dialog.Result s)
				{
					if (s == Dialog.Result.Yes)
					{
						RequestWeaponUpdateFavorite(onComplete);
					}
					else
					{
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
			}
			else
			{
				Singleton<GlobalDataManager>.I.m_Player.stockWeapons = ret.result.weapons;
				Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();
				Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
				if (onComplete != null)
				{
					onComplete();
				}
			}
		});
	}

	/// <summary>
	/// Sends the favourite state only when something changed, otherwise calls onComplete directly.
	/// </summary>
	public void menuButtonWeaponUpdate(System.Action onComplete = null)
	{
		if (m_HasUpdateFavorite)
		{
			RequestWeaponUpdateFavorite(onComplete);
		}
		else if (onComplete != null)
		{
			onComplete();
		}
	}

	/// <summary>
	/// Unloads each item's weapon model before destroying it, then resets the scroll panel to the
	/// top.
	/// </summary>
	public void ClearList()
	{
		foreach (UI_WeaponEditListItem weaponListItem in m_WeaponListItems)
		{
			weaponListItem.UnloadWeaponObject();
			Object.Destroy(weaponListItem.gameObject);
		}
		m_WeaponListItems.Clear();
		Util.ClearPanelScroll(m_WeaponList, Vector3.zero);
		Singleton<ResourceManager>.I.Unload(this);
	}

	/// <summary>
	/// Shows the page as one-based "current/total" and the owned and maximum weapon counts with
	/// thousands separators, so 1234 shows as "1,234". With m_CurrentListPageNum 0 and
	/// m_MaxListPageNum 2 the label reads "1/3", the right arrow shows and the left hides. Skipped
	/// during a page move; the page routines call it again after clearing the flag.
	/// </summary>
	public void OnUpdatePageInfo()
	{
		if (isMovingPage)
		{
			return;
		}
		if (m_WeaponListItems != null)
		{
			int currentPage = m_CurrentListPageNum + 1;
			int pageCount = m_MaxListPageNum + 1;
			int filledItemCount = m_WeaponListItems.Where((UI_WeaponEditListItem x) => x.m_Weapon.weaponId > 0).Count();
			int maxWeapon = Singleton<GlobalDataManager>.I.m_Player.status.maxWeapon;
			m_LabelWeaponCount.text = m_TotalWeaponCount.ToString("#,0");
			m_LabelWeaponMax.text = maxWeapon.ToString("#,0");
			m_LabelPageCount.text = $"{currentPage}/{pageCount}";
			if (currentPage < pageCount)
			{
				if (!m_SpriteCursorRight.gameObject.activeSelf)
				{
					m_SpriteCursorRight.gameObject.SetActive(true);
				}
			}
			else if (m_SpriteCursorRight.gameObject.activeSelf)
			{
				m_SpriteCursorRight.gameObject.SetActive(false);
			}
			if (currentPage > 1)
			{
				if (!m_SpriteCursorLeft.gameObject.activeSelf)
				{
					m_SpriteCursorLeft.gameObject.SetActive(true);
				}
			}
			else if (m_SpriteCursorLeft.gameObject.activeSelf)
			{
				m_SpriteCursorLeft.gameObject.SetActive(false);
			}
		}
		else
		{
			m_SpriteCursorLeft.gameObject.SetActive(false);
			m_SpriteCursorRight.gameObject.SetActive(false);
			m_LabelWeaponCount.text = "-";
			m_LabelPageCount.text = "-/-";
		}
	}

	/// <summary>
	/// Refreshes page info and the element name label for the equipped weapon, hiding the label
	/// when there is none.
	/// </summary>
	private void OnUpdateWeaponList(WeaponModel.Param equipedWeapon)
	{
		OnUpdatePageInfo();
		if (equipedWeapon != null)
		{
			m_LabelElmName.gameObject.SetActive(true);
			m_LabelElmName.text = equipedWeapon.GetElementName();
		}
		else
		{
			m_LabelElmName.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Fills every detail widget for one weapon, or clears them when weapon is null. The favourite
	/// and skill buttons read m_TempWeapon rather than weapon, so callers set m_TempWeapon first.
	/// The method also moves the cursor, loads the 3D preview, applies the mode's selection toggle
	/// and updates tutorial pointers.
	/// </summary>
	private void OnAttachWeapon(WeaponModel.Param weapon, bool isDraw = false)
	{
		m_SpriteCursor.gameObject.SetActive(weapon != null);
		UpdateButtonFavorite();
		SetWeaponSkillButton();
		if (weapon == null)
		{
			if (isDraw)
			{
				// With isDraw, used after a sort rebuild in multi-select modes, the OK state
				// follows the existing selection and selection marks are redrawn.
				SetButtonOKEnable(m_SelectWeapons.Count > 0);
				OnAttachWeaponList(weapon);
			}
			else
			{
				SetButtonOKEnable(bEnable: false);
			}
			PutDefaultMessage();
			m_LabelLevel.text = string.Empty;
			m_LabelAtk.text = string.Empty;
			m_LabelDef.text = string.Empty;
			m_LabelHit.text = string.Empty;
			m_LabelElm.text = string.Empty;
			m_LabelBad.text = string.Empty;
			if (m_LabelWeaponSkill1 != null)
			{
				m_LabelWeaponSkill1.text = string.Empty;
			}
			m_LabelElmName.gameObject.SetActive(false);
			m_SpriteElm.gameObject.SetActive(false);
			m_LabelBadName.gameObject.SetActive(false);
			m_SpriteBad.gameObject.SetActive(false);
			m_WeaponObjectParent.gameObject.SetActive(false);
			m_SpriteRare.ForEach(delegate(UISprite i)
			{
				i.gameObject.SetActive(false);
			});
			m_SpriteEvolFrame.ForEach(delegate(UISprite i)
			{
				i.gameObject.SetActive(false);
			});
			m_SpriteEvolIcon.ForEach(delegate(UISprite i)
			{
				i.gameObject.SetActive(false);
			});
			return;
		}
		SetButtonOKEnable(bEnable: true);
		// UwId 0 marks the default weapon entry: its name comes from the default weapon of its
		// type and no level is shown.
		bool isDefaultWeapon = weapon.UwId == 0;
		// EQUIPMENT mode prefixes stat values with "+".
		string statPrefix = ((mMode != MODE.EQUIPMENT) ? string.Empty : "+");
		string noSkillText = Singleton<MessageManager>.I.GetMessage(Common_msg.HUD_NOSKILL_L);
		if (isDefaultWeapon)
		{
			m_LabelLevel.text = string.Empty;
			m_LabelLevel.gameObject.SetActive(false);
			m_LabelName.text = WeaponModel.GetDefaultWeapon(weapon.WeaponType).name;
		}
		else
		{
			m_LabelLevel.gameObject.SetActive(true);
			m_LabelLevel.text = $"{weapon.level}/{weapon.levelMax}";
			m_LabelName.text = weapon.name;
		}
		m_LabelAtk.text = statPrefix + weapon.atk.ToString("#,0");
		m_LabelDef.text = statPrefix + weapon.def.ToString("#,0");
		m_LabelHit.text = statPrefix + weapon.hit.ToString("#,0");
		if (m_LabelWeaponSkill1 != null)
		{
			m_LabelWeaponSkill1.text = ((!string.IsNullOrEmpty(weapon.wsName1)) ? weapon.wsName1 : noSkillText);
		}
		if (weapon.HasElementDamage())
		{
			m_LabelElm.text = statPrefix + weapon.elemAtk.ToString("#,0");
			m_LabelElmName.gameObject.SetActive(true);
			m_LabelElmName.text = weapon.GetElementName();
			m_SpriteElm.gameObject.SetActive(true);
		}
		else
		{
			m_LabelElm.text = Singleton<MessageManager>.I.GetMessage(Common_msg.WEAPON_ATTRIBUTE_EFFECT_NONE);
			m_LabelElmName.gameObject.SetActive(false);
			m_SpriteElm.gameObject.SetActive(false);
		}
		if (weapon.HasBadStatus())
		{
			m_LabelBad.text = $"{Singleton<MessageManager>.I.GetMessage(Common_msg.CMN_LV)}{weapon.statLv}";
			m_LabelBadName.gameObject.SetActive(true);
			m_LabelBadName.text = weapon.GetBadStatusName();
			m_SpriteBad.gameObject.SetActive(true);
		}
		else
		{
			m_LabelBad.text = weapon.GetBadStatusName();
			m_LabelBadName.gameObject.SetActive(false);
			m_SpriteBad.gameObject.SetActive(false);
		}
		// Star i shows when i < rarity, so rarity 4 lights stars 0 to 3.
		foreach (var rarityStar in m_SpriteRare.Select((UISprite v, int i) => new
		{
			v = v,
			i = i
		}))
		{
			rarityStar.v.spriteName = weapon.GetRarityStarSpriteName();
			rarityStar.v.gameObject.SetActive(rarityStar.i < weapon.rarity);
		}
		foreach (var evolFrame in m_SpriteEvolFrame.Select((UISprite v, int i) => new
		{
			v = v,
			i = i
		}))
		{
			// Frame i shows when i < evolMax, so evolMax 3 shows frames 0 to 2.
			evolFrame.v.gameObject.SetActive(evolFrame.i < weapon.evolMax);
		}
		foreach (var evolIcon in m_SpriteEvolIcon.Select((UISprite v, int i) => new
		{
			v = v,
			i = i
		}))
		{
			evolIcon.v.spriteName = weapon.GetSpriteElmName();
			// Icon i shows when i <= evolStep, so evolStep 0 still lights icon 0 and evolStep 2
			// lights icons 0 to 2.
			evolIcon.v.gameObject.SetActive(evolIcon.i <= weapon.evolStep);
		}
		// The cursor sits on the item holding this weapon; when the weapon is not on the current
		// page the cursor is hidden.
		UI_WeaponEditListItem cursorItem = m_WeaponListItems.Find((UI_WeaponEditListItem i) => i.m_Weapon.uwId == weapon.uwId);
		if (cursorItem != null)
		{
			m_SpriteCursor.transform.localPosition = cursorItem.transform.localPosition;
		}
		else
		{
			m_SpriteCursor.gameObject.SetActive(false);
		}
		// Updates the weapon on the posed player model. DoubleSword needs a second model path;
		// without one the method returns here, before the floating preview, selection toggle and
		// tutorial update.
		if (m_Player != null)
		{
			List<string> modelPaths = new List<string>();
			string modelPath = WeaponModel.GetModelPath(weapon.weaponId);
			modelPaths.Add(modelPath);
			string subModelPath = null;
			if (weapon.WeaponType == Refer.WeaponType.DoubleSword)
			{
				subModelPath = WeaponModel.GetModelPath(weapon.weaponId, isSub: true);
				if (subModelPath == null)
				{
					return;
				}
				modelPaths.Add(subModelPath);
			}
			Singleton<ResourceManager>.I.LoadAsyncRequest(modelPaths, this, delegate(AssetsModel assets)
			{
				// this != null uses Unity's destroyed-object check, so a load finishing after the
				// screen was destroyed is ignored. The old paths are unloaded only after the new
				// weapon is set up, so the model never points at released assets.
				if (this != null && assets.Error == App.Network.Error.None && m_Player != null)
				{
					m_Player.SetupWeapon(weapon.weaponId);
					if (m_TempWeaponPathMain != null)
					{
						Singleton<ResourceManager>.I.Unload(m_TempWeaponPathMain, this);
					}
					if (m_TempWeaponPathSub != null)
					{
						Singleton<ResourceManager>.I.Unload(m_TempWeaponPathSub, this);
					}
					m_TempWeaponPathMain = modelPath;
					m_TempWeaponPathSub = subModelPath;
				}
			}, load: true, add: false, async: true);
		}
		// EQUIPMENT mode shows the weapon on the player model; the other modes show the rotating
		// floating preview.
		if (mMode != MODE.EQUIPMENT)
		{
			LoadWeaponObject(weapon);
		}
		OnAttachWeaponList(weapon);
		UpdateTutorialFinger();
	}

	/// <summary>
	/// Sets the prompt shown when no weapon is highlighted. SELL and TRADE_MATERIAL include the
	/// selected count and the limit, such as 3 and 10 with the default sell limit. The header and
	/// description button appear only in the trade modes.
	/// </summary>
	private void PutDefaultMessage()
	{
		if (m_LabelName != null)
		{
			int selectedCount = (m_SelectWeapons == null) ? 0 : m_SelectWeapons.Count;
			switch (mMode)
			{
			case MODE.ENHANCE:
				m_LabelName.text = Singleton<MessageManager>.I.GetMessage(Common_msg.WEAPON_DEFAULTMSG_ENHANCE);
				break;
			case MODE.EQUIPMENT:
				m_LabelName.text = Singleton<MessageManager>.I.GetMessage(Common_msg.WEAPON_DEFAULTMSG_EQUIP);
				break;
			case MODE.EVOL:
				m_LabelName.text = Singleton<MessageManager>.I.GetMessage(Common_msg.WEAPON_DEFAULTMSG_EVOLVE);
				break;
			case MODE.SELL:
				m_LabelName.text = string.Format(Singleton<MessageManager>.I.GetMessage(Common_msg.WEAPON_DEFAULTMSG_SELL), selectedCount, SEQ_SELL_MAX);
				break;
			case MODE.TRADE_PRIZE:
				m_LabelName.text = string.Format(Singleton<MessageManager>.I.GetMessage(Common_msg.WEAPON_TRADE_SELECT_RECEIVE));
				break;
			case MODE.TRADE_MATERIAL:
				m_LabelName.text = string.Format(Singleton<MessageManager>.I.GetMessage(Common_msg.WEAPON_TRADE_SELECT_PAY), selectedCount, TRADE_SELECT_MAX);
				break;
			default:
				m_LabelName.text = string.Empty;
				break;
			}
		}
		if (m_LabelHeader != null)
		{
			m_LabelHeader.text = string.Empty;
			switch (mMode)
			{
			case MODE.TRADE_PRIZE:
			case MODE.TRADE_MATERIAL:
				m_LabelHeader.text = string.Format(Singleton<MessageManager>.I.GetMessage(Common_msg.WEAPON_TRADE_HEAD), TRADE_SELECT_MAX);
				break;
			}
		}
		if (m_ButtonDescription != null)
		{
			switch (mMode)
			{
			case MODE.TRADE_PRIZE:
			case MODE.TRADE_MATERIAL:
				SetActiveButtonDescription(bActive: true);
				break;
			default:
				SetActiveButtonDescription(bActive: false);
				break;
			}
		}
	}

	private void SetActiveButtonDescription(bool bActive)
	{
		if (m_ButtonDescription != null)
		{
			m_ButtonDescription.gameObject.SetActive(bActive);
		}
	}

	/// <summary>
	/// Redraws selection marks, then lets SELL or TRADE_MATERIAL toggle the weapon in the
	/// selection; the other modes select nothing here.
	/// </summary>
	private void OnAttachWeaponList(WeaponModel.Param weapon)
	{
		UpdateSelectIcons();
		switch (mMode)
		{
		case MODE.SELL:
			OnAttachWeaponSellList(weapon);
			break;
		case MODE.TRADE_MATERIAL:
			OnAttachWeaponTradeList(weapon);
			break;
		}
	}

	/// <summary>
	/// Clears every item's mark and marks those whose weapon object is in m_SelectWeapons,
	/// comparing references; items times selections comparisons per call.
	/// </summary>
	private void UpdateSelectIcons()
	{
		if (m_WeaponListItems == null)
		{
			return;
		}
		foreach (UI_WeaponEditListItem weaponListItem in m_WeaponListItems)
		{
			weaponListItem.OnSelect(isSelect: false);
			foreach (WeaponModel.Param selectWeapon in m_SelectWeapons)
			{
				if (selectWeapon == weaponListItem.m_Weapon)
				{
					weaponListItem.OnSelect(isSelect: true);
					break;
				}
			}
		}
	}

	/// <summary>
	/// Toggles weapon in the sell selection. A weapon held by a unit only shows a message and never
	/// changes the selection, whether or not it is selected. An unselected weapon is refused when
	/// it is a favourite or when SEQ_SELL_MAX are already chosen: with the default 10, the eleventh
	/// shows the limit message. Exchanged weapons and rarity above RARITY_SELL_WARN show a warning
	/// but are still added. All list items sharing the uwId are marked together.
	/// </summary>
	private void OnAttachWeaponSellList(WeaponModel.Param weapon)
	{
		if (m_SelectWeapons == null)
		{
			return;
		}
		PutDefaultMessage();
		SetButtonOKEnable(m_SelectWeapons.Count > 0);
		if (weapon == null)
		{
			return;
		}
		List<UI_WeaponEditListItem> matchingItems = m_WeaponListItems.Where((UI_WeaponEditListItem x) => x.m_Weapon.uwId == weapon.uwId).ToList();
		if (matchingItems != null && matchingItems.Count > 0)
		{
			UnitModel.Param equipedUnit = matchingItems[0].m_EquipedUnit;
			if (equipedUnit != null)
			{
				string equipedWarning = string.Format(Singleton<MessageManager>.I.GetMessage(Common_msg.WEAPON_SELL_WARN_EQUIP), equipedUnit.Name);
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, equipedWarning, null);
				return;
			}
		}
		if (m_SelectWeapons.Contains(weapon))
		{
			if (matchingItems != null && matchingItems.Count > 0)
			{
				matchingItems.ForEach(delegate(UI_WeaponEditListItem x)
				{
					x.OnSelect(isSelect: false);
				});
			}
			m_SelectWeapons.Remove(weapon);
		}
		else
		{
			if (weapon.favorite)
			{
				string favoriteWarning = string.Format(Singleton<MessageManager>.I.GetMessage(Common_msg.WEAPON_SELL_WARN_FAVARITE));
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, favoriteWarning, null);
				return;
			}
			if (m_SelectWeapons.Count >= SEQ_SELL_MAX)
			{
				string limitWarning = string.Format(Singleton<MessageManager>.I.GetMessage(Common_msg.WEAPON_SELL_WARN_MULTI_LIMIT), SEQ_SELL_MAX);
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, limitWarning, null);
				return;
			}
			if (weapon.mTradeType == WeaponModel.Param.TradeType.IsExchanged)
			{
				string exchangedWarning = string.Format(Singleton<MessageManager>.I.GetMessage(Common_msg.WEAPON_SELL_WARN_EXCHANGED));
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, exchangedWarning, null);
			}
			else if (weapon.rar > RARITY_SELL_WARN)
			{
				string highRarityWarning = string.Format(Singleton<MessageManager>.I.GetMessage(Common_msg.WEAPON_SELL_WARN_HIRARE));
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, highRarityWarning, null);
			}
			if (matchingItems != null && matchingItems.Count > 0)
			{
				matchingItems.ForEach(delegate(UI_WeaponEditListItem x)
				{
					x.OnSelect(isSelect: true);
				});
			}
			m_SelectWeapons.Add(weapon);
		}
		SetButtonOKEnable(m_SelectWeapons.Count > 0);
		PutDefaultMessage();
	}

	/// <summary>
	/// Toggles weapon in the trade selection. Common (not covered) or already exchanged weapons and weapons held
	/// by a unit show a message and stop, before the selected check, so they are never toggled
	/// here. Favourites and additions past TRADE_SELECT_MAX are refused. OK is enabled only at
	/// exactly TRADE_SELECT_MAX: with 3, two selections leave it disabled.
	/// </summary>
	private void OnAttachWeaponTradeList(WeaponModel.Param weapon)
	{
		if (m_SelectWeapons == null)
		{
			return;
		}
		PutDefaultMessage();
		SetButtonOKEnable(m_SelectWeapons.Count == TRADE_SELECT_MAX);
		if (weapon == null)
		{
			return;
		}
		List<UI_WeaponEditListItem> matchingItems = m_WeaponListItems.Where((UI_WeaponEditListItem x) => x.m_Weapon.uwId == weapon.uwId).ToList();
		if (matchingItems != null && matchingItems.Count > 0)
		{
			UI_WeaponEditListItem weaponItem = matchingItems[0];
			if (weaponItem.m_Weapon.mTradeType == WeaponModel.Param.TradeType.NotCovered)
			{
				string commonWarning = string.Format(Singleton<MessageManager>.I.GetMessage(Common_msg.WEAPON_TRADE_WARN_COMMON));
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, commonWarning, null);
				return;
			}
			if (weaponItem.m_Weapon.mTradeType == WeaponModel.Param.TradeType.IsExchanged)
			{
				string tradedWarning = string.Format(Singleton<MessageManager>.I.GetMessage(Common_msg.WEAPON_TRADE_WARN_TRADED));
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, tradedWarning, null);
				return;
			}
			UnitModel.Param equipedUnit = weaponItem.m_EquipedUnit;
			if (equipedUnit != null)
			{
				string equipedWarning = string.Format(Singleton<MessageManager>.I.GetMessage(Common_msg.WEAPON_TRADE_WARN_EQUIPED), equipedUnit.Name);
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, equipedWarning, null);
				return;
			}
		}
		if (m_SelectWeapons.Contains(weapon))
		{
			if (matchingItems != null && matchingItems.Count > 0)
			{
				matchingItems.ForEach(delegate(UI_WeaponEditListItem x)
				{
					x.OnSelect(isSelect: false);
				});
			}
			m_SelectWeapons.Remove(weapon);
		}
		else
		{
			if (weapon.favorite)
			{
				string favoriteWarning = string.Format(Singleton<MessageManager>.I.GetMessage(Common_msg.WEAPON_TRADE_WARN_FAVARITE));
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, favoriteWarning, null);
				return;
			}
			if (m_SelectWeapons.Count >= TRADE_SELECT_MAX)
			{
				string limitWarning = string.Format(Singleton<MessageManager>.I.GetMessage(Common_msg.WEAPON_TRADE_WARN_LIMIT), TRADE_SELECT_MAX);
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, limitWarning, null);
				return;
			}
			if (DoesAcceptWeaponToTrade(weapon))
			{
				if (matchingItems != null && matchingItems.Count > 0)
				{
					matchingItems.ForEach(delegate(UI_WeaponEditListItem x)
					{
						x.OnSelect(isSelect: true);
					});
				}
				m_SelectWeapons.Add(weapon);
			}
		}
		SetButtonOKEnable(m_SelectWeapons.Count == TRADE_SELECT_MAX);
		PutDefaultMessage();
	}

	/// <summary>
	/// Returns true for every weapon, so any weapon passing the earlier checks is added.
	/// </summary>
	private bool DoesAcceptWeaponToTrade(WeaponModel.Param weapon)
	{
		return true;
	}

	/// <summary>
	/// Shows the rotating preview for weapon. When its model path equals the one already shown, the
	/// existing object is reshown with its spin reset and nothing loads. Otherwise old objects are
	/// destroyed at once so the previous weapon disappears while the new one loads.
	/// </summary>
	private void LoadWeaponObject(WeaponModel.Param weapon)
	{
		string modelPath = WeaponModel.GetModelPath(weapon.weaponId);
		if (modelPath == null)
		{
			return;
		}
		if (m_LastPathMain == modelPath)
		{
			m_WeaponObjectParent.gameObject.SetActive(true);
			m_WeaponObjectParent.transform.localRotation = Quaternion.identity;
			return;
		}
		List<string> modelPaths = new List<string>();
		modelPaths.Add(modelPath);
		string subModelPath = null;
		if (weapon.WeaponType == Refer.WeaponType.DoubleSword)
		{
			subModelPath = WeaponModel.GetModelPath(weapon.weaponId, isSub: true);
			if (subModelPath == null)
			{
				return;
			}
			modelPaths.Add(subModelPath);
		}
		if (m_WeaponObject != null)
		{
			Object.Destroy(m_WeaponObject);
			m_WeaponObject = null;
		}
		if (m_WeaponObjectSub != null)
		{
			Object.Destroy(m_WeaponObjectSub);
			m_WeaponObjectSub = null;
		}
		Singleton<ResourceManager>.I.LoadAsyncRequest(modelPaths, this, delegate(AssetsModel assets)
		{
			// Objects are destroyed again because another load may have finished while this one
			// was pending. Tables are indexed by (int)WeaponType - 1, so type value 1 uses entry
			// 0. The previous main path is unloaded only once the new model exists and only when
			// it differs.
			if (this != null && assets.Error == App.Network.Error.None)
			{
				if (m_WeaponObject != null)
				{
					Object.Destroy(m_WeaponObject);
					m_WeaponObject = null;
				}
				if (m_WeaponObjectSub != null)
				{
					Object.Destroy(m_WeaponObjectSub);
					m_WeaponObjectSub = null;
				}
				if (!(m_WeaponObjectParent == null))
				{
					UnityEngine.Object modelAsset = assets.results[modelPath].asset;
					if (!(modelAsset == null))
					{
						m_WeaponObject = (Object.Instantiate(modelAsset) as GameObject);
						m_WeaponObject.AddComponent<MaterialDisposer>();
						m_WeaponObject.transform.parent = m_WeaponObjectParent.transform;
						Util.SetLayerInChildren(m_WeaponObject.transform, "SystemGUI");
						m_WeaponObject.transform.localPosition = WeaponPositionTable[(int)weapon.WeaponType - 1];
						m_WeaponObject.transform.localScale = WeaponScaleTable[(int)weapon.WeaponType - 1];
						m_WeaponObject.transform.localRotation = WeaponRotationTable[(int)weapon.WeaponType - 1];
						if (!string.IsNullOrEmpty(m_LastPathMain) && modelPath != m_LastPathMain)
						{
							Singleton<ResourceManager>.I.Unload(m_LastPathMain, this);
						}
						m_LastPathMain = modelPath;
						// The sub model gets no MaterialDisposer; if its asset is missing the
						// method returns with only the main model shown and the sub path cache
						// unchanged.
						if (weapon.WeaponType == Refer.WeaponType.DoubleSword)
						{
							UnityEngine.Object subModelAsset = assets.results[subModelPath].asset;
							if (subModelAsset == null)
							{
								return;
							}
							m_WeaponObjectSub = (Object.Instantiate(subModelAsset) as GameObject);
							m_WeaponObjectSub.transform.parent = m_WeaponObjectParent.transform;
							Util.SetLayerInChildren(m_WeaponObjectSub.transform, "SystemGUI");
							m_WeaponObjectSub.transform.localPosition = SubWeaponPositionTable[(int)weapon.WeaponType - 1];
							m_WeaponObjectSub.transform.localScale = SubWeaponScaleTable[(int)weapon.WeaponType - 1];
							m_WeaponObjectSub.transform.localRotation = SubWeaponRotationTable[(int)weapon.WeaponType - 1];
						}
						if (!string.IsNullOrEmpty(m_LastPathSub) && subModelPath != m_LastPathSub)
						{
							Singleton<ResourceManager>.I.Unload(m_LastPathSub, this);
						}
						m_LastPathSub = subModelPath;
						m_WeaponObjectParent.gameObject.SetActive(true);
						m_WeaponObjectParent.transform.localRotation = Quaternion.identity;
					}
				}
			}
		}, load: true, add: false, async: true);
	}

	/// <summary>
	/// On press, the UI camera raycasts against layers both visible and accepting events, up to its
	/// rangeDistance or, when that is not positive, the far-to-near clip distance, and remembers
	/// the hit collider. On release, with no dialog open and a press that began on a list collider,
	/// the horizontal drag is passed to UpdateListPageRoutine.
	/// </summary>
	private void Update()
	{
		if (Input.GetMouseButtonDown(0))
		{
			m_InputDownPos = Input.mousePosition;
			Ray ray = Singleton<UIManager>.I.UICamera.camera.ScreenPointToRay(m_InputDownPos);
			int layerMask = Singleton<UIManager>.I.UICamera.camera.cullingMask & Singleton<UIManager>.I.UICamera.eventReceiverMask;
			float rayDistance = ((!(Singleton<UIManager>.I.UICamera.rangeDistance > 0f)) ? (Singleton<UIManager>.I.UICamera.camera.farClipPlane - Singleton<UIManager>.I.UICamera.camera.nearClipPlane) : Singleton<UIManager>.I.UICamera.rangeDistance);
			RaycastHit hitInfo;
			if (Physics.Raycast(ray, out hitInfo, rayDistance, layerMask))
			{
				m_StartDraggingObject = hitInfo.collider.gameObject;
			}
			else
			{
				m_StartDraggingObject = null;
			}
		}
		else if (Input.GetMouseButtonUp(0) && !Singleton<UIManager>.I.CommonUI.IsOpenDialog() && m_StartDraggingObject != null && (m_StartDraggingObject.name.Contains("Collider Cull") || m_StartDraggingObject.name.Contains("Collider Scroll")))
		{
			StartCoroutine(UpdateListPageRoutine(m_InputDownPos.x - Input.mousePosition.x));
			m_InputDownPos = Vector3.zero;
		}
		// Spins the floating preview about y at 20 degrees per unit of the 3D delta time, so a
		// delta of 0.5 turns it 10 degrees.
		if (!(m_WeaponObject == null) && !(m_WeaponObjectParent == null))
		{
			m_WeaponObjectParent.transform.Rotate(0f, 20f * Singleton<TimeManager>.I.DeltaTime3D, 0f);
		}
	}

	/// <summary>
	/// True only in EQUIPMENT mode when both weapons exist and the highlighted one has a different
	/// uwId from the one equipped at opening.
	/// </summary>
	private bool IsModifyWeapon()
	{
		if (mMode != MODE.EQUIPMENT)
		{
			return false;
		}
		if (m_TempWeapon != null && m_EquipedWeapon != null && m_TempWeapon.uwId != m_EquipedWeapon.uwId)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// The 3D preview is hidden while the sort list is open; the close callback shows it again.
	/// </summary>
	public void OnOpenSortListEvent()
	{
		m_SortList.gameObject.SetActive(true);
		m_SortList.Open(SortType, SortOrder, FilterTypes, m_OnSortListClose, mMode != MODE.EQUIPMENT);
		if (m_WeaponObjectParent != null)
		{
			m_WeaponObjectParent.gameObject.SetActive(false);
		}
	}

	public void CloseSortListForce()
	{
		if (m_SortList != null)
		{
			m_SortList.Close();
		}
	}

	/// <summary>
	/// Clears the selection first. If the equip choice changed, Yes closes keeping the new weapon
	/// and No closes discarding it; otherwise the screen closes without a result.
	/// </summary>
	public void OnCancelEvent()
	{
		if (m_SelectWeapons != null)
		{
			m_SelectWeapons.Clear();
		}
		if (IsModifyWeapon())
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Common_msg.INN_WEAPON_CHANGE_CONFIRM), delegate(Dialog.Result sel)
			{
				if (sel == Dialog.Result.Yes)
				{
					Close(isDecide: true);
				}
				else
				{
					Close(isDecide: false);
				}
			});
		}
		else
		{
			Close(isDecide: false);
		}
	}

	/// <summary>
	/// Swaps the OK sprite and turns the button and its collider on or off together. Nothing
	/// changes when m_SpriteOK is unassigned.
	/// </summary>
	private void SetButtonOKEnable(bool bEnable)
	{
		if (!(m_SpriteOK == null))
		{
			m_SpriteOK.spriteName = (bEnable ? "btn_common_yes" : "btn_common2_disable");
			if (!(m_ButtonOK == null))
			{
				m_ButtonOK.enabled = bEnable;
				m_ButtonOK.collider.enabled = bEnable;
			}
		}
	}

	/// <summary>
	/// Opens the skill detail for the highlighted weapon; the last argument is true in EQUIPMENT
	/// mode.
	/// </summary>
	private void OpenWeaponSkillDetail()
	{
		if (m_TempWeapon != null)
		{
			Singleton<OutGameManager>.I.Menu.OpenWeaponSkillDetail(m_TempWeapon, m_Unit, forceNoDetail: true, null, mMode == MODE.EQUIPMENT);
		}
	}

	/// <summary>
	/// Arrow buttons are matched by GameObject name and check the page bounds and isMovingPage
	/// themselves; the page index changes before the animation starts. Every other button is
	/// ignored while a page move runs.
	/// </summary>
	public void OnButton(GameObject buttonObj)
	{
		if (buttonObj.name == m_SpriteCursorRight.gameObject.name)
		{
			if (!isMovingPage && m_CurrentListPageNum + 1 <= m_MaxListPageNum)
			{
				m_CurrentListPageNum++;
				StartCoroutine(NextPage());
			}
			return;
		}
		if (buttonObj.name == m_SpriteCursorLeft.gameObject.name)
		{
			if (!isMovingPage && m_CurrentListPageNum - 1 >= 0)
			{
				m_CurrentListPageNum--;
				StartCoroutine(PrevPage());
			}
			return;
		}
		if (isMovingPage)
		{
			return;
		}
		switch (buttonObj.name)
		{
		case "Button Decide":
			// Runs the equip check, then the rare-sell check, then closes with the result.
			// Disabling OK comes after the chain starts; while a dialog is open it blocks a second
			// press, and a No in the rare check turns it back on.
			ProcessEquipedWeapon(delegate
			{
				ProcessCheckRare(delegate
				{
					Close(isDecide: true);
				});
			});
			SetButtonOKEnable(bEnable: false);
			break;
		case "Button Cancel":
			OnCancelEvent();
			break;
		case "Button WeaponSkillDetail":
			OpenWeaponSkillDetail();
			break;
		case "Button Favorite":
			SetFavorite(isFavorite: true);
			break;
		case "Button UnFavorite":
			SetFavorite(isFavorite: false);
			break;
		case "Button Rotation":
		case "UI_WeaponEdit_FilterActiveButton":
			OnOpenSortListEvent();
			break;
		case "Button Description":
			if (m_OnClickDescription != null)
			{
				m_OnClickDescription();
			}
			break;
		case "Button Accessory":
			if (mMode == MODE.EQUIPMENT)
			{
				TransAccessoryEquipment();
			}
			else
			{
				TransAccessoryShop();
			}
			break;
		}
	}

	/// <summary>
	/// Sends pending favourites first. If the equip choice changed, Yes hands the new weapon to
	/// m_OnUpdateWeapon without calling m_OnSwitchAccessory, while No restores the original weapon
	/// on screen before switching.
	/// </summary>
	private void TransAccessoryEquipment()
	{
		System.Action onTransition = delegate
		{
			if (IsModifyWeapon())
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Common_msg.INN_WEAPON_CHANGE_CONFIRM), delegate(Dialog.Result sel)
				{
					if (sel == Dialog.Result.Yes)
					{
						m_OnUpdateWeapon(m_TempWeapon);
					}
					else
					{
						m_TempWeapon = m_EquipedWeapon;
						OnAttachWeapon(m_EquipedWeapon);
						m_OnSwitchAccessory();
					}
				});
			}
			else
			{
				m_OnSwitchAccessory();
			}
		};
		if (m_HasUpdateFavorite)
		{
			RequestWeaponUpdateFavorite(delegate
			{
				m_HasUpdateFavorite = false;
				onTransition();
			});
		}
		else
		{
			onTransition();
		}
	}

	/// <summary>
	/// Sends pending favourites, if any, before switching to the accessory screen.
	/// </summary>
	private void TransAccessoryShop()
	{
		if (m_HasUpdateFavorite)
		{
			RequestWeaponUpdateFavorite(delegate
			{
				m_HasUpdateFavorite = false;
				m_OnSwitchAccessory();
			});
		}
		else
		{
			m_OnSwitchAccessory();
		}
	}

	/// <summary>
	/// The skill detail button shows only when the highlighted weapon has a weapon skill; otherwise
	/// the no-skill sprite shows instead.
	/// </summary>
	private void SetWeaponSkillButton()
	{
		if (m_TempWeapon != null && m_TempWeapon.HasWewponSkill)
		{
			if (m_buttonSkillDetail != null)
			{
				m_buttonSkillDetail.gameObject.SetActive(true);
			}
			if (m_spriteWeaponSkillNone != null)
			{
				m_spriteWeaponSkillNone.gameObject.SetActive(false);
			}
		}
		else
		{
			if (m_buttonSkillDetail != null)
			{
				m_buttonSkillDetail.gameObject.SetActive(false);
			}
			if (m_spriteWeaponSkillNone != null)
			{
				m_spriteWeaponSkillNone.gameObject.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Default entries with UwId 0 or below cannot be favourited. The flag is set on the
	/// highlighted weapon, every list item with that UwId and the matching stock weapon, and the
	/// state is marked for sending. The first time ever, a one-off explanation dialog appears,
	/// remembered under the read-tutorial key.
	/// </summary>
	private void SetFavorite(bool isFavorite)
	{
		if (m_TempWeapon == null)
		{
			return;
		}
		if (m_TempWeapon.UwId <= 0)
		{
			return;
		}
		m_HasUpdateFavorite = true;
		m_TempWeapon.favorite = isFavorite;
		m_WeaponListItems.ForEach(delegate(UI_WeaponEditListItem item)
		{
			if (item.m_Weapon != null && item.m_Weapon.UwId == m_TempWeapon.UwId)
			{
				item.SetFavorite(isFavorite);
			}
		});
		WeaponModel.Param stockWeapon = Singleton<GlobalDataManager>.I.m_Player.stockWeapons.Find((WeaponModel.Param item) => item.UwId == m_TempWeapon.UwId);
		if (stockWeapon != null)
		{
			stockWeapon.favorite = isFavorite;
		}
		// Re-running the mode handler toggles a selected weapon off, so marking a selected weapon
		// as favourite removes it from the sell or trade selection, where favourites are refused.
		if (m_SelectWeapons.Contains(m_TempWeapon))
		{
			OnAttachWeaponList(m_TempWeapon);
		}
		UpdateButtonFavorite();
		string tutorialKey = "weapon_favorite_first";
		if (!Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial(tutorialKey))
		{
			Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial(tutorialKey);
			string message = string.Format(Singleton<MessageManager>.I.GetMessage(Common_msg.TUTO_WEAPON_FAV));
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message, null);
		}
	}

	/// <summary>
	/// Both favourite buttons hide in TRADE_PRIZE mode, with nothing highlighted or for default
	/// entries; otherwise exactly one shows, the one that flips the current flag.
	/// </summary>
	private void UpdateButtonFavorite()
	{
		WeaponModel.Param weapon = m_TempWeapon;
		if (weapon == null || mMode == MODE.TRADE_PRIZE)
		{
			if (m_ObjButtonFavorite != null)
			{
				m_ObjButtonFavorite.SetActive(value: false);
			}
			if (m_ObjButtonUnFavorite != null)
			{
				m_ObjButtonUnFavorite.SetActive(value: false);
			}
			return;
		}
		if (weapon.UwId <= 0)
		{
			if (m_ObjButtonFavorite != null)
			{
				m_ObjButtonFavorite.SetActive(value: false);
			}
			if (m_ObjButtonUnFavorite != null)
			{
				m_ObjButtonUnFavorite.SetActive(value: false);
			}
			return;
		}
		if (m_ObjButtonFavorite != null)
		{
			m_ObjButtonFavorite.SetActive(!weapon.favorite);
		}
		if (m_ObjButtonUnFavorite != null)
		{
			m_ObjButtonUnFavorite.SetActive(weapon.favorite);
		}
	}

	/// <summary>
	/// Shows the player's current gold with thousands separators.
	/// </summary>
	public void UpdateMoney(int addMoney = 0)
	{
		int gold = Singleton<GlobalDataManager>.I.m_Player.status.gold;
		m_LabelMoney.text = gold.ToString("#,0");
	}

	/// <summary>
	/// Replaces any existing pointer, so at most one tutorial finger exists at a time.
	/// </summary>
	private UI_Finger CreateFinger(GameObject parent)
	{
		DestroyFinger();
		GameObject gameObject = Object.Instantiate(Resources.Load("UI/Prefabs/UI_Finger")) as GameObject;
		gameObject.transform.parent = parent.transform;
		gameObject.transform.localScale = Vector3.one;
		gameObject.transform.localPosition = Vector3.zero;
		m_Finger = gameObject.GetComponent<UI_Finger>();
		return m_Finger;
	}

	private void DestroyFinger()
	{
		if (m_Finger != null)
		{
			Object.Destroy(m_Finger.gameObject);
			m_Finger = null;
		}
	}

	/// <summary>
	/// In the equip tutorial the finger points at the second list item until a different weapon is
	/// highlighted, then at OK; it needs at least two items. In the enhance tutorial it points at
	/// the last item until one is highlighted, then at OK. Outside these tutorials any finger is
	/// removed.
	/// </summary>
	public void UpdateTutorialFinger()
	{
		if (Singleton<GlobalDataManager>.I.m_Tutorial.IsWeaponEquipTutorial() && mMode == MODE.EQUIPMENT)
		{
			if (m_WeaponListItems.Count <= 1)
			{
				return;
			}
			if (m_TempWeapon == null || m_TempWeapon == m_EquipedWeapon)
			{
				CreateFinger(m_WeaponListItems[1].gameObject);
			}
			else
			{
				CreateFinger(m_ButtonOK.gameObject);
			}
		}
		else if (Singleton<GlobalDataManager>.I.m_Tutorial.IsWeaponEnhanceTutorial() && mMode == MODE.ENHANCE)
		{
			if (m_WeaponListItems.Count <= 0)
			{
				return;
			}
			if (m_TempWeapon == null)
			{
				UI_WeaponEditListItem lastItem = null;
				if (m_WeaponListItems.Count > 0)
				{
					lastItem = m_WeaponListItems[m_WeaponListItems.Count - 1];
				}
				if (lastItem != null)
				{
					CreateFinger(lastItem.gameObject);
				}
			}
			else
			{
				CreateFinger(m_ButtonOK.gameObject);
			}
		}
		else
		{
			DestroyFinger();
		}
	}

	/// <summary>
	/// Label for the sort button; sort types without a case use the blank message.
	/// </summary>
	public static string SortTypeToMessage(ConfigModel.Param.SortTypeWeapon type)
	{
		Common_msg messageGroupID = Common_msg.BLANK;
		switch (type)
		{
		case ConfigModel.Param.SortTypeWeapon.Date:
			messageGroupID = Common_msg.CMN_GET_DATE;
			break;
		case ConfigModel.Param.SortTypeWeapon.Level:
			messageGroupID = Common_msg.CMN_LEVEL;
			break;
		case ConfigModel.Param.SortTypeWeapon.Rare:
			messageGroupID = Common_msg.CMN_RARE;
			break;
		case ConfigModel.Param.SortTypeWeapon.ATK:
			messageGroupID = Common_msg.CMN_ATK;
			break;
		case ConfigModel.Param.SortTypeWeapon.DEF:
			messageGroupID = Common_msg.CMN_DEF;
			break;
		case ConfigModel.Param.SortTypeWeapon.HIT:
			messageGroupID = Common_msg.CMN_CRITICAL;
			break;
		case ConfigModel.Param.SortTypeWeapon.Total:
			messageGroupID = Common_msg.CMN_TOTAL;
			break;
		case ConfigModel.Param.SortTypeWeapon.Evol:
			messageGroupID = Common_msg.CMN_EVOL;
			break;
		case ConfigModel.Param.SortTypeWeapon.Sell:
			messageGroupID = Common_msg.CMN_SELL_GOLD;
			break;
		case ConfigModel.Param.SortTypeWeapon.Style:
			messageGroupID = Common_msg.CMN_STYLE;
			break;
		}
		return Singleton<MessageManager>.I.GetMessage(messageGroupID);
	}

	/// <summary>
	/// Chooses the weapon and accessory icons on the unit panel by whether the unit holds a real
	/// weapon (UwId above 0) or accessory (UaId above 0). Does nothing without the icon parent
	/// found in Awake or without a unit.
	/// </summary>
	public void UpdateUnitEquipIcons()
	{
		if (!(m_EquipIconParent == null) && m_Unit != null)
		{
			string iconSpriteName = string.Empty;
			Transform weaponIconTransform = m_EquipIconParent.FindChild("Sprite Equip Weapon");
			if (weaponIconTransform != null)
			{
				iconSpriteName = ((m_Unit.Weapon != null && m_Unit.Weapon.UwId > 0) ? "icn_equip_wep" : "pl_equip_wep");
				weaponIconTransform.GetComponent<UISprite>().spriteName = iconSpriteName;
			}
			Transform accessoryIconTransform = m_EquipIconParent.FindChild("Sprite Equip Accessory");
			if (accessoryIconTransform != null)
			{
				iconSpriteName = ((m_Unit.Accessory == null || m_Unit.Accessory.UaId <= 0) ? "pl_equip_acs" : "icn_equip_acs");
				accessoryIconTransform.GetComponent<UISprite>().spriteName = iconSpriteName;
			}
		}
	}
}
