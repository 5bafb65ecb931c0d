/*
 * Shows a multi-draw gacha result as a grid of list items, one per configured icon slot, and opens
 * a single-result screen for a tapped entry. Open builds the list and sets the eleven-draw label
 * and jewel digits from the current gacha master. It then refreshes the crystal count, fades in
 * and reports how many characters joined. Tapping an item instantiates UI_GachaCharaResult under
 * this object with a one-order result, hiding the list and buttons until that screen's callback
 * restores them and destroys it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class UI_GachaCharaResultMulti : MonoBehaviour {

	[Serializable]
	public class DigitSprite
	{
		[SerializeField]
		public UISprite m_Sprite;
		[SerializeField]
		public UISprite m_SpriteShadow;
		private int num;
		private bool enable;

		/// <summary>
		/// Sets both sprite names from the digit; for example, 7 selects "txt_7" and
		/// "txt_7_shadow".
		/// </summary>
		public int Num
		{
			get {
				return num;
			}
			set {
				num = value;
				if(m_Sprite != null)
				{
					m_Sprite.spriteName = string.Format("txt_{0}", num);
				}
				if(m_SpriteShadow != null)
				{
					m_SpriteShadow.spriteName = string.Format("txt_{0}_shadow", num);
				}
			}
		}

		/// <summary>
		/// Shows or hides the digit sprite and its shadow together.
		/// </summary>
		public bool Enable
		{
			get {
				return enable;
			}
			set {
				enable = value;
				if(m_Sprite != null)
				{
					m_Sprite.gameObject.SetActive(enable);
				}
				if(m_SpriteShadow != null)
				{
					m_SpriteShadow.gameObject.SetActive(enable);
				}
			}
		}
	}
	/// <summary>
	/// Shows a number with one DigitSprite per place, least significant first.
	/// </summary>
	[Serializable]
	public class NumSprite
	{
		[SerializeField]
		public List<DigitSprite> digitList;
		
		private int num;
		
		public int Num
		{
			get {
				return num;
			}
			set {
				num = value;
				if(digitList != null)
				{
					int tmp = num;
					for(int i=0; i<digitList.Count; ++i)
					{
						// Traced for 305 with four digits: slot 0 shows 5, slot 1 shows 0, slot 2
						// shows 3, and slot 3 is hidden because nothing remains. Slot 0 always
						// shows, so 0 displays as a single 0, and places beyond the list are
						// dropped, so 12345 shows 2345.
						if(i != 0 && tmp == 0)
						{
							digitList[i].Enable = false;
							continue;
						}
						
						int digitNum = tmp % 10;
						digitList[i].Enable = true;
						digitList[i].Num = digitNum;
						tmp /= 10;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Must be assigned before Open, because SetupButtonSprite reads its current gacha master
	/// without a null check.
	/// </summary>
	public UI_Gacha Owner { get; set; }

	/// <summary>
	/// One list item is created under each entry, and entry i shows result.order[i].
	/// </summary>
	[SerializeField]
	private List<GameObject> m_ObjIconsParent;
	
	[SerializeField]
	public UIButton m_ButtonBack;
	[SerializeField]
	public UIButton m_ButtonOnceMore;
	[SerializeField]
	public UIButton m_ButtonFbShare;
	
	private int _shareResultId;
	
	[SerializeField]
	public GameObject m_CharaListRoot;
	[SerializeField]
	public GameObject m_ButtonRoot;
	
	[SerializeField]
	NumSprite m_NumJewel;
	[SerializeField]
	private UISprite m_SpriteRenzokuEleven;
	[SerializeField]
	private UILabel m_LabelCrystalNum;
	
	/// <summary>
	/// Holds every created list item, including hidden ones for slots beyond the order count.
	/// </summary>
	private List<UI_GachaCharaResultMultiListItem> m_ListItem = new List<UI_GachaCharaResultMultiListItem>();
	
	Action<bool> completeCallback;
	/// <summary>
	/// The single-result screen currently open, if any; at most one exists at a time.
	/// </summary>
	private UI_GachaCharaResult m_CharaResult;
	
	public void Open(GachaExeModel.Param result, Action<bool> onComplete)
	{
		// Blocks input while the list is built, and is released at the end of Open.
		UIManager.I.CommonUI.FrontalCollider = true;
		
		this.completeCallback = onComplete;
		// The share button starts hidden and is shown only if CreateCharaList finds a qualifying
		// card.
		if(m_ButtonFbShare != null)
		{
			m_ButtonFbShare.gameObject.SetActive(false);
		}

		CreateCharaList(result);

		SetupButtonSprite();
		
		RefreshCrystalNum();
		
		SoundManager.I.Play(SoundManager.BGM.Menu, true, null);
		
		float duration = 0.3f;
		TransitionManager.I.FadeIn(0, duration, null);
		
		// The join message is shown only when the draw contains characters, with their count
		// filled in.
		if(result.units.Count > 0)
		{
			UIManager.I.CommonUI.OpenDialog(
				Dialog.Type.OK, string.Format(MessageManager.I.GetMessage(Message.Common_msg.GACHA_JOIN_MULTIPLE), result.units.Count), null, false);
		}
		
		UIManager.I.CommonUI.FrontalCollider = false;
	}

	void CreateCharaList(GachaExeModel.Param result)
	{
		if(m_ObjIconsParent == null)
		{
			return;
		}

		foreach (var data in m_ObjIconsParent.Select((v, i) => new {Value = v, Index = i}))
		{
			GameObject prefab = GameObject.Instantiate(Resources.Load("UI/Prefabs/UI_GachaCharaResultMultiListItem")) as GameObject;
			UI_GachaCharaResultMultiListItem item = prefab.GetComponent<UI_GachaCharaResultMultiListItem>();
			prefab.transform.parent = data.Value.transform;
			prefab.transform.localPosition = Vector3.zero;
			prefab.transform.localScale = Vector3.one;

			m_ListItem.Add(item);

			// Slots beyond the number of orders are hidden but still kept in m_ListItem.
			if(result.order.Count <= data.Index)
			{
				item.gameObject.SetActive(false);
				continue;
			}
			item.gameObject.SetActive(true);

			GachaExeModel.OrderItem order = result.order[data.Index];

			//持ってるカードか
			GachaExeModel.PresentItem present = null;
			present = result.presentItems.Find(o => o.iId == order.iId);
			// A matching present item means the entry is an item; without one, the card is looked
			// up in the player's stock by card id.
			bool isCardFind = (null == present ? true : false);
			
			CardModel.Param userCard = null;

			if(isCardFind)
			{
				userCard = GlobalDataManager.I.m_Player.stockCards.Find(o => o.cId == order.cId);
			}
			else
			{
				userCard = new CardModel.Param();
				userCard = order.card;
			}

			// Builds a one-order result so the detail screen shows only this entry.
			GachaExeModel.Param param = new GachaExeModel.Param();
			param.order.Add(order);
			param.userCards.Add(userCard);
			if(present != null)
			{
				param.presentItems.Add(present);
			}
			else
			{
				// Only the first deck is searched for the unit holding this card.
				foreach (DeckModel.Param deck in GlobalDataManager.I.m_Player.decks)
				{
					UnitModel.Param unit = deck.units.Find(o => o.Card.cId == order.cId);
					param.units.Add(unit);
					break;
				}
			}

			if (item != null)
			{
				item.Open(userCard, present, (UnitItem) =>
				          {
					// Tapping the list item opens the detail screen for this entry's one-order
					// result.
					OpenGachaCharaResult(param);
				}
				);
			}
			
			// フェイスブックシェア準備
			if (userCard.rarity >= 4 && present == null && this.m_ButtonFbShare != null)
			{
				// Characters of rarity 4 or higher can be shared; if several qualify, the last one
				// in order sets the share id.
				this.m_ButtonFbShare.gameObject.SetActive(true);
				_shareResultId = userCard.cardId;
			}
		}
	}
	
	void OpenGachaCharaResult(GachaExeModel.Param result)
	{
		// Removes any previous detail screen before creating a new one.
		CloseGachaCharaResult();
		
		if(m_ButtonRoot != null)
		{
			m_ButtonRoot.gameObject.SetActive(false);
		}
		if(m_CharaListRoot != null)
		{
			m_CharaListRoot.gameObject.SetActive(false);
		}
		
		string prefabPath = "UI/Prefabs/Gacha/UI_GachaCharaResult";
		GameObject prefab = Resources.Load(prefabPath) as GameObject;
		
		GameObject go = GameObject.Instantiate(prefab) as GameObject;
		go.transform.parent = transform;

		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = Vector3.one;
		go.transform.localRotation = Quaternion.identity;
		
		UI_GachaCharaResult ctr = go.GetComponent<UI_GachaCharaResult>();
		ctr.Owner = Owner;
		// The detail screen's own buttons are disabled, and its item dialog step is enabled only
		// when this entry is an item.
		ctr.ButtonEnable = false;
        ctr.ShowDialogEnable = result.presentItems.Count > 0;
		ctr.JoinSeEnable = true;

		// Both outcomes restore the list and buttons and destroy the detail screen; the bool is
		// ignored.
		ctr.Open(result, (ret) =>
		         {
					if(m_ButtonRoot != null)
					{
				        m_ButtonRoot.gameObject.SetActive(true);
					}
					if(m_CharaListRoot != null)
					{
						m_CharaListRoot.gameObject.SetActive(true);
					}

					GameObject.Destroy(m_CharaResult.gameObject);
			        m_CharaResult = null;
		         }
		);
		
		// Assigned after Open returns, which is before any button on the detail screen can call
		// back.
		m_CharaResult = ctr;
	}

	void CloseGachaCharaResult()
	{
		if (m_CharaResult != null)
		{
			GameObject.Destroy(m_CharaResult.gameObject);
		}

		m_CharaResult = null;
	}

	void SetupButtonSprite()
	{
		GachaMaster master = Owner.CurrentGachaMaster;
		if (master != null)
		{
			// 連続11回でない場合は、ラベルを見せない
			if (m_SpriteRenzokuEleven != null)
			{
				m_SpriteRenzokuEleven.gameObject.SetActive(true);
				// The label is shown first and hidden again unless the master's draw count is
				// exactly 11.
				if(master.num != 11)
				{
					m_SpriteRenzokuEleven.gameObject.SetActive(false);
				}
			}
			// 狐火の数
			if(m_NumJewel != null)
			{
				// Displays the master's crystal cost through the digit sprites.
				m_NumJewel.Num = master.crystalNum;
			}
		}
	}
	
	void Start ()
	{
	
	}
	
	void Update ()
	{
	
	}
	public void RefreshCrystalNum()
	{
		// Formats the player's current crystal count into the localized holding message.
		m_LabelCrystalNum.text = string.Format(MessageManager.I.GetMessage(Message.Common_msg.GACHA_HOLD_CRYSTAL), GlobalDataManager.I.m_Player.status.crystal);
	}

	void OnButtonGacha()
	{
		// Reports true for another pull and false for back through the callback given to Open.
		if(this.completeCallback != null) this.completeCallback(true);
	}
	
	void OnButtonBack()
	{
		if(this.completeCallback != null) this.completeCallback(false);
	}
	
	void OnButtonShare()
	{
		if(this.completeCallback != null) Native.ShareToFacebook(FacebookUserShareModel.ShareType.NEW_CHARACTER, _shareResultId);
	}
}
