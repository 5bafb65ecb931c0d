/*
 * Shows the outcome of a trade. Open forces a garbage collection and then runs the opening
 * coroutine. Card details come from the server through RequestDeckCardDetail, which retries
 * through a Yes/No dialog; its coroutine wrapper returns only after a successful response. Update
 * spins the received items every frame, and OnDestroy removes the items, the talk balloon and the
 * finger it created.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public partial class UI_CardTradeResult: MonoBehaviour {
	[Serializable]
	public class CharaInfo {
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
		//---
		public List<RainbowStarIcon> m_Rainbows;
		public UILabel m_SpriteNoRainbow;

		//---
		public void SetRainbow(int exceedCnt) {
			if(m_Rainbows != null) {
				foreach( var v in m_Rainbows.Select((v, i) => new {v, i}) ) {
					if(exceedCnt > v.i) {
						v.v.gameObject.SetActive(true);
						v.v.StartRainbow();
					} else {
						v.v.gameObject.SetActive(false);
					}
				}
			}
			
			if(m_SpriteNoRainbow != null) m_SpriteNoRainbow.gameObject.SetActive(exceedCnt == 0);
		}
	}
	
	//------------------------------------------------------------------------
	private class GetItem {
		public int id;
		public string path;
		public int num;
		public GameObject obj;
		public float rotY;
	}

	[SerializeField]
	public UIButton m_ButtonBack = null;

	[SerializeField]
	private UIPanel characterPanel = null;
	
	[SerializeField]
	List<CharaInfo> charaPanelList = null;
	
	[SerializeField]
	Camera camera3D;


	public UI_CardTrade Owner {
		get; set;
	}

	static float[] CharaScaleTable = new float[] {640f, 640f, 640f, 640f, 640f, 640f, 640f, 425f};
	private List<Player> charaList = new List<Player>();
	private System.Action<bool> completeCallback = null;
	private List<GetItem> items = new List<GetItem>();
	private bool popRainbowRune = false;
	
	private UI_SimpleTalk m_SimpleTalk = null;
	private GameObject m_Finger = null;
	
	
	private void OnDestroy() {
		DestroyItems();
		DestroySimpleTalk();
		DestroyFinger();
	}
	
	public void Open(UnitModel.Param param, System.Action<bool> onComplete) {
		Util.GCCollect();
		StartCoroutine(OpenImp(param, onComplete));
	}


	/// <summary>
	/// Fetches the traded card's details, fills the first panel with them and stands the
	/// character on it. Input stays blocked until the details arrive.
	/// </summary>
	private IEnumerator OpenImp(UnitModel.Param param, System.Action<bool> onComplete) {
		completeCallback = onComplete;
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		yield return StartCoroutine(RequestDeckCardDetailCoroutine(param));

		CardModel.Param card = param.Card;
		CharaInfo info = charaPanelList[0];
		foreach(var r in info.rarity.Select((v, i) => new {v, i})) {
			r.v.spriteName = card.GetRaritySpriteName();
			r.v.gameObject.SetActive(r.i < card.rar);
		}
		info.weaponSprite.spriteName = card.GetWeaponIconSpriteName();
		info.nickName.text = card.nickName;
		info.name.text = card.name;
		info.hp.text = param.HP.ToString();
		info.sp.text = param.SkilledSP.ToString();
		info.hit.text = param.Hit.ToString();
		info.atk.text = param.Atk.ToString();
		info.def.text = param.Def.ToString();
		info.agi.text = param.Agi.ToString();
		info.leaderSkill.text = card.lsName;
		info.attackSkill.text = card.asName1;
		info.SetRainbow((int)card.exceedCnt);

		List<CardModel.Param> cards = new List<CardModel.Param>();
		cards.Add(card);
		yield return StartCoroutine(Singleton<CharacterManager>.I.LoadJoinCardModels(cards, null));

		Player chara = Singleton<CharacterManager>.I.PopJoinCharacter(param, Vector3.zero, Quaternion.identity, info.obj.layer);
		chara.StateContext.SetState(null);
		chara.transform.parent = info.obj.transform;
		chara.transform.localPosition = Vector3.zero;
		// The scale follows the weapon type (Sword first, RiderLance last).
		chara.transform.localScale = Vector3.one * CharaScaleTable[(int)card.WeaponType - 1];
		chara.transform.localRotation = Quaternion.Euler(0, 180, 0);
		charaList.Add(chara);
		characterPanel.gameObject.SetActive(true);
	}

	/// <summary>
	/// Spin rate is 45 degrees per unit of DeltaTime3D, so two units give 90 degrees. The angle
	/// keeps growing even while obj is null.
	/// </summary>
	void Update() {
		foreach(var item in items) {
			item.rotY += 45.0f * Singleton<TimeManager>.I.DeltaTime3D;
			if(item.obj == null) continue;
			item.obj.transform.localRotation = Quaternion.Euler(0, item.rotY, 0);
		}
	}
	
	/// <summary>
	/// Polls at the end of each frame until the request's completion callback clears the flag.
	/// </summary>
	private IEnumerator RequestDeckCardDetailCoroutine(UnitModel.Param unit) {
		var isRequest = true;
		RequestDeckCardDetail(unit, () => {
			isRequest = false;
		});
		while(isRequest) {
			yield return new WaitForEndOfFrame();
		}
	}
	
	/// <summary>
	/// On error, Yes resends with the same callback and No switches to the Fatal scene. On success
	/// the frontal collider is turned off, the detail is merged into unit.Card with the + operator,
	/// and onComplete runs.
	/// </summary>
	private void RequestDeckCardDetail(UnitModel.Param unit, System.Action onComplete) {
		var sendParam = new DeckUserCardDetailSendParam();
		sendParam.ucId = unit.Card.ucId;
		
		Singleton<NetworkManager>.I.Request<DeckUserCardDetailSendParam, DeckUserCardDetailModel>(DeckUserCardDetailModel.URL, sendParam, (detailModel) => { 
			App.Network.Error error = detailModel.Error;
			if(error != App.Network.Error.None) {
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, detailModel.Error, (dialogRet) => {
					if(dialogRet == Dialog.Result.Yes) {
						RequestDeckCardDetail(unit, onComplete);
					} else {
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}	
				});
				
			} else {
				//削除
				Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
				
				//加算
				unit.Card = unit.Card + detailModel.result.cardDetail;
				
				if(onComplete != null) {
					onComplete();
				}
			}
		}, string.Empty);
	}
	
	/// <summary>
	/// Any earlier balloon is destroyed first, so at most one exists at a time; CreateFinger
	/// follows the same rule.
	/// </summary>
	private UI_SimpleTalk CreateSimpleTalk(GameObject parent) {
		DestroySimpleTalk();
		
		var obj = Instantiate(Resources.Load("UI/Prefabs/UI_SimpleTalk")) as GameObject;
		obj.transform.parent = parent.transform;
		obj.transform.localScale = Vector3.one;
		
		m_SimpleTalk = obj.GetComponent<UI_SimpleTalk>();
		return m_SimpleTalk;
	}
	
	/// <summary>
	/// Nulls each obj before clearing the list, so repeated calls are harmless.
	/// </summary>
	private void DestroyItems() {
		foreach(var item in items) {
			if(item.obj != null) {
				Destroy(item.obj);
				item.obj = null;
			}
		}
		items.Clear();
	}
	
	private void DestroySimpleTalk() {
		if(m_SimpleTalk != null) {
			Destroy(m_SimpleTalk.gameObject);
			m_SimpleTalk = null;
		}
	}
	
	
	private GameObject CreateFinger(GameObject parent) {
		DestroyFinger();
		
		m_Finger = Instantiate(Resources.Load("UI/Prefabs/UI_Finger")) as GameObject;
		m_Finger.transform.parent = parent.transform;
		m_Finger.transform.localScale = Vector3.one;
		m_Finger.transform.localPosition = Vector3.zero;
		return m_Finger;
	}
	
	private void DestroyFinger() {
		if(m_Finger != null) {
			Destroy(m_Finger);
			m_Finger = null;
		}
	}

	/// <summary>
	/// The hasFirstRainbow flag is cleared only when popRainbowRune is set. onComplete runs in both
	/// branches, so it must not be null.
	/// </summary>
	public void OpenDialogDescriptRaibowRune(System.Action onComplete) {
		if(popRainbowRune && Singleton<GlobalDataManager>.I.m_CommonSaveData.hasFirstRainbow) {
			Singleton<GlobalDataManager>.I.m_CommonSaveData.hasFirstRainbow = false;
			
			onComplete();
		} else {
			onComplete();
		}
	}

	/// <summary>
	/// Leaving through the back button reports false to the completion callback.
	/// </summary>
	private void OnButtonBack() {
		if(completeCallback != null) {
			completeCallback(false);
		}
	}
}
