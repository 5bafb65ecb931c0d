/*
 * Shows the outcome of a gacha draw: characters on panels with their stats and a spinning 3D
 * model, plus present items, which are laid out when there are one to three. Open starts a
 * coroutine that loads the units and requests each card's detail from the server one at a time. It
 * then fills the panels, loads the item models and places them by count. After layout, a callback
 * chain runs the item step, then the rainbow-rune step, then the tutorial prompt. The back and
 * again buttons report false or true through the callback given to Open, and OnDestroy tears down
 * spawned items and tutorial helpers.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System;

public class UI_GachaCharaResult : UIController
{
	public UIButton m_ButtonBack;
	public UIButton m_ButtonOnceMore;
	public UIButton m_ButtonFbShare;

	private int _shareResultId;

	//=================================
	// Character
	//=================================
	[SerializeField]
	private UIPanel characterPanel;

	/// <summary>
	/// Inspector-set widgets for one character panel; the rarity list holds one sprite per star
	/// slot and is filled from the front.
	/// </summary>
	[System.Serializable]
	public class CharaInfo
	{
		public GameObject obj;
		public List<UISprite> rarity;
		public UISprite weaponSprite;
		public UILabel nickName;
		public UILabel name;
		public UILabel hp;
		public UILabel sp;
		public UILabel hit;
		public UILabel atk;
		public UILabel def;
		public UILabel agi;
		public UILabel leaderSkill;
		public UILabel attackSkill;
	}

	/// <summary>
	/// Matched to gachaResult.units by index, so panel i shows unit i.
	/// </summary>
	[SerializeField]
	private List<CharaInfo> charaPanelList;

	//=================================
	// ITEM
	//=================================
	[SerializeField]
	private GameObject itemRoot;

	[SerializeField]
	private GameObject item1Root;
	[SerializeField]
	private UILabel item1Label;

	[SerializeField]
	private GameObject item2Root;
	/// <summary>
	/// When exactly two items are shown, items[i] goes under item2Roots[i] and its count goes into
	/// item2Labels[i]; the three-item arrays work the same way.
	/// </summary>
	[SerializeField]
	private GameObject[] item2Roots = new GameObject[2];
	[SerializeField]
	private UILabel[] item2Labels = new UILabel[2];

	[SerializeField]
	private GameObject item3Root;
	[SerializeField]
	private GameObject[] item3Roots = new GameObject[3];
	[SerializeField]
	private UILabel[] item3Labels = new UILabel[3];

	// ITEM説明ウィンドウのテキスト
	[SerializeField]
	private UILabel itemDescLabel;

	[SerializeField]
	private UILabel m_NumJewelText;
	[SerializeField]
	private GameObject m_NumJewelRoot;
	[SerializeField]
	private UILabel m_LabelCrystalNum;
	[SerializeField]
	private Camera camera3D = null;
	[SerializeField]
	private UISprite m_SpriteBase;
	[SerializeField]
	private UISprite m_SpriteBaseShort;
	[SerializeField]
	private GameObject m_ObjCrystalNum;
	
	[SerializeField]
	public GameObject m_CrystalBanner;
	[SerializeField]
	public GameObject m_GachaCharaStatus;

	public UI_Gacha Owner { get; set; }

	//=================================
	// データ
	//=================================
	private List<Player> charaList = new List<Player>();

	/// <summary>
	/// Built in OpenImp from the present items; Update spins each entry's model and DestroyItems
	/// empties the list.
	/// </summary>
	private List<GetItem> items = new List<GetItem>();

	private GachaExeModel.Param gachaResult;

	/// <summary>
	/// Called with true by OnButtonGacha and false by OnButtonBack.
	/// </summary>
	private System.Action<bool> completeCallback;

	public bool ButtonEnable = true;
	/// <summary>
	/// Gates the dialog branch of OpenDialogItems; the multi-result screen sets it only when the
	/// single result has present items.
	/// </summary>
	public bool ShowDialogEnable = true;
	private bool popRainbowRune;

	//=================================
	// チュートリアル
	//=================================
	UI_SimpleTalk m_SimpleTalk;
	GameObject m_Finger;

	//=================================
	// BGM / SE再生フラグ
	//=================================
	public bool JoinSeEnable;

	/// <summary>
	/// Indexed by weapon type value minus one: type 1 reads index 0 (640), and type 8 reads index
	/// 7, the only different entry (425).
	/// </summary>
	private static float[] CharaScaleTable = {
		640f,
		640f,
		640f,
		640f,
		640f,
		640f,
		640f,
		425f,
	};

	//=================================
	//  ゲーム中処理
	//=================================
	private void OnDestroy()
	{
		// Items, tutorial talk and finger are spawned outside this object's hierarchy or held by
		// reference, so they are removed explicitly here.
		DestroyItems();
		DestroySimpleTalk();
		DestroyFinger(true);
	}

	public void Open(GachaExeModel.Param param, System.Action<bool> onComplete)
	{
		// Runs a collection first, then defers all loading to the coroutine so Open returns at
		// once.
		Util.GCCollect();
		StartCoroutine(OpenImp(param, onComplete));
	}

	IEnumerator OpenImp(GachaExeModel.Param param, System.Action<bool> onComplete)
	{
		// Kept in fields so OpenDialogItems and the button handlers can reach the result and the
		// callback after the coroutine ends.
		this.gachaResult = param;
		this.completeCallback = onComplete;

		List<string> paths = new List<string>();

		if (gachaResult.units.Count > 0)
		{
			// Every unit is loaded up front, before the per-panel loop spawns any of them.
			yield return StartCoroutine(CharacterManager.I.LoadUnitsForGachaResult(gachaResult.units));
			
			for (int i = 0; i < gachaResult.units.Count; ++i)
			{
				UnitModel.Param unit = gachaResult.units[i];

				// Panels are filled in draw order. The loop stops at the first character that has
				// no panel.
				if (i >= charaPanelList.Count)
				{
					break;
				}
				
				CharaInfo info = charaPanelList[i];
				
				// Requests run one at a time in panel order. The skill names come with the detail,
				// so the panel is filled only after this unit's request completes.
				yield return StartCoroutine(RequestDeckCardDetailCoroutine(unit));
				CardModel.Param card = unit.Card;
				
				// Pairs each star sprite with its index and sets only the first card.rarity of
				// them; for example, rarity 3 with five sprites sets indices 0 to 2 and leaves 3
				// and 4 as they were.
				foreach (var rarityObj in info.rarity.Select((v, j) => new { Value = v, Index = j }))
				{
					if (rarityObj.Index >= card.rarity)
					{
						break;
					}
					rarityObj.Value.spriteName = card.GetRaritySpriteName();
				}
				
				info.weaponSprite.spriteName = card.GetWeaponIconSpriteName();
				
				info.nickName.text = card.nickName;
				info.name.text = card.name;
				info.hp.text = unit.HP.ToString();
				info.sp.text = unit.SkilledSP.ToString();
				info.hit.text = unit.Hit.ToString();
				info.atk.text = unit.Atk.ToString();
				info.def.text = unit.Def.ToString();
				info.agi.text = unit.Agi.ToString();
				
				info.leaderSkill.text = card.lsName;
				info.attackSkill.text = card.asName1;
				
				if (info.obj != null)
				{
					// The character stands on the panel's layer, scaled by weapon type (Sword
					// first, RiderLance last), playing its result motion.
					info.obj.SetActive(true);
					Player player = CharacterManager.I.PopGachaResultCharacter(unit, Vector3.zero, Quaternion.identity, info.obj.layer);
					player.StateContext.SetState(null);
					player.transform.parent = info.obj.transform;
					player.transform.localPosition = Vector3.zero;
					// Traced: a weapon type value of 1 gives scale 640 on every axis, and a value
					// of 8 gives 425.
					player.transform.localScale = Vector3.one * CharaScaleTable[(int)card.WeaponType - 1];
					player.transform.localRotation = Quaternion.Euler(0, 180, 0);
					// Only characters actually spawned are counted here, and the emptiness check
					// before asset loading reads this count.
					charaList.Add(player);
				}
			}
		}
		else
		{
			// With no units the whole character panel is hidden, and only items remain.
			characterPanel.gameObject.SetActive(false);
		}

		if (gachaResult.presentItems.Count > 0)
		{
			foreach (var indexedPresentItem in gachaResult.presentItems.Select((v, i) => new { Value = v, Index = i }))
			{
				GachaExeModel.PresentItem presentItem = indexedPresentItem.Value;

				// The order entry with the same item id supplies the count shown for this present.
				GachaExeModel.OrderItem order = gachaResult.order.Find(o => o.iId == presentItem.iId);

				GetItem item = new GetItem();
				item.id = presentItem.iId;
				item.path = ItemModel.GetModelPath(presentItem.iId);
				item.num = order.specialPointNum;
				items.Add(item);
				// Only item models are gathered for the batch load; characters were loaded
				// separately above.
				paths.Add(item.path);
			}
		}
		else
		{
			itemRoot.SetActive(false);
		}

		// check
		if (charaList.Count == 0 && items.Count == 0)
		{
			// Stops before loading assets, opening dialogs or running the tutorial when nothing
			// was spawned and there are no items.
			yield break;
		}

		AssetsModel assets = null;
		// The load completes before the loop below, which reads each model from the results by its
		// path.
		yield return StartCoroutine(ResourceManager.I.LoadAsync(paths, this, (a) => { assets = a; }));

		foreach (GetItem item in items)
		{
			// Each model is moved to the 3D UI layer so it renders with the UI camera setup rather
			// than the default layer.
			item.obj = GameObject.Instantiate(assets.results[item.path].asset) as GameObject;
			Util.SetLayerInChildren(item.obj.transform, "WCAT_UI (3D)");
		}
		
		// Slot index shared by the two- and three-item layouts.
		int idx = 0;
		
		// Only counts 1 to 3 have a layout; any other count activates no root and leaves the
		// instantiated models unparented.
		switch (items.Count)
		{
		case 0:
		{
			// none
			break;
		}
		case 1:
		{
			item1Root.SetActive(true);
			item2Root.SetActive(false);
			item3Root.SetActive(false);
			
			items[0].obj.transform.parent = item1Root.transform;
			items[0].obj.transform.localPosition = Vector3.zero;
			items[0].obj.transform.localRotation = Quaternion.identity;
			// All layouts use the same scale of 500 for item models.
			items[0].obj.transform.localScale = Vector3.one * 500f;

			// A single item shows its count only when above one, while the two- and three-item
			// layouts always show it, for example "x1".
			if (items[0].num > 1)
			{
				item1Label.gameObject.SetActive(true);
				item1Label.text = "x" + items[0].num;
			}
			else
			{
				item1Label.gameObject.SetActive(false);
			}
			
			break;
		}
		case 2:
		{
			item1Root.SetActive(false);
			item2Root.SetActive(true);
			item3Root.SetActive(false);
			
			foreach (GetItem item in items)
			{
				item.obj.transform.parent = item2Roots[idx].transform;
				item.obj.transform.localPosition = Vector3.zero;
				item.obj.transform.localRotation = Quaternion.identity;
				item.obj.transform.localScale = Vector3.one * 500f;
				item2Labels[idx].text = "x" + item.num;
				
				++idx;
			}
			
			break;
		}
		case 3:
		{
			item1Root.SetActive(false);
			item2Root.SetActive(false);
			item3Root.SetActive(true);
			
			foreach (GetItem item in items)
			{
				item.obj.transform.parent = item3Roots[idx].transform;
				item.obj.transform.localPosition = Vector3.zero;
				item.obj.transform.localRotation = Quaternion.identity;
				item.obj.transform.localScale = Vector3.one * 500f;
				item3Labels[idx].text = "x" + item.num;
				
				++idx;
			}
			
			break;
		}
		}

		// Runs in order: item step, then the rainbow-rune step, then the tutorial prompt with the
		// draw's repull count.
		OpenDialogItems((Dialog.Result s) =>
		{
			// Releases the frontal collider before the later steps so their dialogs and buttons
			// can be touched.
			UIManager.I.CommonUI.FrontalCollider = false;
			OpenDialogDescriptRaibowRune(() =>
			{
				TutorialGachaCharaResult(param.repullNum);
			});
		});
	}

	void Update()
	{
		foreach (var item in items)
		{
			// Adds 45 degrees per second of 3D time, so after 2 seconds the angle is 90 degrees.
			item.rotY += 45f * TimeManager.I.DeltaTime3D;

			// The angle still advances for entries without a model.
			if (item.obj == null) continue;
			item.obj.transform.localRotation = Quaternion.Euler(0, item.rotY, 0);
		}
	}

	void OpenDialogItems(System.Action<Dialog.Result> onComplete)
	{
		// Repeats the hide from OpenImp, so the panel stays off when the draw had no units.
		if (gachaResult.units.Count <= 0)
		{
			characterPanel.gameObject.SetActive(false);
		}
		
		itemRoot.SetActive(true);
		
		// The message branch is taken only for one to three items and only when ShowDialogEnable
		// is set.
		if (items.Count > 0 && items.Count <= 3 && ShowDialogEnable)
		{
			string presentStr = string.Empty;
			
			foreach (GachaExeModel.OrderItem order in gachaResult.order)
			{
				GachaExeModel.PresentItem present = gachaResult.presentItems.Find(o => o.iId == order.iId);
				presentStr += string.Format(MessageManager.I.GetMessage(Message.Common_msg.GACHA_GET_ITEM),
				                            present.name, present.text);
			}
			
			if (onComplete != null)
			{
				onComplete(Dialog.Result.None);
			}
		}
		else
		{
			// Both branches call onComplete with Dialog.Result.None, so the chain in OpenImp
			// always continues.
			if(onComplete != null) onComplete(Dialog.Result.None);
		}
	}

	IEnumerator RequestDeckCardDetailCoroutine(UnitModel.Param unit)
	{
		// Cleared only by the success path of RequestDeckCardDetail; on a retried error it stays
		// set until a later attempt succeeds.
		bool isRequest = true;
		RequestDeckCardDetail(
			unit,
			() => {
				isRequest = false;
			}
		);
		// Polls once per frame at end of frame, which turns the callback-based request into
		// something OpenImp can yield on.
		while (isRequest)
		{
			yield return new WaitForEndOfFrame();
		}
	}

	void RequestDeckCardDetail(UnitModel.Param unit, System.Action onComplete)
	{
		DeckUserCardDetailSendParam param = new DeckUserCardDetailSendParam();
		// The request is keyed by the user card id of the drawn unit.
		param.ucId = unit.Card.ucId;
		
		NetworkManager.I.Request<DeckUserCardDetailSendParam, DeckUserCardDetailModel>(
			DeckUserCardDetailModel.URL, param,
			
			// success
			(DeckUserCardDetailModel ret) => {
				App.Network.Error err = ret.Error;
				// A non-default error means the call failed; the user chooses between retrying and
				// leaving to the fatal scene.
				if(err != default(App.Network.Error)) {
					UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (Dialog.Result sel) =>
					                                {
						if(sel == Dialog.Result.Yes)
						{
							// A retry passes the same unit and callback, so the waiting coroutine
							// resumes once any attempt succeeds.
							RequestDeckCardDetail(unit, onComplete);
						}
						else
						{
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					});
				} else {
					UIManager.I.CommonUI.FrontalCollider = false;
					
					// The detail is added into the unit's card, which is where the skill names
					// read by OpenImp come from.
					unit.Card += ret.result.cardDetail;
					
					if(onComplete != null) {
						onComplete();
					}
				}
			}
			);
	}

	public void RefreshCrystalNum()
	{
		// Formats the player's current crystal count into the localized holding message.
		m_LabelCrystalNum.text = string.Format(MessageManager.I.GetMessage(Message.Common_msg.GACHA_HOLD_CRYSTAL), GlobalDataManager.I.m_Player.status.crystal);
	}
	
	UI_SimpleTalk CreateSimpleTalk(GameObject parent)
	{
		// Destroys any earlier instance first, so m_SimpleTalk tracks at most one talk window.
		DestroySimpleTalk();
		GameObject obj = GameObject.Instantiate(Resources.Load("UI/Prefabs/UI_SimpleTalk")) as GameObject;
		obj.transform.parent = parent.transform;
		obj.transform.localScale = Vector3.one;
		m_SimpleTalk = obj.GetComponent<UI_SimpleTalk>();
		return m_SimpleTalk;

	}

	/// <summary>
	/// Destroying the models and then clearing the list leaves nothing for Update to rotate.
	/// </summary>
	void DestroyItems()
	{
		foreach (var item in items)
		{
			if (item.obj != null)
			{
				Destroy(item.obj);
				item.obj = null;
			}
		}
		items.Clear();

	}
	void DestroySimpleTalk()
	{
		if (m_SimpleTalk != null)
		{
			Destroy(m_SimpleTalk.gameObject);
			m_SimpleTalk = null;
		}
	}

	public void TutorialGachaCharaResult(int repullNum)
	{
		// Runs only for the tutorial gacha when automatic map-gacha pulling is off; any other
		// gacha returns without a prompt.
		if(GlobalDataManager.I.m_Environment.autoPullMapGacha == false && Owner.CurrentGachaMaster.Id == GachaMaster.GACHA_INDEX.TUTORIAL)
		{
			// An unlimited repull count asks without a count, while a positive count appends how
			// many pulls remain, for example 2.
			if(repullNum == GachaExeModel.TUTORIAL_REPULL_INFINITE)
			{
				UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo,
				                                MessageManager.I.GetMessage(Message.Common_msg.TUTORIAL_GACHA_PULL_AGAIN),
				                                (Dialog.Result sel) => 
				                                {
					if(sel == Dialog.Result.Yes)
					{
						// Yes pulls again through the completion callback with true; No leaves the
						// finger on the back button.
						OnButtonGacha();
					}
					else
					{
						CreateFinger(m_ButtonBack.gameObject);
					}
				}
				, false);
			}
			else if(repullNum > 0)
			{
				UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, MessageManager.I.GetMessage(Message.Common_msg.TUTORIAL_GACHA_PULL_AGAIN)
				                                + string.Format(MessageManager.I.GetMessage(Message.Common_msg.TUTORIAL_GACHA_PULL_AGAIN_TIMES), repullNum),
				                                (Dialog.Result sel) => 
				                                {
					if(sel == Dialog.Result.Yes)
					{
						OnButtonGacha();
					}
					else
					{
						CreateFinger(m_ButtonBack.gameObject);
					}
				}
				, false);
			}
			else
			{
				// With no repulls left, the finger goes straight to the back button without a
				// dialog.
				CreateFinger(m_ButtonBack.gameObject);
			}
		}
	}

	/// <summary>
	/// Clears the saved first-rainbow flag when popRainbowRune is set and the flag is still on;
	/// onComplete runs in both cases.
	/// </summary>
	public void OpenDialogDescriptRaibowRune(System.Action onComplete)
	{
		if(popRainbowRune && GlobalDataManager.I.m_CommonSaveData.hasFirstRainbow)
		{
			GlobalDataManager.I.m_CommonSaveData.hasFirstRainbow = false;
			onComplete();
		}
		else
		{
			onComplete();
		}
	}

	void OnButtonBack()
	{
		if(this.completeCallback != null) this.completeCallback(false);
	}

	void OnButtonGacha()
	{
		if(this.completeCallback != null) this.completeCallback(true);
	}
	
	void OnButtonShare()
	{
		if(this.completeCallback != null) Native.ShareToFacebook(FacebookUserShareModel.ShareType.NEW_CHARACTER, _shareResultId);
	}
	
	/// <summary>
	/// Per-item display state: model path for the batch load, count for the label, spawned model,
	/// and its current spin angle.
	/// </summary>
	private class GetItem
	{
		public int id;
		public string path;
		public int num;
		public GameObject obj;
		public float rotY;
	}
}
