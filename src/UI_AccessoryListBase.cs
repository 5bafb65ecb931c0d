/*
 * Shows the player's accessories as a paged grid of 12 items, with sorting, a rarity filter,
 * favorite toggling and page changes by swipe or arrow button. Setup stores the source list and
 * builds the sort panel. SetupAccessoryList then filters, sorts, lays out the current page and
 * refreshes the labels. Every page change and every close of the sort panel rebuilds through that
 * same method. Sort type, order and filters live in the shared common save data, so they persist
 * beyond this screen. Favorite changes apply locally first and reach the server only when
 * menuButtonAccessoryUpdate runs.
 */
using Message;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UI_AccessoryListBase : MonoBehaviour
{
	/// <summary>
	/// One label per passive skill slot, sized to PASSIVE_SKILL_MAX; Awake and
	/// UpdatePassiveSkillInfo fill these.
	/// </summary>
	protected UILabel[] m_PassiveSkillLabels = new UILabel[3];
	protected UILabel m_AccessoryNameLabel;
	protected UIButton m_FavoriteButton;
	protected UIButton m_UnFavoriteButton;
	protected UILabel m_AccessoryNumLabel;
	protected UILabel m_PageNumLabel;
	protected UILabel m_AccessoryMaxLabel;
	private UIButton m_OKButton;
	private UISprite m_OKSprite;
	private UISprite m_OKTextSprite;
	protected UIPanel m_AccessoryList;
	protected UILabel m_NoItemLabel;
	protected UIScrollBar m_ScrollBar;
	protected GameObject m_SelectCursor;
	protected GameObject m_PageCursorRight;
	protected GameObject m_PageCursorLeft;
	protected UILabel m_LabelSort;
	protected string m_AccessoryPath;
	/// <summary>
	/// Units from every deck that have an accessory set; Setup builds this list and GetEquipedUnit
	/// searches it.
	/// </summary>
	protected List<UnitModel.Param> m_UnitList;
	/// <summary>
	/// The accessory the favorite buttons act on; SetFavorite and UpdateButtonFavorite treat null
	/// or a UaId of 0 as nothing to act on.
	/// </summary>
	protected AccessoryModel.Param m_TempAccessory;
	public Action<AccessoryModel.Param> m_OnClose;
	public Action<AccessoryModel.Param> m_OnClickWeapon;
	public Action m_OnClickDescription;
	public Action<AccessoryModel.Param> m_OnUpdateAccessory;
	public Action m_OnSwitchWeapon;
	/// <summary>
	/// Set by SetFavorite; while true, menuButtonAccessoryUpdate sends favorite changes to the
	/// server.
	/// </summary>
	protected bool m_HasUpdateFavorite;
	protected bool m_IsClosing;
	/// <summary>
	/// The unfiltered source list given to Setup; page slides rebuild from it.
	/// </summary>
	protected List<AccessoryModel.Param> m_Accessories;
	/// <summary>
	/// After SetupAccessoryList this holds the filtered and sorted list, so its count is what the
	/// count label shows; ClearList empties it.
	/// </summary>
	protected List<AccessoryModel.Param> m_AccessoryParamList = new List<AccessoryModel.Param>();
	/// <summary>
	/// Item components for the current page only, at most LIST_VISIBLE_MAX; they are destroyed and
	/// recreated on every rebuild.
	/// </summary>
	protected List<UI_AccessoryListItem> m_AccessoryItemList = new List<UI_AccessoryListItem>();
	protected List<UnitModel.Param> m_Equipments;
	/// <summary>
	/// Zero-based index of the last page; together with the current page it drives the arrows and
	/// the page label.
	/// </summary>
	protected int m_MaxListPageNum;
	protected int m_CurrentListPageNum;
	/// <summary>
	/// Item count used for page math; it can be one more than the shown accessories to reserve a
	/// slot for the filter button.
	/// </summary>
	private int m_TotalAccessoryCount;
	private UIScrollView m_ScrollView;
	/// <summary>
	/// The collider hit when the mouse went down; a release turns pages only when this is a list
	/// scroll or cull collider.
	/// </summary>
	private GameObject m_StartDraggingObject;
	/// <summary>
	/// Screen position of the press; on release its x is compared with the pointer's x to get the
	/// swipe distance.
	/// </summary>
	private Vector3 m_InputDownPos = Vector3.zero;
	private bool m_IsFiltered;
	/// <summary>
	/// True while a page slide runs; swipes and arrow presses are ignored until it clears.
	/// </summary>
	protected bool m_IsMovingPage;
	/// <summary>
	/// The ease entry whose target is named "Anchor List", picked in Awake; it slides the grid
	/// during page changes.
	/// </summary>
	protected UI_WeaponEditList.GameObjectEase m_EasePageObject;
	[SerializeField]
	protected List<UI_WeaponEditList.GameObjectEase> m_EaseObjectList = new List<UI_WeaponEditList.GameObjectEase>();
	/// <summary>
	/// Built in SetupAccessorySortList and handed to the sort panel as its close callback.
	/// </summary>
	protected Action<ConfigModel.Param.SortTypeAccessory, ConfigModel.Param.SortOrderAccessory, List<ConfigModel.Param.FilterTypeAccessory>> m_OnSortListCloseAccessory;
	protected UI_AccessorySortList m_AccessorySortList;
	/// <summary>
	/// Created on first need and reused; on the last page it sits in the slot after the last item
	/// whenever the filter hides some accessories.
	/// </summary>
	protected GameObject m_FilterActiveButtonObject;
	/// <summary>
	/// Text colors for passive skill labels, indexed by an accessory's sDType value; values past
	/// the end fall back to entry 0.
	/// </summary>
	public Color[] dispAutoSkillColors = new Color[]
	{
		new Color(1f, 1f, 1f, 1f),
		new Color(0.7058824f, 0.039215688f, 0.039215688f, 1f),
		new Color(0.039215688f, 0.039215688f, 0.78431374f, 1f)
	};
	/// <summary>
	/// 12 items per page, laid out by SetupAccessoryList as four columns of three.
	/// </summary>
	protected const int LIST_VISIBLE_MAX = 12;
	private const int ONE_LISTPAGE_NUM = 1;
	/// <summary>
	/// Minimum horizontal swipe, in screen pixels, that turns a page.
	/// </summary>
	private const float LIST_CHANGE_SWIPE_DISTANCE = 100f;
	public const int RARITY_SELL_WARN = 3;
	protected const int PASSIVE_SKILL_MAX = 3;
	protected const int LIST_ROW_MAX = 4;
	protected const int LIST_COLUMN_MAX = 3;
	/// <summary>
	/// The layout literals in SetupAccessoryList use these same values: first column at x -256,
	/// columns 173 apart, rows 116 apart.
	/// </summary>
	public const float LIST_START_X = 256f;
	public const float LIST_START_Y = 116f;
	public const float LIST_SPACE_X = 173f;
	public const float LIST_SPACE_Y = 116f;
	/// <summary>
	/// Reads and writes go straight to the shared common save data, so the chosen sort is kept
	/// after this screen closes.
	/// </summary>
	protected ConfigModel.Param.SortTypeAccessory m_sortTypeAccessory
	{
		get
		{
			return Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.accessoryEditType;
		}
		set
		{
			Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.accessoryEditType = value;
		}
	}
	protected ConfigModel.Param.SortOrderAccessory m_sortOrderAccessory
	{
		get
		{
			return Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.accessoryEditOrder;
		}
		set
		{
			Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.accessoryEditOrder = value;
		}
	}
	/// <summary>
	/// Filter values whose matching rarities are hidden (see FilterAccessory); assigning replaces
	/// the list held in the save data.
	/// </summary>
	protected List<ConfigModel.Param.FilterTypeAccessory> m_filterTypesAccessory
	{
		get
		{
			return Singleton<GlobalDataManager>.I.m_CommonSaveData.filter.accessoryEditFilterTypes;
		}
		set
		{
			Singleton<GlobalDataManager>.I.m_CommonSaveData.filter.accessoryEditFilterTypes = value;
		}
	}
	/// <summary>
	/// Every widget is found by a fixed child path, so a renamed child makes FindChild return null
	/// and the chained GetComponent call throw.
	/// </summary>
	public virtual void Awake()
	{
		Transform rootTransform = base.gameObject.transform;
		this.m_AccessoryNameLabel = rootTransform.FindChild("Anchor AccessoryName/Sprite Name BG/Label Name").GetComponent<UILabel>();
		// Skill labels start empty until an accessory is shown.
		for (int i = 0; i < UI_AccessoryListBase.PASSIVE_SKILL_MAX; i++)
		{
			this.m_PassiveSkillLabels[i] = rootTransform.FindChild("Anchor AccessoryName/AccessorySkillDetail/AutoSkillLabelRoot/AutoSkill " + (i + 1).ToString() + "/Label Auto Skill Name").GetComponent<UILabel>();
			this.m_PassiveSkillLabels[i].text = string.Empty;
		}
		this.m_FavoriteButton = rootTransform.FindChild("Anchor AccessoryName/Button Favorite").GetComponent<UIButton>();
		this.m_UnFavoriteButton = rootTransform.FindChild("Anchor AccessoryName/Button UnFavorite").GetComponent<UIButton>();
		this.m_AccessoryNumLabel = rootTransform.FindChild("Anchor Bottom/Sprite Footer BG 1/Sprite Frame Count/Label Count").GetComponent<UILabel>();
		this.m_PageNumLabel = rootTransform.FindChild("Anchor Bottom/Sprite Footer BG 1/Sprite Frame PageNum/Label PageNum").GetComponent<UILabel>();
		this.m_AccessoryMaxLabel = rootTransform.FindChild("Anchor Bottom/Sprite Footer BG 1/Sprite (bg_portalroom_ring)/Label Max").GetComponent<UILabel>();
		this.m_OKButton = rootTransform.FindChild("Anchor Bottom/Sprite Footer BG 1/Button Decide").GetComponent<UIButton>();
		this.m_OKSprite = rootTransform.FindChild("Anchor Bottom/Sprite Footer BG 1/Button Decide").GetComponent<UISprite>();
		this.m_OKTextSprite = rootTransform.FindChild("Anchor Bottom/Sprite Footer BG 1/Button Decide/Sprite (bg_basecolor01)").GetComponent<UISprite>();
		this.m_AccessoryList = rootTransform.FindChild("Anchor List/Sprite List BG/Panel AccessoryListItem").GetComponent<UIPanel>();
		this.m_ScrollBar = rootTransform.FindChild("Anchor Bottom/Sprite Footer BG 0/Scroll Bar").GetComponent<UIScrollBar>();
		this.m_NoItemLabel = rootTransform.FindChild("Anchor List/Sprite List BG/Label No Item").GetComponent<UILabel>();
		this.m_SelectCursor = rootTransform.FindChild("Anchor List/Sprite List BG/Panel AccessoryListItem/Sprite Cursor").gameObject;
		this.m_PageCursorRight = rootTransform.FindChild("Anchor List/Sprite List BG/Panel/cursor_right").gameObject;
		this.m_PageCursorLeft = rootTransform.FindChild("Anchor List/Sprite List BG/Panel/cursor_left").gameObject;
		this.m_LabelSort = rootTransform.FindChild("Anchor Bottom/Button Rotation/Label Sort").GetComponent<UILabel>();
		this.m_ScrollView = this.m_AccessoryList.gameObject.GetComponent<UIScrollView>();
		// Dragging the panel stays off; pages turn only through swipes detected in Update or
		// through the arrow buttons.
		this.m_ScrollView.enabled = false;
		// If no entry targets "Anchor List", m_EasePageObject stays null, and
		// SwitchListPageRoutine relies on it.
		for (int j = 0; j < this.m_EaseObjectList.Count; j++)
		{
			if (this.m_EaseObjectList[j].target.name == "Anchor List")
			{
				this.m_EasePageObject = this.m_EaseObjectList[j];
				break;
			}
		}
	}
	/// <summary>
	/// Hook run after page slides and sort-panel closes; empty here.
	/// </summary>
	protected virtual void UpdateSelectIcons()
	{
	}
	/// <summary>
	/// Hook run at the end of SetupAccessoryList, after items and labels are in place.
	/// </summary>
	protected virtual void OnSetupAccessoryList()
	{
	}
	public virtual void OnDestroy()
	{
		// Unloads resources loaded for this object, but only while the resource manager instance
		// still exists.
		if (Singleton<ResourceManager>.IsValid())
		{
			Singleton<ResourceManager>.I.Unload(this);
		}
	}
	/// <summary>
	/// Turns a horizontal mouse swipe over the list into a page change.
	/// </summary>
	private void Update()
	{
		if (Input.GetMouseButtonDown(0))
		{
			this.m_InputDownPos = Input.mousePosition;
			// The ray hits only layers that the UI camera both draws and accepts events on. It
			// reaches rangeDistance, or the full clip depth when that value is zero or less.
			Ray ray = Singleton<UIManager>.I.UICamera.camera.ScreenPointToRay(this.m_InputDownPos);
			int eventMask = Singleton<UIManager>.I.UICamera.camera.cullingMask & Singleton<UIManager>.I.UICamera.eventReceiverMask;
			float rayDistance = (Singleton<UIManager>.I.UICamera.rangeDistance <= 0f) ? (Singleton<UIManager>.I.UICamera.camera.farClipPlane - Singleton<UIManager>.I.UICamera.camera.nearClipPlane) : Singleton<UIManager>.I.UICamera.rangeDistance;
			RaycastHit raycastHit;
			if (Physics.Raycast(ray, out raycastHit, rayDistance, eventMask))
			{
				this.m_StartDraggingObject = raycastHit.collider.gameObject;
			}
			else
			{
				this.m_StartDraggingObject = null;
			}
		}
		else if (Input.GetMouseButtonUp(0) && !Singleton<UIManager>.I.CommonUI.IsOpenDialog() && this.m_StartDraggingObject != null && (this.m_StartDraggingObject.name.Contains("Collider Cull") || this.m_StartDraggingObject.name.Contains("Collider Scroll")))
		{
			// Distance is press x minus release x. Dragging 150 px left gives +150 and moves to
			// the next page; dragging right gives a negative value and moves back. Releases are
			// ignored while a dialog is open or when the press began off the list colliders.
			base.StartCoroutine(this.UpdateListPageRoutine(this.m_InputDownPos.x - Input.mousePosition.x));
			this.m_InputDownPos = Vector3.zero;
		}
	}
	public virtual void Close(bool isDecide)
	{
	}
	/// <summary>
	/// Returns every eased object to its reset position and clears the closing and sliding flags,
	/// so input works again when the screen is shown again.
	/// </summary>
	public virtual void Resume()
	{
		foreach (UI_WeaponEditList.GameObjectEase easeObject in this.m_EaseObjectList)
		{
			easeObject.ResetPosition();
		}
		this.m_IsClosing = false;
		this.m_IsMovingPage = false;
		this.UpdateArrowCursor();
	}
	protected void Setup(List<AccessoryModel.Param> accessoryList)
	{
		this.m_UnitList = this.GetAccessoryEquipmentList();
		this.m_Accessories = accessoryList;
		// Creates the sort panel on first call and always rebinds its close callback to this list.
		this.SetupAccessorySortList(accessoryList, this.m_TempAccessory, this.m_Equipments);
		// With no accessories nothing is built: the no-item label shows, both arrows hide, and the
		// page fields keep their previous values.
		if (accessoryList.Count == 0)
		{
			this.m_NoItemLabel.gameObject.SetActive(true);
			this.m_PageCursorRight.SetActive(false);
			this.m_PageCursorLeft.SetActive(false);
		}
		else
		{
			this.ClearList();
			this.SetupAccessoryList(accessoryList);
		}
		this.UpdateAccessoryNumLabel();
		this.UpdatePageNumLabel();
		this.UpdateButtonFavorite();
	}
	public void OnUpdatePageInfo()
	{
	}
	/// <summary>
	/// Starts every ease-in and waits one frame so the tweens are running. It then polls each frame
	/// until no entry reports Tweening, and only then calls oncomplete.
	/// </summary>
	protected IEnumerator OpenEaseInRoutine(Action oncomplete)
	{
		foreach (UI_WeaponEditList.GameObjectEase easeObject in this.m_EaseObjectList)
		{
			easeObject.EaseIn(delegate
			{
			});
		}
		yield return 0;
		bool end = false;
		while (!end)
		{
			end = true;
			foreach (UI_WeaponEditList.GameObjectEase easeObject in this.m_EaseObjectList)
			{
				if (easeObject.Tweening)
				{
					end = false;
				}
			}
			yield return 0;
		}
		oncomplete();
		yield break;
	}
	/// <summary>
	/// Same waiting pattern as OpenEaseInRoutine, driving EaseOut instead.
	/// </summary>
	protected IEnumerator CloseEaseOutRoutine(Action oncomplete)
	{
		foreach (UI_WeaponEditList.GameObjectEase easeObject in this.m_EaseObjectList)
		{
			easeObject.EaseOut(delegate
			{
			});
		}
		yield return 0;
		bool end = false;
		while (!end)
		{
			end = true;
			foreach (UI_WeaponEditList.GameObjectEase easeObject in this.m_EaseObjectList)
			{
				if (easeObject.Tweening)
				{
					end = false;
				}
			}
			yield return 0;
		}
		oncomplete();
		yield break;
	}
	private void OnDisable()
	{
	}
	public void UpdateAccessoryNumLabel()
	{
		// The cap shown is the player's maxWeapon status value.
		this.m_AccessoryMaxLabel.text = Singleton<GlobalDataManager>.I.m_Player.status.maxWeapon.ToString();
		// Counts the filtered list, so accessories hidden by the filter are not included.
		this.m_AccessoryNumLabel.text = this.m_AccessoryParamList.Count.ToString();
	}
	public void UpdatePageNumLabel()
	{
		// A -1 in either field shows "-/-". Otherwise pages show one-based, so index 0 with a last
		// index of 2 reads "1/3".
		if (this.m_CurrentListPageNum == -1 || this.m_MaxListPageNum == -1)
		{
			this.m_PageNumLabel.text = "-/-";
		}
		else
		{
			this.m_PageNumLabel.text = (this.m_CurrentListPageNum + 1).ToString() + "/" + (this.m_MaxListPageNum + 1).ToString();
		}
	}
	/// <summary>
	/// The right arrow shows when a later page exists, and the left one when the current index is 1
	/// or more. SetActive is called only when the state actually changes.
	/// </summary>
	public void UpdateArrowCursor()
	{
		if (this.m_CurrentListPageNum < this.m_MaxListPageNum)
		{
			if (!this.m_PageCursorRight.gameObject.activeSelf)
			{
				this.m_PageCursorRight.gameObject.SetActive(true);
			}
		}
		else if (this.m_PageCursorRight.gameObject.activeSelf)
		{
			this.m_PageCursorRight.gameObject.SetActive(false);
		}
		if (this.m_CurrentListPageNum >= 1)
		{
			if (!this.m_PageCursorLeft.gameObject.activeSelf)
			{
				this.m_PageCursorLeft.gameObject.SetActive(true);
			}
		}
		else if (this.m_PageCursorLeft.gameObject.activeSelf)
		{
			this.m_PageCursorLeft.gameObject.SetActive(false);
		}
	}
	/// <summary>
	/// Filters by rarity and sorts by the saved type and order. It then clamps the current page,
	/// instantiates only that page's items, and places the filter button when needed.
	/// </summary>
	protected void SetupAccessoryList(List<AccessoryModel.Param> accessories)
	{
		this.ClearList();
		this.m_SelectCursor.gameObject.SetActive(false);
		this.m_AccessoryParamList = accessories;
		Func<AccessoryModel.Param, int> sortFunc = this.SortTypeToSortFunc(this.m_sortTypeAccessory);
		IOrderedEnumerable<AccessoryModel.Param> orderedEnumerable;
		if (this.m_sortOrderAccessory == ConfigModel.Param.SortOrderAccessory.ASC)
		{
			// Filtering runs before sorting; LINQ ordering is stable, so accessories with equal
			// keys keep the source order in both directions.
			orderedEnumerable = from w in accessories.Where((AccessoryModel.Param w) => this.FilterAccessory(w))
			orderby sortFunc(w)
			select w;
		}
		else
		{
			orderedEnumerable = from w in accessories.Where((AccessoryModel.Param w) => this.FilterAccessory(w))
			orderby sortFunc(w) descending
			select w;
		}
		List<AccessoryModel.Param> sortedAccessories = new List<AccessoryModel.Param>();
		if (orderedEnumerable != null)
		{
			foreach (AccessoryModel.Param accessory in orderedEnumerable)
			{
				sortedAccessories.Add(accessory);
			}
			this.m_AccessoryParamList = sortedAccessories;
		}
		if (this.m_AccessoryParamList.Count == 0)
		{
			this.m_NoItemLabel.gameObject.SetActive(true);
		}
		else
		{
			this.m_NoItemLabel.gameObject.SetActive(false);
		}
		this.m_LabelSort.text = UI_AccessoryListBase.SortTypeToMessage(this.m_sortTypeAccessory);
		this.m_TotalAccessoryCount = this.m_AccessoryParamList.Count<AccessoryModel.Param>();
		// When the filter hid some accessories but not all, one extra slot is counted for the
		// filter button. For example, 12 shown out of 15 gives 13, which pushes the button onto a
		// second page.
		if (accessories.Count<AccessoryModel.Param>() > sortedAccessories.Count<AccessoryModel.Param>() && sortedAccessories.Count<AccessoryModel.Param>() > 0)
		{
			this.m_TotalAccessoryCount++;
		}
		// The last page index is total / 12, minus one when the total divides exactly: 12 gives 0,
		// 13 gives 1, 24 gives 1, and 0 stays 0.
		this.m_MaxListPageNum = this.m_TotalAccessoryCount / UI_AccessoryListBase.LIST_VISIBLE_MAX;
		if (this.m_TotalAccessoryCount % UI_AccessoryListBase.LIST_VISIBLE_MAX == 0 && this.m_TotalAccessoryCount > 0)
		{
			this.m_MaxListPageNum--;
		}
		// If the current page now lies past the last page, for example after a filter shrinks the
		// list, it falls back to the first page.
		if (this.m_CurrentListPageNum > this.m_MaxListPageNum)
		{
			this.m_CurrentListPageNum = 0;
		}
		int pageStart = this.m_CurrentListPageNum * UI_AccessoryListBase.LIST_VISIBLE_MAX;
		int pageEnd = pageStart + UI_AccessoryListBase.LIST_VISIBLE_MAX;
		string path = "UI/Prefabs/UI_AccessoryListItem";
		// Only indices in [pageStart, pageEnd) are instantiated; page index 1 covers items 12 to
		// 23.
		for (int i = 0; i < this.m_AccessoryParamList.Count; i++)
		{
			if (i < pageEnd)
			{
				if (i >= pageStart)
				{
					AccessoryModel.Param param = this.m_AccessoryParamList[i];
					UnitModel.Param equipedUnit = this.GetEquipedUnit(param);
					GameObject itemObject = UnityEngine.Object.Instantiate(Resources.Load(path)) as GameObject;
					itemObject.transform.parent = this.m_AccessoryList.transform;
					itemObject.transform.localScale = Vector3.one;
					// Items fill columns top to bottom. Slot 0 sits at (-256, 116), slot 1 at
					// (-256, 0) and slot 2 at (-256, -116); slot 3 starts the next column at (-83,
					// 116).
					float x = -256f + 173f * (float)((i - pageStart) / 3);
					float y = -116f * (float)((i - pageStart) % 3 - 1);
					itemObject.transform.localPosition = new Vector3(x, y, 0f);
					UI_AccessoryListItem listItem = itemObject.GetComponent<UI_AccessoryListItem>();
					listItem.m_IsEnable = true;
					listItem.Setup(param, true);
					listItem.SetEquiped(equipedUnit != null, equipedUnit);
					this.m_AccessoryItemList.Add(listItem);
				}
			}
		}
		// The button goes in the slot right after the last shown accessory, and only on the last
		// page. For example, 13 shown with pageStart 12 puts it in slot 1, at (-256, 0).
		if (accessories.Count<AccessoryModel.Param>() > sortedAccessories.Count<AccessoryModel.Param>() && sortedAccessories.Count<AccessoryModel.Param>() > 0 && this.m_CurrentListPageNum == this.m_MaxListPageNum)
		{
			int count = this.m_AccessoryParamList.Count;
			if (this.m_FilterActiveButtonObject == null)
			{
				this.m_FilterActiveButtonObject = (UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_AccessoryEdit_FilterActiveButton")) as GameObject);
			}
			float buttonX = -256f + 173f * (float)((count - pageStart) / 3);
			float buttonY = -116f * (float)((count - pageStart) % 3 - 1);
			this.m_FilterActiveButtonObject.transform.parent = this.m_AccessoryList.transform;
			this.m_FilterActiveButtonObject.transform.localScale = Vector3.one;
			this.m_FilterActiveButtonObject.transform.localPosition = new Vector3(buttonX, buttonY, 0f);
			this.m_FilterActiveButtonObject.SetActive(true);
		}
		else if (this.m_FilterActiveButtonObject != null)
		{
			this.m_FilterActiveButtonObject.SetActive(false);
		}
		// Sorting by sell value switches every item's label to show its price.
		if (this.m_sortTypeAccessory == ConfigModel.Param.SortTypeAccessory.Sell)
		{
			this.UpdateAccessoryPriceLabels();
		}
		this.UpdatePageNumLabel();
		this.OnSetupAccessoryList();
	}
	/// <summary>
	/// Only the current page's items receive the callback; items created by a later rebuild are new
	/// objects that this call never touched.
	/// </summary>
	protected void SetButtonItemCallback(Action<UI_AccessoryListItem> callback)
	{
		for (int i = 0; i < this.m_AccessoryItemList.Count; i++)
		{
			this.m_AccessoryItemList[i].m_OnClick = callback;
		}
	}
	/// <summary>
	/// Destroys the page's item objects, empties the list data, resets the panel scroll to zero and
	/// unloads resources held for this object.
	/// </summary>
	public void ClearList()
	{
		this.m_AccessoryParamList.Clear();
		foreach (UI_AccessoryListItem listItem in this.m_AccessoryItemList)
		{
			UnityEngine.Object.Destroy(listItem.gameObject);
		}
		this.m_AccessoryItemList.Clear();
		Util.ClearPanelScroll(this.m_AccessoryList, Vector3.zero);
		Singleton<ResourceManager>.I.Unload(this);
	}
	/// <summary>
	/// A null accessory blanks all three labels. Each slot shows only when its sType is 2. Its
	/// color index is its sDType when below the color count and 0 otherwise, so an sDType of 5
	/// shows white.
	/// </summary>
	public void UpdatePassiveSkillInfo(AccessoryModel.Param accessory)
	{
		if (accessory == null)
		{
			for (int i = 0; i < UI_AccessoryListBase.PASSIVE_SKILL_MAX; i++)
			{
				this.m_PassiveSkillLabels[i].text = string.Empty;
			}
		}
		else
		{
			if (accessory.sType1 == 2)
			{
				this.m_PassiveSkillLabels[0].text = accessory.sName1;
				if (this.dispAutoSkillColors.Length > accessory.sDType1)
				{
					this.m_PassiveSkillLabels[0].color = this.dispAutoSkillColors[accessory.sDType1];
				}
				else
				{
					this.m_PassiveSkillLabels[0].color = this.dispAutoSkillColors[0];
				}
			}
			else
			{
				this.m_PassiveSkillLabels[0].text = string.Empty;
			}
			if (accessory.sType2 == 2)
			{
				this.m_PassiveSkillLabels[1].text = accessory.sName2;
				if (this.dispAutoSkillColors.Length > accessory.sDType2)
				{
					this.m_PassiveSkillLabels[1].color = this.dispAutoSkillColors[accessory.sDType2];
				}
				else
				{
					this.m_PassiveSkillLabels[1].color = this.dispAutoSkillColors[0];
				}
			}
			else
			{
				this.m_PassiveSkillLabels[1].text = string.Empty;
			}
			if (accessory.sType3 == 2)
			{
				this.m_PassiveSkillLabels[2].text = accessory.sName3;
				if (this.dispAutoSkillColors.Length > accessory.sDType3)
				{
					this.m_PassiveSkillLabels[2].color = this.dispAutoSkillColors[accessory.sDType3];
				}
				else
				{
					this.m_PassiveSkillLabels[2].color = this.dispAutoSkillColors[0];
				}
			}
			else
			{
				this.m_PassiveSkillLabels[2].text = string.Empty;
			}
		}
	}
	/// <summary>
	/// Gathers the units of every deck whose uaId is not "0"; a unit placed in several decks
	/// appears once per deck.
	/// </summary>
	protected List<UnitModel.Param> GetAccessoryEquipmentList()
	{
		List<UnitModel.Param> equipmentsAccessory = new List<UnitModel.Param>();
		Singleton<GlobalDataManager>.I.m_Player.decks.ForEach(delegate(DeckModel.Param deck)
		{
			IEnumerable<UnitModel.Param> unitsWithAccessory = from u in deck.units
			where u.uaId != "0"
			select u;
			equipmentsAccessory.AddRange(unitsWithAccessory);
		});
		return equipmentsAccessory;
	}
	/// <summary>
	/// Widgets are checked in order, and a missing one ends the method early: without the text
	/// sprite, the button itself is left as it was.
	/// </summary>
	protected void SetButtonOKEnable(bool bEnable)
	{
		if (this.m_OKSprite == null)
		{
			return;
		}
		this.m_OKSprite.spriteName = ((!bEnable) ? "btn_common2_disable" : "btn_common_yes");
		if (this.m_OKTextSprite == null)
		{
			return;
		}
		this.m_OKTextSprite.spriteName = ((!bEnable) ? "txt_ok_disable" : "txt_ok");
		if (this.m_OKButton == null)
		{
			return;
		}
		this.m_OKButton.enabled = bEnable;
		this.m_OKButton.collider.enabled = bEnable;
	}
	private void ProcessCheckRare(Action onComplete)
	{
	}
	/// <summary>
	/// Returns the first collected unit whose uaId string equals the accessory's, or null when none
	/// matches or m_UnitList is unset.
	/// </summary>
	protected UnitModel.Param GetEquipedUnit(AccessoryModel.Param accessory)
	{
		UnitModel.Param result = null;
		if (this.m_UnitList != null)
		{
			IEnumerable<UnitModel.Param> matchingUnits = from u in this.m_UnitList
			where u.uaId == accessory.uaId
			select u;
			if (matchingUnits.Count<UnitModel.Param>() > 0)
			{
				result = matchingUnits.First<UnitModel.Param>();
			}
		}
		return result;
	}
	/// <summary>
	/// Changes stay local: the held accessory, matching visible items and the player's stock entry
	/// get the new flag, and m_HasUpdateFavorite marks that the server must be told later. Returns
	/// null and changes nothing when there is no accessory or its UaId is 0.
	/// </summary>
	protected AccessoryModel.Param SetFavorite(bool isFavorite)
	{
		AccessoryModel.Param result = null;
		if (this.m_TempAccessory == null)
		{
			return result;
		}
		if (this.m_TempAccessory.UaId <= 0uL)
		{
			return result;
		}
		result = this.m_TempAccessory;
		this.m_HasUpdateFavorite = true;
		this.m_TempAccessory.favorite = isFavorite;
		this.m_AccessoryItemList.ForEach(delegate(UI_AccessoryListItem item)
		{
			if (item.m_Accessory != null && item.m_Accessory.UaId == this.m_TempAccessory.UaId)
			{
				item.SetFavorite(isFavorite);
			}
		});
		AccessoryModel.Param param = Singleton<GlobalDataManager>.I.m_Player.stockAccessories.Find((AccessoryModel.Param item) => item.UaId == this.m_TempAccessory.UaId);
		if (param != null)
		{
			param.favorite = isFavorite;
		}
		this.UpdateButtonFavorite();
		return result;
	}
	/// <summary>
	/// With a valid accessory, exactly one button shows: Favorite when it is not a favorite,
	/// UnFavorite when it is. Otherwise both are hidden.
	/// </summary>
	protected void UpdateButtonFavorite()
	{
		AccessoryModel.Param tempAccessory = this.m_TempAccessory;
		if (tempAccessory == null || tempAccessory.UaId <= 0uL)
		{
			if (this.m_FavoriteButton != null)
			{
				this.m_FavoriteButton.gameObject.SetActive(false);
			}
			if (this.m_UnFavoriteButton != null)
			{
				this.m_UnFavoriteButton.gameObject.SetActive(false);
			}
		}
		else
		{
			if (this.m_FavoriteButton != null)
			{
				this.m_FavoriteButton.gameObject.SetActive(!this.m_TempAccessory.favorite);
			}
			if (this.m_UnFavoriteButton != null)
			{
				this.m_UnFavoriteButton.gameObject.SetActive(this.m_TempAccessory.favorite);
			}
		}
	}
	/// <summary>
	/// FrontalCollider stays on while the request runs. On error, a yes/no dialog either retries
	/// with the same callback or turns the collider off and moves to the fatal scene. On success,
	/// the server's accessory list replaces the player's stock and decks are refreshed before
	/// onComplete runs.
	/// </summary>
	protected void RequestAccessoryUpdateFavorite(Action onComplete = null)
	{
		AccessoryUpdateFavoriteSendParam sendParam = new AccessoryUpdateFavoriteSendParam();
		sendParam.SetupParam();
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request<AccessoryUpdateFavoriteSendParam, AccessoryUpdateFavoriteModel>(AccessoryUpdateFavoriteModel.URL, sendParam, delegate(AccessoryUpdateFavoriteModel ret)
		{
			if (App.Network.Error.NONE != ret.Error)
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, delegate(Dialog.Result s)
				{
					if (s == Dialog.Result.Yes)
					{
						this.RequestAccessoryUpdateFavorite(onComplete);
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
				Singleton<GlobalDataManager>.I.m_Player.stockAccessories = ret.result.accessories;
				Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();
				Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
				if (onComplete != null)
				{
					onComplete();
				}
			}
		}, string.Empty);
	}
	/// <summary>
	/// Sends a request only when m_HasUpdateFavorite is set; otherwise it calls onComplete at once.
	/// </summary>
	public void menuButtonAccessoryUpdate(Action onComplete = null)
	{
		if (this.m_HasUpdateFavorite)
		{
			this.RequestAccessoryUpdateFavorite(onComplete);
		}
		else if (onComplete != null)
		{
			onComplete();
		}
	}
	/// <summary>
	/// Ignored while a slide runs, for swipes within ±100 px, and at the first or last page. The
	/// page index changes before the slide starts, so the rebuild inside the slide loads the new
	/// page.
	/// </summary>
	protected IEnumerator UpdateListPageRoutine(float distance)
	{
		if (this.m_IsMovingPage)
		{
			yield break;
		}
		if (distance < -UI_AccessoryListBase.LIST_CHANGE_SWIPE_DISTANCE)
		{
			if (this.m_CurrentListPageNum - 1 < 0)
			{
				yield break;
			}
			this.m_CurrentListPageNum--;
			yield return base.StartCoroutine(this.PrevPage());
		}
		else if (distance > UI_AccessoryListBase.LIST_CHANGE_SWIPE_DISTANCE)
		{
			if (this.m_CurrentListPageNum + 1 > this.m_MaxListPageNum)
			{
				yield break;
			}
			this.m_CurrentListPageNum++;
			yield return base.StartCoroutine(this.NextPage());
		}
		else
		{
			yield break;
		}
		yield break;
	}
	/// <summary>
	/// Holds m_IsMovingPage for the whole slide with an offset of -2200, then refreshes the page
	/// label.
	/// </summary>
	private IEnumerator PrevPage()
	{
		float to = -2200f;
		Vector3 spos = new Vector3(0f, 0f, 0f);
		this.m_IsMovingPage = true;
		yield return base.StartCoroutine(this.SwitchListPageRoutine(spos, to));
		this.m_IsMovingPage = false;
		this.UpdatePageNumLabel();
		yield break;
	}
	/// <summary>
	/// Same as PrevPage but with an offset of +2200.
	/// </summary>
	private IEnumerator NextPage()
	{
		float to = 2200f;
		Vector3 spos = Vector3.zero;
		this.m_IsMovingPage = true;
		yield return base.StartCoroutine(this.SwitchListPageRoutine(spos, to));
		this.m_IsMovingPage = false;
		this.UpdatePageNumLabel();
		yield break;
	}
	/// <summary>
	/// Turns off the arrows and item colliders and removes any SpringPanel so the panel stays still
	/// during the slide. Once items finish loading, the old page eases out by -toX and the list is
	/// rebuilt for the new page index. After a half-second wait, the new page eases in by toX. The
	/// arrows are not shown again here.
	/// </summary>
	private IEnumerator SwitchListPageRoutine(Vector3 startPos, float toX)
	{
		this.m_PageCursorRight.gameObject.SetActive(false);
		this.m_PageCursorLeft.gameObject.SetActive(false);
		using (List<UI_AccessoryListItem>.Enumerator enumerator = this.m_AccessoryItemList.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				UI_AccessoryListItem item = enumerator.Current;
				BoxCollider coll = item.GetComponentInChildren<BoxCollider>();
				// The rebuild creates new items with fresh colliders, so these are never
				// re-enabled.
				if (coll != null)
				{
					coll.enabled = false;
				}
			}
		}
		this.m_SelectCursor.gameObject.SetActive(false);
		this.m_ScrollView.enabled = false;
		SpringPanel springpanel = this.m_AccessoryList.gameObject.GetComponent<SpringPanel>();
		if (springpanel != null)
		{
			UnityEngine.Object.Destroy(springpanel);
		}
		while (!this.IsFinishItemLoading())
		{
			yield return 0;
		}
		this.m_EasePageObject.EaseOut(delegate
		{
		}, new Vector3(-toX, 0f, 0f));
		// The ease counts as running while its target still carries an iTween component.
		while (this.m_EasePageObject.target.GetComponent<iTween>() != null)
		{
			yield return 0;
		}
		// Rebuilds from the unfiltered source list using the page index the caller already
		// changed.
		this.SetupAccessoryList(this.m_Accessories);
		this.UpdateSelectIcons();
		Util.GCCollect();
		yield return new WaitForSeconds(0.5f);
		this.m_ScrollView.Press(true);
		this.m_ScrollView.MoveRelative(startPos);
		this.m_EasePageObject.EaseIn(delegate
		{
		}, new Vector3(toX, 0f, 0f));
		while (this.m_EasePageObject.target.GetComponent<iTween>() != null)
		{
			yield return 0;
		}
		yield return new WaitForEndOfFrame();
		yield break;
	}
	/// <summary>
	/// True when every current item reports that loading is finished, and also for an empty page.
	/// </summary>
	private bool IsFinishItemLoading()
	{
		using (List<UI_AccessoryListItem>.Enumerator enumerator = this.m_AccessoryItemList.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				UI_AccessoryListItem listItem = enumerator.Current;
				if (!listItem.IsFinishLoading())
				{
					return false;
				}
			}
		}
		return true;
	}
	/// <summary>
	/// Arrows are matched by object name, and presses during a slide or at the first or last page
	/// do nothing. "Button Rotation" opens the sort panel.
	/// </summary>
	public virtual void OnButton(GameObject buttonObj)
	{
		if (buttonObj.name == this.m_PageCursorRight.gameObject.name)
		{
			if (this.m_IsMovingPage || this.m_CurrentListPageNum + 1 > this.m_MaxListPageNum)
			{
				return;
			}
			this.m_CurrentListPageNum++;
			base.StartCoroutine(this.NextPage());
		}
		else if (buttonObj.name == this.m_PageCursorLeft.gameObject.name)
		{
			if (this.m_IsMovingPage || this.m_CurrentListPageNum - 1 < 0)
			{
				return;
			}
			this.m_CurrentListPageNum--;
			base.StartCoroutine(this.PrevPage());
		}
		else
		{
			switch (buttonObj.name)
			{
			case "Button Rotation":
				this.OnOpenSortListEvent();
				break;
			}
		}
	}
	/// <summary>
	/// Passes the saved sort and filters plus the close callback from SetupAccessorySortList, so
	/// that method must have run first.
	/// </summary>
	public void OnOpenSortListEvent()
	{
		this.m_AccessorySortList.gameObject.SetActive(true);
		this.m_AccessorySortList.Open(this.m_sortTypeAccessory, this.m_sortOrderAccessory, this.m_filterTypesAccessory, this.m_OnSortListCloseAccessory);
	}
	/// <summary>
	/// The panel is created and given the accessory list only once. Later calls only update the
	/// label and replace the close callback, which captures this call's accessories.
	/// </summary>
	protected void SetupAccessorySortList(List<AccessoryModel.Param> accessories, AccessoryModel.Param equipedAccessory, List<UnitModel.Param> equipments = null)
	{
		if (this.m_AccessorySortList == null)
		{
			GameObject sortListObject = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_AccessorySortList")) as GameObject;
			sortListObject.transform.parent = base.transform;
			sortListObject.transform.localScale = Vector3.one;
			sortListObject.transform.localPosition = Vector3.zero;
			this.m_AccessorySortList = sortListObject.GetComponent<UI_AccessorySortList>();
			this.m_AccessorySortList.gameObject.SetActive(false);
			this.m_AccessorySortList.SetUp(accessories);
		}
		this.m_LabelSort.text = UI_AccessoryListBase.SortTypeToMessage(this.m_sortTypeAccessory);
		this.m_OnSortListCloseAccessory = delegate(ConfigModel.Param.SortTypeAccessory type, ConfigModel.Param.SortOrderAccessory order, List<ConfigModel.Param.FilterTypeAccessory> filters)
		{
			this.m_AccessorySortList.gameObject.SetActive(false);
			// Any change in type, order or filter sequence resets to the first page and writes the
			// choice to save data. Filters are compared in order, so the same set in a different
			// order counts as a change. The list is rebuilt either way.
			if (this.m_sortTypeAccessory != type || this.m_sortOrderAccessory != order || !this.m_filterTypesAccessory.SequenceEqual(filters))
			{
				this.m_CurrentListPageNum = 0;
				this.m_sortTypeAccessory = type;
				this.m_sortOrderAccessory = order;
				this.m_filterTypesAccessory = filters;
			}
			this.SetupAccessoryList(accessories);
			this.UpdateSelectIcons();
		};
	}
	/// <summary>
	/// Types without a case show the blank message.
	/// </summary>
	public static string SortTypeToMessage(ConfigModel.Param.SortTypeAccessory type)
	{
		Common_msg message = Common_msg.BLANK;
		switch (type)
		{
		case ConfigModel.Param.SortTypeAccessory.Date:
			message = Common_msg.CMN_GET_DATE;
			break;
		case ConfigModel.Param.SortTypeAccessory.Rare:
			message = Common_msg.CMN_RARE;
			break;
		case ConfigModel.Param.SortTypeAccessory.Sell:
			message = Common_msg.CMN_SELL_GOLD;
			break;
		case ConfigModel.Param.SortTypeAccessory.NameId:
			message = Common_msg.CMN_NAMEID;
			break;
		case ConfigModel.Param.SortTypeAccessory.Favorite:
			message = Common_msg.CMN_FAVORITE;
			break;
		}
		return Singleton<MessageManager>.I.GetMessage(message);
	}
	/// <summary>
	/// Sort keys are rarity, sell money or name id; for Favorite the key is 0 for favorites and 1
	/// otherwise, so ascending order lists favorites first. Date and any other type sort by UaId
	/// cast to int.
	/// </summary>
	protected Func<AccessoryModel.Param, int> SortTypeToSortFunc(ConfigModel.Param.SortTypeAccessory s)
	{
		switch (s)
		{
		case ConfigModel.Param.SortTypeAccessory.Rare:
			return (AccessoryModel.Param w) => w.rar;
		case ConfigModel.Param.SortTypeAccessory.Sell:
			return (AccessoryModel.Param w) => w.sMoney;
		case ConfigModel.Param.SortTypeAccessory.NameId:
			return (AccessoryModel.Param w) => w.nameId;
		case ConfigModel.Param.SortTypeAccessory.Favorite:
			return (AccessoryModel.Param w) => (!w.favorite) ? 1 : 0;
		}
		return (AccessoryModel.Param w) => (int)w.UaId;
	}
	/// <summary>
	/// An accessory is hidden when the filter list holds the value rarity + 10: rarity 1 is checked
	/// against filter value 11, rarity 3 against 13.
	/// </summary>
	protected bool FilterAccessory(AccessoryModel.Param w)
	{
		return !this.m_filterTypesAccessory.Contains((ConfigModel.Param.FilterTypeAccessory)(w.rarity + 11 - 1));
	}
	/// <summary>
	/// Switches every current item to its price label; SetupAccessoryList calls this when sorting
	/// by sell value.
	/// </summary>
	public void UpdateAccessoryPriceLabels()
	{
		for (int i = 0; i < this.m_AccessoryItemList.Count; i++)
		{
			UI_AccessoryListItem accessoryListItem = this.m_AccessoryItemList[i];
			accessoryListItem.PutLabel(UI_AccessoryListItem.InfoType.Price);
		}
	}
}
