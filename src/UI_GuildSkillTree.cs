/*
 * Builds and drives the guild skill board: Open creates the menu and starts an asset load, whose
 * callback spawns the start gem and fetches the tree, and only then creates one item and one
 * floating label per skill, links each item to its prerequisite and plays the appear tweens.
 * m_Skills holds the server's latest list and is replaced by both the list request and the apply
 * request, which also write the player's guild bonus fields into GlobalDataManager. Each frame,
 * Update sends a pulse wave across the items, passes the zoom level to the labels and keeps the 3D
 * camera aimed at the board, while pinches move that camera along z. A failed load or request
 * offers a retry and otherwise leaves for the fatal scene.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UI_GuildSkillTree : UIController {
	/// <summary>
	/// Raised at the start of Open, and in Close after the menu has closed; being static, its
	/// listeners hear every tree instance.
	/// </summary>
	public static Action OnGuildSkillTreeShowing;
	public static Action OnGuildSkillTreeClosing;

	[SerializeField] UnityEngine.Camera m_2DCamera;
	[SerializeField] UnityEngine.Camera m_CharaCamera;
	[SerializeField] UIPanel m_ItemList;
	[SerializeField] Camera m_Camera;
	[SerializeField] GameObject m_StartGem;
	[SerializeField] UISprite m_SpriteCenter;

	public Action m_OnClose;
	public GuildInfoModel.Param m_GuildBaseInfo;
	public GameObject m_StartItem;
	public UI_GuildSkillTreeMenu m_Menu;
	/// <summary>
	/// Filled only by the load callback, in m_Skills order; getAutoLevelUpItem and the prerequisite
	/// links search it by skill no.
	/// </summary>
	[HideInInspector] public List<UI_GuildSkillTreeItem> m_GuildSkillTreeItems = new List<UI_GuildSkillTreeItem>();
	/// <summary>
	/// One label per item, created alongside it in the same order and parented under labelRoot
	/// rather than under the item.
	/// </summary>
	List<UI_GuildSkillTreeItemLabel> m_GuildSkillTreeItemLabels = new List<UI_GuildSkillTreeItemLabel>();
	public List<GuildSkillTreeListModel.Skill> m_Skills = new List<GuildSkillTreeListModel.Skill>();
	public float m_TestPinchThreshold = 1;
	/// <summary>
	/// Scales both skill positions and the background circles; positions also get a further 0.9, so
	/// a skill at pos (100,0,0) lands at about (119.97,0,0).
	/// </summary>
	private float baseScale = 1.333f;
	public UITexture[] bgCircles = new UITexture[4];
	public Material[] closeMaterials = new Material[7];
	public Material[] openMaterials = new Material[7];
	public UIScrollView m_uiScrollView;
	public UIPanel m_uiScrollViewPanel;
	public GameObject labelRoot;
	
	/// <summary>
	/// Pinch zoom range for the 3D camera's local z, where -300 is the nearest point and -1850 the
	/// farthest.
	/// </summary>
	private float m_TestZoomMaxZ = -300;
	private float m_TestZoomMinZ = -1850;
	private Vector3 lookPosition = Vector3.zero;

	public static Color stockStringColor = new Color (0.4196078f, 0.3333333f, 0.2039216f, 1);

	/// <summary>
	/// Subscribes to a static pinch event; OnDestroy must remove the handler or the event keeps
	/// calling into a destroyed component.
	/// </summary>
	void Awake() {
		Gesture.onPinchE += OnPinch;
	}

	void OnDestroy() {
		Gesture.onPinchE -= OnPinch;
		if(m_Menu != null) {
			// The menu is parented under the 2D camera, not under this object, so it is not
			// destroyed with the tree and has to be removed here.
			GameObject.Destroy (m_Menu.gameObject);
			m_Menu = null;
		}
		foreach (UI_GuildSkillTreeItem item in m_GuildSkillTreeItems) {
			GameObject.Destroy (item.gameObject);
		}
		m_GuildSkillTreeItems.Clear ();
		// Assets loaded with this object as owner are released only while the ResourceManager
		// singleton is still valid.
		if (Singleton<ResourceManager>.IsValid()) {
			Singleton<ResourceManager>.I.Unload (this);
		}
		m_StartItem = null;
		m_Menu = null;
		m_OnClose = null;
	}

	/// <summary>
	/// m_Menu stays null until this runs, so Close and RequestGuildSkillTreeApply must not be
	/// called before it.
	/// </summary>
	public void Open(GuildInfoModel.Param guildBaseInfo) {
		if (OnGuildSkillTreeShowing != null) {
			OnGuildSkillTreeShowing.Invoke ();
		}
		// Dragging stays off until the load callback has built every item and turns it back on.
		this.m_uiScrollView.enabled = false;
		GameObject menu = GameObject.Instantiate(Resources.Load("UI/Prefabs/GuildSkillTree/UI_GuildSkillTreeMenu")) as GameObject;
		m_Menu = menu.GetComponent<UI_GuildSkillTreeMenu>();
		m_Menu.transform.parent = m_2DCamera.transform;
		m_Menu.transform.localPosition = Vector3.zero;
		m_Menu.transform.localRotation = Quaternion.identity;
		m_Menu.transform.localScale = Vector3.one;
		// Kept hidden until the tree list arrives; the load callback activates and opens it.
		m_Menu.gameObject.SetActive(false);
		m_GuildBaseInfo = guildBaseInfo;
		iTween.ScaleTo(this.gameObject, iTween.Hash("scale", Vector3.one,"time",0.5f));
		m_ItemList.transform.localScale = Vector3.zero;
		iTween.ScaleTo(m_ItemList.gameObject, iTween.Hash("scale", Vector3.one,"time",0.5f));

		// The gem models that UI_GuildSkillTreeItem.Setup later instantiates under the same asset
		// names.
		List<string> paths = new List<string> ();
		paths.Add(AssetModel.SoulBoard.GetAssetPath("AgiGem_v2"));
		paths.Add(AssetModel.SoulBoard.GetAssetPath("AtkGem_v2"));
		paths.Add(AssetModel.SoulBoard.GetAssetPath("ComboGem_v2"));
		paths.Add(AssetModel.SoulBoard.GetAssetPath("DefGem_v2"));
		paths.Add(AssetModel.SoulBoard.GetAssetPath("gem"));
		paths.Add(AssetModel.SoulBoard.GetAssetPath("HitGem_v2"));
		paths.Add(AssetModel.SoulBoard.GetAssetPath("HPGem_v2"));
		paths.Add(AssetModel.SoulBoard.GetAssetPath("SkillGem_v2"));
		paths.Add(AssetModel.SoulBoard.GetAssetPath("SPGem_v2"));
		LoadResources( paths );
		
		// Restarts the pulse wave so it begins at phase zero on every opening.
		timer = 0;
	}

	/// <summary>
	/// Accumulated DeltaTime3D since Open; sets the pulse phase in Update.
	/// </summary>
	float timer = 0;
	private void LoadResources( List<string> paths ){
		// The callback captures paths, so Yes on the error dialog retries exactly the same list,
		// and No leaves for the fatal scene.
		Singleton<ResourceManager>.I.LoadAsyncRequest(paths, this, delegate(AssetsModel assets){
			if(assets.Error != App.Network.Error.ERR_None){
				Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, assets.Error, (sel) => { 
					if(sel==Dialog.Result.Yes){
						LoadResources( paths );
					}else{
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
				return;
			}
			this.m_StartItem = GameObject.Instantiate(m_StartGem) as GameObject;
			m_StartItem.transform.parent = m_ItemList.transform;
			m_StartItem.transform.localScale = Vector3.zero;
			m_StartItem.transform.localPosition = Vector3.zero;
			iTween.ScaleTo(m_StartItem.gameObject,iTween.Hash("scale",Vector3.one,"time",0.5f,"easetype",iTween.EaseType.easeOutBack));

			// Runs once per successful load, leaving each circle at 1.333 times its authored
			// scale.
			foreach(UITexture back in bgCircles ){
				back.transform.localScale *= baseScale;
			}

			GuildSkillTreeListSendParam sendParam = new GuildSkillTreeListSendParam();
			sendParam.boardNo = 1;
			RequestGuildSkillTreeList (sendParam, () => {
				// The response can arrive after the screen is gone; Unity's null check on the
				// destroyed panel stops the build in that case.
				if (m_ItemList == null) {
					return;
				}

				m_Menu.gameObject.SetActive (true);
				m_Menu.Open (this, m_2DCamera, m_GuildBaseInfo);

				foreach (GuildSkillTreeListModel.Skill skill in m_Skills) {
					// A skill with learnStatus 0 gets no item and no label.
					if (skill.learnStatus == 0) {
						continue;
					}

					GameObject item = GameObject.Instantiate (Resources.Load ("UI/Prefabs/GuildSkillTree/UI_GuildSkillTreeItem")) as GameObject;
					item.transform.parent = m_ItemList.transform;
					item.transform.localScale = Vector3.zero;
					item.transform.localPosition = skill.pos * baseScale * 0.9f;

					UI_GuildSkillTreeItem skillItem = item.GetComponent<UI_GuildSkillTreeItem> ();
					skillItem.m_ParentTree = this;
					skillItem.m_OnClick = (UI_GuildSkillTreeItem i) => {
						m_Menu.OpenDetail (i, false);
					};
					// m_ParentTree must be set before Setup, because Setup passes it on to the
					// gem.
					skillItem.Setup (skill, m_Camera);
					m_GuildSkillTreeItems.Add (skillItem);

					// Labels sit in the 2D UI under labelRoot and follow their item by projection
					// every frame, so item and label are linked both ways here.
					var labelGO = GameObject.Instantiate (Resources.Load ("UI/Prefabs/GuildSkillTree/UI_GuildSkillTreeItemLabel")) as GameObject;
					var label = labelGO.GetComponent<UI_GuildSkillTreeItemLabel> ();
					label.transform.parent = labelRoot.transform;
					label.transform.localPosition = Vector3.zero;
					label.transform.localScale = Vector3.one;

					skillItem.m_Label = label;
					label.parentCamera = m_2DCamera;
					label.parent = skillItem;
					label.text.text = skill.effectTypeName;

					m_GuildSkillTreeItemLabels.Add (label);
				}

				// Prev設定
				foreach (UI_GuildSkillTreeItem item in m_GuildSkillTreeItems) {
					// Linking runs only after every item exists, because a prerequisite may come
					// later in the list. prevNo 0 draws the line to the centre sprite, a positive
					// prevNo draws it to the matching item, and an unmatched or negative prevNo
					// leaves the line end unset.
					if (item.m_Skill.prevNo == 0) {
						item.SetPrevPoint (m_SpriteCenter.transform);
					} else if (item.m_Skill.prevNo > 0) {
						UI_GuildSkillTreeItem hitItem = m_GuildSkillTreeItems.Find (i => {
							return i.m_Skill.no == item.m_Skill.prevNo;
						});
						if (hitItem != null) {
							item.SetPrevItem (hitItem);
						}
					}
				}

				// Appear
				int counter = 0;
				foreach (UI_GuildSkillTreeItem item in m_GuildSkillTreeItems) {
					// Items and their lines start flat. Item i scales in after i*0.01s, so the
					// 50th starts at 0.49s, and iTween then calls OnCompleteAppear on that item to
					// grow its line.
					item.transform.localScale = Vector3.zero;
					item.m_SimpleLine.transform.localScale = new Vector3 (1, 0, 1);
					iTween.ScaleTo (item.gameObject, iTween.Hash ("scale", Vector3.one, "time", 0.2f, "delay", counter * 0.01f, "oncomplete", "OnCompleteAppear"));
					counter++;
				}

				this.m_uiScrollView.enabled = true;
			});
		}, true, false, true);
	}

	/// <summary>
	/// Rebinds existing items to the Skill objects of a newer m_Skills, such as after an apply. It
	/// expects every skill with a nonzero learnStatus to already have an item from the first load,
	/// and it relinks only positive prevNo values, so items with prevNo 0 keep their centre link.
	/// </summary>
	public void SetUpTreeItems(){
		foreach (var skill in m_Skills) {
			if (skill.learnStatus == 0) {
				continue;
			}
			var skillItem = m_GuildSkillTreeItems.Find (i => {
				return i.m_Skill.no == skill.no;
			});
			skillItem.Setup(skill, m_Camera);

			// Prev設定
			if (skillItem.m_Skill.prevNo > 0) {
				UI_GuildSkillTreeItem hitItem = m_GuildSkillTreeItems.Find (i => {
					return i.m_Skill.no == skillItem.m_Skill.prevNo;
				});
				if (hitItem != null) {
					skillItem.SetPrevItem (hitItem);
				}
			}
		}
	}

	/// <summary>
	/// With y zeroed, the tree moves only in x and z, and the scroll panel's clip offset becomes
	/// the negated x with a y of 0.
	/// </summary>
	public void FocusPosition(Vector3 position){
		position.y = 0;
		this.transform.localPosition = position;
		this.m_uiScrollViewPanel.clipOffset = new Vector2(-position.x,-position.y);
	}

	/// <summary>
	/// Refreshes only the lock icons, so each item's Skill must already be current, for example
	/// through SetUpTreeItems.
	/// </summary>
	public void UpdateViewAll() {
		foreach( var item in m_GuildSkillTreeItems ){
			item.UpdateView();
		}
	}

	/// <summary>
	/// The menu closes first, then the static listeners run, then the caller's m_OnClose; nothing
	/// here destroys the object.
	/// </summary>
	public void Close() {
		m_Menu.Close();
		if (OnGuildSkillTreeClosing != null) {
			OnGuildSkillTreeClosing.Invoke ();
		}
		if (m_OnClose != null) {
			m_OnClose();
		}
	}

	/// <summary>
	/// On success, m_Skills and the player's guild bonus fields are replaced before onComplete
	/// runs, so the callback sees fresh data. Any error offers a retry with the same sendParam;
	/// declining leaves for the fatal scene, and onComplete never runs.
	/// </summary>
	private void RequestGuildSkillTreeList (GuildSkillTreeListSendParam sendParam, Action onComplete) {
		Singleton<NetworkManager>.I.Request<GuildSkillTreeListSendParam, GuildSkillTreeListModel>(GuildSkillTreeListModel.URL, sendParam, ret =>
		{
			App.Network.Error Error = ret.Error;
			
			if(Error != App.Network.Error.ERR_None){
				Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, ret.Error, (s) => { 
					if(s==Dialog.Result.Yes){
						RequestGuildSkillTreeList(sendParam, onComplete);
					}else{
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
				return;
			}
			
			m_Skills = ret.result.skillTree;
			Singleton<GlobalDataManager>.I.m_Player.guildAddParam = ret.result.guildAddParam;
			Singleton<GlobalDataManager>.I.m_Player.guildAddQuestBonus = ret.result.guildAddQuestBonus;
			
			if (onComplete != null) {
				onComplete ();
			}
		}, string.Empty);
	}

	/// <summary>
	/// FrontalCollider is raised for the whole exchange and lowered on each path that finishes it.
	/// The four skill errors show an OK dialog and report false, while any other error keeps it
	/// raised across retries. On success the guild level, stock items and bonuses are updated, the
	/// menu shows the new level, and onComplete receives isSkillLearn; items are not rebound here,
	/// which is left to SetUpTreeItems.
	/// </summary>
	public void RequestGuildSkillTreeApply(GuildSkillTreeApplySendParam sendParam, Action<bool> onComplete) {
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request<GuildSkillTreeApplySendParam, GuildSkillTreeApplyModel>(GuildSkillTreeApplyModel.URL, sendParam, ret =>
		{
			App.Network.Error Error = ret.Error;
			
			switch(Error){
			case App.Network.Error.ERR_SKILL_UPDATE_ERROR:
			case App.Network.Error.ERR_SKILL_LEARN_SKILL:
			case App.Network.Error.ERR_SKILL_NOT_LEARN:
			case App.Network.Error.ERR_SKILL_NOT_ENOUGH_ITEM:
				Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, ret.Error, (r) => { 
					Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
					if( onComplete != null ) {
						onComplete(false);
					}
				});
				break;
			default:
				if(Error != App.Network.Error.ERR_None){
					Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, ret.Error, (s) => { 
						if(s==Dialog.Result.Yes){
							RequestGuildSkillTreeApply(sendParam, onComplete);
						}else{
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					});
					break;
				}
				Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
				m_Skills = ret.result.skillTree;
				m_GuildBaseInfo.level = ret.result.guildLevel;
				Singleton<GlobalDataManager>.I.m_Player.stockItems = ret.result.items;
				Singleton<GlobalDataManager>.I.m_Player.guildAddParam = ret.result.guildAddParam;
				Singleton<GlobalDataManager>.I.m_Player.guildAddQuestBonus = ret.result.guildAddQuestBonus;
				
				m_Menu.m_GuildLevelLabel.text = m_GuildBaseInfo.level.ToString();
				m_Menu.UpdateGuildData(m_GuildBaseInfo);
				
				if (onComplete != null) {
					onComplete(ret.result.isSkillLearn);
				}
				break;
			}
		}, string.Empty);
	}

	/// <summary>
	/// s is the pinch size as a share of screen width, applied to the whole 1550-unit zoom range
	/// and negated. For example, magnitude 108 on a 1080-wide screen gives s 0.1 and dz -155,
	/// moving the camera from z -800 to -955; the result is clamped to [-1850, -300].
	/// </summary>
	void OnPinch(PinchInfo info) {
		float pinch_mag = info.magnitude;
		float s = pinch_mag / (float)Screen.width;

		float dz = (m_TestZoomMaxZ - m_TestZoomMinZ) * s * -1;

		float z = this.m_Camera.transform.localPosition.z;
		float new_z = Mathf.Clamp(z + dz, m_TestZoomMinZ, m_TestZoomMaxZ);
		Vector3 new_pos = this.m_Camera.transform.localPosition;
		new_pos.z = new_z;
		this.m_Camera.transform.localPosition = new_pos;
	}
	
	void Update() {
		timer += Singleton<TimeManager>.I.DeltaTime3D;
		// timer/5 is the number of full 360-degree turns, so rate completes one sine cycle every 5
		// units of accumulated time and swings between -2048 and 2048; at timer 1.25 the angle is
		// 90 degrees and rate is 2048.
		float rate = Mathf.Sin (Mathf.Deg2Rad * (timer/5.0f) * 360) * 512 * 4;
		
		foreach (UI_GuildSkillTreeItem item in m_GuildSkillTreeItems) {
			item.SetDistancePalse(rate);
		}

		// This range is narrower than the pinch clamp: z -300 gives zoomRate 1, -1400 gives 0, and
		// the farthest pinch position, -1850, gives about -0.41.
		float zoomMaxZ = -300;
		float zoomMinZ = -1400;
		float zoomRate = (this.m_Camera.transform.localPosition.z - zoomMinZ)/(zoomMaxZ - zoomMinZ);
		foreach (var l in m_GuildSkillTreeItemLabels) {
			l.SetZoomRate( zoomRate);
			l.SetLookPos( this.m_Camera.transform.position );
		}

		lookPosition = this.transform.position;
		// Re-aimed every frame so the camera keeps facing the board's origin however pinch and
		// FocusPosition have moved things.
		this.m_Camera.transform.LookAt(lookPosition);
	}

	public void PreviewItem(UI_GuildSkillTreeItem item) {
		m_Menu.PreviewItem (item);
	}

	/// <summary>
	/// Pressing on the board closes the menu's details and drops the labels to zero scale through
	/// scaleEnd until release.
	/// </summary>
	void OnPressScroll(GameObject buttonObj){
		this.m_Menu.CloseDetails ();
		HideLabels ();
	}
	void OnReleaseScroll(GameObject buttonObj){
		ShowLabels ();
	}
	void HideLabels(){
		foreach (var l in m_GuildSkillTreeItemLabels) {
			l.scaleEnd = 0f;
		}
	}
	void ShowLabels(){
		foreach (var l in m_GuildSkillTreeItemLabels) {
			l.scaleEnd = 1f;
		}
	}

	/// <summary>
	/// Opens the detail of the first learnable item, if there is one; when the tutorial checks pass
	/// it first calls DestroyFinger(true).
	/// </summary>
	public void AutoLevelUp() {
		UI_GuildSkillTreeItem item = getAutoLevelUpItem();
		if (item != null) {
			if (!Singleton<GlobalDataManager>.I.m_Tutorial.IsSoulBoradEnd() && Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial("unit_soulboard_learn_start")) {
				DestroyFinger(true);
			}
			m_Menu.OpenDetail(item, false);
		}
	}

	/// <summary>
	/// Returns the first item in creation order whose prerequisite check passes, whose cost is
	/// covered by stock, and whose LearnStatus is not Learned; returns null if no item qualifies.
	/// </summary>
	public UI_GuildSkillTreeItem getAutoLevelUpItem() {
		foreach (UI_GuildSkillTreeItem item in m_GuildSkillTreeItems) {
			bool canLevelUp = IsPrevItemLearned(item) && IsEnoughRune(item) && item.m_Skill.LearnStatus != GuildSkillTreeListModel.Skill.LearnStatusIndex.Learned;
			if (canLevelUp) {
				return item;
			}
		}
		return null;
	}

	/// <summary>
	/// An item with no linked prerequisite counts as open, including one whose prevNo matched no
	/// item; otherwise the prerequisite must have learnStatus 2.
	/// </summary>
	public bool IsPrevItemLearned(UI_GuildSkillTreeItem item) {
		if (item.m_PrevItem == null) {
			return true;
		}
		return item.m_PrevItem.m_Skill.learnStatus == 2;
	}

	/// <summary>
	/// Each cost entry is compared with the stock entry of the same iId, and a missing stock entry
	/// counts as 0, so a cost of 3 against a stock of 2 fails. An empty cost list passes.
	/// </summary>
	public bool IsEnoughRune(UI_GuildSkillTreeItem item) {
		List<ItemModel.Param> costs = item.m_Skill.learnCost.items;
		foreach (ItemModel.Param cost in costs) {
			ItemModel.Param stock = Singleton<GlobalDataManager>.I.m_Player.stockItems.Find(i => {
				return i.iId == cost.iId;
			});
			int stockNum = stock == null ? 0 : stock.num;
			if (stockNum < cost.num) {
				return false;
			}
		}
		return true;
	}
}
