/*
 * Shows the result of a weapon gacha pull. Open starts the OpenImp coroutine, which blocks other
 * input, stores the weapon and a completion callback, and sets up the crystal display and buttons.
 * It then loads and places the weapon model (two for a double sword), fills the first info panel
 * through PutWeaponInfo and fades in. After the get dialog closes, or at once when no dialog is
 * asked for, input is released and the tutorial hints may appear. Update spins each panel's obj2,
 * the back and gacha buttons report false or true through the callback, and OnDestroy unloads the
 * models loaded under this owner.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class UI_GachaWeaponResult : UIController {

	public UI_Gacha Owner { get; set; }

	[SerializeField] public UIButton					m_ButtonBack;		// バック.
	[SerializeField] public UIButton					m_ButtonOnceMore;	// もう一度.
	[SerializeField] public UIButton					m_ButtonFbShare;	// シェア.

	/// <summary>
	/// Weapon id passed to the share call; it stays 0 unless OpenImp sees a weapon of rarity 4 or
	/// more.
	/// </summary>
	int													_shareResultId = 0;

	[SerializeField] UIPanel							weaponPanel;
	[SerializeField] List<WeaponInfo>					weaponPanelList;
	[SerializeField] UILabel							m_LabelCrystalNum;	// 水晶の個数表示.
	[SerializeField] Camera								camera3D;
	[SerializeField] UISprite							m_SpriteBase;
	[SerializeField] UISprite							m_SpriteBaseShort;
	[SerializeField] GameObject							m_ObjCrystalNum;

	/// <summary>
	/// Shows the crystal count of the last weapon gacha; the player's own balance goes into
	/// m_LabelCrystalNum.
	/// </summary>
	[SerializeField] UI_GachaWeaponResultMulti.NumSprite	m_NumJewel;


	/// <summary>
	/// The weapon being shown; OnDestroy rebuilds the same model paths from it that OpenImp loaded.
	/// </summary>
	WeaponModel.Param m_Weapon = null;

	List<GameObject> weaponList = new List<GameObject>();

	// 武器のモデル（武器の種別によって持つ場所が違う）.
	[SerializeField] List<GameObject> weaponModelParents = new List<GameObject>();
	// 武器のモデル.
	[SerializeField] List<GameObject> weaponModelSubParents = new List<GameObject>();

	/// <summary>
	/// Set by Open and invoked by the back and gacha buttons; while it is null those buttons do
	/// nothing.
	/// </summary>
	System.Action<bool> completeCallback = null;

	/// <summary>
	/// Read only in OpenImp, so it must be set before Open. It chooses between the full and the
	/// short base sprite and decides whether the once-more button appears.
	/// </summary>
	public bool ButtonEnable = true;

	private UI_SimpleTalk m_SimpleTalk;
	private GameObject m_Finger;

	/// <summary>
	/// Unloads, with this as owner, the same one or two model paths OpenImp asked ResourceManager
	/// to load, so the DoubleSword check here must match the one there.
	/// </summary>
	void OnDestroy () {
		if (m_Weapon != null) {
			var path = m_Weapon.GetModelPath(false);
			if (!string.IsNullOrEmpty(path)) {
				Singleton<ResourceManager>.I.Unload(path, this);
			}
			if (m_Weapon.WeaponType == Refer.WeaponType.DoubleSword) {
				path = m_Weapon.GetModelPath(true);
				if (!string.IsNullOrEmpty(path)) {
					Singleton<ResourceManager>.I.Unload(path, this);
				}
			}
		}
		DestroySimpleTalk();
		DestroyFinger();
		// The tutorial's finger on the back button disabled every other button: they come back with it.
		DestroyFinger(true);
	}

	public void Open(WeaponModel.Param param, bool isPresent, bool doNotify, System.Action<bool> onComplete) {
		StartCoroutine(OpenImp(param, isPresent, doNotify, onComplete));
	}

	IEnumerator OpenImp(WeaponModel.Param param, bool isPresent, bool doNotify, System.Action<bool> onComplete) {
		// モーダレス
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

		m_Weapon = param;
		completeCallback = onComplete;

		RefreshCrystalNum();

		// When map auto-pull is on, only the crystal panel and the once-more button are hidden;
		// the base sprites are left as they are.
		if(!Singleton<GlobalDataManager>.I.m_Environment.autoPullMapWeaponGacha){
			if (m_NumJewel != null) {
				m_NumJewel.Num = Owner.LastWeaponGachaInfo.crystalNum;
			}

			if (ButtonEnable) {
				// The once-more button is hidden for the tutorial gacha.
				m_ButtonOnceMore.gameObject.SetActive(!(Owner.LastWeaponGachaId == GachaWeaponInfoModel.Param.Info.GACHA_INDEX.TUTORIAL));

				if (m_SpriteBase != null)
				{
					m_SpriteBase.gameObject.SetActive(true);
				}
				if (m_SpriteBaseShort != null)
				{
					m_SpriteBaseShort.gameObject.SetActive(false);
				}
				if (m_ObjCrystalNum != null)
				{
					m_ObjCrystalNum.SetActive(true);
				}
			}
			else
			{
				m_ButtonOnceMore.gameObject.SetActive(false);

				if (m_SpriteBase != null)
				{
					m_SpriteBase.gameObject.SetActive(false);
				}
				if (m_SpriteBaseShort != null)
				{
					m_SpriteBaseShort.gameObject.SetActive(true);
				}
				if (m_ObjCrystalNum != null)
				{
					m_ObjCrystalNum.SetActive(false);
				}
			}
		} else {
			if (m_ObjCrystalNum != null)
			{
				m_ObjCrystalNum.SetActive(false);
			}
			if (m_ButtonOnceMore != null){
				m_ButtonOnceMore.gameObject.SetActive(false);
			}
		}

		// 表示対象のモデル.

		// まずはモデルの読み込み.
		string path = m_Weapon.GetModelPath(false);
		string pathSub = string.Empty;
		List<string> paths = new List<string>();
		paths.Add(path);
		// A double sword needs a second model for the other hand, loaded in the same batch.
		if (m_Weapon.WeaponType == Refer.WeaponType.DoubleSword) {
			pathSub = m_Weapon.GetModelPath(true);
			paths.Add(pathSub);
		}

		AssetsModel	assets = null;

		// Waits for the batch load. If the callback leaves assets null, all model and panel setup
		// is skipped, but the fade and dialog below still run.
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this, (a)=>{
			assets = a;
		}, true, false, true));

		if (assets != null) {
			weaponPanelList[0].obj.SetActive(true);
			// 入手した武器をシェア
			if (m_ButtonFbShare != null) {
				m_ButtonFbShare.gameObject.SetActive(false);
			}
			// Results are looked up by the same path strings that were requested.
			var obj = Instantiate(assets.results[path].asset) as GameObject;

			obj.transform.parent = weaponPanelList[0].obj.transform;
			// Moves every child onto the 3D camera's layer so that camera renders the model.
			Util.SetLayerInChildren(obj.transform, LayerMask.LayerToName(camera3D.gameObject.layer));
			
			weaponList.Add(obj);

			GameObject objSub = null;
			if (!string.IsNullOrEmpty(pathSub)) {
				objSub = Instantiate(assets.results[pathSub].asset) as GameObject;
				
				if (objSub != null) {
					objSub.transform.parent = weaponPanelList[0].obj.transform;
					// 表示レイヤー.
					Util.SetLayerInChildren(objSub.transform, LayerMask.LayerToName(camera3D.gameObject.layer));
					weaponList.Add(objSub);
				}
			}

			// Holders are indexed by weapon type minus one, so type 1 uses the first holder. An
			// index past the list falls back to 0; for example, type 5 with three holders uses
			// holder 0.
			int typeIndex = (int)m_Weapon.WeaponType - 1;
			if (typeIndex >= weaponModelParents.Count) {
				typeIndex = 0;
			}
			
			if (obj != null) {
				// 親の位置調整.
				obj.transform.parent = weaponModelParents[typeIndex].transform;
				// 座標をリセット.
				obj.transform.localPosition = Vector3.zero;
				obj.transform.localRotation = Quaternion.identity;
				obj.transform.localScale = Vector3.one;
			}

			// Without a sub holder for this type, the second model stays under the panel object it
			// was first parented to.
			if (objSub != null) {
				// 片方持ちの方に持たせる.
				if(typeIndex < weaponModelSubParents.Count) {
					objSub.transform.parent = weaponModelSubParents[typeIndex].transform;
					// 座標をリセット.
					objSub.transform.localPosition = Vector3.zero;
					objSub.transform.localRotation = Quaternion.identity;
					objSub.transform.localScale = Vector3.one;
				}
			}

			var info = weaponPanelList[0];
			if( info != null ){
				PutWeaponInfo(info);
			}
		}

		// 再生アニメだったり
		Singleton<SoundManager>.I.Play(SoundManager.BGM.Menu, true);
		// The fade lasts 0.3 s and the wait is 0.3 * 0.75 = 0.225 s, so the dialog opens shortly
		// before the fade ends.
		float time = 0.3f;
		Singleton<TransitionManager>.I.FadeIn(0f, time);
		yield return new WaitForSeconds (time*0.75f);

		// ユーザーからの入力を気にしなくていいようにする.
		System.Action<Dialog.Result> onResultDialogComplete = 
			(Dialog.Result s) => {
			// Runs once the result is acknowledged, undoing the input block set at the start of
			// OpenImp. Without notify it is called directly, so input is freed right after the
			// wait.
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

			// チュートリアル.
			TutorialGachaWeaponResult();
		};

		if(m_Weapon.rarity >= 4)
		{
			m_ButtonFbShare.gameObject.SetActive(true);
			_shareResultId = m_Weapon.weaponId;
		}

		// ダイアログ表示.
		if(doNotify){
			// A weapon received as a present gets the fixed over message; otherwise the get
			// message is formatted with the weapon name.
			if (!isPresent) {
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GACHA_WEAPON_GET), m_Weapon.name), onResultDialogComplete);
			}		
			else {
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GACHA_WEAPON_OVER), onResultDialogComplete);
			}
		}
		else{
			onResultDialogComplete(Dialog.Result.None);
		}
	}

	/// <summary>
	/// Fills one info panel from m_Weapon; OpenImp calls it only for the first panel and only after
	/// the model batch loaded.
	/// </summary>
	void PutWeaponInfo(WeaponInfo weaponInfo) {
		if (weaponInfo == null) {
			return;
		}
		weaponInfo.obj.collider.enabled = false;

		weaponInfo.obj.SetActive(true);

		weaponInfo.weaponSprite.spriteName = m_Weapon.GetSpriteElmName();
		weaponInfo.name.text = m_Weapon.name;
		weaponInfo.hit.text = m_Weapon.hit.ToString();
		weaponInfo.atk.text = m_Weapon.atk.ToString();
		weaponInfo.def.text = m_Weapon.def.ToString();
		if (weaponInfo.weaponSkillName1 != null) {
			string noSkillName = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.HUD_NOSKILL);
			// Shows the first skill name, or the no-skill message when that name is empty.
			weaponInfo.weaponSkillName1.text = !string.IsNullOrEmpty(m_Weapon.wsName1) ? m_Weapon.wsName1 : noSkillName;
		}

		// 技
		if (weaponInfo.weaponSkillNameList != null && weaponInfo.weaponSkillNameList.Count > 0) {
			WeaponModel.Param w = m_Weapon;
			int skillCount = w.SkillCount;
			// With no skills the list is cleared and the first label gets the no-skill message,
			// leaving one filled label for the layout below.
			if (skillCount == 0) {
				// なし.
				weaponInfo.weaponSkillNameList.ForEach(x => x.text = string.Empty);
				weaponInfo.weaponSkillNameList[0].text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.HUD_NOSKILL);
			} else {
				foreach (var t in weaponInfo.weaponSkillNameList.Select((v, i) => new { v, i })) {
					int i = t.i;
					UILabel v = t.v;
					if (i < skillCount) {
						switch (i) {
						case 0:
							v.text = w.wsName1;
							break;
						case 1:
							v.text = w.wsName2;
							break;
						case 2:
							v.text = w.wsName3;
							break;
						case 3:
							v.text = w.wsName4;
							break;
						}
					} else {
						v.text = string.Empty;
					}
				}
			}

			// Places the filled labels by their count. One label is centred at x 180, y -23, and
			// two sit side by side at x 0 and 360 on that row. Three or four form a two-column
			// grid with rows at y 0 and -46, and any other count leaves positions unchanged.
			int posY1 = -23;
			int posY2 = 0;
			int posY3 = -46;
			int posX1 = 180;
			int posX2 = 0;
			int posX3 = 360;
			int labelCnt = weaponInfo.weaponSkillNameList.Count(label => (!string.IsNullOrEmpty(label.text)));
			var labelRef = weaponInfo.weaponSkillNameList;
			switch (labelCnt)
			{
				case 1:
					if (labelRef[0] != null) {
						labelRef[0].transform.localPosition = new Vector3(posX1, posY1, 0);
					}
					break;
				case 2:
					if (labelRef[0] != null) {
						labelRef[0].transform.localPosition = new Vector3(posX2, posY1, 0);
					}
					if (labelRef[1] != null) {
						labelRef[1].transform.localPosition = new Vector3(posX3, posY1, 0);
					}
					break;
				case 3:
					if (labelRef[0] != null) {
						labelRef[0].transform.localPosition = new Vector3(posX2, posY2, 0);
					}
					if (labelRef[1] != null) {
						labelRef[1].transform.localPosition = new Vector3(posX3, posY2, 0);
					}
					if (labelRef[2] != null) {
						labelRef[2].transform.localPosition = new Vector3(posX2, posY3, 0);
					}
					break;
				case 4:
					if (labelRef[0] != null) {
						labelRef[0].transform.localPosition = new Vector3(posX2, posY2, 0);
					}
					if (labelRef[1] != null) {
						labelRef[1].transform.localPosition = new Vector3(posX3, posY2, 0);
					}
					if (labelRef[2] != null) {
						labelRef[2].transform.localPosition = new Vector3(posX2, posY3, 0);
					}
					if (labelRef[3] != null) {
						labelRef[3].transform.localPosition = new Vector3(posX3, posY3, 0);
					}
					break;
			}
		}

		// 属性効果.
		if (m_Weapon.HasElementDamage()) {
			weaponInfo.effect1label.gameObject.SetActive(true);
			weaponInfo.effect1label.spriteName = m_Weapon.GetSpriteElementName();
			weaponInfo.effect1.text = m_Weapon.elemAtk.ToString();
		} else {
			weaponInfo.effect1label.gameObject.SetActive(false);
			weaponInfo.effect1.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_ATTRIBUTE_EFFECT_NONE);
		}

		// 追撃効果.
		if (m_Weapon.HasBadStatus()) {
			weaponInfo.effect2label.gameObject.SetActive(true);
			weaponInfo.effect2label.spriteName = m_Weapon.GetSpriteBadStatusName();
			weaponInfo.effect2.text = string.Format("{0}{1}", Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_LV), m_Weapon.statLv);
		} else {
			weaponInfo.effect2label.gameObject.SetActive(false);
			weaponInfo.effect2.text = m_Weapon.GetBadStatusName();
		}

		// Star i is shown only while i is below the rarity, so rarity 3 with five star sprites
		// shows the first three; every star gets the same sprite name.
		foreach (var t in weaponInfo.rarity.Select((v, i) => new { v, i })) {
			int i = t.i;
			UISprite v = t.v;
			v.gameObject.SetActive((i < m_Weapon.rarity));
			v.spriteName = m_Weapon.GetRarityStarSpriteName(false);
		}
	}


	/// <summary>
	/// Formats the player's current crystal count into the hold message; OpenImp calls it on every
	/// open.
	/// </summary>
	public void RefreshCrystalNum() {
		m_LabelCrystalNum.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GACHA_HOLD_CRYSTAL), Singleton<GlobalDataManager>.I.m_Player.status.crystal);
	}

	void Update() {
		foreach (var info in weaponPanelList) {
			// 回転はさせる
			if (info.obj2 != null) {
				float speedDegree = 30.0f;
				// Adds 30 degrees per unit of DeltaTime3D and wraps past 360; for example, 350
				// plus 15 gives 365, which is stored as 5.
				Vector3 euler = info.obj2.transform.localRotation.eulerAngles;
				euler.y += (Singleton<TimeManager>.I.DeltaTime3D * speedDegree);
				while (euler.y > 360.0f) {
					euler.y -= 360.0f;
				}
				info.obj2.transform.localRotation = Quaternion.Euler(euler);
			}
		}
	}

	/// <summary>
	/// Keeps at most one talk window: any earlier one is destroyed before the prefab is loaded from
	/// Resources and parented with unit scale. The new component is remembered for
	/// DestroySimpleTalk.
	/// </summary>
	private UI_SimpleTalk CreateSimpleTalk(GameObject parent)
	{
		DestroySimpleTalk();

		var obj = Instantiate(Resources.Load("UI/Prefabs/UI_SimpleTalk")) as GameObject;
		obj.transform.parent = parent.transform;
		obj.transform.localScale = Vector3.one;
		m_SimpleTalk = obj.GetComponent<UI_SimpleTalk>();

		return m_SimpleTalk;        
	}

	void DestroySimpleTalk()
	{
		if (m_SimpleTalk != null)
		{
			Destroy(m_SimpleTalk.gameObject);
			m_SimpleTalk = null;
		}
	}

	/// <summary>
	/// Same single-instance pattern for the finger prefab, which is also reset to the parent's
	/// origin.
	/// </summary>
	private GameObject CreateFinger( GameObject parent )
	{
		DestroyFinger();
		m_Finger = Instantiate(Resources.Load("UI/Prefabs/UI_Finger")) as GameObject;

		m_Finger.transform.parent = parent.transform;
		m_Finger.transform.localScale = Vector3.one;
		m_Finger.transform.localPosition = Vector3.zero;

		return m_Finger;
	}

	void DestroyFinger()
	{
		if (m_Finger != null)
		{
			Destroy(m_Finger);
			m_Finger = null;
		}
	}

	/// <summary>
	/// Runs only for the tutorial gacha outside map auto-pull. A finger is put on the back button
	/// each time. The talk about equipping opens only until its tutorial flag is saved, which
	/// happens when that talk closes.
	/// </summary>
	public void TutorialGachaWeaponResult()
	{
		if (Owner.LastWeaponGachaId == GachaWeaponInfoModel.Param.Info.GACHA_INDEX.TUTORIAL
		    && !Singleton<GlobalDataManager>.I.m_Environment.autoPullMapWeaponGacha)
		{
			CreateFinger(m_ButtonBack.gameObject, true, true, true);

			if (!Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial("gacha_weapon_result"))
			{
				UI_SimpleTalk simpleTalk = CreateSimpleTalk(Singleton<UIManager>.I.SystemGUIParent);

				var openinfo = new UI_SimpleTalk.OpenInfo();
				var info = new UI_SimpleTalk.PageInfo();
				info.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_WEAPON_EQUIP);
				info.SetCharacter(CardModel.Param.NPCIndex.Baron);
				openinfo.m_PageInfos.Add(info);

				simpleTalk.Open(openinfo, () =>
				{
					Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial("gacha_weapon_result");
					DestroySimpleTalk();
				});
			}
		}
	}

	/// <summary>
	/// Back reports false and the gacha button reports true to the callback given to Open.
	/// </summary>
	void OnButtonBack() {
		if (completeCallback != null) {
			completeCallback(false);
		}
	}
	void OnButtonGacha() {
		if (completeCallback != null) {
			completeCallback(true);
		}
	}
	/// <summary>
	/// Shares only after Open has set a callback, using the id recorded for a weapon of rarity 4 or
	/// higher, or 0.
	/// </summary>
	void OnButtonShare() {
		if (completeCallback != null) {
			Native.ShareToFacebook(FacebookUserShareModel.ShareType.NEW_WEAPON, this._shareResultId);
		}
	}

	/// <summary>
	/// Scene references for one result panel. obj is activated and its collider disabled when the
	/// panel is filled, and obj2, if set, is spun by Update.
	/// </summary>
	[System.Serializable]
	public class WeaponInfo {
		public GameObject						obj;
		public GameObject						obj2;
		public List<UISprite> 					rarity;
		public UISprite							weaponSprite;
		public UILabel							name;
		public UILabel							hit;
		public UILabel							atk;
		public UILabel							def;
		public UILabel							agi;
		public UILabel							weaponSkillName1;
		public List<UILabel>					weaponSkillNameList;
		public UISprite							effect1label;
		public UILabel							effect1;
		public UISprite							effect2label;
		public UILabel							effect2;
	}
}
