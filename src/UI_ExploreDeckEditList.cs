/*
 * Runs the explore-party edit screen. It fills a grid of stock unit items and a row of party
 * slots, and lets the player place units. Units in a main deck, units in another explore deck and
 * units with excludeFlag 1 are refused. A row of note icons shows a rating from the summed explore
 * points. When the global weapon-edit switch is on, clicking a unit opens a menu that leads either
 * to a paired weapon and accessory editor or to a soul board. Each saved equipment change replaces
 * the player's decks with the server reply and sets m_IsEquipChanged, and Close reports the slots
 * to m_OnClose only after a decided deck change or an equipment change.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using App;
using App.Network;
using Err = App.Network.Error;

/// <summary>
/// Slot contents (m_SelectUnits), slot objects, stock units and the page index are not declared
/// here; they come from UI_UnitSelectList, which calls the overrides below.
/// </summary>
public class UI_ExploreDeckEditList : UI_UnitSelectList
{
	//////////////////////////////////////////////////////////////////////////////////
	#region  private protected field

	[SerializeField]
	protected UI_UnitMenu m_UnitMenu;
	/// <summary>
	/// Explore entries supplied through SetUserExploreInfo and matched by deckNo against the saved
	/// exploreDeckNo. The list must be set before SetDeckNo, IsSelfDeckUnit or IsDeckChanged run,
	/// because all three search it.
	/// </summary>
	List<UserExploreModel.Param> m_UserExploreList;

	[SerializeField]
	GameObject recommendButtonObj;

	[SerializeField]
	GameObject m_UnitArrowRootObj;

	/// <summary>
	/// Note icons lit from the left: SetExplorePoint activates the first onpuNum entries and hides
	/// the rest.
	/// </summary>
	[SerializeField]
	List<UISprite> m_OnpuList;

	/// <summary>
	/// Renders the player model inside the weapon and accessory editors. It is disabled in Awake
	/// and enabled only while those editor objects exist.
	/// </summary>
	[SerializeField]
	private Camera m_WeaponEditPlayerCamera;

    /// <summary>
    /// Editor instances created by OpenWeaponEdit and destroyed together by either close handler or
    /// by Clear; the two switch callbacks keep only one of them active at a time.
    /// </summary>
    private GameObject weaponEditObject;
    private GameObject accessoryEquipObject;
	/// <summary>
	/// Soul board currently open; ShowEnhanceTree destroys an existing one before creating another,
	/// and Clear destroys it too.
	/// </summary>
	UI_UnitEnhanceTree m_UnitEnhanceTree;

    // 武器・
    private bool m_IsEquipChanged = false;
	#endregion

	//////////////////////////////////////////////////////////////////////////////////
	#region MonoBehaviour methods

	/// <summary>
	/// 初期化処理
	/// </summary>
	protected override void Awake()
	{
		// Builds UnitNumParLine × UnitNumParColumn stock items centred on the parent, 135 units
		// apart per column and 140 units downward per row. With 5 per line and 3 rows, item 7 is
		// column 2, row 1, so x = (2 - 5/2) * 135 = 0 and y = (1 - 3/2) * -140 = 0, the centre
		// cell.
		for (int i = 0; i < UI_UnitSelectList.UnitNumParLine * UI_UnitSelectList.UnitNumParColumn; ++i)
		{
			var n_item = Instantiate(Resources.Load("UI/Prefabs/UI_UnitListItem")) as GameObject;
			n_item.transform.parent = m_StockUnitParent.transform;
			var x = (i % UI_UnitSelectList.UnitNumParLine - UI_UnitSelectList.UnitNumParLine / 2) * 135;
			var y = (i / UI_UnitSelectList.UnitNumParLine - UI_UnitSelectList.UnitNumParColumn / 2) * -140;
			n_item.transform.localPosition = new Vector3(x, y, -1);
			n_item.transform.localScale = Vector3.one;
			var n_UnitListItem = n_item.GetComponent<UI_UnitListItem>();
			m_StockUnitListItems.Add(n_UnitListItem);
		}

		{
			// The sort and filter panel is created once and kept hidden until the Button Rotation
			// case opens it. Depth 20 draws it over panels with a lower depth.
			var loadItem = Instantiate(Resources.Load("UI/Prefabs/UI_UnitSortList")) as GameObject;
			loadItem.transform.parent = transform;
			loadItem.transform.localScale = Vector3.one;
			loadItem.transform.localPosition = Vector3.zero;
			m_UnitSortList = loadItem.GetComponent<UI_UnitSortList>();
			m_UnitSortList.gameObject.SetActive(false);
			// The sort label starts from the sort type stored in the common save data.
			m_LabelSort.text = SortTypeToMessage(SortType);
			var p = loadItem.GetComponent<UIPanel>();
			p.depth = 20;
		}


		// The unit menu is created hidden; OnClickItem rebinds its callbacks on every click.
		var go = Instantiate(Resources.Load("UI/Prefabs/UI_UnitMenu")) as GameObject;
		go.transform.parent = transform;
		go.transform.localScale = Vector3.one;
		go.transform.localPosition = Vector3.zero;
		m_UnitMenu = go.GetComponent<UI_UnitMenu>();
		m_UnitMenu.gameObject.SetActive(false);
		foreach (var item in m_SlotUnits.Select((v, i) => new { v, i }))
		{
			// Slot 0 gets the MM prefab and every other slot the M prefab. Each item is stored
			// under its slot's index, and UpdateSelectItems relies on that index match.
			var n_resourcePath = item.i == 0 ? "UI/Prefabs/UI_UnitListItemMM" : "UI/Prefabs/UI_UnitListItemM";
			var n_item = Instantiate(Resources.Load(n_resourcePath)) as GameObject;
			n_item.transform.parent = m_SlotUnits[item.i].transform;
			n_item.transform.localScale = Vector3.one;
			n_item.transform.localPosition = Vector3.back;
			var unitListItem = n_item.GetComponent<UI_UnitListItem>();
			m_SelectUnitListItems[item.i] = unitListItem;
		}
		// Off until OpenWeaponEdit needs it.
		m_WeaponEditPlayerCamera.enabled = false;
	}

	#endregion


	//////////////////////////////////////////////////////////////////////////////////
	#region public method

	void SetExploreDeckNo(int deckNo)
	{
		// Every slot is cleared first, so slots past the deck's hand size stay empty. An entry
		// with this deckNo must exist in m_UserExploreList.
		foreach (var p in m_SelectUnits.Select((v, i) => new { v, i }))
		{
			m_SelectUnits[p.i] = null;
		}
		var selectExploreDeck = m_UserExploreList.Find(v => v.deckNo == deckNo).deck;
		var exploreUnits = selectExploreDeck.HandUnits;
		foreach (var p in exploreUnits.Select((v, i) => new { v, i }))
		{
			// Hand units are copied by position, so the deck's HandUnits count must not exceed the
			// slot array length.
			m_SelectUnits[p.i] = p.v;
		}
	}

	/// <summary>
	/// デッキ番号から、パーティメンバーのモデルにそのユニットのデータを設定する
	/// </summary>
	/// <param name="deckNo"></param>
	protected override void SetDeckNo(int deckNo)
	{

		// The deckNo argument is not used; the deck saved as exploreDeckNo is always the one
		// loaded.
		var party_deckNo = Singleton<GlobalDataManager>.I.m_CommonSaveData.exploreDeckNo;
		SetExploreDeckNo(party_deckNo);
	}

	/// <summary>
	/// 選択されているユニット一覧の描画を更新します
	/// </summary>
	protected override void UpdateSelectItems()
	{
		// For each slot by index, an empty slot hides its slot object and list item and shows its
		// placeholder when one exists. A filled slot does the reverse and reopens its list item
		// with the unit.
		foreach (var p in m_SlotUnits.Select((v, i) => new { v, i }))
		{
			if (m_SelectUnits[p.i] == null)
			{
				p.v.gameObject.SetActive(false);

				// m_SelectEmptyItems may be shorter than the slot list, so the index is checked
				// before use.
				if (p.i < m_SelectEmptyItems.Count)
				{
					m_SelectEmptyItems[p.i].gameObject.SetActive(true);
				}

				var n_select = m_SelectUnitListItems[p.i];
				if (null != n_select)
				{
					n_select.gameObject.SetActive(false);
				}


			}
			else
			{
				p.v.gameObject.SetActive(true);

				if (p.i < m_SelectEmptyItems.Count)
				{
					m_SelectEmptyItems[p.i].gameObject.SetActive(false);
				}

				var param = m_SelectUnits[p.i];
				var n_select = m_SelectUnitListItems[p.i];
				n_select.gameObject.SetActive(true);
				// Handlers are reattached on every refresh so that press, release and drag-out on
				// a slot item come back to this list.
				n_select.Open(param, SelectItemShowType);
				n_select.m_OnRelease = OnRelease;
				n_select.m_OnDragOut = OnDragOut;
				n_select.m_OnPress = OnPress;
			}
		}

		// Sets the OK button's collider to the button's current enabled state, so a disabled
		// button also stops receiving hits.
		m_ButtonOK.isEnabled = m_ButtonOK.collider.enabled = m_ButtonOK.isEnabled;

		SetExplorePoint();
	}

	/// <summary>
	/// 探索ポイントセット
	/// </summary>
	void SetExplorePoint()
	{
		// Sums the explore points of the filled slots against the player's current explore, turns
		// the sum into a note count and lights that many icons. With onpuNum 2 and four icons,
		// icons 0 and 1 show and icons 2 and 3 hide. A count above the icon total lights every
		// icon.
		var currentExplore = Singleton<GlobalDataManager>.I.m_Player.currentExplore;

		var selectUnits = new List<UnitModel.Param>();
		foreach (var item in m_SelectUnits)
		{
			if (item != null)
			{
				selectUnits.Add(item);
			}
		}
		var explorePointSum = UI_Explore.GetExplorePointSum(selectUnits, currentExplore);
		var onpuNum = UI_ExploreComment.GetOnpuNum(explorePointSum);

		foreach (var p in m_OnpuList.Select((v, i) => new { v, i }))
		{
			if (p.i < onpuNum)
			{
				p.v.gameObject.SetActive(true);
			}
			else
			{
				p.v.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Tests run in order: already in a slot, in a main deck, in another explore deck, then
	/// excluded. The first match decides the error. A unit that belongs to the explore deck being
	/// edited passes the explore-deck test through IsSelfDeckUnit.
	/// </summary>
	protected override UI_UnitSelectList.Error IsSelectableItem(UI_UnitListItem item)
	{
		if (IsSelectedUnitItem(item))
			return Error.AlreadySelected;

		if (item.m_Unit.Card.IsInDeckMember)
		{
			return Error.IsInDeckMember;
		}
		else if (item.m_Unit.Card.IsInExploreDeck && !IsSelfDeckUnit(item.m_Unit))
		{
			return Error.IsInOtherExploreDeck;
		}
		else if (item.m_Unit.Card.excludeFlag == 1)
		{
			return Error.ExoloreInvalidChara;
		}
		return Error.None;
	}

	/// <summary>
	/// Runs the same tests as IsSelectableItem except the already-selected one, so a unit that
	/// already sits in a slot can still take part in a swap.
	/// </summary>
	UI_UnitSelectList.Error IsExchangeEnableItem(UI_UnitListItem item)
	{
		if (item.m_Unit.Card.IsInDeckMember)
		{
			return Error.IsInDeckMember;
		}
		else if (item.m_Unit.Card.IsInExploreDeck && !IsSelfDeckUnit(item.m_Unit))
		{
			return Error.IsInOtherExploreDeck;
		}
		else if (item.m_Unit.Card.excludeFlag == 1)
		{
			return Error.ExoloreInvalidChara;
		}
		return Error.None;
	}

	/// <summary>
	/// Finds the deck saved as exploreDeckNo and matches units by card UcId. Returns false when no
	/// explore entry has that number.
	/// </summary>
	bool IsSelfDeckUnit(UnitModel.Param checkUnit)
	{
		var selfExploreDeckParam = m_UserExploreList.Find(v => v.deckNo == Singleton<GlobalDataManager>.I.m_CommonSaveData.exploreDeckNo);
		if (selfExploreDeckParam == null)
		{
			return false;
		}
		var selfExploreUnits = selfExploreDeckParam.deck.HandUnits;
		foreach(var self in selfExploreUnits)
		{
			if(self.Card.UcId == checkUnit.Card.UcId)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// リストを閉じる
	/// </summary>
	/// <param name="isDecide">決定かどうか</param>
	public override void Close(bool isDecide)
	{
		// The menu, the sort list and any open editors are torn down before the result is
		// reported.
		if (m_UnitMenu != null)
		{
			m_UnitMenu.gameObject.SetActive(false);
		}

		CloseSortListForce();

		Clear();

		// A deck change counts only on a decided close, while an equipment change counts even on
		// cancel, because it has already been sent to the server. Cancelling after a weapon swap
		// passes m_SelectUnits; cancelling after only moving slots passes null.
		var decked = IsDeckChanged();
		var executeOnClose = (isDecide && decked) || m_IsEquipChanged;

		if (m_OnClose != null)
		{
			// m_BaseUnit is passed unchanged. m_IsEquipChanged is reset only after this callback
			// returns, so it is still set while the callback runs.
			m_OnClose(m_BaseUnit, executeOnClose ? m_SelectUnits : null);
		}

        // プロパティをクリア
        m_IsEquipChanged = false;

	}

	#endregion

	//////////////////////////////////////////////////////////////////////////////////
	#region private method

	/// <summary>
	/// ストックキャラのステータスを最新の状態に更新する
	/// </summary>
	void RefreshStockUnits()
	{
		// Collects each card once across all decks, keyed by cId. It then marks IsInDeckMember on
		// every collected unit whose UcId appears in some deck's hand units, and replaces
		// m_StockUnits with the result.
		var allUnits = new List<UnitModel.Param>();
		var existFlag = new List<int>();

		foreach (var deck in Singleton<GlobalDataManager>.I.m_Player.decks)
		{
			foreach (var unit in deck.units)
			{
				if (!existFlag.Contains(unit.Card.cId))
				{
					allUnits.Add(unit);
					existFlag.Add(unit.Card.cId);
				}
			}
		}

		// The reset comes first so that units no longer in any hand lose the flag.
		allUnits.ForEach(u => u.Card.IsInDeckMember = false);

		foreach (var deck in Singleton<GlobalDataManager>.I.m_Player.decks)
		{
			foreach (var unit in deck.HandUnits)
			{
				var updateUnits = allUnits.Where(unit1 => unit1.Card.UcId == unit.UcId);
				// Every collected unit that matches the UcId is marked, not only the first.
				if (updateUnits != null) updateUnits.ToList().ForEach(i => i.Card.IsInDeckMember = true);
			}
		}

		m_StockUnits.Clear();
		m_StockUnits.AddRange(allUnits);
	}

	/// <summary>
	/// 所持武器を更新する
	/// </summary>
	private void ReloadWeapon()
	{
		// Gathers the weapon model path of each filled slot, and for DoubleSword also the second
		// model path. It unloads those paths and then loads them again asynchronously for this
		// owner.
		var pathList = new List<string>();
		for (int i = 0; i < m_SelectUnits.Length; ++i)
		{
			if(m_SelectUnits[i] == null)
			{
				continue;
			}
			pathList.Add(WeaponModel.GetModelPath(m_SelectUnits[i].Weapon.weaponId));
			if (m_SelectUnits[i].Weapon.WeaponType == Refer.WeaponType.DoubleSword)
			{
				pathList.Add(WeaponModel.GetModelPath(m_SelectUnits[i].Weapon.weaponId, true));
			}
		}
		Singleton<ResourceManager>.I.Unload(pathList, this);
		StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(pathList, this, assets =>
		{
			// On a load error, Yes reruns the whole reload and any other answer moves to the fatal
			// scene.
			if (assets.Error != Err.None)
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, assets.Error, sel =>
				{
					if (sel == Dialog.Result.Yes)
					{
						ReloadWeapon();
					}
					else
					{
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
			}
			else
			{
				// Once loaded, each filled slot's placed character gets its weapon; slots with no
				// placed character are skipped.
				for (int i = 0; i < m_SelectUnits.Length; ++i)
				{
					if(m_SelectUnits[i] == null)
					{
						continue;
					}
					var CharacterInfo = GetCharacterInfoByPlacementIndex(i);
					if(CharacterInfo == null)
					{
						continue;
					}
					CharacterInfo.m_Character.SetupWeapon(m_SelectUnits[i].Weapon);
				}
			}
		}));
	}

	/// <summary>
	/// 所持武器の変更矢印の有効化・無効化
	/// </summary>
	/// <param name="isActive"></param>
	private void ActivateArrow(bool isActive)
	{
		// Passing false hides both arrows whatever the page.
		if (!isActive)
		{
			m_ButtonArrowL.gameObject.SetActive(false);
			m_ButtonArrowR.gameObject.SetActive(false);
			return;
		}

		// 矢印ボタン
		if (m_Page > 0)
		{
			m_ButtonArrowL.gameObject.SetActive(true);
		}
		else
		{
			m_ButtonArrowL.gameObject.SetActive(false);
		}
		// The right arrow shows only when units remain past this page. With UnitNumParPage 15 and
		// 20 displayed units, page 0 shows it (20 > 15) and page 1 does not (20 > 30 fails).
		if (CountDisplayUnits() > (m_Page + 1) * UI_UnitSelectList.UnitNumParPage)
		{
			m_ButtonArrowR.gameObject.SetActive(true);
		}
		else
		{
			m_ButtonArrowR.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// 左クリック時のイベント
	/// </summary>
	/// <param name="item"></param>
	protected override void OnClickItem(UI_UnitListItem item)
	{
		// 所持武器編集の状態が開いていない場合は通常の処理を実行
		if (!Singleton<GlobalDataManager>.I.IsExploreWeaponEditOpen)
		{
			// While the explore weapon-edit switch is off, a click behaves as it does in the base
			// list.
			base.OnClickItem(item);

			return;
		}

		// 矢印の操作を無効化
		ActivateArrow(false);

		// resume reopens the unit menu after the weapon editor or the soul board closes; its bool
		// argument is ignored.
		Action<bool> resume = executeOnClose =>
		{
			m_UnitMenu.gameObject.SetActive(true);
		};

		// Closing the menu turns the page arrows back on, since they were disabled while the menu
		// was open.
		Action<UI_UnitMenu> onClose = menu =>
		{
			// 矢印の操作を有効化
			ActivateArrow(true);
			menu.gameObject.SetActive(false);
		};
		Action<UI_UnitMenu> onClickWeaponChange = menu =>
		{
			menu.gameObject.SetActive(false);
			HideObjects();
			OpenWeaponEdit(item.m_Unit, resume);
		};

		Action<UI_UnitMenu> onClickEnhanceTree = menu =>
		{
			menu.gameObject.SetActive(false);
			ShowEnhanceTree(item.m_Unit, resume);
		};

		// The callbacks are rebound on every click so that they capture the unit just clicked.
		m_UnitMenu.m_OnClickWeaponChange = onClickWeaponChange;
		m_UnitMenu.m_OnClickShowEnhanceTree = onClickEnhanceTree;
		m_UnitMenu.m_OnClose = onClose;
		m_UnitMenu.Open(item.m_Unit, true, true, false, true);
		// The menu is activated once more at the end of the frame by ActivateUnitMane.
		StartCoroutine(ActivateUnitMane());
	}

    /// <summary>
    /// 探索ユニット編成ダイアログ武器変更クリック
    /// </summary>
    /// <param name="unitModelParam"></param>
    /// <param name="resume"></param>
    private void OpenWeaponEdit(UnitModel.Param unitModelParam, Action<bool> resume)
    {
        // 編集元のユニットを記憶しておく
        UnitModel.Param editUnit = unitModelParam;

        // 表示する武器
        List<WeaponModel.Param> weaponlist = new List<WeaponModel.Param>();

        {
            // ユニット編成していない装備可能な武器
            weaponlist = Singleton<GlobalDataManager>.I.m_Player.stockWeapons
                .Where(w => w.WeaponType == editUnit.Weapon.WeaponType)
                .ToList();

            // 標準装備武器
            var defaultWeapon = Singleton<GlobalDataManager>.I.m_Environment.defaultWeapons.weapons
                .Where(w => w.WeaponType == editUnit.Weapon.WeaponType)
                .FirstOrDefault();
            // The candidate weapons are stock weapons of the unit's current weapon type. When one
            // exists, the first default weapon of that type is put at index 0.
            if (defaultWeapon != null)
            {
                weaponlist.Insert(0, defaultWeapon);
            }
        }

        // This list is hidden while the editors are open; the normal close handlers below bring it
        // back with ScreenIn.
        ScreenOut();

        //武器編集ダイアログを開く

        var isEnableWeaponSkill = Singleton<GlobalDataManager>.I.m_Player.IsEnableWeaponSkill;
        // The v3 prefab wins whenever accessories are enabled. Otherwise v2 is used when weapon
        // skills are enabled, and the base prefab in any other case.
        var resourcePath = isEnableWeaponSkill ? "UI/Prefabs/UI_WeaponEditListEq_v2" : "UI/Prefabs/UI_WeaponEditListEq";
        if (Singleton<GlobalDataManager>.I.m_Player.IsEnableAccessory)
        {
            resourcePath = "UI/Prefabs/UI_WeaponEditListEq_v3";
        }

        weaponEditObject = Instantiate(Resources.Load(resourcePath)) as GameObject;
        // Both editors are parented under the UI camera rather than this object, so they stay
        // visible while ScreenOut deactivates this list.
        weaponEditObject.transform.parent = Singleton<UIManager>.I.UICamera.transform;
        weaponEditObject.transform.localScale = Vector3.one;
        weaponEditObject.transform.localPosition = Vector3.zero;

        var weaponEditList = weaponEditObject.GetComponent<UI_WeaponEditList>();
        var mode = UI_WeaponEditList.MODE.EQUIPMENT;
        weaponEditList.mMode = mode;

        // Collects every deck unit whose UwId is not "0" and hands the list to the editor together
        // with the candidate weapons.
        var equipments = new List<UnitModel.Param>();
        Singleton<GlobalDataManager>.I.m_Player.decks.ForEach(deck =>
        {
            var n = deck.units.Where(u => u.UwId != "0");
            equipments.AddRange(n);
        });

        // The same camera serves both editors.
        m_WeaponEditPlayerCamera.enabled = true;
        weaponEditList.cameraPlayer = m_WeaponEditPlayerCamera;

        // The accessory editor is built up front but left inactive. m_OnSwitchAccessory and
        // m_OnSwitchWeapon toggle which of the two objects is active and move the player model
        // between them.
        string resourceParts = "UI/Prefabs/UI_AccessoryEquipList";
        this.accessoryEquipObject = Instantiate(Resources.Load(resourceParts)) as GameObject;
        this.accessoryEquipObject.transform.parent = Singleton<UIManager>.I.UICamera.transform;
        this.accessoryEquipObject.transform.localScale = Vector3.one;
        this.accessoryEquipObject.transform.localPosition = Vector3.zero;
        UI_AccessoryEquipList accessoryEditList = accessoryEquipObject.GetComponent<UI_AccessoryEquipList>();
        accessoryEditList.m_CameraPlayer = this.m_WeaponEditPlayerCamera;
        accessoryEditList.Setup(editUnit);
        accessoryEquipObject.SetActive(false);
        // The model offset (-0.1, 0, 9) is reused every time the model moves between the editors.
        weaponEditList.Open(weaponlist, new Vector3(-0.1f, 0, 9), equipments, unitModelParam);
        // The weapon editor's close clears the scene-change hook, destroys both editors and
        // disables the camera. If the chosen weapon's uwId differs from the equipped one, the
        // change is sent, and the unit's weapon is set locally only after the server accepts it.
        // Otherwise the menu resumes at once.
        weaponEditList.m_OnClose = weapon =>
        {
            Singleton<OutGameManager>.I.m_OnChangeScene = null;


			UnityEngine.Object.Destroy(weaponEditObject);
			weaponEditObject = null;

			UnityEngine.Object.Destroy(accessoryEquipObject);
			accessoryEquipObject = null;

			m_WeaponEditPlayerCamera.enabled = false;

			var isUpdate = false;
            if (weapon != null)
            {
                //更新フラグの更新
                isUpdate = unitModelParam.Weapon.uwId != weapon.uwId;
            }

            if (isUpdate)
            {
                Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

                DeckUpdateEquipmentSendParam sendParam = new DeckUpdateEquipmentSendParam();
                sendParam.ueid = editUnit.ueId;
                sendParam.uwid = weapon.uwId;

                RequestWeaponUpdate(sendParam, () =>
                {
                    //武器の更新
                    editUnit.Weapon = weapon;

                    Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                    ScreenIn();
                    resume(isUpdate);
                });
            }
            else
            {
                resume(isUpdate);
                ScreenIn();
            }
            // ClearList and the GC run straight away and do not wait for the update request to
            // finish.
            weaponEditList.ClearList();
            Util.GCCollect();
        };
        // The weapon editor object is deactivated last, after the accessory editor has taken the
        // player model.
        weaponEditList.m_OnSwitchAccessory = () =>
        {
            accessoryEquipObject.SetActive(true);
            accessoryEditList.SetModelParent(weaponEditList.Player, new Vector3(-0.1f, 0, 9));
            accessoryEditList.Resume();
            weaponEditObject.SetActive(false);
        };
        // A changed weapon is saved first, and the switch to the accessory editor happens only
        // after the server replies. A null or unchanged weapon switches immediately.
        weaponEditList.m_OnUpdateWeapon = weapon =>
        {
            bool isUpdate = weapon != null && weapon.uwId != editUnit.Weapon.uwId;
            if (isUpdate)
            {
                //武器の更新
                var sendparam = new DeckUpdateEquipmentSendParam();
                sendparam.ueid = editUnit.ueId;
                sendparam.uwid = weapon.uwId;
                RequestWeaponUpdate(sendparam, () =>
                {
                    editUnit.Weapon = weapon;
                    Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                    weaponEditList.m_OnSwitchAccessory();
                });
            }
            else
            {
                weaponEditList.m_OnSwitchAccessory();
            }
        };
        // Mirrors the weapon close for accessories: it tears both editors down, and it sends, then
        // applies, the accessory only when the chosen uaId differs from the unit's current one.
        accessoryEditList.m_OnClose = (AccessoryModel.Param accessory) =>
            {
                Singleton<OutGameManager>.I.m_OnChangeScene = null;

                UnityEngine.Object.Destroy(weaponEditObject);
                weaponEditObject = null;

                UnityEngine.Object.Destroy(accessoryEquipObject);
                accessoryEquipObject = null;

                m_WeaponEditPlayerCamera.enabled = false;
                bool isChanged = accessory != null && accessory.uaId != editUnit.Accessory.uaId;
                if (isChanged)
                { 
                    DeckUpdateAttachmentSendParam sendParam = new DeckUpdateAttachmentSendParam();
                    sendParam.ueid = editUnit.ueId;
                    sendParam.uaid = accessory.uaId;
                    UnitModel.Param snatchedUnit = weaponEditList.GetSnatchedUnit();
                    RequestAttachmentUpdate(sendParam, () => 
                    {
                        editUnit.Accessory = accessory;
                        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                        ScreenIn();
                        resume(isChanged);
                    });
                }
                else
                {
                    ScreenIn();
                    resume(isChanged);
                }
            };
        // Before taking the model back, the weapon editor is given editUnit again so it reflects
        // any accessory just saved.
        accessoryEditList.m_OnSwitchWeapon = () =>
            {
                weaponEditObject.SetActive(true);
                weaponEditList.SetUnit(editUnit);
                weaponEditList.SetModelParent(accessoryEditList.Player, new Vector3(-0.1f, 0, 9));
                weaponEditList.Resume();
                accessoryEquipObject.SetActive(false);
            };
        // A changed accessory is saved before switching back to weapons; a null or unchanged
        // accessory switches at once.
        accessoryEditList.m_OnUpdateAccessory = accessory =>
        {
            var isUpdate = (accessory != null && accessory.uaId != editUnit.Accessory.uaId);
            if (isUpdate)
            {
                var sendparam = new DeckUpdateAttachmentSendParam();
                sendparam.ueid = editUnit.ueId;
                sendparam.uaid = accessory.uaId;
                RequestAttachmentUpdate(sendparam, () => 
                {
                    editUnit.Accessory = accessory;
                    Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                    accessoryEditList.m_OnSwitchWeapon();
                });
            }
            else
            {
                accessoryEditList.m_OnSwitchWeapon();
            }
        };
        // While an editor is open, a scene change goes through this hook. The hook replaces the
        // active editor's close handler with one that only saves a pending change and then calls
        // oncomplete, and then fires that editor's cancel.
        Singleton<OutGameManager>.I.m_OnChangeScene = oncomplete =>
            {
                // activeSelf tells which editor is showing, because the switch callbacks keep only
                // one of them active.
                if (weaponEditList.gameObject.activeSelf)
                {
                    weaponEditList.m_OnClose = weapon =>
                    {
                        bool isChanged = weapon != null && weapon.uwId != editUnit.Weapon.uwId;
                        if(isChanged)
                        {
                            var sendparam = new DeckUpdateEquipmentSendParam();
                            sendparam.ueid = editUnit.ueId;
                            sendparam.uwid = weapon.uwId;
                            RequestWeaponUpdate(sendparam, () =>
                            {
                                oncomplete();
                            });
                        }
                        else
                        {
                            oncomplete();
                        }
                    };
                    weaponEditList.OnCancelEvent();
                }
                else
                {
                    accessoryEditList.m_OnClose = accessory =>
                    {
                        bool isChanged = accessory != null && accessory.uaId != editUnit.Accessory.uaId;
                        if (isChanged)
                        {
                            var sendparam = new DeckUpdateAttachmentSendParam();
                            sendparam.ueid = editUnit.ueId;
                            sendparam.uaid = accessory.uaId;
                            RequestAttachmentUpdate(sendparam, () =>
                            {
                                oncomplete();
                            });
                        }
                        else
                        {
                            oncomplete();
                        }
                    };
                    accessoryEditList.ChancelEvent();
                }
            };
    }

	/// <summary>
	/// 武器装備更新リクエストを実行する
	/// </summary>
	/// <param name="sendParam"></param>
	/// <param name="onComplete"></param>
	private void RequestWeaponUpdate(DeckUpdateEquipmentSendParam sendParam, Action onComplete)
	{
		// Input is blocked by the frontal collider for the duration of the request. On an error,
		// Yes retries with the same parameters and No releases input and moves to the fatal scene,
		// so onComplete runs only after a later success.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request(DeckUpdateEquipmentModel.URL, sendParam, (DeckUpdateEquipmentModel ret) =>
		{
			var param = ret.Error;
			if (param != Err.None)
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, s =>
				{
					if (s == Dialog.Result.Yes)
					{
						RequestWeaponUpdate(sendParam, onComplete);
					}
					else
					{
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
				return;
			}
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			// The reply's decks replace the player's decks before RefreshDecks is called. Setting
			// m_IsEquipChanged makes Close report the slots and makes cancel go through the decide
			// path.
			Singleton<GlobalDataManager>.I.m_Player.decks = ret.result.decks;
			Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();
			m_IsEquipChanged = true;
			if (onComplete != null)
			{
				onComplete();
			}
		});
	}

	/// <summary>
	/// 指定された装備情報でアクセサリ更新リクエスト
	/// </summary>
	private void RequestAttachmentUpdate(DeckUpdateAttachmentSendParam sendParam, Action onComplete)
	{
		// Follows the same flow as RequestWeaponUpdate against the attachment endpoint, including
		// the retry dialog, the deck replacement and setting m_IsEquipChanged.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request(DeckUpdateAttachmentModel.URL, sendParam, (DeckUpdateAttachmentModel ret) =>
		{
			var param = ret.Error;
			if (param != Err.None)
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, s =>
				{
					if (s == Dialog.Result.Yes)
					{
						RequestAttachmentUpdate(sendParam, onComplete);
					}
					else
					{
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
				return;
			}
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			Singleton<GlobalDataManager>.I.m_Player.decks = ret.result.decks;
			Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();
			m_IsEquipChanged = true;
			if (onComplete != null)
			{
				onComplete();
			}
		});
	}

	/// <summary>
	/// 探索編成ダイアログの画面外し
	/// </summary>
	private void ScreenOut()
	{
		// Deactivating this object hides its children as well; the editors and the soul board are
		// parented elsewhere and stay visible.
		gameObject.SetActive(false);
	}

	/// <summary>
	/// 探索編成ダイアログの画面入れ　
	/// </summary>
	private void ScreenIn()
	{
		gameObject.SetActive(true);
	}

	System.Collections.IEnumerator ActivateUnitMane()
	{
		// ユニット編集ウィンドウが再アクティブにされるバグの回避
		yield return new WaitForEndOfFrame();
		m_UnitMenu.gameObject.SetActive(true);
	}

	void ShowEnhanceTree(UnitModel.Param unit, Action<bool> onClose = null)
	{
		// Runs as a coroutine so that the soul board model can finish loading before the board
		// opens.
		StartCoroutine(ShowEnhanceTree_Impl(unit, onClose));
	}

	IEnumerator ShowEnhanceTree_Impl(UnitModel.Param unit, System.Action<bool> onClose = null)
	{
		// Waits for the soul board unit load, then spawns the player model on the Player layer
		// under this list at the local origin.
		yield return StartCoroutine(Singleton<CharacterManager>.I.LoadUnitForSoulBoard(unit));

		var chara = Singleton<CharacterManager>.I.PopSoulBoardPlayer(unit, Vector3.zero, Quaternion.identity, LayerMask.NameToLayer("Player"));
		chara.gameObject.transform.parent = transform;
		chara.gameObject.transform.localScale = Vector3.one;
		chara.gameObject.transform.localPosition = Vector3.zero;
		chara.gameObject.transform.localRotation = Quaternion.identity;

		// close destroys the spawned model and calls onClose(true) without a null check, so
		// callers of this path must pass onClose.
		var close = new Action(() =>
			{
				Destroy(chara.gameObject);
				onClose(true);
			});

		ShowEnhanceTree(chara, unit, close);
	}

	void ShowEnhanceTree(Player chara, UnitModel.Param unit, Action onClose = null)
	{
		// 探索ソウルボードを再表示するために既存のものを削除
		if (m_UnitEnhanceTree != null)
		{
			Destroy(m_UnitEnhanceTree.gameObject);
			m_UnitEnhanceTree = null;
		}

		ScreenOut();


		var go = Instantiate(Resources.Load("UI/Prefabs/SoulBoard/UI_UnitEnhanceTree")) as GameObject;
		// Parented to this object's parent so it stays visible after ScreenOut. It is created at
		// zero scale and 1500 units below the centre.
		go.transform.parent = transform.parent;
		go.transform.localScale = Vector3.zero;
		go.transform.localPosition = new Vector3(0, -1500, 0);
		m_UnitEnhanceTree = go.GetComponent<UI_UnitEnhanceTree>();

		Singleton<OutGameManager>.I.Menu.CloseBottomMenu();

		// Closing the board sets m_IsEquipChanged whether or not anything changed, so Close will
		// report the slots. It then restores the bottom menu and this list, destroys the board and
		// calls onClose.
		m_UnitEnhanceTree.m_OnClose = () =>
		{
			m_IsEquipChanged = true;
			Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
			ScreenIn();
			Destroy(m_UnitEnhanceTree.gameObject);
			if (onClose != null)
			{
				onClose();
			}
		};
		m_UnitEnhanceTree.Open(chara, unit);
	}

	/// <summary>
	/// ストックキャラクター編成完了後、メンバーのリストに追加する
	/// </summary>
	protected override Error SetSelectUnit(int index, UI_UnitListItem item)
	{
		var error = IsSelectableItem(item);
		if (error != Error.None)
		{
			return error;
		}

		if (IsSelectedUnitItem(item))
		{
			return Error.AlreadySelected;
		}

		// After the unit is placed, SortSelectUnit reorders the slots and the stock, the slot
		// views refresh and the character updates. The appear voice loads and plays only in
		// UpdateCharacter's callback, while the set sound plays immediately.
		m_SelectUnits[index] = item.m_Unit;
		SortSelectUnit();
		UpdateStockItems(false, 0);
		UpdateSelectItems();
		UpdateCharacter(() =>
		{
			StartCoroutine(Singleton<SoundManager>.I.LoadAsyncVoice(item.m_Unit.Card.cardId, SoundManager.VoiceType.Appear, (a) =>
			{
				Singleton<SoundManager>.I.PlayVoice(item.m_Unit.Card.cardId, SoundManager.VoiceType.Appear);
			}));
		});
		Singleton<SoundManager>.I.Play(SoundManager.SE.set, false);
		if (m_OnSetSelectUnit != null) m_OnSetSelectUnit(item);

		return Error.None;
	}

	protected override UI_UnitSelectList.Error ExchangeSelectUnit(UI_UnitListItem src, UI_UnitListItem dst)
	{
		// Only the dragged source is checked here; the destination and the swap itself are left to
		// the base method.
		var error = IsExchangeEnableItem(src);
		if (error != Error.None)
		{
			return error;
		}

		return base.ExchangeSelectUnit(src, dst);
	}

	/// <summary>
	/// ボタンのクリック時のイベント
	/// </summary>
	/// <param name="message"></param>
	public override void OnButtonEvent(string message)
	{
		// Messages are button names; a name not listed here is ignored.
		switch (message)
		{
			case "Button Decide":
				OnDecideEvent();
				break;
			case "Button Cancel":
				OnCancelEvent();
				break;
			case "Button Rotation":
				m_UnitSortList.gameObject.SetActive(true);
				m_UnitSortList.Open(
					SortType,
					SortOrder,
					FilterTypes,
					(type, order, filters) =>
					{
						m_UnitSortList.gameObject.SetActive(false);
						// The sort applies only when the type, the order or the filters differ.
						// The page is then clamped to the last page: with UnitNumParPage 15 and 31
						// units, (31 - 1) / 15 = 2, so page 5 becomes 2; with no units, (0 - 1) /
						// 15 truncates to 0.
						if (SortType != type || SortOrder != order || !FilterTypes.SequenceEqual(filters))
						{
							SortType = type;
							SortOrder = order;
							FilterTypes = filters;
							m_Page = Mathf.Min(m_Page, (CountDisplayUnits() - 1) / UnitNumParPage);
							UpdateStockItems(true, 0);
							UpdateSelectItems();
							UpdateCharacter(null);
							m_LabelSort.text = SortTypeToMessage(SortType);
						}
					});
				break;
			case "Button Recommend":
				SetRecommend();
				break;
			case "Button Arrow L":
				Open(m_Page - 1);
				break;
			case "Button Arrow R":
				Open(m_Page + 1);
				break;
		}
	}

	/// <summary>
	/// パーティメンバーに主力メンバーがセットされているか調べる
	/// </summary>
	/// <returns></returns>
	bool IsMainMemberSelectUnits()
	{
		// Returns true when any filled slot holds a unit flagged as a main-deck member, and decide
		// is refused in that case.
		foreach (var p in m_SelectUnits.Select((v, i) => new { v, i }))
		{
			if (p.v != null && p.v.Card.IsInDeckMember)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// 決定ボタン押下時のイベント
	/// </summary>
	public void OnDecideEvent()
	{
		///パーティメンバースロットに主力メンバーがセットされていた場合、確認ダイアログを表示して戻る
		if (IsMainMemberSelectUnits())
		{
			// The list stays open after this dialog, so the player can remove the main-deck
			// member.
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK,Singleton<MessageManager>.I.GetMessage(Message.Common_msg.EXPLORE_ALERT_NORMAL_DECK_EDIT),null);
			return;
		}

		//探索編成リストを閉じる
		Close(true);
	}

	/// <summary>
	/// キャンセルボタン押下時のイベント
	/// </summary>
	public void OnCancelEvent()
	{
		///デッキに変更があったか調べる
		var decked = IsDeckChanged();
		///装備に変更があった場合は、決定ボタン押下時の処理を行う
		if (m_IsEquipChanged)
		{
			// An equipment change is already on the server, so cancel goes through the decide
			// path. That path still refuses while a main-deck member is in a slot.
			OnDecideEvent();
		}
		else if (decked)
		{
			///デッキに変更があった場合は確認ダイアログを表示する
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.INN_DECK_CHANGE_CONFIRM), sel =>
			{
				//ダイアログの表示結果で処理を分ける
				if (sel == Dialog.Result.Yes)
				{
					OnDecideEvent();
				}
				else
				{
					Close(false);
				}
			});
		}
		else
		{
			Close(false);
		}
	}

	/// <summary>
	/// デッキに変更があったか調べる
	/// </summary>
	/// <returns></returns>
	private bool IsDeckChanged()
	{
		//デッキに変更があったか調べる
		bool isChange = false;
		// Compares the slots with the saved explore deck's hand units by position and ucId. A
		// filled slot beyond the deck's length or with a different ucId is a change, and an empty
		// slot is a change only where the deck has a unit. Deck [A, B] with slots [A, B, null,
		// null] is unchanged; [B, A, ...] and [A, null, ...] are changed.
		if (m_SelectUnits.Length > 0)
		{
			// An explore entry for the saved exploreDeckNo must exist here.
			var selectExplore = GetCurrentUserExplore();
			var selectExploreDeckUnits = selectExplore.deck.HandUnits;
			foreach (var p in m_SelectUnits.Select((v, i) => new { v, i }))
			{
				if (p.v != null)
				{
					if (p.i >= selectExploreDeckUnits.Count)
					{
						isChange = true;
						break;
					}
					else
					{
						if (p.v.ucId != selectExploreDeckUnits[p.i].ucId)
						{
							isChange = true;
							break;
						}
					}
				}
				else
				{
					if(p.i >= selectExploreDeckUnits.Count)
					{
						continue;
					}
					isChange = true;
					break;
				}
			}
		}

		return isChange;
	}

	/// <summary>
	/// おすすめメンバーを表示する
	/// </summary>

	void SetRecommend()
	{
		//スキルレベル順にソートされたキャラリストを取得する
		var sorted = GetRecommendSortedCharas();

		//リストの上から４位を選択状態にする
		foreach (var p in sorted.Select((v, i) => new { v, i }))
		{
			// Indices 0 to 3 are written, so the top four candidates fill the first four slots and
			// any later slots keep their units. With fewer candidates, only that many slots are
			// overwritten.
			if (p.i > 3)
				break;

			m_SelectUnits[p.i] = p.v;
		}

		UpdateStockItems(false, 0);
		UpdateSelectItems();
		UpdateCharacter(null);
	}


	/// <summary>
	/// 探索パーティとスキルレベルごとに降順ソートしたストックキャラリストをを返す
	/// </summary>
	/// <returns></returns>
	List<UnitModel.Param> GetRecommendSortedCharas()
	{
		// Candidates are stock units that are not in a main deck, not excluded, and not in an
		// explore deck other than the one being edited.
		var currentExplore = Singleton<GlobalDataManager>.I.m_Player.currentExplore;

		//パーティメンバーに分類されていないキャラリストを取得する
		var stockCharas = m_StockUnits.Where(elm =>
			!elm.Card.IsInDeckMember
			&& (!elm.Card.IsInExploreDeck || IsSelfDeckUnit(elm)) //探索ユニットでも自分の編集しているものなら探索ポイントのみ反映しておすすめを作る(Qa.39906)
			&& elm.Card.excludeFlag != 1
		).ToList();

		// With fewer than five candidates, or with no current explore, the list comes back in
		// stock order without sorting.
		if (stockCharas.Count < 5)
		{
			return stockCharas;
		}

		//全ての探索ポイントを取得
		if (currentExplore == null)
		{
			return stockCharas;
		}

		var tempList = new List<UnitModel.Param>();

		// Otherwise the candidates are sorted by each unit's explore point for the current
		// explore, highest first. LINQ orderby is stable, so ties keep stock order.
		tempList = (from elm in stockCharas orderby UI_Explore.GetExplorePoint(elm, currentExplore) descending select elm).ToList<UnitModel.Param>();

		return tempList;
	}

	protected override void OnTouchUp(Vector2 pos)
	{
		m_SwipEndPos = pos;
		// Only a touch that started a drag is handled; the end position is recorded either way.
		if (null == m_StartDraggingObject)
		{
			return;
		}
		// The ray uses the UI camera's culling mask combined with its event mask. Its length is
		// rangeDistance when that is positive, otherwise the span between the near and far clip
		// planes.
		Ray ray = Singleton<UIManager>.I.UICamera.camera.ScreenPointToRay(m_SwipEndPos);

		int mask = Singleton<UIManager>.I.UICamera.camera.cullingMask & (int)Singleton<UIManager>.I.UICamera.eventReceiverMask;

		float range = Singleton<UIManager>.I.UICamera.rangeDistance > 0f
		? Singleton<UIManager>.I.UICamera.rangeDistance
		: Singleton<UIManager>.I.UICamera.camera.farClipPlane - Singleton<UIManager>.I.UICamera.camera.nearClipPlane;

		var hits = Physics.RaycastAll(ray, range, mask);
		foreach (var hit in hits)
		{
			// Only hits on objects named with StockUnitWindow count, and a page flip also needs
			// the drag to have started on one.
			if(!hit.collider.gameObject.name.Contains("StockUnitWindow"))
			{
				continue;
			}
			if (m_StartDraggingObject.name.Contains("StockUnitWindow") && hit.collider.gameObject.name.Contains("StockUnitWindow"))
			{
				var move = m_SwipStartPos - m_SwipEndPos;
				// A page flip needs move = start - end to have y at most 100 and |x| above 20.
				// Start (300, 200) and end (150, 210) give move (150, -10), so the next page
				// opens; a negative x opens the previous page.
				if (100 >= move.y && 20 < Mathf.Abs(move.x))
				{
					if (0 > move.x)
					{
						Open(m_Page - 1);
					}
					else
					{
						Open(m_Page + 1);
					}
					// Stops after the first flip so that one swipe moves one page.
					break;
				}
			}
		}
		m_StartDraggingObject = null;

		//ドラッグ中のアイテムを見えない位置に置いておく
		if (m_UnitListItemDummy != null)
		{
			m_UnitListItemDummy.transform.localPosition = new Vector3(1024, 1024, 0);
		}
	}

	#endregion


	//////////////////////////////////////////////////////////////////////////////////
	#region Abstract method impliment

	protected override ConfigModel.Param.SortTypeCharacter SortType
	{
		// Sort type, order and filters are read and written straight through the unit-edit entries
		// in m_CommonSaveData; this object keeps no copy of them.
		get { return Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.unitEditType; }
		set { Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.unitEditType = value; }
	}

	protected override ConfigModel.Param.SortOrder SortOrder
	{
		get { return Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.unitEditOrder; }
		set { Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.unitEditOrder = value; }
	}

	protected override List<ConfigModel.Param.FilterTypeCharacter> FilterTypes
	{
		get { return Singleton<GlobalDataManager>.I.m_CommonSaveData.filter.unitEditFilterTypes; }
		set { Singleton<GlobalDataManager>.I.m_CommonSaveData.filter.unitEditFilterTypes = value; }
	}

	protected override UI_UnitListItem.ParamShowType SelectItemShowType
	{
		// Slot items always show every parameter.
		get { return UI_UnitListItem.ParamShowType.ALL; }
	}

	#endregion



	//////////////////////////////////////////////////////////////////////////////////
	#region public method

	public void SetUserExploreInfo(List<UserExploreModel.Param> list)
	{
		// Stores the reference as given; the lookups below search it each time they run.
		m_UserExploreList = list;
	}

	UserExploreModel.Param GetCurrentUserExplore()
	{
		// Returns null when no entry has the saved exploreDeckNo.
		return m_UserExploreList.Find(v => v.deckNo == Singleton<GlobalDataManager>.I.m_CommonSaveData.exploreDeckNo);
	}

	#endregion


	//////////////////////////////////////////////////////////////////////////////////
	#region protected method impliment

	protected override bool IsValidSelectUnits()
	{
		// Checks the slot array length against m_SlotItems, not how many slots are filled: at
		// least one entry and no more entries than slot items.
		return m_SelectUnits.Length > 0 && m_SelectUnits.Length <= m_SlotItems.Count;
	}


	/// <summary>
	/// エラーコードからダイアログを表示する
	/// </summary>
	/// <param name="error"></param>
	/// <returns>エラーダイアログを表示したときは true を返す</returns>
	protected override bool ShowErrorDialog(UI_UnitSelectList.Error error)
	{
		// Only None skips the dialog. Cases without their own message fall back to the
		// WARN_EDIT_DECK_ENABLE_CHARACTER text, and every error other than None shows a line
		// dialog and returns true.
		string message = null;
		switch (error)
		{
			case Error.None:
				return false;

			case Error.IsItemCard:
				break;

			case Error.IsRune:
				break;

			case Error.IsImmportant:
				break;

			case Error.AlreadyBased:
			case Error.AlreadySelected:
				message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WARN_EDIT_DECK_SELECTED_CHARACTER);
				break;

			case Error.SettingHandUnit:
				message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WARN_EDIT_DECK_ASSIGNED_CHARACTER);
				break;

			case Error.NumLimitOver:
				message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WARN_EDIT_DECK_SELECT_LIMIT);
				break;

			case Error.TutorialLeaderChange:
				break;

			case Error.AlreadyJoined:
				break;

			case Error.StockShortage:
				break;

			case Error.IsExchanged:
				break;

			case Error.IsExclusive:
				break;

			case Error.IsInDeckMember:
				message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.EXPLORE_IN_MAIN_DECK);
				break;
			case Error.IsInExplore:
				break;

			case Error.IsInOtherExploreDeck:
				message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.EXPLORE_OTHER_EXPLORE_DECK);
				break;
			case Error.ExoloreInvalidChara:
				message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.EXPLORE_INVALID_CHARA);
				break;
		}
		if (message == null)
		{
			message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WARN_EDIT_DECK_ENABLE_CHARACTER);
		}
		Singleton<UIManager>.I.CommonUI.OpenLineDialog(message, null);
		return true;
	}

	#endregion


	#region Clear
	public override void Clear()
	{
		// Also destroys any soul board or editor still open, as when Close runs in the middle of
		// an edit.
		base.Clear();
		if(m_UnitEnhanceTree != null)
		{
			Destroy(m_UnitEnhanceTree.gameObject);
		}
		if(weaponEditObject != null)
		{
			Destroy(weaponEditObject);
		}
		if(accessoryEquipObject != null)
		{
			Destroy(accessoryEquipObject);
		}
	}
	#endregion
}
