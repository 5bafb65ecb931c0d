/*
 * A Unity screen for picking up to four units into the current deck from a paged, sortable and
 * filterable stock list, with the picked units shown as 3D models walking to their places. Open
 * builds one model holder per slot, subscribes to the static Gesture touch events, loads the
 * current deck's hand units into m_SelectUnits, and fills the stock grid and slot icons before a
 * coroutine slides the panels in and walks the models to their positions. Taps, swipes and drags
 * lead to paging, deck switching, dropping onto empty slots, swapping slots, or removing a unit.
 * Each of these changes m_SelectUnits and then refreshes in a fixed order: UpdateStockItems,
 * UpdateSelectItems, and then UpdateCharacter to reconcile the models. Close runs Clear, which
 * destroys the models and unsubscribes the gesture handlers, and then reports the result through
 * the onClose callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Subclasses change the selection rules through the virtual hooks (IsSelectableItem, FilterUnit,
/// OnDropItem, SortType and others); the base class accepts every unit and only opens the unit
/// detail when an item is tapped.
/// </summary>
public class UI_UnitSelectList : MonoBehaviour
{

	// キャラクター情報
	public class CharacterInfo
	{
		/// <summary>
		/// One entry per slot item. Clear destroys m_Character and m_CharacterParent. m_Unit and
		/// m_ModelPath record what LoadAsyncCharacter last assigned, so a model is reloaded only
		/// when they change.
		/// </summary>
		public Player m_Character;						// キャラクター
		public GameObject m_CharacterParent;			// キャラクター親
		public UnitModel.Param m_Unit;					// ユニットパラメータ
		/// <summary>
		/// Holds the Inn-scene model path from the unit's card, so the same unit with a different
		/// model path still forces a reload.
		/// </summary>
		public string m_ModelPath = string.Empty;		// モデルパス

		/// <summary>
		/// Local positions for slots 0 to 3 in front of the camera, read through GetDeckCharaPos.
		/// Valid indices are 0 to 3 only.
		/// </summary>
		public static Vector3[] PosDeckChara = new Vector3[4] {
			new Vector3( 3.3f , 3.7f , -18.0f) ,
			new Vector3( 0.3f , 3.7f , -28.0f) ,
			new Vector3(-2.2f , 3.7f , -38.0f) ,
			new Vector3(-4.8f , 3.7f , -48.0f) ,
		};
		/// <summary>
		/// Off-stage points on either side of slot 0. On open, models start at PosDeckIn. On a
		/// forward deck change they walk out to PosDeckOut, and the new deck's models enter from
		/// PosDeckIn; a backward change mirrors this.
		/// </summary>
		public static Vector3 PosDeckIn = new Vector3(-15.0f, 3.7f, -18.0f);
		public static Vector3 PosDeckOut = new Vector3(15.0f, 3.7f, -18.0f);

		/// <summary>
		/// True as soon as a unit is assigned, whether or not its model has been loaded yet.
		/// </summary>
		public bool		IsValid() { return false == (null == m_Unit); }
	}

	/// <summary>
	/// Results of the selection checks. ShowErrorDialog turns every value except None into a
	/// dialog; values it has no case for fall back to a generic message.
	/// </summary>
	public enum Error
	{
		// 基本
		None,
		IsItemCard,		// カード以外
		IsRune,			// ルーン
		IsImmportant,	// 重要なキャラクターでは作れない
		AlreadyBased,	// 編成中
		AlreadySelected,// 既に選択されている
		SettingHandUnit,// いずれかのデッキで登録されている

		NumLimitOver,	// 人数制限オーバー
		// 親睦会
		TutorialLeaderChange,	// チュートリアル中のリーダー変更はできない
		AlreadyJoined,	// 既に加入しているキャラクター
		StockShortage,  // 所持数不足
		IsExchanged,    // 交換品
		IsExclusive,    // クエスト限定メンバー
        IsInDeckMember,
        IsInExplore,      // 探索中
		IsInOtherExploreDeck, // キャラがすでに他の探索デッキに入っている
		ExoloreInvalidChara, // 探索では無効なキャラ
		Unknown,		// 不明なエラー

	}

	/// <summary>
	/// Input blocker that is switched on while the open and deck-change animations run, so touches
	/// cannot change the selection mid-animation.
	/// </summary>
	[SerializeField]		protected GameObject			m_OverAll;								// 押下判定

	[SerializeField]		public GameObject				m_StockUnitParent;						// キャラ親
	[SerializeField]		public 	GameObject				m_SelectUnitParent;						// キャラ親
	[SerializeField]		protected UIButton				m_ButtonUnitArrowL;						// 編成画面切り替え矢印
	[SerializeField]		protected UIButton				m_ButtonUnitArrowR;						// 編成画面切り替え矢印
	[SerializeField]	public	UIButton				m_ButtonOK;
	[SerializeField]		protected UIButton				m_ButtonArrowL;							// 矢印
	[SerializeField]		protected UIButton				m_ButtonArrowR;							// 矢印
	[SerializeField]		protected UILabel				m_LabelPage;							// ページ
	[SerializeField]		protected UILabel				m_LabelUnitNum;							// 持っているキャラ数
	[SerializeField]		protected UISprite				m_UnitListItemDummy;					// キャラアイコンダミー
	[SerializeField]		protected GameObject			m_SlotsObject;
	/// <summary>
	/// Its count sets how many CharacterInfo holders Open creates, and it is the upper bound
	/// checked by IsValidSelectUnits.
	/// </summary>
	[SerializeField]		protected List<GameObject>		m_SlotItems;
	/// <summary>
	/// Indexed in step with m_SelectUnits in UpdateSelectItems, so it may hold at most four
	/// entries.
	/// </summary>
	[SerializeField]		protected List<GameObject>		m_SlotUnits;
	/// <summary>
	/// May be shorter than the slot list; UpdateSelectItems checks the index before touching an
	/// entry.
	/// </summary>
	[SerializeField]	public	List<GameObject>		m_SelectEmptyItems;
	[SerializeField]		protected GameObject			m_UnitsStock;
	[SerializeField]		protected GameObject			m_ParentObject;

	[SerializeField]		protected UIButton				m_ButtonSort;
	[SerializeField]		protected UILabel				m_LabelSort;						// ソート順
	[SerializeField]		protected UILabel				m_LabelNoUnits;							// キャラ一覧のなし表示
	[SerializeField]		protected UI_UnitMenu m_UnitMenu;

	[SerializeField]
	private UnityEngine.Camera m_UnitCamera; // ユニット表示を行うカメラ

	/// <summary>
	/// Set by the owner. Each receives the unit and a resume callback that hides the unit menu and
	/// shows the models again. When left null, the matching menu button does nothing.
	/// </summary>
	public Action<UnitModel.Param , Action> m_OpenSoulTree;						// ソウルツリー
	public Action<UnitModel.Param , Action> m_OpenWeaponEdit;					// ウェポン設定

	/// <summary>
	/// Called by Close with the base unit, plus the selection array when decided or null when
	/// cancelled.
	/// </summary>
	protected Action<UnitModel.Param, UnitModel.Param[]> m_OnClose;							// 選択終了時に呼ばれる
    /// <summary>
    /// Open assigns the caller's list here by reference, so the display reflects that same list
    /// object.
    /// </summary>
    protected List<UnitModel.Param> m_StockUnits = new List<UnitModel.Param>();			// 所持キャラ
	protected List<UI_UnitListItem> m_StockUnitListItems = new List<UI_UnitListItem>();	// 所持アイテム一覧
    public List<UnitModel.Param> StockUnits { get { return m_StockUnits; } }
    public List<UI_UnitListItem> StockUnitListItems { get { return m_StockUnitListItems; } }
	/// <summary>
	/// Zero-based index of the stock page on display; each page holds UnitNumParPage units.
	/// </summary>
	protected int m_Page;
	/// <summary>
	/// Compared with m_Page in UpdateStockItems to pick the slide direction. Open(int) sets it to
	/// the old page before refreshing and back to the current page afterwards.
	/// </summary>
	protected int m_PrevPage;				// ページング用

	/// <summary>
	/// Always four entries, with null meaning an empty slot. SortSelectUnit packs the non-null
	/// units to the front after every add or remove, so empty slots end up at the back.
	/// </summary>
	protected UnitModel.Param[] m_SelectUnits = new UnitModel.Param[4];			// 選択されたキャラ
	/// <summary>
	/// Slot icons indexed like m_SelectUnits. UpdateSelectItems reads them, and OnDropItem searches
	/// them by GameObject to find a swap target.
	/// </summary>
	protected UI_UnitListItem[] m_SelectUnitListItems = new UI_UnitListItem[4];	// 選択キャラのアイテム
    /// <summary>
    /// Passed as the first argument to m_OnClose and compared by reference in IsBasedUnitItem.
    /// </summary>
    protected UnitModel.Param m_BaseUnit;                      // 編成されているキャラ
    protected UI_UnitListItem m_BaseUnitListItem;              // 編成されているキャラのアイテム
    public UnitModel.Param[] SelectUnits { get { return m_SelectUnits; } }
    public UI_UnitListItem[] SelectUnitListItems { get { return m_SelectUnitListItems; } }
    public UnitModel.Param BaseUnit { get { return m_BaseUnit; } }
    public UI_UnitListItem BaseUnitListItem { get { return m_BaseUnitListItem; } }

	// ドラッグ
	protected Vector2 m_SwipStartPos;
	/// <summary>
	/// Written on touch down and touch up; OnTouchUp measures swipe distance as start minus end.
	/// </summary>
	protected Vector2 m_SwipEndPos;
	/// <summary>
	/// Last screen position reported while dragging. OnDrop raycasts from it, and OnDragOut
	/// measures from the swipe start to it.
	/// </summary>
	protected Vector2 m_DraggingPos;
	/// <summary>
	/// Item under the current press, cleared on release.
	/// </summary>
	protected UI_UnitListItem m_DraggingUnit;
	/// <summary>
	/// Collider hit at touch down. OnTouchUp uses its name to decide between a page swipe and a
	/// deck swipe, and OnDropItem rejects drops while it is a stock list item.
	/// </summary>
	protected GameObject m_StartDraggingObject;
	/// <summary>
	/// Chosen by OnPress, invoked by OnDragging, and cleared on release; while it is null, drag
	/// events do nothing.
	/// </summary>
	protected Action<DragInfo> m_OnDragging;

	/// <summary>
	/// Both flags are passed to the unit menu; m_DisableSoul can be overridden per unit in crusade
	/// mode.
	/// </summary>
	protected bool m_DisableSoulAndWeapon;
	protected bool m_DisableSoul;

	protected List<CharacterInfo> m_CharacterInfos = new List<CharacterInfo>();

	// ソート
	protected UI_UnitSortList m_UnitSortList;

	/// <summary>
	/// -1 derives the raycast mask from the UI camera's culling mask ANDed with its event receiver
	/// mask; any other value is used directly as the layer mask in OnTouchDown and OnTouchUp.
	/// </summary>
	public	int		m_TouchEventMask = -1;				// テストプレイ用
	/// <summary>
	/// Invoked at the end of a successful SetSelectUnit.
	/// </summary>
	public Action<UI_UnitListItem> m_OnSetSelectUnit;   // ユニットが選択された時

	/// <summary>
	/// Switches the drop raycast to the system GUI camera, calls setCrusadeStatus on stock items,
	/// and lets crusade card data decide the soul flag in the unit menu.
	/// </summary>
	protected bool m_IsCrusade;
	/// <summary>
	/// Five items per row and three rows give 15 per page. UnitNumParPage is computed once when the
	/// type initialises, so changing the other two later does not update it.
	/// </summary>
	public static int UnitNumParLine = 5;
	public static int UnitNumParColumn = 3;
	public static int UnitNumParPage = UnitNumParLine * UnitNumParColumn;



	// キャラの表示スケールを返す
	protected virtual float GetPlayerScale() { return 6.0f; }

	/// <summary>
	/// Builds the fixed pool of 15 stock list items that UpdateStockItems reuses for every page,
	/// then creates the hidden sort list and unit menu.
	/// </summary>
	protected virtual void Awake()
	{
		for (int i = 0; i < UnitNumParLine * UnitNumParColumn; i++)
		{
			GameObject unit = Instantiate(Resources.Load("UI/Prefabs/UI_UnitListItem")) as GameObject;
			unit.transform.parent = m_StockUnitParent.transform;
			// Integer division makes UnitNumParLine / 2 equal 2, so columns 0 to 4 land at x =
			// -270, -135, 0, 135 and 270.
			float x = ((i % UnitNumParLine) - UnitNumParLine / 2) * 135f;
			// Rows 0 to 2 land at y = 140, 0 and -140, so the middle row is centred.
			float y = ((i / UnitNumParLine) - UnitNumParColumn / 2) * -140f;
			unit.transform.localPosition = new Vector3(x, y, -1f);
			unit.transform.localScale = Vector3.one;
			UI_UnitListItem item = unit.GetComponent<UI_UnitListItem>();
			m_StockUnitListItems.Add(item);
		}

		// ソートリスト
		GameObject sortList = Instantiate(Resources.Load("UI/Prefabs/UI_UnitSortList")) as GameObject;
		// The sort list and unit menu are parented to this object and start inactive;
		// OnButtonEvent shows the sort list and ShowUnitMenu shows the menu.
		sortList.transform.parent = transform;
		sortList.transform.localScale = Vector3.one;
		sortList.transform.localPosition = Vector3.zero;
		m_UnitSortList = sortList.GetComponent<UI_UnitSortList>();
		m_UnitSortList.gameObject.SetActive(false);

		// The label shows SortType as it is at creation; the sort list callback in OnButtonEvent
		// updates it later.
		m_LabelSort.text = UI_UnitSelectList.SortTypeToMessage(this.SortType);

		GameObject um = Instantiate(Resources.Load("UI/Prefabs/UI_UnitMenu")) as GameObject;
		um.transform.parent = transform;
		um.transform.localScale = Vector3.one;
		um.transform.localPosition = Vector3.zero;
		m_UnitMenu = um.GetComponent<UI_UnitMenu>();
		m_UnitMenu.gameObject.SetActive(false);
	}

	protected virtual void OnDestroy ()
	{
		// Clear removes the Gesture subscriptions; the events are static, so they would otherwise
		// keep calling this destroyed component.
		Clear ();
		ResourceManager.I.Unload ( this );
	}

	// タッチ
	protected virtual void OnTouchDown(Vector2 pos)
	{
		// Start and end are both reset, so a release without any movement measures zero distance.
		m_SwipStartPos = m_SwipEndPos = pos;
		// Records which UI collider the finger went down on; OnTouchUp and OnDropItem branch on
		// its name.
		Ray ray = UIManager.I.UICamera.camera.ScreenPointToRay(m_SwipStartPos);
		int mask;
		if (m_TouchEventMask == -1){
			mask = UIManager.I.UICamera.camera.cullingMask & (int)UIManager.I.UICamera.eventReceiverMask;
		} else{
			mask = m_TouchEventMask;
		}
		// Uses the UI camera's rangeDistance when it is positive, otherwise the camera's far minus
		// near clip distance.
		float range = (UIManager.I.UICamera.rangeDistance > 0.0f) ? UIManager.I.UICamera.rangeDistance : (UIManager.I.UICamera.camera.farClipPlane - UIManager.I.UICamera.camera.nearClipPlane);
		RaycastHit hit;
		if(Physics.Raycast(ray , out hit , range , mask))
		{
			m_StartDraggingObject = hit.collider.gameObject;
		}
	}

	// リリース
	protected virtual void OnTouchUp(Vector2 pos)
	{
		m_SwipEndPos = pos;
		// A touch that started on no collider is ignored.
		if (null == m_StartDraggingObject)
		{
			return;
		}

		Ray ray = UIManager.I.UICamera.camera.ScreenPointToRay(m_SwipEndPos);
		int mask;
		if (m_TouchEventMask == -1){
			mask = UIManager.I.UICamera.camera.cullingMask & (int)UIManager.I.UICamera.eventReceiverMask;
		} else{
			mask = m_TouchEventMask;
		}
		float range = (UIManager.I.UICamera.rangeDistance > 0.0f) ? UIManager.I.UICamera.rangeDistance : (UIManager.I.UICamera.camera.farClipPlane - UIManager.I.UICamera.camera.nearClipPlane);
		RaycastHit hit;
		if (Physics.Raycast(ray, out hit, range, mask))
		{
			// ストック編成のスワイプ
			if (m_StartDraggingObject.name.Contains("StockUnitWindow") && hit.collider.gameObject.name.Contains("StockUnitWindow"))
			{
				// dist is start minus end. Example: start (300, 400) and end (200, 380) give dist
				// (100, 20); |x| is above 20 and y is at most 100, and x is positive, so the next
				// page opens. A swipe to the right gives a negative x and opens the previous page.
				Vector2 dist = m_SwipStartPos - m_SwipEndPos;
				if (100.0f >= dist.y && 20.0f < Mathf.Abs(dist.x))
				{
					if (0.0f > dist.x)
					{
						Open(m_Page - 1);
					}
					else
					{
						Open(m_Page + 1);
					}
				}
			}
            else if (m_StartDraggingObject.name.Contains("UI_UnitListItem") || m_StartDraggingObject.name.Contains("Empty") || m_StartDraggingObject.name.Contains("SlotsBGL") || m_StartDraggingObject.name.Contains("SlotsBGR"))
			{
				// A horizontal swipe that starts and ends on slot items, empty slots or slot
				// backgrounds switches the deck by one, using the same distance thresholds as the
				// page swipe.
				if ( hit.collider.gameObject.name.Contains("UI_UnitListItem") || hit.collider.gameObject.name.Contains("Empty") || hit.collider.gameObject.name.Contains("SlotsBGL") || hit.collider.gameObject.name.Contains("SlotsBGR"))
				{
					Vector2 dist = m_SwipStartPos - m_SwipEndPos;
					if (100.0f >= dist.y && 20.0f < Mathf.Abs(dist.x))
					{
						// CanChangeDeck rejects a deck number below 0 or at or above the deck
						// count before ChangeDeck is called.
						int deckNo = Singleton<GlobalDataManager>.I.m_Player.status.deckNo + ((0.0f > dist.x) ? -1 : 1);
						if (CanChangeDeck(deckNo))
						{
							ChangeDeck(deckNo);
						}
					}
				}
			}
		}
		// Parks the drag dummy at local (1024, 1024), the same place OnDrop sends it after a drop.
		m_StartDraggingObject = null;
		if (null != m_UnitListItemDummy)
		{
			m_UnitListItemDummy.transform.localPosition = new Vector3(1024f, 1024f, 0f);
		}
	}

	// アニメーション
	private void Start()
	{
		// Pulses the dummy's alpha between 0.2 and 1 over one second in a ping-pong loop for the
		// life of this object.
		iTween.ValueTo( gameObject , iTween.Hash( "from" , 0.2 ,"to" , 1 , "time" , 1 , "looptype" , iTween.LoopType.pingPong , "onupdate" , (Action<float>)((float v) => {
			Color col = m_UnitListItemDummy.color; col.a=v; m_UnitListItemDummy.color=col;
		})));
	}

	// ドラッグ防止のオーバーオール
	public void EnableOverAll(bool bEnable)
	{
		m_OverAll.SetActive(bEnable);
	}

	/// <summary>
	/// Rejects a deck number at or above the deck count but not a negative one; callers check with
	/// CanChangeDeck first. Writes the global deck number, then copies the new current deck's hand
	/// units into the slots in order. HandUnits may hold at most four entries.
	/// </summary>
	protected virtual void SetDeckNo(int deckNo)
	{
		if (deckNo >= Singleton<GlobalDataManager>.I.m_Player.decks.Count)
		{
			return;
		}
		Singleton<GlobalDataManager>.I.m_Player.status.deckNo = deckNo;
		// All four slots are cleared first, so a deck with fewer hand units leaves its trailing
		// slots empty.
		foreach (var item in m_SelectUnits.Select((v, i) => new { v, i   }))
		{
			m_SelectUnits[item.i] = null;
		}
		foreach (var item in Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits.Select((v, i) => new { v, i }))
		{
			m_SelectUnits[item.i] = item.v;
		}
	}

	// キャラを開く
	public void Open(List<UnitModel.Param> units, Action<UnitModel.Param, UnitModel.Param[]> onClose) {
		// Opens with the soul and weapon options enabled.
		Open( units, false , onClose );
	}
    public void Open(List<UnitModel.Param> units, bool disableSoulAndWeapon, Action<UnitModel.Param, UnitModel.Param[]> onClose, bool disableSoul = false)
    {
		// Clearing first destroys the models of a previous open and removes the gesture handlers
		// before they are added again, so handlers are never subscribed twice.
		Clear();

		// キャラをロードする場所を用意する
		foreach (var item in m_SlotItems.Select((v, i) => new { v, i }))
		{
			// Each holder is parented under OutGameManager rather than this UI object, which is
			// why HideObjects must deactivate the holders separately.
			CharacterInfo charaInfo = new CharacterInfo();
			
			var parent = new GameObject();
			parent.transform.parent = OutGameManager.I.transform;
			parent.transform.localScale = Vector3.one;
			parent.transform.localPosition = Vector3.zero;
			parent.name = "CharacterParent" + item.i;
			charaInfo.m_CharacterParent = parent;

			m_CharacterInfos.Add(charaInfo);
		}

		// Stays on until OpenImp finishes its last wait.
		EnableOverAll(true);
		Gesture.onDraggingE += OnDragging;
		Gesture.onTouchDownE += OnTouchDown;
		Gesture.onTouchUpE += OnTouchUp;
		m_OnClose = onClose;
        m_StockUnits = units;
		foreach (UnitModel.Param unit in m_StockUnits)
		{
			// Passive skills are set up for every stock unit before the list shows any of their
			// stats.
			unit.SetupPassiveSkill();
		}
		// Loads the selection from the current deck.
		SetDeckNo(Singleton<GlobalDataManager>.I.m_Player.status.deckNo);
		m_Page = 0;
		m_PrevPage = 0;
		// Every item is hidden first; UpdateStockItems reactivates only the ones with a unit. The
		// extra 0.5 s delay matches the length of the panel move in OpenImp.
		foreach (var item in m_StockUnitListItems)
		{
			item.gameObject.SetActive(false);
		}
		UpdateStockItems(true, 0.5f);
		UpdateSelectItems();

		foreach (var item in m_CharacterInfos)
		{
			// Models are loaded later by OpenImp, so every holder starts off-stage.
			item.m_CharacterParent.transform.localPosition = CharacterInfo.PosDeckIn;
		}

		// These flags are read only when the unit menu opens.
		m_DisableSoulAndWeapon = disableSoulAndWeapon;
		m_DisableSoul = disableSoul;
        StartCoroutine(OpenImp());
    }
	protected virtual IEnumerator OpenImp()
	{
		// The stock panel rises from y = -1280, and each slot drops from y = 1280, starting 0.1 s
		// after the slot before it.
		m_UnitsStock.transform.localPosition = new Vector3(0.0f, -1280f);
		iTween.MoveTo(m_UnitsStock, iTween.Hash("y", 0f, "islocal", true, "time", 0.5f, "easetype", iTween.EaseType.easeInOutQuart));
		for (int i = 0; i < m_SlotItems.Count; i++)
		{
			m_SlotItems[i].transform.localPosition = new Vector3(0.0f, 1280f);
			iTween.MoveTo(m_SlotItems[i], iTween.Hash("y", 0f, "islocal", true, "time", 0.5f , "delay", i * 0.1f, "easetype", iTween.EaseType.easeInOutQuart));
		}
		yield return new WaitForSeconds(0.5f);
		// The load callback clears the flag; the coroutine polls it once per frame.
		bool bLoad = true;
		LoadAsyncCharacter(m_SelectUnits, () =>
		{
			bLoad = false;
		});
		while (bLoad)
		{
			yield return new WaitForEndOfFrame();
		}
		// Only slots whose unit has a matching holder get a 0.5 s walk to their slot position.
		for (int i = 0; i < m_SelectUnits.Length; ++i)
		{
			CharacterInfo info = GetCharacterInfoByPlacementIndex(i);
			if (info != null)
			{
				WalkCharacter(info, GetDeckCharaPos(i), 0.5f);
			}
		}
		// Waits for the walks to finish before removing the input blocker.
		yield return new WaitForSeconds(0.5f);
		EnableOverAll(false);
		yield break;
	}

	// 開く
	protected virtual void Open(int page)
    {
		// Out-of-range pages are ignored silently, with no sound or refresh.
		if (0 > page)
		{
			return;
		}
		// The last page index is (count - 1) / 15. With 31 visible units, 30 / 15 = 2, so pages 0
		// to 2 are valid. With 0 units, -1 / 15 truncates to 0, so page 0 is still allowed.
		if ((CountDisplayUnits() - 1) / UnitNumParPage < page)
		{
			return;
		}

		Singleton<SoundManager>.I.Play(SoundManager.SE.off, false, 0.0f);
		// The old page is kept in m_PrevPage while the items refresh, so moving to a lower page
		// slides the items in from the left.
		m_PrevPage = m_Page;
		m_Page = page;
		foreach (var item in m_StockUnitListItems)
		{
			item.gameObject.SetActive(false);
		}
		UpdateStockItems(true);
		UpdateSelectItems();
		// Syncing the two values makes later refreshes within the same page slide in from the
		// right.
		m_PrevPage = m_Page;
	}

	// ソート設定を強制で閉じる
	protected void CloseSortListForce()
	{
		if (m_UnitSortList != null)
		{
			m_UnitSortList.Close();
		}
	}

	// 閉じる
	public virtual void Close(bool isDecide)
	{
		// The sort list is closed even when the screen closes while it is open.
		CloseSortListForce();

		Clear();
		if (null != m_OnClose)
		{
			// On decide, the callback receives the m_SelectUnits array itself; on cancel it
			// receives null.
			m_OnClose(m_BaseUnit, (isDecide) ? m_SelectUnits : null);
		}
	}

	// クリア
	public virtual void Clear()
	{
		// Destroys every model and holder and empties m_CharacterInfos. The selection and stock
		// lists are left as they are.
		foreach (var info in m_CharacterInfos)
		{
			if (null != info.m_Character)
			{
				Destroy(info.m_Character.gameObject);
			}
			if (null != info.m_CharacterParent)
			{
				Destroy(info.m_CharacterParent);
			}
		}
		m_CharacterInfos.Clear();
		Gesture.onDraggingE -= OnDragging;
		Gesture.onTouchDownE -= OnTouchDown;
		Gesture.onTouchUpE -= OnTouchUp;
	}

    // デッキパス
    public virtual Vector3 GetDeckCharaPos(int index)
    {
		// index must be between 0 and 3.
		return CharacterInfo.PosDeckChara[index];
    }
    // デッキチェンジ
    protected virtual void ChangeDeck(int deckNo)
    {
		// Invalid deck numbers from the arrow buttons are dropped here.
		if (!CanChangeDeck(deckNo))
		{
			return;
		}
		StartCoroutine(ChangeDeckImp(deckNo));
    }

    protected virtual bool CanChangeDeck(int deckNo)
    {
        // Valid deck numbers run from 0 to the deck count minus 1.
        if (0 > deckNo)
        {
			return false;
        }
        if (Singleton<GlobalDataManager>.I.m_Player.decks.Count <= deckNo)
        {
			return false;
        }
        return true;
    }

    protected IEnumerator ChangeDeckImp(int deckNo)
	{
		// Plays out the old deck, swaps the data, then plays in the new deck, with 0.5 s phases
		// and the input blocker on throughout.
		Singleton<SoundManager>.I.Play(SoundManager.SE.off, false, 0.0f);
		EnableOverAll(true);
		// Moving to a higher deck sends the models to the right and the slot panel to the left; a
		// lower deck mirrors both.
		bool bNextDecl = (Singleton<GlobalDataManager>.I.m_Player.status.deckNo < deckNo);
		for (int i = 0; i < m_SelectUnits.Length; ++i)
		{
			CharacterInfo info = GetCharacterInfoByPlacementIndex(i);
			if (info != null)
			{
				WalkCharacter(info, (bNextDecl) ? CharacterInfo.PosDeckOut : CharacterInfo.PosDeckIn, 0.5f);
			}
		}

		m_SlotsObject.transform.localPosition = Vector3.zero;
		iTween.MoveTo(m_SlotsObject, iTween.Hash("x", (bNextDecl) ? -960.0f : 960.0f, "islocal", true, "time", 0.5f, "easetype", iTween.EaseType.linear));
		yield return new WaitForSeconds(0.5f);
		// The data changes only after the exit animation, so the old models are still on screen
		// while they walk out.
		SetDeckNo(deckNo);
		UpdateStockItems(false);
		UpdateSelectItems();

		// Every holder, including those of now-empty slots, is placed on the entry side.
		foreach (var characterInfo in m_CharacterInfos)
		{
			characterInfo.m_CharacterParent.transform.localPosition = (bNextDecl) ? CharacterInfo.PosDeckIn : CharacterInfo.PosDeckOut;
		}
		bool bLoad = true;
		// UpdateCharacter snaps the loaded holders to their slot positions before calling this
		// delegate. This delegate then moves them back to the entry side, so the walk that follows
		// starts off-stage.
		UpdateCharacter(delegate()
		{
			for (int j = 0; j < m_SelectUnits.Length; j++)
			{
				CharacterInfo characterInfo = GetCharacterInfoByPlacementIndex(j);
				if (characterInfo != null)
				{
					characterInfo.m_CharacterParent.transform.localPosition = (!bNextDecl) ? CharacterInfo.PosDeckOut : CharacterInfo.PosDeckIn;
				}
			}
			bLoad = false;
		});
		while (bLoad)
		{
			yield return new WaitForEndOfFrame();
		}
		for (int i = 0; i < m_SelectUnits.Length; ++i)
		{
			CharacterInfo info = GetCharacterInfoByPlacementIndex(i);
			if (info != null)
			{
				WalkCharacter(info, GetDeckCharaPos(i), 0.5f);
			}
		}

		// The panel re-enters from the opposite side to where it left.
		m_SlotsObject.transform.localPosition = new Vector3((bNextDecl) ? 960.0f : -960.0f, 0.0f);
		iTween.MoveTo(m_SlotsObject, iTween.Hash("x", 0.0f, "islocal", true, "time", 0.5f, "easetype", iTween.EaseType.linear));
		yield return new WaitForSeconds(0.5f);
		EnableOverAll(false);
		yield break;
	}

	// 現在のページにあるキャラを更新する
	protected virtual void UpdateStockItems(bool bChange, float delay = 0f)
	{
		// Maps each sort type to an integer key. Unlisted types fall back to UcId, the same key as
		// Date.
		Func<ConfigModel.Param.SortTypeCharacter, Func<UnitModel.Param, int>> sortType = (s => {
			switch (s)
			{
				case ConfigModel.Param.SortTypeCharacter.Date: return u => (int)u.UcId;
				case ConfigModel.Param.SortTypeCharacter.Level: return u => u.Level;
				case ConfigModel.Param.SortTypeCharacter.HP: return u => u.SkilledHP;
				case ConfigModel.Param.SortTypeCharacter.SP: return u => u.SkilledSP;
				case ConfigModel.Param.SortTypeCharacter.ATK: return u => u.SkilledAtk;
				case ConfigModel.Param.SortTypeCharacter.DEF: return u => u.SkilledDef;
				case ConfigModel.Param.SortTypeCharacter.HIT: return u => u.SkilledHit;
				case ConfigModel.Param.SortTypeCharacter.Cost: return u => u.Card.cost;
				case ConfigModel.Param.SortTypeCharacter.Total: return u => u.SkilledTotalParam;
				case ConfigModel.Param.SortTypeCharacter.Rare: return u => u.Card.rar;
				case ConfigModel.Param.SortTypeCharacter.Exceed: return u => (int)u.Card.exceedCnt;
				case ConfigModel.Param.SortTypeCharacter.Love: return u => (int)u.Card.love;
				case ConfigModel.Param.SortTypeCharacter.Style: return u => (int)u.Card.WeaponType;
				case ConfigModel.Param.SortTypeCharacter.Tribe: return u => u.Card.tribeType1;

				default: return u => (int)u.UcId;
			}
		});

		// Filtered units are ordered by the key; LINQ's ordering is stable, so ties keep their
		// order from StockUnits.
		var sortFunc = sortType(this.SortType);
		var ordered = (SortOrder == ConfigModel.Param.SortOrder.ASC)
			? StockUnits.Where(u => FilterUnit(u)).OrderBy(u => sortFunc(u))
			: StockUnits.Where(u => FilterUnit(u)).OrderByDescending(u => sortFunc(u));


		// Example: page 2 skips 30 units and takes up to 15.
		var displayUnits = ordered.Skip(m_Page * UnitNumParPage).Take(UnitNumParPage).ToList();

		// The pool item at position i shows displayUnits[i] and is hidden when the page has fewer
		// units. Callbacks are reassigned on every refresh.
		foreach (var item in StockUnitListItems.Select((v, i) => new { v, i }))
		{
			if (item.i < displayUnits.Count)
			{
				UnitModel.Param param = displayUnits[item.i];
				item.v.gameObject.SetActive(true);
				item.v.Open(param , StockItemShowType , true , m_SelectUnits);
				item.v.m_OnRelease = OnRelease;
				item.v.m_OnDragOut = OnDragOut;
				item.v.m_OnPress = OnPress;
				item.v.m_OnLongPress = OnLongPress;
				// Units that IsSelectableItem rejects are dimmed; the base class rejects none.
				item.v.SetColorEnable(IsSelectableItem(item.v) == Error.None);
				if (m_IsCrusade)
				{
					item.v.setCrusadeStatus();
				}
				if (bChange)
				{
					// The named tween is stopped first, so a fast second page change does not
					// stack a second move on the same item.
					iTween.StopByName(item.v.m_Root, "UnitItem");
					int x = item.i % UnitNumParLine;
					// Going forward, items enter from x = 960 with delay 0.01 + delay + column ×
					// 0.1, so column 0 moves first. Going back, they enter from -960 with (5 -
					// column) × 0.1, so column 4 moves first at 0.1 and column 0 last at 0.5.
					if (m_PrevPage <= m_Page)
					{
						item.v.m_Root.transform.localPosition = new Vector3(960.0f, 0f);
						iTween.MoveTo(item.v.m_Root, iTween.Hash("name" , "UnitItem" , "x", 0f, "islocal", true, "time", 0.5f, "delay", 0.01f + delay + x * 0.1f));
					}
					else
					{
						item.v.m_Root.transform.localPosition = new Vector3(-960.0f, 0f);
						iTween.MoveTo(item.v.m_Root, iTween.Hash("name" , "UnitItem" , "x", 0f, "islocal", true, "time", 0.5f, "delay", 0.01f + delay + (UnitNumParLine - x) * 0.1f));
					}
				}
			}
			else
			{
				item.v.gameObject.SetActive(false);
			}
		}

		// Example: 31 visible units on page 0 shows "1/3". With none visible, (-1) / 15 is 0, so
		// the label reads "1/1".
		m_LabelPage.text = string.Format("{0}/{1}", m_Page + 1, (CountDisplayUnits() - 1) / UnitNumParPage + 1);
		// Counts all stock units, including those hidden by the filter.
		m_LabelUnitNum.text = string.Format("{0}", m_StockUnits.Count);

		// 決定ボタン判定
		UIButton button = m_ButtonOK;
		// The OK button's collider and its enabled state both follow IsValidSelectUnits.
		bool bEnable = IsValidSelectUnits();
		m_ButtonOK.collider.enabled = bEnable;
		button.isEnabled = bEnable;

		// ページアニメーション
		if (0 < m_Page)
		{
			m_ButtonArrowL.gameObject.SetActive(true);
			Vector3[] path = new Vector3[2];
			path[0] = new Vector3(10f, 0f);
			path[1] = Vector3.zero;
			iTween.MoveTo(m_ButtonArrowL.gameObject, iTween.Hash("path", path, "islocal", true, "time", 2f, "easetype", iTween.EaseType.linear, "looptype", iTween.LoopType.loop));
		}
		else
		{
			m_ButtonArrowL.gameObject.SetActive(false);
		}

		// Example: with 30 visible units on page 1, 30 > 30 is false, so the right arrow is
		// hidden.
		if (CountDisplayUnits() > (m_Page + 1) * UnitNumParPage)
		{
			m_ButtonArrowR.gameObject.SetActive(true);
			Vector3[] path = new Vector3[2];
			path[0] = new Vector3(-10f, 0f);
			path[1] = Vector3.zero;
			iTween.MoveTo(m_ButtonArrowR.gameObject, iTween.Hash("path", path, "islocal", true, "time", 2f, "easetype", iTween.EaseType.linear, "looptype", iTween.LoopType.loop));
		}
		else
		{
			m_ButtonArrowR.gameObject.SetActive(false);
		}

		if (m_LabelNoUnits != null)
		{
			m_LabelNoUnits.gameObject.SetActive(CountDisplayUnits() == 0);
		}
	}

	// フィルター判定
	protected virtual bool FilterUnit(UnitModel.Param u)
	{
		// A unit is hidden when its WeaponType, cast to the filter enum, or its rarity + 10 is in
		// FilterTypes; for example, rarity 3 checks filter value 13. FilterTypes must be non-null
		// before any refresh.
		return !(FilterTypes.Contains((ConfigModel.Param.FilterTypeCharacter)u.Card.WeaponType) || 
				 FilterTypes.Contains((ConfigModel.Param.FilterTypeCharacter)(u.Card.rarity + 11 - 1)));
	}

	protected int CountDisplayUnits()
	{
		// Counts only the units that pass the filter; the page count and arrows are based on this.
		return StockUnits.Where(u => FilterUnit(u)).Count();
	}

	// 選択キャラが有効か判定する
	protected virtual bool IsValidSelectUnits()
	{
		// m_SelectUnits always has four entries, so this needs at least four slot items and at
		// least one selected unit.
		return ((m_SelectUnits.Length > 0) && (m_SelectUnits.Length <= m_SlotItems.Count)
			&& (!IsEmptySelectUnits()));
	}

	protected virtual bool IsEmptySelectUnits()
	{
		return (m_SelectUnits.Where(u => null != u).Count() == 0);
	}

	// 編成アイテムを更新する
	protected virtual void UpdateSelectItems()
	{
		// Slot i shows its unit icon or the empty placeholder, depending on m_SelectUnits[i].
		foreach (var item in m_SlotUnits.Select((v, i) => new { v, i }))
		{
			// 編成されているか
			if (null == m_SelectUnits[item.i])
			{
				item.v.gameObject.SetActive(false);
				// 空表示
				if (item.i < m_SelectEmptyItems.Count)
				{
					m_SelectEmptyItems[item.i].gameObject.SetActive(true);
				}

				UI_UnitListItem listItem = m_SelectUnitListItems[item.i];
				if (null != listItem)
				{
					listItem.gameObject.SetActive(false);
				}
			}
			else
			{
				item.v.gameObject.SetActive(true);
				// 空表示
				if (item.i < m_SelectEmptyItems.Count)
				{
					m_SelectEmptyItems[item.i].gameObject.SetActive(false);
				}

				UnitModel.Param unit = m_SelectUnits[item.i];
				UI_UnitListItem listItem = m_SelectUnitListItems[item.i];
				listItem.gameObject.SetActive(true);
				listItem.Open(unit, SelectItemShowType, false, false);
				listItem.m_OnRelease = OnRelease;
				listItem.m_OnDragOut = OnDragOut;
				listItem.m_OnPress = OnPress;
			}
		}
		// The deck arrows follow the global deck number: left when it is above 0, right when
		// another deck follows it.
		if (null != m_ButtonUnitArrowL)
		{
			if (0 < Singleton<GlobalDataManager>.I.m_Player.status.deckNo)
			{
                m_ButtonUnitArrowL.gameObject.SetActive(true);
				Vector3[] path = new Vector3[2];
				path[0] = new Vector3(10f, 0f);
				path[1] = Vector3.zero;
				iTween.MoveTo(m_ButtonUnitArrowL.gameObject, iTween.Hash("path", path, "islocal", true, "time", 2f, "easetype", iTween.EaseType.linear, "looptype", iTween.LoopType.loop));
			}
			else
			{
				m_ButtonUnitArrowL.gameObject.SetActive(false);
			}
		}
		if (null != m_ButtonUnitArrowR)
		{
			if (Singleton<GlobalDataManager>.I.m_Player.decks.Count > Singleton<GlobalDataManager>.I.m_Player.status.deckNo + 1)
			{
				m_ButtonUnitArrowR.gameObject.SetActive(true);
				Vector3[] path = new Vector3[2];
				path[0] = new Vector3(10f, 0f);
				path[1] = Vector3.zero;
				iTween.MoveTo(m_ButtonUnitArrowR.gameObject, iTween.Hash("path", path, "islocal", true, "time", 2f, "easetype", iTween.EaseType.linear, "looptype", iTween.LoopType.loop));
			}
			else
			{
				m_ButtonUnitArrowR.gameObject.SetActive(false);
			}
		}
	}

	// キャラの更新
	protected void UpdateCharacter(Action onComplete = null)
	{
		// After loading, each placed holder is snapped to its slot position without walking, then
		// onComplete runs.
		LoadAsyncCharacter(m_SelectUnits, () =>
		{
			for (int i = 0; i < m_SelectUnits.Length; ++i)
			{
				CharacterInfo info = GetCharacterInfoByPlacementIndex(i);
				if (info != null)
				{
					info.m_CharacterParent.transform.localPosition = GetDeckCharaPos(i);
				}
			}
			if (onComplete != null)
			{
				onComplete();
			}
		});
	}

	// 基本的に選択可能
	protected virtual Error IsSelectableItem(UI_UnitListItem item)
	{
		// Override to reject units; any non-None value dims the item and blocks SetSelectUnit.
		return Error.None;
	}
	// 編成中の判定
	protected virtual bool IsBasedUnitItem(UI_UnitListItem item)
	{
		// Compares by reference, not by unit id.
		return m_BaseUnit != null && m_BaseUnit == item.m_Unit;
	}

	// 選択中の判定
	protected virtual bool IsSelectedUnitItem(UI_UnitListItem item)
	{
		if (null == item)
		{
			return false;
		}
		// Matches by UeId, so a different object for the same unit still counts as selected.
		int index = Array.FindIndex(m_SelectUnits, o => o != null && o.UeId == item.m_Unit.UeId);
		return (0 <= index);
	}

	// デッキに入っているかの判定
	protected virtual bool IsSettingHandUnitItem(UI_UnitListItem item)
	{
		// Scans the hand units of every deck, the current one included, comparing ueId.
		foreach (var deck in Singleton<GlobalDataManager>.I.m_Player.decks)
		{
			foreach (var hand in deck.HandUnits)
			{
				if (item.m_Unit.ueId == hand.ueId)
				{
					return true;
				}
			}
		}
		return false;
	}

	// エラーダイアログ表示
	protected virtual bool ShowErrorDialog(Error error)
	{
		// Returns false only for None; every other value opens a dialog and returns true.
		// AlreadyBased and AlreadySelected share one message, and values without a case use the
		// generic message.
		switch (error)
		{
			case Error.None:
				{
					return false;
				}
			case Error.AlreadyBased:
				{
					UIManager.I.CommonUI.OpenLineDialog(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WARN_EDIT_DECK_SELECTED_CHARACTER), null);
					break;
				}
			case Error.AlreadySelected:
				{
					UIManager.I.CommonUI.OpenLineDialog(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WARN_EDIT_DECK_SELECTED_CHARACTER), null);
					break;
				}
			case Error.SettingHandUnit:
				{
					UIManager.I.CommonUI.OpenLineDialog(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WARN_EDIT_DECK_ASSIGNED_CHARACTER), null);
					break;
				}
			case Error.NumLimitOver:
				{
					UIManager.I.CommonUI.OpenLineDialog(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WARN_EDIT_DECK_SELECT_LIMIT), null);
					break;
				}
			case Error.TutorialLeaderChange:
				{
					UIManager.I.CommonUI.OpenLineDialog(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WARN_EDIT_DECK_MALOPERATION), null);
					break;
				}
			case Error.AlreadyJoined:
				{
					UIManager.I.CommonUI.OpenLineDialog(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.AGENCY_WARN_HAS_JOINED), null);
					break;
				}
			case Error.StockShortage:
				{
					UIManager.I.CommonUI.OpenLineDialog(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.AGENCY_WARN_STOCK_SHORTAGE), null);
					break;
				}
			case Error.IsExclusive:
				{
					UIManager.I.CommonUI.OpenLineDialog(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.AGENCY_WARN_EXCLUSIVE), null);
					break;
				}
			case Error.IsExchanged:
				{
					UIManager.I.CommonUI.OpenLineDialog(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.AGENCY_WARN_EXCHANGED), null);
					break;
				}
			case Error.IsInDeckMember:
				{
					UIManager.I.CommonUI.OpenLineDialog(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.AGENCY_WARN_INDECK), null);
					break;
				}
			case Error.IsInExplore:
				{
					UIManager.I.CommonUI.OpenLineDialog(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.EXPLORE_IN_EXPLORE_DECK), null);
					break;
				}
			case Error.IsItemCard:
			case Error.IsRune:
			case Error.IsImmportant:
                default:
				{
					UIManager.I.CommonUI.OpenLineDialog(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WARN_EDIT_DECK_ENABLE_CHARACTER), null);
					break;
				}
		}
		return true;
	}

	// ユニットアイテムを押した
	protected void OnPress(UI_UnitListItem item)
	{
		// Items whose name contains "UI_UnitListItemM" only track the finger position; other items
		// also move the drag dummy.
		m_DraggingUnit = item;
		if (item.name.Contains("UI_UnitListItemM"))
		{
			m_OnDragging = TraceDraggingPos;
		}
		else
		{
			m_OnDragging = RepositionDummyItem;
		}
	}
	// ユニットアイテムを長押しした
	protected void OnLongPress(UI_UnitListItem item)
	{
	}
	// ユニットアイテムから外した
	protected void OnDragOut(UI_UnitListItem item)
	{
		// Once a release has cleared m_OnDragging for this item, a late drag-out is ignored.
		if (item == m_DraggingUnit && null == m_OnDragging)
		{
			return;
		}
		// ドラッグして外した
		if (item.name.Contains("UI_UnitListItemM") || item.name.Contains("UI_UnitListItemCrusade"))
		{
			// A drag of more than 20 px downward (start y minus current y) with under 160 px
			// sideways removes the unit from the selection. Example: start (500, 300) and current
			// (520, 250) give dist (-20, 50), so the unit is removed.
			Vector2 dist = m_SwipStartPos - m_DraggingPos;
			// 編成から下に持って行ったら外す
			if (20f < dist.y 
				&& 160f > Mathf.Abs(dist.x))
			{
				RemoveSelectUnit(item, _ret => { });
			}
		}
	}
	// ドラッグ中
	protected void OnDragging(DragInfo info)
	{
		// Does nothing unless a press has set a handler.
		if (null != m_OnDragging)
		{
			m_OnDragging(info);
		}
	}

	// ユニットを離した
	protected void OnRelease(bool isDragged, UI_UnitListItem item)
	{
		// A release after dragging counts as a drop; otherwise it counts as a tap. Both drag
		// fields are cleared afterwards.
		if (isDragged)
		{
			OnDrop(item);
		}
		else
		{
			OnClickItem(item);
		}
		m_DraggingUnit = null;
		m_OnDragging = null;
	}
	// ユニットを離した時のドロップ
	protected virtual void OnDrop(UI_UnitListItem item)
	{
		// Raycasts from the last drag position, not from the release event, and uses the system
		// GUI camera in crusade mode.
		Vector2 pos = m_DraggingPos;

		UICamera ui_camera = !m_IsCrusade ? UIManager.I.UICamera : UIManager.I.SystemGUICamera;

		Ray ray = ui_camera.camera.ScreenPointToRay(pos);
		int mask = ui_camera.camera.cullingMask & (int)ui_camera.eventReceiverMask;
		float range = (ui_camera.rangeDistance > 0.0f) ? ui_camera.rangeDistance : (ui_camera.camera.farClipPlane - ui_camera.camera.nearClipPlane);
		RaycastHit hit;
		if (Physics.Raycast(ray, out hit, range, mask))
		{
			GameObject target = hit.collider.gameObject;
			OnDropItem(item, target);
		}
		m_UnitListItemDummy.transform.localPosition = new Vector3(1024f, 1024f, 0f);
	}

    protected void ShowObjects()
    {
        // Reactivates each placed holder, reattaches its team-edit animation and resumes its
        // motion, then shows this UI.
        foreach (var item in m_SelectUnits.Select((v, i) => new { v, i }))
        {
			CharacterInfo info = GetCharacterInfoByPlacementIndex(item.i);
			if (info != null)
			{
				info.m_CharacterParent.gameObject.SetActive(true);

				// キャラクターの描画アンカーの設定
				Singleton<CharacterManager>.I.AttachPlayerAnimationTeamEdit(info.m_Character);
				info.m_Character.PlayCurrentMotion();
			}
        }
        
        this.gameObject.SetActive(true);
    }

    protected void HideObjects()
    {
        // Returns early when this object or the selection array is missing.
        if (this.gameObject == null)
        {
            return;
        }

        if (m_SelectUnits == null)
        {
            return;
        }

		// The holders live under OutGameManager, so they are hidden one by one after this object.
		this.gameObject.SetActive(false);

        foreach (var item in m_SelectUnits.Select((v, i) => new { v, i }))
        {
			CharacterInfo info = GetCharacterInfoByPlacementIndex(item.i);
			if (info != null)
			{
				info.m_CharacterParent.gameObject.SetActive(false);
			}
        }
    }
	// ユニット詳細を開く
	protected void ShowDetailUnit(UI_UnitListItem item)
	{
		// A tap opens the unit detail with no close callback.
		Singleton<OutGameManager>.I.Menu.OpenUnitDetail(item.m_Unit, null);

	}



	// ユニットのメニューを開く
	protected void ShowUnitMenu(UI_UnitListItem item)
    {
		// Without a unit menu, the press does nothing.
		if(this.m_UnitMenu == null)
		{
			return;
		}

		// The resume delegate is handed to the soul tree and weapon screens, which call it to
		// close the menu and show the models again.
		Action resume = null;
		resume = delegate() {
			this.m_UnitMenu.gameObject.SetActive(false);
			this.ShowObjects();
        };

        Action<UI_UnitMenu> close = (menu)=>{
            menu.gameObject.SetActive(false);
        };

        /// 兵種変更パネル処理追加
        Action<UI_UnitMenu> weaponChange = (menu) => {
            if (this.m_OpenWeaponEdit != null) {
                menu.gameObject.SetActive(false);
                // The models are hidden before the equipment screen opens; resume closes this menu
                // and shows them again.
                this.HideObjects();
                this.m_OpenWeaponEdit(item.m_Unit , resume);
            }
        };

        /// ソウルツリー画面に遷移
        Action<UI_UnitMenu> showEnhanceTree = (menu) =>
        {
            if (this.m_OpenSoulTree != null)
            {
                menu.gameObject.SetActive(false);
                this.HideObjects();
                this.m_OpenSoulTree(item.m_Unit,resume);
            }
        };

		// メン
		Action<UI_UnitMenu> join = (menu)=>{
			// Puts the unit into the first empty slot; nothing happens when all slots are full.
			SetSelectUnitToSlot(item);
		};
		Action<UI_UnitMenu> leave = (menu)=>{
			// 外してからすぐに選ぶと背景が変変なので待つようにした
			RemoveSelectUnit(item, _ret => { });
		};
		// The hooks are reassigned on every open, so they act on the item that was last pressed.
		this.m_UnitMenu.m_OnClickWeaponChange = weaponChange;
        this.m_UnitMenu.m_OnClickShowEnhanceTree = showEnhanceTree;
		this.m_UnitMenu.m_OnClickButtonJoin = join;
		this.m_UnitMenu.m_OnClickButtonLeave = leave;
		this.m_UnitMenu.m_OnClose = close;

		// これがないとOpen時void Awake()が呼ばれない
		this.StartCoroutine(this.ActivateUnitMane());

		// Join is offered only when a slot is free and the unit is not selected; leave only when
		// it is selected.
		bool isSelectUnitFull = IsSelectUnitFull();
		bool isSelectedUnitItem = IsSelectedUnitItem(item);
		bool disableSoul = this.m_DisableSoul;

		// In crusade mode, a matching crusade card sets disableSoul to the inverse of isUsed.
		// Without a match, m_DisableSoul stays.
		if (this.m_IsCrusade) {
			CrusadeCardModel ccm = Singleton<GlobalDataManager>.I.m_Player.crusadeCards.Find( (cc) => {
				return cc.userCardId == item.m_Unit.ucId;
			});
			if (ccm != null) {
				disableSoul = !ccm.isUsed;
			}
		}

		this.m_UnitMenu.Open(item.m_Unit, !isSelectUnitFull && !isSelectedUnitItem, isSelectedUnitItem, this.m_DisableSoulAndWeapon, disableSoul);
	}

	protected IEnumerator ActivateUnitMane()
	{
		// The menu is activated at the end of the frame, after Open has been called on it while
		// inactive.
		yield return new WaitForEndOfFrame();

		this.m_UnitMenu.gameObject.SetActive(true);
	}

    protected void ShowEnhanceUnit(UI_UnitListItem item)
    {
        // Creates the tree under this object at y = -1500; its close callback destroys it.
        GameObject tree = Instantiate(Resources.Load("UI/Prefabs/SoulBoard/UI_UnitEnhanceTree")) as GameObject;
        tree.transform.parent = transform;
        tree.transform.localScale = Vector3.one;
        tree.transform.localPosition = new Vector3(0f, -1500f, 0f);
        UI_UnitEnhanceTree uecom = tree.GetComponent<UI_UnitEnhanceTree>();
        uecom.m_OnClose = () => { Destroy(uecom.gameObject); };
    }

	// クローンを移動させる
	protected void RepositionDummyItem(DragInfo info)
	{
		// クリック位置
		Vector3 pos = UIManager.I.UICamera.camera.ScreenToWorldPoint(info.pos);
		// Moves the dummy to the world point under the finger and records the screen position.
		m_UnitListItemDummy.transform.position = pos;
		m_DraggingPos = info.pos;
	}

	// ドラッグ座標を更新
	protected void TraceDraggingPos(DragInfo info)
	{
		m_DraggingPos = info.pos;
	}

	// ボタン
	private void OnButton(GameObject buttonObj)
	{
		// Dispatches on the pressed button's GameObject name.
		OnButtonEvent(buttonObj.name);
	}


	// ボタンイベント
	public virtual void OnButtonEvent(string message)
	{
		switch (message)
		{
			case "Button Decide":
				{
					Close(true);
				}
				break;
			case "Button Cancel":
				{
					Close(false);
				}
				break;
			case "Button Arrow L":
				{
					Open(m_Page - 1);
				}
				break;
			case "Button Arrow R":
				{
					Open(m_Page + 1);
				}
				break;
            case "Button Unit Arrow L":
                // ChangeDeck ignores numbers outside the deck range, so these arrows need no
                // bounds check of their own.
                ChangeDeck(Singleton<GlobalDataManager>.I.m_Player.status.deckNo - 1);
                break;
            case "Button Unit Arrow R":
                ChangeDeck(Singleton<GlobalDataManager>.I.m_Player.status.deckNo + 1);
                break;
            case "Button Rotation":
				m_UnitSortList.gameObject.SetActive(true);
				m_UnitSortList.Open(this.SortType, this.SortOrder, this.FilterTypes, (type, order, filters) =>
				{
					m_UnitSortList.gameObject.SetActive(false);
					// Refreshes only on a change. SequenceEqual is order-sensitive, so the same
					// filters in a new order also count as a change.
					if (SortType != type || SortOrder != order || !FilterTypes.SequenceEqual(filters))
					{
						SortType = type;
						SortOrder = order;
						FilterTypes = filters;
						// Clamps the page to the new last page. Example: page 2 with 10 visible
						// units left gives min(2, 9 / 15) = 0.
						m_Page = Mathf.Min(m_Page, (CountDisplayUnits() - 1) / UnitNumParPage);
						UpdateStockItems(true);
						UpdateSelectItems();
						// Reloads the models, since the refreshed slot icons may differ.
						UpdateCharacter();
						m_LabelSort.text = UI_UnitSelectList.SortTypeToMessage(this.SortType);
					}
				});
				break;
		}
	}


	// アイテム選択した時
	protected virtual void OnClickItem(UI_UnitListItem item)
	{
		// A plain tap opens the unit detail; subclasses may override this.
		ShowDetailUnit(item);
	}

	// ユニットをドロップした時
	protected virtual void OnDropItem(UI_UnitListItem item, GameObject target)
	{
		// Drops that began on a stock list item collider are ignored.
		if (null != m_StartDraggingObject)
		{
			if (m_StartDraggingObject.name.Contains("UI_UnitListItem"))
			{
				return;
			}
		}
		// Empty0 to Empty3 target slots 0 to 3. SetSelectUnit packs the slots afterwards, so with
		// [A, null, null, null], dropping B on Empty3 ends as [A, B, null, null].
		if (target.name == "Empty0")
		{
			Error error = SetSelectUnit(0, item);
			ShowErrorDialog(error);
		}
		else if (target.name == "Empty1")
		{
			Error error = SetSelectUnit(1, item);
			ShowErrorDialog(error);
		}
		else if (target.name == "Empty2")
		{
			Error error = SetSelectUnit(2, item);
			ShowErrorDialog(error);
		}
		else if (target.name == "Empty3")
		{
			Error error = SetSelectUnit(3, item);
			ShowErrorDialog(error);
		}
		else if (target.name == "StockUnitWindow")
		{
			// ストックのページをめくる部分なので
		}
		else
		{
			// A drop on a selected slot icon swaps it with the dragged unit, but only when the
			// touch started on a collider.
			if (null != m_StartDraggingObject)
			{
				IEnumerable<UI_UnitListItem> enumerable = from i in m_SelectUnitListItems where i.gameObject == target select i;
				UI_UnitListItem dst = enumerable.FirstOrDefault();
				if (dst != null)
				{
					Error error = ExchangeSelectUnit(item, dst);
					ShowErrorDialog(error);
				}
			}
		}
	}

	protected virtual void SortSelectUnit()
	{
		// Example: [null, A, null, B] becomes [A, B, null, null]; the relative order of the units
		// is kept.
		List<UnitModel.Param> tmpList = new List<UnitModel.Param>();
		for (int i = 0; i < m_SelectUnits.Length; ++i)
		{
			if (m_SelectUnits[i] != null)
			{
				tmpList.Add(m_SelectUnits[i]);
			}
			m_SelectUnits[i] = null;
		}

		foreach (var item in tmpList.Select((v, i) => new { v, i }))
		{
			m_SelectUnits[item.i] = item.v;
		}
	}

	protected virtual Error SetSelectUnit(int index, UI_UnitListItem item)
	{
		// Selectability is checked first and duplicates second. An occupied index is overwritten.
		Error error = IsSelectableItem(item);
		if (error != Error.None)
		{
			return error;
		}

		if (IsSelectedUnitItem(item))
		{
			return Error.AlreadySelected;
		}

		m_SelectUnits[index] = item.m_Unit;
		// Packing happens before the refresh, so the icons and models match the packed order.
		SortSelectUnit();
		UpdateStockItems(false);	// この更新で最後にスワイプしたキャラの状態が変わってしまう
		UpdateSelectItems();

		// 声はリソースが欲しいからLoadAsyncCharacterの前にやりたい
		UpdateCharacter(delegate ()
		{
			StartCoroutine(Singleton<SoundManager>.I.LoadAsyncVoice(
				item.m_Unit.Card.cardId,
				SoundManager.VoiceType.Appear,
				a => {
					Singleton<SoundManager>.I.PlayVoice(item.m_Unit.Card.cardId, SoundManager.VoiceType.Appear);
				}
			));
		});

		// The set sound plays at once, while the appear voice waits for the model load.
		Singleton<SoundManager>.I.Play(SoundManager.SE.@set, false, 0.0f);
		if (null != m_OnSetSelectUnit)
		{
			m_OnSetSelectUnit(item);
		}
		return Error.None;

	}

	// 選択ユニットに設定する
	protected virtual void SetSelectUnitToSlot(UI_UnitListItem item)
	{
		// Does nothing when full; the Error from SetSelectUnit is not shown here.
		int index = EmptySelectUnitSlotIndex();
		if (index < 0)
		{
			return;
		}
		SetSelectUnit(index, item);
	}

	protected bool IsSelectUnitFull()
	{
		int index = EmptySelectUnitSlotIndex();
		return (index < 0);
	}

	protected int EmptySelectUnitSlotIndex()
	{
		// Returns -1 when full. Because of the packing, the index also equals the number of
		// selected units.
		int index = Array.FindIndex(m_SelectUnits, u => u == null);
		return index;
	}

	// 選択ユニットから取り外す
	protected virtual void RemoveSelectUnit(UI_UnitListItem item, Action<bool> onComplete)
	{
		// Calls onComplete(false) for a null item or a unit that is not selected; otherwise the
		// slot is cleared and packed at once, before the refresh coroutine runs.
		if (null == item)
        {
            if (onComplete != null)
            {
                onComplete(false);
            }
            return;
        }

		int index = Array.FindIndex(m_SelectUnits, o => o != null && o.UeId == item.m_Unit.UeId);
		if (index < 0)
		{
            if (onComplete != null)
            {
                onComplete(false);
            }
            return;
		}
		m_SelectUnits[index] = null;
		SortSelectUnit();

		StartCoroutine(RemoveSelectUnitAction(item, onComplete));
	}

	protected virtual IEnumerator RemoveSelectUnitAction(UI_UnitListItem item, Action<bool> onComplete)
	{
		// イベント１２でも使われている
		if ( item.PlayChangUnitActing( 0.2f ) ){
			yield return new WaitForSeconds(0.2f);
		}

		// Refreshes and reloads only after the optional wait, so the effect plays on the old icon.
		UpdateStockItems(false);
		UpdateSelectItems();

		UpdateCharacter();
		Singleton<SoundManager>.I.Play(SoundManager.SE.off, false, 0.0f);
		if (null != onComplete)
		{
            onComplete(true);
		}
		yield break;
	}


	// 選択ユニットを入れ替える
	protected virtual Error ExchangeSelectUnit(UI_UnitListItem src, UI_UnitListItem dst)
	{
		// Fails with Unknown when either item is missing or dst is not selected, and with
		// IsInExplore when the source unit's card is in an exploration.
		if (null == src || null == dst)
		{
			return Error.Unknown;
		}
		if (src.m_Unit.Card.IsInExplore)
		{
			return Error.IsInExplore;
		}

		int srcIndex = Array.FindIndex(m_SelectUnits, o => o != null && o.UeId == src.m_Unit.UeId);
		int dstIndex = Array.FindIndex(m_SelectUnits, o => o != null && o.UeId == dst.m_Unit.UeId);
		if (0 > dstIndex)
		{
			return Error.Unknown;
		}
		// Replacing slot 0 needs the tutorial to allow the leader change.
		if (0 == dstIndex)
		{
			if (!Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableInnLeaderChange())
			{
				return Error.TutorialLeaderChange;
			}
		}
		// If src is selected too, the two swap places: [A, B, C, null] with src C and dst A
		// becomes [C, B, A, null]. A stock unit D dropped on B replaces it: [A, D, C, null], and B
		// leaves the selection.
		UnitModel.Param swap = m_SelectUnits[dstIndex];
		m_SelectUnits[dstIndex] = src.m_Unit;
		if (0 <= srcIndex)
		{
			m_SelectUnits[srcIndex] = swap;
		}

		UpdateStockItems(false);
		UpdateSelectItems();

		// 声はリソースが欲しいからLoadAsyncCharacterの前にやりたい
		UpdateCharacter(delegate ()
		{
			// The voice is looked up from dst.m_Unit at the moment the model load completes.
			StartCoroutine(Singleton<SoundManager>.I.LoadAsyncVoice(
				dst.m_Unit.Card.cardId,
				SoundManager.VoiceType.Appear,
				a => {
					Singleton<SoundManager>.I.PlayVoice(dst.m_Unit.Card.cardId, SoundManager.VoiceType.Appear);
				}
			));
		});

		Singleton<SoundManager>.I.Play(SoundManager.SE.@set, false, 0.0f);
		return Error.None;
    }

	/// <summary>
	/// Stored on this instance; the sort list callback in OnButtonEvent changes it.
	/// </summary>
	protected virtual ConfigModel.Param.SortTypeCharacter SortType
	{
		get;
		set;
	}

	protected virtual ConfigModel.Param.SortOrder SortOrder
	{
		get;
		set;
	}

	protected virtual List<ConfigModel.Param.FilterTypeCharacter> FilterTypes
	{
		get;
		set;
	}

	/// <summary>
	/// The stock and slot icons show the stat that matches the current sort.
	/// </summary>
	protected virtual UI_UnitListItem.ParamShowType StockItemShowType
	{
		get { return UI_UnitListItem.SortTypeToShowType(SortType); }
	}

	protected virtual UI_UnitListItem.ParamShowType SelectItemShowType
	{
		get { return UI_UnitListItem.SortTypeToShowType(SortType); }
	}

	// 選択中のユニットを非同期で読み込む ※非同期
	public void LoadAsyncCharacter(UnitModel.Param[] units, Action onComplete = null)
	{
		// 読み込みを開始する前に、すでに読み込みされている部分とプレイヤーが選択していない部分を除去する
		for (int i = 0; i < units.Length; ++i)
		{
			// units[i] is paired with m_CharacterInfos[i]; units beyond the holder count are
			// skipped.
			if (i >= m_CharacterInfos.Count)
			{
				continue;
			}
			CharacterInfo info = m_CharacterInfos[i];
			if (units[i] != null)
			{
				UnitModel.Param unit = units[i];
				string modelPath = unit.Card.GetModelPath(CardModel.Param.JobStyleScene.Inn);
				// A model is destroyed when its slot gets another unit or a new model path. Since
				// packing and swaps move units between indices, a unit that changes slot gets a
				// fresh model.
				if (info.m_Unit == null || info.m_Unit.UeId != unit.UeId || info.m_ModelPath != modelPath)
				{
					if (info.m_Character != null)
					{
						Destroy(info.m_Character.gameObject);
						info.m_Character = null;
					}
					info.m_Unit = unit;
					info.m_ModelPath = modelPath;
				}
				else
				{
					if (info.m_Character != null)
					{
						// 選択中のキャラが外された編成時、プレイヤーのオブジェクトは残しスケールを元に戻さないといけないのでセットだけする
						info.m_Character.SetupParameterFromUnitModel(unit);
					}
				}
			}
			else
			{
				// An empty slot loses its model, unit and path.
				if (info.m_Character != null)
				{
					Destroy(info.m_Character.gameObject);
					info.m_Character = null;
				}
				info.m_Unit = null;
				info.m_ModelPath = string.Empty;
			}
		}

		// 読み込み開始
		StartCoroutine(LoadAsyncCharacter_Impl(units, onComplete));
	}


	// 選択中のユニットを非同期で読み込む ※非同期
	private IEnumerator LoadAsyncCharacter_Impl(UnitModel.Param[] units, Action onComplete)
	{
		// 読み込むやつ
		List<UnitModel.Param> loadUnits = new List<UnitModel.Param>();
		// Only non-null units are passed to the CharacterManager load.
		for (int i = 0; i < units.Length; ++i)
		{
			if (units[i] != null)
			{
				loadUnits.Add(units[i]);
			}
		}

		// キャラクター読み込み
		yield return StartCoroutine(Singleton<CharacterManager>.I.LoadUnitsTeamEdit(loadUnits, this));

		// Creates a model for each holder that has a unit but no model yet; kept models are left
		// where they are.
		for (int i = 0; i < m_CharacterInfos.Count; ++i)
		{
			CharacterInfo info = m_CharacterInfos[i];
			UnitModel.Param unit = info.m_Unit;
			if(info.m_Character == null && unit != null)
			{
				Player player = CharacterManager.I.PopTeamEditCharacter(unit, Vector3.zero, Quaternion.identity, LayerMask.NameToLayer("Player"));
				info.m_Character = player as Player;

				player.transform.parent = info.m_CharacterParent.transform;
				player.transform.localPosition = Vector3.zero;
				player.transform.localRotation = Quaternion.identity;
				// The scale comes from GetPlayerScale, 6 by default. The capsule trigger added
				// next is sized in the model's local space, so it scales with it.
				player.transform.localScale = Vector3.one * GetPlayerScale();
				// 当たり判定を設置
				CapsuleCollider cc = player.gameObject.AddComponent<CapsuleCollider>();
				cc.isTrigger = true;
				cc.height = 1f;
				cc.radius = 0.2f;
				cc.center = new Vector3(0f, 0.5f, 0f);
			}
		}
		// The completion callback runs three end-of-frame waits after the models are attached.
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();

		if (onComplete != null)
		{
			onComplete();
		}
		yield break;
	}

	private void WalkCharacter(CharacterInfo info, Vector3 pos, float time = 0.0f)
	{
		// Tweens the holder to pos with a tween named "walk". The model plays a run motion at the
		// start, turns toward its movement while moving, and idles at the end.
		if (info == null)
		{
			return;
		}
		GameObject characterParent = info.m_CharacterParent;
		Vector3 oldPosition = characterParent.transform.localPosition;
		Action onStart = delegate ()
		{
			if (info.m_Character != null)
			{
				Motion.CrossFadeRun(info.m_Character.animation, (int)info.m_Character.unit.Card.motionType, info.m_Character.EquipWeapon.type, info.m_Character.jobStyleScene, ref info.m_Character.currentAnimationName);
			}
		};
		Action onUpdate = delegate ()
		{
			Vector3 movement = characterParent.transform.localPosition - oldPosition;
			// Frames with no movement keep the previous facing.
			if (0.0 >= movement.sqrMagnitude)
			{
				return;
			}
			// 57.29578 is 180/π, converting radians to degrees. Example: moving along +x gives
			// atan2(0, 1) = 0, then -90°, applied about Vector3.down.
			float movementAngle = Mathf.Atan2(movement.z, movement.x) * 57.29578f;
			float eulerAngles = movementAngle - 90f;
			if (null != info.m_Character)
			{
				info.m_Character.TargetRotate = Quaternion.AngleAxis(eulerAngles, Vector3.down);
			}
			oldPosition = characterParent.transform.localPosition;
		};
		Action oncomplete = delegate ()
		{
			int eulerAngles = 0;
			if (null != info.m_Character)
			{
				info.m_Character.TargetRotate = Quaternion.AngleAxis((float)eulerAngles, Vector3.down);
				Motion.CrossFadeIdleForInn(0, info.m_Character.animation, (int)info.m_Character.unit.Card.motionType, info.m_Character.EquipWeapon.type, info.m_Character.jobStyleScene, ref info.m_Character.currentAnimationName);
			}
			// Snaps exactly to pos, so the holder ends on target even if the tween stops short.
			characterParent.transform.localPosition = pos;
		};
		// With the default time of 0, the move is immediate.
		iTween.MoveTo(characterParent.gameObject, iTween.Hash("name", "walk", "position", pos, "time", time, "islocal", true, "movetopath", false, "easetype", iTween.EaseType.linear, "onstart", onStart, "onupdate", onUpdate, "oncomplete", oncomplete));
	}
	protected CharacterInfo GetCharacterInfoByPlacementIndex(int placementIndex)
	{
		// Returns null for an index past the array, an empty slot, or a slot whose unit no holder
		// has been assigned yet. Holders are matched by UeId, not by index.
		if (placementIndex >= m_SelectUnits.Length)
		{
			return null;
		}
		if (m_SelectUnits[placementIndex] == null)
		{
			return null;
		}
		foreach (CharacterInfo info in m_CharacterInfos)
		{
			if (info == null)
			{
				continue;
			}
			if (info.m_Unit == null)
			{
				continue;
			}
			if (info.m_Unit.UeId == m_SelectUnits[placementIndex].UeId)
			{
				return info;
			}
		}
		return null;
	}

    public static string SortTypeToMessage(ConfigModel.Param.SortTypeCharacter type)
    {
        // Sort types without a case return the BLANK message.
        Message.Common_msg ret = Message.Common_msg.BLANK;

        switch (type)
        {
            case ConfigModel.Param.SortTypeCharacter.Date:      ret = Message.Common_msg.CMN_GET_DATE; break;
            case ConfigModel.Param.SortTypeCharacter.Level:     ret = Message.Common_msg.CMN_LEVEL; break;
            case ConfigModel.Param.SortTypeCharacter.HP:        ret = Message.Common_msg.CMN_HP; break;
            case ConfigModel.Param.SortTypeCharacter.SP:        ret = Message.Common_msg.CMN_SP; break;
            case ConfigModel.Param.SortTypeCharacter.ATK:       ret = Message.Common_msg.CMN_ATK; break;
            case ConfigModel.Param.SortTypeCharacter.DEF:       ret = Message.Common_msg.CMN_DEF; break;
            case ConfigModel.Param.SortTypeCharacter.HIT:       ret = Message.Common_msg.CMN_CRITICAL; break;
            case ConfigModel.Param.SortTypeCharacter.Cost:      ret = Message.Common_msg.CMN_COST; break;
            case ConfigModel.Param.SortTypeCharacter.Total:     ret = Message.Common_msg.CMN_TOTAL; break;
            case ConfigModel.Param.SortTypeCharacter.Rare:      ret = Message.Common_msg.CMN_RARE; break;              
            case ConfigModel.Param.SortTypeCharacter.Exceed:    ret = Message.Common_msg.CMN_EXCEED; break; 
            case ConfigModel.Param.SortTypeCharacter.Love:      ret = Message.Common_msg.CMN_LOVE; break;
            case ConfigModel.Param.SortTypeCharacter.Style:     ret = Message.Common_msg.CMN_STYLE; break;
            case ConfigModel.Param.SortTypeCharacter.Tribe:     ret = Message.Common_msg.CMN_CHARTYPE; break;
        }

        return Singleton<MessageManager>.I.GetMessage(ret);
    }

    public void SetCameraDepth(int depth)
    {
        // Sets the draw order of the camera that renders the unit models.
        m_UnitCamera.depth = depth;
    }
}
