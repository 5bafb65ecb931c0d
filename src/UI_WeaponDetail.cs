/*
 * Drives the weapon enhance or evolve detail screen. Assigning m_Weapon fills in the name, level,
 * rarity stars, stats, gold cost and material costs, and decides whether the real OK button or the
 * disabled one is shown. It then starts loading the weapon's 3D model, plus the evolved model in
 * Evolve mode. The setter reads m_Type and mNextLevelData, so both must be set before the weapon
 * is assigned. Models sit under parent objects, placed with per-type position, scale and rotation
 * tables; Update spins them and Open slides them in. Button presses go out through m_OnButton.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// 武器詳細画面
/// </summary>
public class UI_WeaponDetail : UIController
{
	//============================================================
	// Const, static variables and functions
	//============================================================
	// 武器種別ごとの描画位置補正
	static Vector3[] WeaponPositionTable = new Vector3[]
	{
		new Vector3(-80.0f,-40.0f,  0.0f),	// 片手剣
		new Vector3(  0.0f,  0.0f,  0.0f),	// 両手剣
		new Vector3(-30.0f, 20.0f,  0.0f),	// 双剣
		new Vector3(-110.0f,-20.0f,  0.0f),	// 杖
		new Vector3( 0.0f,  0.0f,  0.0f),	// 片手斧
		new Vector3( 0.0f,  0.0f,  0.0f),	// 槍
		new Vector3(-70.0f,140.0f,-20.0f),	// 弓
		new Vector3(-100.0f, 20.0f,  0.0f),	// 片手槌
	};
	// 武器種別ごとの大きさ補正
	static Vector3[] WeaponScaleTable = new Vector3[]
	{
		new Vector3(400.0f, 400.0f, 400.0f),	// 片手剣
		new Vector3(800.0f, 800.0f, 800.0f),	// 両手剣
		new Vector3(250.0f, 250.0f, 250.0f),	// 双剣
		new Vector3(250.0f, 250.0f, 250.0f),	// 杖
		new Vector3(440.0f, 440.0f, 440.0f),	// 片手斧
		new Vector3(400.0f, 400.0f, 400.0f),	// 槍
		new Vector3(500.0f, 500.0f, 500.0f),	// 弓
		new Vector3(250.0f, 250.0f, 250.0f),	// 片手槌
	};
	// 武器種別ごとの回転割合補正
	static Quaternion[] WeaponRotationTable = new Quaternion[]
	{
		Quaternion.AngleAxis(-90.0f, Vector3.right) * Quaternion.AngleAxis( 60.0f, Vector3.up),	// 片手剣
		Quaternion.AngleAxis(-90.0f, Vector3.right) * Quaternion.AngleAxis(-90.0f, Vector3.up),	// 両手剣
		Quaternion.AngleAxis(-90.0f, Vector3.right) * Quaternion.AngleAxis( 60.0f, Vector3.up),	// 双剣
		Quaternion.AngleAxis(-90.0f, Vector3.right) * Quaternion.AngleAxis( 50.0f, Vector3.up),	// 杖
		Quaternion.AngleAxis( 90.0f, Vector3.right) * Quaternion.AngleAxis(120.0f, Vector3.up),	// 片手斧
		Quaternion.AngleAxis(-90.0f, Vector3.right) * Quaternion.AngleAxis( 40.0f, Vector3.up),	// 槍
		Quaternion.AngleAxis(-90.0f, Vector3.right) * Quaternion.AngleAxis(-42.0f, Vector3.up),	// 弓
		Quaternion.AngleAxis(-90.0f, Vector3.right) * Quaternion.AngleAxis( 40.0f, Vector3.up),	// 片手槌
	};

	// サブ武器の描画位置補正
	static Vector3[] SubWeaponPositionTable = new Vector3[]
	{
		new Vector3(  0.0f,  0.0f,  0.0f),	// 片手剣
		new Vector3(  0.0f,  0.0f,  0.0f),	// 両手剣
		new Vector3(  0.0f,  0.0f,  0.0f),	// 双剣
		new Vector3(  0.0f,  0.0f,  0.0f),	// 杖
		new Vector3(  0.0f,  0.0f,  0.0f),	// 片手斧
		new Vector3(  0.0f,  0.0f,  0.0f),	// 槍
		new Vector3( 70.0f,140.0f, 20.0f),	// 弓
		new Vector3(  0.0f,  0.0f,  0.0f),	// 片手槌
	};
	// サブ武器の大きさ補正
	static Vector3[] SubWeaponScaleTable = new Vector3[]
	{
		new Vector3(1.0f, 1.0f, 1.0f),	// 片手剣
		new Vector3(1.0f, 1.0f, 1.0f),	// 両手剣
		new Vector3(1.0f, 1.0f, 1.0f),	// 双剣
		new Vector3(1.0f, 1.0f, 1.0f),	// 杖
		new Vector3(1.0f, 1.0f, 1.0f),	// 片手斧
		new Vector3(1.0f, 1.0f, 1.0f),	// 槍
		new Vector3(500.0f, 500.0f, 500.0f),	// 弓
		new Vector3(1.0f, 1.0f, 1.0f),	// 片手槌
	};
	// サブ武器の回転割合補正
	static Quaternion[] SubWeaponRotationTable = new Quaternion[]
	{
		Quaternion.AngleAxis(0.0f, Vector3.right) * Quaternion.AngleAxis( 0.0f, Vector3.up),	// 片手剣
		Quaternion.AngleAxis(0.0f, Vector3.right) * Quaternion.AngleAxis( 0.0f, Vector3.up),	// 両手剣
		Quaternion.AngleAxis(0.0f, Vector3.right) * Quaternion.AngleAxis( 0.0f, Vector3.up),	// 双剣
		Quaternion.AngleAxis(0.0f, Vector3.right) * Quaternion.AngleAxis( 0.0f, Vector3.up),	// 杖
		Quaternion.AngleAxis(0.0f, Vector3.right) * Quaternion.AngleAxis( 0.0f, Vector3.up),	// 片手斧
		Quaternion.AngleAxis(0.0f, Vector3.right) * Quaternion.AngleAxis( 0.0f, Vector3.up),	// 槍
		Quaternion.AngleAxis(-90.0f, Vector3.right) * Quaternion.AngleAxis(42.0f, Vector3.up),	// 弓
		Quaternion.AngleAxis(0.0f, Vector3.right) * Quaternion.AngleAxis( 0.0f, Vector3.up),	// 片手槌
	};

	/// <summary>
	/// Mode of the screen, read throughout the m_Weapon setter. Enhance uses cMoney and next-level
	/// stats; Evolve uses eMoney, item costs and a second model for the evolved weapon.
	/// </summary>
	public enum Type
	{
		Enhance,
		Evolve,
	}

	/// <summary>
	/// One material cost row, wired up in the Inspector. The screen fills as many rows as the
	/// weapon has item costs and hides the rest.
	/// </summary>
	[System.Serializable]
	public class ViewCostItem
	{
		public GameObject m_ObjRoot;
		public UITexture m_TextureImage;
		public UILabel m_LabelNum;

		public UISprite m_spriteOverlay;
		public UILabel m_LabelNumOwn;
		
		public TweenColor m_TweenColorTitle;
		public TweenColor m_TweenColorNum;

		/// <summary>
		/// Shows one material cost and returns whether the player owns enough. Example: cost.num 5
		/// and 3 owned gives false, so the warning tweens run and the overlay appears. For non-Item
		/// cost types, owner is cast to UI_WeaponDetail and its m_Weapon is read, so owner must be
		/// that screen.
		/// </summary>
		public bool UpdateView(WeaponModel.EvolveItemParam cost, UnityEngine.Object owner)
		{
			// Clears and hides the icon until the async load finishes, so an icon from an earlier
			// cost is never shown for this one.
			System.Action draw = () =>
			{
				m_TextureImage.mainTexture = null;
				m_TextureImage.gameObject.SetActive(false);
				Singleton<ResourceManager>.I.LoadAsyncRequest(cost.GetImagePath(), owner, (asset) => {
					// The callback can arrive after the row's texture has been destroyed; a
					// destroyed Unity object compares equal to null, so the callback skips it.
					if (m_TextureImage != null)
					{
						m_TextureImage.mainTexture = asset.asset as Texture2D;
						m_TextureImage.gameObject.SetActive(true);
					}
				});
			};
			draw();

			// Item-type costs count stock items with a matching iId and fall back to 0 when none
			// is found. Other types ask WeaponModel for the count relative to the current weapon.
			int ownNum = 0;
			if (cost.Type_ == WeaponModel.EvolveItemParam.EvoItemType.Item)
			{
				ItemModel.Param _param = Singleton<GlobalDataManager>.I.m_Player.stockItems.Find(i => i.iId == cost.iId);
				ownNum = (_param == null) ? 0 : _param.num;
			}
			else
			{
				UI_WeaponDetail detail = owner as UI_WeaponDetail;
				ownNum = WeaponModel.GetEvolveMaterialsNum(detail.m_Weapon, cost);
			}

			// The "#,0" format groups thousands with the current culture, e.g. 12345 becomes
			// "12,345".
			m_LabelNum.text = string.Format("{0:#,0}", cost.num);
			m_LabelNumOwn.text = string.Format("{0:#,0}", ownNum);
			bool isEnough = ownNum >= cost.num;
			m_TweenColorNum.enabled = !isEnough;
			m_TweenColorTitle.enabled = !isEnough;
			m_spriteOverlay.gameObject.SetActive(!isEnough);

			return isEnough;
		}
	}

	//============================================================
	// Variables
	//============================================================
	public Type m_Type { get; set; }
	[SerializeField] private GameObject m_WeaponObjectParent;
	[SerializeField] private GameObject m_WeaponEvolveObjectParent;
	[SerializeField] private GameObject m_PlaceInfo;
	[SerializeField] private UIButton m_ButtonOK;
	[SerializeField] private UIButton m_ButtonOKDisable;
	[SerializeField] private UIButton m_ButtonBack;

	[SerializeField] private UILabel m_LabelName;
	[SerializeField] private UILabel m_LabelLevel;
	[SerializeField] private UILabel m_LabelLevelAfter;
	[SerializeField] private UILabel m_LabelEvolutionName;
	[SerializeField] private UILabel m_LabelEVolutionLevel;

	[SerializeField] private UILabel m_LabelAtk;
	[SerializeField] private UILabel m_LabelDef;
	[SerializeField] private UILabel m_LabelHit;
	[SerializeField] private UILabel m_LabelAgi;
	[SerializeField] private UILabel m_LabelElm;
	[SerializeField] private UILabel m_LabelBad;
	[SerializeField] private UILabel m_LabelAtkAfter;
	[SerializeField] private UILabel m_LabelDefAfter;
	[SerializeField] private UILabel m_LabelHitAfter;
	[SerializeField] private UILabel m_LabelAgiAfter;
	[SerializeField] private UILabel m_LabelElmAfter;
	[SerializeField] private UILabel m_LabelBadAfter;
	// ElementDamageリファクタリング
	[SerializeField]
	private UISprite m_SpriteElm;
	[SerializeField]
	private UISprite m_SpriteBad;
	[SerializeField]
	private UISprite m_SpriteElmName;
	[SerializeField]
	private UISprite m_SpriteBadName;

	[SerializeField] private UILabel m_LabelCostGold;
	[SerializeField] private UILabel m_LabelOwnsGold;

	[SerializeField] private UILabel m_LabelCostItemNothing;

	// デフォルトの単色
	[SerializeField] private Color m_ColorDefault;
	// 強化された場合の色
	[SerializeField] private Color m_ColorImprove;

	// 強化時にコストが不達成だった場合のTween
	[SerializeField] private TweenColor m_TweenWarnCost;
	// 進化時に進化不可だった場合のTween
	[SerializeField] private TweenColor m_TweenWarnLevel;

	/// <summary>
	/// The four flags below are written by the m_Weapon setter. They keep their values until the
	/// next assignment.
	/// </summary>
	public bool mEnoughLevel { get { return _m_EnoughLevel; } }
	bool _m_EnoughLevel = false;
	public bool mEnoughMaterial { get { return _m_EnoughMaterial; } }
	bool _m_EnoughMaterial = false;
	public bool mEnoughGold { get { return _m_EnoughGold; } }
	bool _m_EnoughGold = false;
	public bool mHasEvolution { get { return _m_HasEvolution; } }
	bool _m_HasEvolution = false;

	/// <summary>
	/// True only when gold, level and materials are all sufficient. It ignores mHasEvolution.
	/// </summary>
	public bool mEnoughCost { get { return _m_EnoughGold && _m_EnoughLevel && _m_EnoughMaterial; } }

	[SerializeField]
	private List<UISprite> m_SpriteRarity;
	[SerializeField]
	private List<UISprite> m_SpriteRarityEvolution;

	[SerializeField]
	private List<ViewCostItem> m_ViewCostItems;

	// ボタン押下時に呼ばれるコールバックメソッド.
	public Action<UI_WeaponDetail, bool> m_OnButton;

	//======================================
	// 武器.
	public DeckGetCompoWeaponDataModel.NextLevelParam mNextLevelData;
	/// <summary>
	/// Backing field; assigning through m_Weapon rebuilds the whole screen, while writing this
	/// field alone changes nothing on screen.
	/// </summary>
	WeaponModel.Param _m_Weapon;
	public WeaponModel.Param m_Weapon
	{
		get
		{
			return _m_Weapon;
		}
		// 武器設定.
		set
		{
			// canEvolve depends on the mode. In Enhance it means the level is below the cap; in
			// Evolve it means the cap is reached. Example: level 4 of 90 gives true in Enhance and
			// false in Evolve.
			_m_Weapon = value;

			// 強化&進化できるなら表示を色で分ける.
			bool isEnough = true;
			
			//------------------------------
			// 進化できるかどうか.
			bool canEvolve = m_Type == Type.Enhance ? _m_Weapon.level < _m_Weapon.levelMax : _m_Weapon.level >= _m_Weapon.levelMax;

			// 強化のための各種値UI
			{
				// Both prefixes are empty here. space is the eight-space indent placed before the
				// "no effect" texts below.
				string aspaceweaponattribute = string.Empty;
				string space = "        ";

				// 武器名前.
				m_LabelName.text = _m_Weapon.name;
				string lapspaceWeaponName = string.Empty;

				// 武器レベル (比較用も).進化時はLv.4/90のように現在のLvと最大Lvを表記する
				if (!canEvolve)
				{
					// A false canEvolve starts the level warning tween. Below, the same value
					// clears isEnough and becomes mEnoughLevel.
					m_TweenWarnLevel.enabled = true;
				}
				if (m_Type == Type.Enhance)
				{
					// Enhance shows only the current level. Evolve shows current and cap, e.g. "Lv
					// 4/90".
					m_LabelLevel.text = string.Format("{0} {1}", Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_LV), _m_Weapon.level);
				}
				else
				{
					m_LabelLevel.text = lapspaceWeaponName + string.Format("{0} {1}/{2}", Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_LV), _m_Weapon.level, _m_Weapon.levelMax);
				}
				
				// Every star sprite gets the same sprite name, and only the first rarity of them
				// stay active. Example: rarity 3 with five sprites shows indices 0 to 2.
				foreach (var item in m_SpriteRarity.Select((v, i) => new { v, i }))
				{
					item.v.spriteName = _m_Weapon.GetRarityStarSpriteName(false);
					item.v.gameObject.SetActive(item.i < _m_Weapon.rarity);
				}
				if(m_Type == Type.Evolve){
					//===================================
					// 進化する先の武器.
					_m_HasEvolution = _m_Weapon.evolve > 0;
					// _m_HasEvolution is set only in Evolve mode; evolve is the target weapon id,
					// and 0 or less means there is none. In Enhance mode the flag keeps whatever
					// an earlier assignment left.
					if (_m_HasEvolution)
					{
						m_LabelEvolutionName.text = _m_Weapon.evolveName;
						// The evolved weapon starts at level 1, and its cap is shown as "??".
						m_LabelEVolutionLevel.text = lapspaceWeaponName + string.Format("{0} 1/??", Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_LV));
					}
					else
					{
						// 武器制限突破のデータに不整合があったか、制限突破がマスタで進化なしになってる.
						m_LabelEvolutionName.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_EVOL_WARN_LIMIT);
						m_LabelEvolutionName.color = Color.red;
						m_LabelEVolutionLevel.text = "-";
						m_LabelEVolutionLevel.color = Color.red;
						// Without a target, OK cannot be enabled; the button block below also
						// forces the disabled button in this case.
						isEnough = false;
					}
					
				}
				// 武器上限到達判定を行う.
				if (!canEvolve) isEnough = false;
				// LoadWeaponObject and the gold block below read these flags, so they are set
				// before either runs.
				_m_EnoughLevel = canEvolve;
				// Stats and after-labels are shown only in Enhance mode. The after-labels first
				// copy the current values, then the next-level data overwrites them when it
				// exists.
				if (m_Type == Type.Enhance) {
					// 基本は現在ステータス.
					m_LabelAtk.text = string.Format("{0}{1}", aspaceweaponattribute, _m_Weapon.atk.ToString("#,0"));
					m_LabelDef.text = string.Format("{0}{1}", aspaceweaponattribute, _m_Weapon.def.ToString("#,0"));
					m_LabelHit.text = string.Format("{0}{1}", aspaceweaponattribute, _m_Weapon.hit.ToString("#,0"));
					m_LabelAgi.text = string.Format("{0}{1}", aspaceweaponattribute, _m_Weapon.agi.ToString("#,0"));

					m_LabelLevelAfter.text = _m_Weapon.level.ToString();
					m_LabelLevelAfter.color = m_ColorDefault;
					m_LabelAtkAfter.text = _m_Weapon.atk.ToString("#,0");
					m_LabelAtkAfter.text = _m_Weapon.atk.ToString("#,0");
					m_LabelDefAfter.text = _m_Weapon.def.ToString("#,0");
					m_LabelDefAfter.text = _m_Weapon.def.ToString("#,0");
					m_LabelHitAfter.text = _m_Weapon.hit.ToString("#,0");
					m_LabelHitAfter.text = _m_Weapon.hit.ToString("#,0");
					m_LabelAgiAfter.text = _m_Weapon.agi.ToString("#,0");
					m_LabelAgiAfter.text = _m_Weapon.agi.ToString("#,0");

					m_LabelElm.text = string.Format("{0}{1}", aspaceweaponattribute, _m_Weapon.elemAtk.ToString("#,0"));
					m_LabelElmAfter.text = string.Format("{0}{1}", aspaceweaponattribute, _m_Weapon.elemAtk.ToString("#,0"));
					m_LabelBad.text = string.Format("{0}{1}", Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_LV), _m_Weapon.statLv);
					m_LabelBadAfter.text = string.Format("{0}{1}", Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_LV), _m_Weapon.statLv);

					//================================================
					// 次のレベルが存在するなら、レベルアップ後の数値を表示.
					if (mNextLevelData != null)
					{
						// A stat turns m_ColorImprove only when the next level raises it. Example:
						// atk 100 to 120 is improved; 100 to 100 stays default.
						m_LabelLevelAfter.text = mNextLevelData.level.ToString();
						
						m_LabelAtkAfter.text = mNextLevelData.atk.ToString("#,0");
						m_LabelAtkAfter.color = (_m_Weapon.atk >= mNextLevelData.atk ? m_ColorDefault : m_ColorImprove);
						
						m_LabelDefAfter.text = mNextLevelData.def.ToString("#,0");
						m_LabelDefAfter.color = (_m_Weapon.def >= mNextLevelData.def ? m_ColorDefault : m_ColorImprove);
						
						m_LabelHitAfter.text = mNextLevelData.hit.ToString("#,0");
						m_LabelHitAfter.color = (_m_Weapon.hit >= mNextLevelData.hit ? m_ColorDefault : m_ColorImprove);
						
						m_LabelAgiAfter.text = mNextLevelData.agi.ToString("#,0");
						m_LabelAgiAfter.color = (_m_Weapon.agi >= mNextLevelData.agi ? m_ColorDefault : m_ColorImprove);
						
						// Level-up does not change element or bad status, so their after-labels
						// mirror the current text in default color.
						m_LabelElmAfter.text = m_LabelElm.text;
						m_LabelElmAfter.color = m_ColorDefault;

						m_LabelBadAfter.text = m_LabelBad.text;
						m_LabelBadAfter.color = m_ColorDefault;
					}
					else
					{
						m_LabelAtkAfter.color = m_ColorDefault;
						m_LabelDefAfter.color = m_ColorDefault;
						m_LabelHitAfter.color = m_ColorDefault;
						m_LabelAgiAfter.color = m_ColorDefault;
						m_LabelElmAfter.color = m_ColorDefault;
						m_LabelBadAfter.color = m_ColorDefault;
					}
					
					// 属性ダメージがあるなら変更
					if (m_Weapon.HasElementDamage())
					{
						// Element damage gets its value and element sprite. Otherwise a "none"
						// message is shown, and the after-label and sprite are hidden.
						m_LabelElm.text = aspaceweaponattribute + _m_Weapon.elemAtk.ToString("#,0");
						m_SpriteElmName.spriteName = _m_Weapon.GetSpriteElementName();
						m_SpriteElm.gameObject.SetActive(true);
					}
					else
					{
						m_LabelElm.text = space + Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_ATTRIBUTE_EFFECT_NONE);
						m_LabelElmAfter.gameObject.SetActive (false);
						m_SpriteElm.gameObject.SetActive(false);
					}
					//デバフがあるなら変更
					if (m_Weapon.HasBadStatus())
					{
						// Same pattern for bad status: level text and sprite when present,
						// otherwise the status name with the after-label and sprite hidden.
						m_LabelBad.text = string.Format("{0}{1}", Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_LV), _m_Weapon.statLv);
						m_SpriteBadName.spriteName = _m_Weapon.GetSpriteBadStatusName();
						m_SpriteBad.gameObject.SetActive(true);
					}
					else
					{
						m_LabelBad.text = space + _m_Weapon.GetBadStatusName();
						m_LabelBadAfter.gameObject.SetActive (false);
						m_SpriteBad.gameObject.SetActive(false);
					}
				}

				// Called after _m_HasEvolution is set, because the evolve-model part of
				// LoadWeaponObject depends on it.
				LoadWeaponObject();

				//========================
				// ゴールドをチェック.
				int ownGold = Singleton<GlobalDataManager>.I.m_Player.status.gold;
				// Enhance charges cMoney and Evolve charges eMoney. During the weapon enhance
				// tutorial the Enhance cost is forced to 0, so gold is always enough.
				int cost = m_Type == Type.Enhance ? _m_Weapon.cMoney : _m_Weapon.eMoney;
				if (m_Type == Type.Enhance && Singleton<GlobalDataManager>.I.m_Tutorial.IsWeaponEnhanceTutorial())
				{
					cost = 0;
				}

				// Example: 5,000 owned against a cost of 3,000 gives true. Zero cost is always
				// enough.
				bool IsEnough = ownGold >= cost;
				if (m_Type == Type.Enhance)
				{
					if (!canEvolve)
					{
						// At the level cap in Enhance mode the cost shows "-", but IsEnough is
						// still computed from cMoney and still feeds mEnoughGold.
						m_LabelCostGold.text = string.Format("-");
						m_LabelOwnsGold.text = string.Format("{0:#,0}", ownGold);
					}
					else
					{
						m_LabelCostGold.text = string.Format("{0:#,0}", cost);
						m_LabelOwnsGold.text = string.Format("{0:#,0}", ownGold);
						
						// 足りてるなら色変更.
						if (IsEnough) m_LabelCostGold.color = m_ColorImprove;
						else 		  m_TweenWarnCost.enabled = true;
					}
				}
				else if(m_Type == Type.Evolve){
					if(mHasEvolution){
						m_LabelCostGold.text = string.Format("{0:#,0}", cost);
						m_LabelOwnsGold.text = string.Format("{0:#,0}", ownGold);
						
						// 足りてるなら色変更.
						if (IsEnough) m_LabelCostGold.color = m_ColorImprove;
						else 		  m_TweenWarnCost.enabled = true;
					}else{
						m_LabelCostGold.text = string.Format("-");
						m_LabelOwnsGold.text = string.Format("{0:#,0}", ownGold);
					}
				}
				else{
					m_LabelCostGold.text = string.Format("{0}{1:#,0}", IsEnough ? "[FFFFFF]" : "[FFF600]", cost);
					m_LabelOwnsGold.text = string.Format(" / {0:#,0}", ownGold);
				}

				// The gold result feeds both the combined OK decision and the separate mEnoughGold
				// flag.
				if (!IsEnough) isEnough = false;

				_m_EnoughGold = IsEnough;

				{
					// Enhance uses an empty list, so every cost row is hidden and mEnoughMaterial
					// stays true.
					List<WeaponModel.EvolveItemParam> itemCosts = m_Type == Type.Enhance ? new List<WeaponModel.EvolveItemParam>(0) : _m_Weapon.itemCost;
					// Starts true, and any row whose UpdateView returns false clears it. Rows past
					// the cost count only hide their icon.
					_m_EnoughMaterial = true;

					foreach (var item in m_ViewCostItems.Select((v, i) => new { v, i }))
					{
						if (item.i < itemCosts.Count)
						{
							item.v.m_TextureImage.gameObject.SetActive(true);
							WeaponModel.EvolveItemParam evo = itemCosts[item.i];
							// Passing this as owner lets UpdateView read m_Weapon for non-item
							// materials, and it also ties the icon load to this screen.
							bool _isEnoughMaterial = item.v.UpdateView(evo, this);
							if (!_isEnoughMaterial)
							{
								isEnough = false;
								_m_EnoughMaterial = _isEnoughMaterial;
							}
						}
						else
						{
							item.v.m_TextureImage.gameObject.SetActive(false);
						}
					}

					if (m_Type == Type.Evolve)
					{
						// In Evolve mode, an empty cost list shows the "nothing needed" label and
						// hides every row root; any cost shows all roots.
						m_LabelCostItemNothing.gameObject.SetActive(itemCosts.Count <= 0);
						foreach (var item in m_ViewCostItems.Select((v, i) => new { v, i }))
						{
							GameObject rootObj = item.v.m_ObjRoot;
							if (rootObj != null)
							{
								rootObj.SetActive(itemCosts.Count > 0);
							}
						}
					}
				
					// Exactly one of the two OK buttons is visible. Both report true through
					// OnButton, so the caller must check mEnoughCost itself.
					m_ButtonOK.gameObject.SetActive(isEnough);
					m_ButtonOKDisable.gameObject.SetActive (!isEnough);
					if (m_Type == Type.Evolve && !mHasEvolution)
					{
						m_ButtonOK.gameObject.SetActive(false);
						m_ButtonOKDisable.gameObject.SetActive(true);
					}
				
					// The tutorial points a finger at the real OK button. Gold is zeroed in the
					// tutorial, so that button can be shown if level and materials allow.
					if (Singleton<GlobalDataManager>.I.m_Tutorial.IsWeaponEnhanceTutorial() && m_Type == Type.Enhance)
					{
						// Tutorialで指が付いたので指を置いておく.
						CreateFinger(m_ButtonOK.gameObject);
					}
				}
			}
		}
	}


	//============================================================
	// Variables
	//============================================================
	private string m_LastPathMain = string.Empty;
	/// <summary>
	/// Last loaded model paths. Reassigning a weapon with the same main path skips the reload. A
	/// path is stored only after its model is placed, so a failed load is retried on the next
	/// assignment.
	/// </summary>
	private string m_LastPathSub = string.Empty;
	private GameObject m_WeaponObject;
	private GameObject m_WeaponObjectSub;

	private string m_LastEvolvePathMain = string.Empty;
	private string m_LastEvolvePathSub = string.Empty;
	private GameObject m_WeaponEvolveObject;
	private GameObject m_WeaponEvolveObjectSub;
	
	/// <summary>
	/// Spins the model parents 40 degrees around the local Y axis per unit of DeltaTime3D. If the
	/// main model is missing, the evolved model does not spin either.
	/// </summary>
	void Update ()
	{
		if (m_Weapon == null || m_WeaponObject == null)
		{
			return;
		}

		// GUIにくっついている都合上TimeManager.DeltaTime3Dが切り替わらないので自前ででTimeManager.timeScale.
		// 武器を回転させます.
		m_WeaponObjectParent.transform.Rotate(0f, 40f * Singleton<TimeManager>.I.DeltaTime3D, 0f);
		
		if (m_WeaponEvolveObject == null)
		{
			return;
		}
		// 武器を回転させます.
		if(m_Type == Type.Evolve)
			m_WeaponEvolveObjectParent.transform.Rotate(0f, 40f * Singleton<TimeManager>.I.DeltaTime3D, 0f);
	}
	
	/// <summary>
	/// Slides in over 0.5 seconds: the info panel from 420 units below its place, and each model
	/// parent from 640 units to the right. iTween.MoveFrom starts at the offset and ends at the
	/// current position.
	/// </summary>
	public void Open ()
	{
		// 出現演出を入れる.
		float Time = 1.0f/2.0f;
		float Delay = 0f;

		Vector3 Diff = m_PlaceInfo.transform.localPosition + Vector3.down * 420;
		iTween.MoveFrom(m_PlaceInfo.gameObject, iTween.Hash("position", Diff, "time", Time, "delay", Delay, "islocal", true));

		float EffectDelay = 0f;
		Vector3 DiffEffect = m_WeaponObjectParent.transform.localPosition + Vector3.right * 640;
		iTween.MoveFrom(m_WeaponObjectParent.gameObject, iTween.Hash("position", DiffEffect, "time", Time, "delay", EffectDelay, "islocal", true));
		// 武器進化だったら、新規の武器を右から出す
		if(m_Type == Type.Evolve){
			Vector3 DiffEffectEvolve = m_WeaponEvolveObjectParent.transform.localPosition + Vector3.right * 640;
			iTween.MoveFrom(m_WeaponEvolveObjectParent.gameObject, iTween.Hash("position", DiffEffectEvolve, "time", Time, "delay", EffectDelay, "islocal", true));
		}
	}

	/// <summary>
	/// Drops only the main models and their path cache, so re-enabling the screen and reassigning
	/// the weapon reloads them. Evolved models and their cached paths stay.
	/// </summary>
	void OnDisable()
	{
		if (m_WeaponObject != null){
			Destroy(m_WeaponObject);
			m_WeaponObject = null;
		}
		if (m_WeaponObjectSub != null){
			Destroy(m_WeaponObjectSub);
			m_WeaponObjectSub = null;
		}
		
		m_LastPathMain = string.Empty;
		m_LastPathSub = string.Empty;
	}
	
	/// <summary>
	/// Destroys all four model instances and clears every cached path.
	/// </summary>
	void OnDestroy()
	{
		if (m_WeaponObject != null){
			Destroy(m_WeaponObject);
			m_WeaponObject = null;
		}
		if (m_WeaponObjectSub != null){
			Destroy(m_WeaponObjectSub);
			m_WeaponObjectSub = null;
		}
		if(m_WeaponEvolveObject != null){
			Destroy(m_WeaponEvolveObject);
			m_WeaponEvolveObject = null;
		}
		if(m_WeaponEvolveObjectSub != null){
			Destroy(m_WeaponEvolveObjectSub);
			m_WeaponEvolveObjectSub = null;
		}
		
		m_LastPathMain = string.Empty;
		m_LastPathSub = string.Empty;
		m_LastEvolvePathMain = string.Empty;
		m_LastEvolvePathSub = string.Empty;
	}

	/// <summary>
	/// Loads the main model and, in Evolve mode with a target, the evolved one. Old instances are
	/// destroyed before each request. A null main path, or a null sub path for a double sword,
	/// returns early and also skips the evolved model.
	/// </summary>
	private void LoadWeaponObject()
	{
		if (m_Weapon == null) return;

		string pathMain = WeaponModel.GetModelPath(m_Weapon.weaponId);
		if (pathMain == null) return;
		if (m_LastPathMain != pathMain)
		{
			List<string> pathList = new List<string>();
			pathList.Add(pathMain);

			string pathSub = null;
			switch (m_Weapon.WeaponType)
			{
				case Refer.WeaponType.DoubleSword:
					{
						// Only double swords load a second model, requested by passing true for
						// the sub-model path.
						pathSub = WeaponModel.GetModelPath(m_Weapon.weaponId, true);
						if (pathSub == null) return;
						pathList.Add(pathSub);
					}
					break;
			}

			if (m_WeaponObject != null){
				Destroy(m_WeaponObject);
				m_WeaponObject = null;
			}
			if (m_WeaponObjectSub != null){
				Destroy(m_WeaponObjectSub);
				m_WeaponObjectSub = null;
			}
			
			// The callback may come after another weapon is set, so it keeps the type of the weapon it loads.
			Refer.WeaponType weaponType = m_Weapon.WeaponType;
			// The request is tied to this screen. Results are keyed by path, and the callback
			// returns on a load error.
			Singleton<ResourceManager>.I.LoadAsyncRequest(pathList, this, (assets) =>
			{
				// The screen may be destroyed before the load finishes; a destroyed MonoBehaviour
				// compares equal to null.
				if (this != null)
				{
					if (assets.Error != App.Network.Error.None)
					{
						return;
					}

					// Destroys again in case an earlier request's callback placed a model after
					// the first clear.
					if (m_WeaponObject != null){
						Destroy(m_WeaponObject);
						m_WeaponObject = null;
					}
					if (m_WeaponObjectSub != null){
						Destroy(m_WeaponObjectSub);
						m_WeaponObjectSub = null;
					}

					if (m_WeaponObjectParent == null)
					{
						return;
					}
					
					var asset = assets.results[pathMain].asset;
					if (asset == null)
					{
						return;
					}

					m_WeaponObject = Instantiate(asset) as GameObject;
					m_WeaponObject.transform.parent = m_WeaponObjectParent.transform;
					Util.SetLayerInChildren(m_WeaponObject.transform, "SystemGUI");
					// The tables are indexed by the weapon type value minus one, so a type valued
					// 1 reads row 0. The eight rows cover values 1 to 8.
					m_WeaponObject.transform.localPosition = WeaponPositionTable[(int)weaponType - 1];
					m_WeaponObject.transform.localScale = WeaponScaleTable[(int)weaponType - 1];
					m_WeaponObject.transform.localRotation = WeaponRotationTable[(int)weaponType - 1];
					m_LastPathMain = pathMain;
					
					switch (weaponType)
					{
						case Refer.WeaponType.DoubleSword:
							{
								
								var subAsset = assets.results[pathSub].asset;
								if (subAsset == null)
								{
									return;
								}
								
								m_WeaponObjectSub = Instantiate(subAsset) as GameObject;
								m_WeaponObjectSub.transform.parent = m_WeaponObjectParent.transform;
								Util.SetLayerInChildren(m_WeaponObjectSub.transform, "SystemGUI");
								// For a double sword, the sub rows are zero offset, unit scale and
								// no rotation.
								m_WeaponObjectSub.transform.localPosition = SubWeaponPositionTable[(int)weaponType - 1];
								m_WeaponObjectSub.transform.localScale = SubWeaponScaleTable[(int)weaponType - 1];
								m_WeaponObjectSub.transform.localRotation = SubWeaponRotationTable[(int)weaponType - 1];
							}
							break;
					}
					// pathSub stays null for single-model weapons.
					m_LastPathSub = pathSub;
				}
			});
		}
		
		// The evolved model uses the current weapon's type to pick its table rows and to decide
		// whether a sub model is needed.
		if(m_Type == Type.Evolve && _m_HasEvolution){
			// 進化先の武器モデル.
			string pathMainEvolve = WeaponModel.GetModelPath(m_Weapon.evolve);
			if (pathMainEvolve == null) return;
			if (m_LastEvolvePathMain != pathMainEvolve)
			{
				List<string> pathList = new List<string>();
				pathList.Add(pathMainEvolve);

				string pathSub = null;
				switch (m_Weapon.WeaponType)
				{
					case Refer.WeaponType.DoubleSword:
						{
							
							pathSub = WeaponModel.GetModelPath(m_Weapon.evolve, true);
							if (pathSub == null) return;
							pathList.Add(pathSub);
						}
						break;
				}

				if (m_WeaponEvolveObject != null){
					Destroy(m_WeaponEvolveObject);
					m_WeaponEvolveObject = null;
				}
				if (m_WeaponEvolveObjectSub != null){
					Destroy(m_WeaponEvolveObjectSub);
					m_WeaponEvolveObjectSub = null;
				}
				
				// The callback may come after another weapon is set, so it keeps the type of the weapon it loads.
				Refer.WeaponType weaponType = m_Weapon.WeaponType;
				Singleton<ResourceManager>.I.LoadAsyncRequest(pathList, this, (assets) =>
				                                              {
					if (this != null)
					{
						if (assets.Error != App.Network.Error.None)
						{
							return;
						}
					
					if (m_WeaponEvolveObject != null){
						Destroy(m_WeaponEvolveObject);
						m_WeaponEvolveObject = null;
					}
					if (m_WeaponEvolveObjectSub != null){
						Destroy(m_WeaponEvolveObjectSub);
						m_WeaponEvolveObjectSub = null;
					}
					if (m_WeaponEvolveObjectParent == null)
					{
						return;
					}
					
					var asset = assets.results[pathMainEvolve].asset;
					if (asset == null)
					{
						return;
					}

					m_WeaponEvolveObject = Instantiate(asset) as GameObject;
					// Instantiate returns null if the asset is not a GameObject.
					if(m_WeaponEvolveObject == null)
					{
						return;
					}
					
					m_WeaponEvolveObject.transform.parent = m_WeaponEvolveObjectParent.transform;
					Util.SetLayerInChildren(m_WeaponEvolveObject.transform, "SystemGUI");
					m_WeaponEvolveObject.transform.localPosition = WeaponPositionTable[(int)weaponType - 1];
					m_WeaponEvolveObject.transform.localScale = WeaponScaleTable[(int)weaponType - 1];
					m_WeaponEvolveObject.transform.localRotation = WeaponRotationTable[(int)weaponType - 1];
					m_LastEvolvePathMain = pathMainEvolve;
					
					switch (weaponType)
					{
						case Refer.WeaponType.DoubleSword:
							{

								var subAsset = assets.results[pathSub].asset;
								if (subAsset == null)
								{
									return;
								}
								
								m_WeaponEvolveObjectSub = Instantiate(subAsset) as GameObject;
								if(m_WeaponEvolveObjectSub == null)
								{
									return;
								}
								
								m_WeaponEvolveObjectSub.transform.parent = m_WeaponEvolveObjectParent.transform;
								Util.SetLayerInChildren(m_WeaponEvolveObjectSub.transform, "SystemGUI");
								m_WeaponEvolveObjectSub.transform.localPosition = SubWeaponPositionTable[(int)weaponType - 1];
								m_WeaponEvolveObjectSub.transform.localScale = SubWeaponScaleTable[(int)weaponType - 1];
								m_WeaponEvolveObjectSub.transform.localRotation = SubWeaponRotationTable[(int)weaponType - 1];
							}
							break;
					}
					// Written last, so an early return leaves the evolve cache unset and the next
					// assignment tries again.
					m_LastEvolvePathSub = pathSub;
				}
			});
			}
		}
	}

    /// <summary>
    /// ボタン押下コールバック.
    /// </summary>
	void OnButton(GameObject buttonObj)
	{
		// Routes by GameObject name, so renaming a button breaks this routing. OK and disabled OK
		// both report true, Back reports false, and any other name is ignored.
		string ButtonName = buttonObj.name;
		switch (ButtonName)
		{
			case "Button OK Disable":
			case "Button OK":
				{
					if (m_OnButton != null)
					{
						m_OnButton(this, true);
					}
					break;
				}
			case "Button Back":
				{
					if (m_OnButton != null)
					{
						m_OnButton(this, false);
					}
					break;
				}
		}
	}
}
