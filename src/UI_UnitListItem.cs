/*
 * Fills one list entry from either a character unit or an item, hides the widgets the other mode
 * uses, and records which mode ran in m_UnitType. Every unit Open overload ends in the List-based
 * one. It clears every label, fills only the stat chosen by ParamShowType, marks in-deck status
 * against the hand units, sets rarity and limit-break stars, then asks IconUpdate to load the face
 * image and mask. Icon loads share m_Paths and the IsUnloaded flag with Unload, so a request that
 * finishes after Unload (for example from OnDestroy) releases its assets instead of showing them.
 * Touch handling is a small state machine: a press arms m_IsCallEvent, exactly one of click, long
 * press or release consumes it, and drag-out only marks the press as dragged. setCrusadeStatus
 * later lays campaign health and skill gauges, or the defeated look, over a unit that is already
 * opened.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

//====================================================================================
public class UI_UnitListItem : MonoBehaviour
{
	/// <summary>
	/// Chooses which single stat label the unit Open fills; ALL fills every label that is present
	/// and None leaves them all blank. SortTypeToShowType maps the list's sort key to this.
	/// </summary>
	public enum ParamShowType
	{
		None,		// 非表示
		ALL,    	// 全部
		Name,    	// 名前
		Level,   	// Lv
		HP,			// HP
		SP,    		// SP
		ATK,    	// 攻撃力
		DEF,		// 防御力
		HIT, 	 	// 命中
		Cost,    	// COST
		Total,		// 合計値
		Exceed,		// 限界突破
		Love,		// 愛情度
		Style,
		Tribe,		// 種族
	};

	/// <summary>
	/// Records which Open ran last; UpdateItemNumLabel and IconUpdateItemAsUnit do nothing unless
	/// it is ItemAsUnit.
	/// </summary>
	public enum UnitType
	{
		Unit = 0,
		ItemAsUnit = 1,
	}

	[SerializeField] public GameObject m_Root;
	[SerializeField] private UI_FaceIcon m_FaceIcon;
	[SerializeField] private GameObject m_WeaponObject;
	[SerializeField] private UISprite m_WeaponIcon;
	[SerializeField] private UILabel m_LabelName;
	[SerializeField] private UILabel m_LabelCost;
	[SerializeField] private UILabel m_LabelLevel;
	[SerializeField] private UILabel m_LabelHP;
	[SerializeField] private UILabel m_LabelSP;
	[SerializeField] private UILabel m_LabelAtk;
	[SerializeField] private UILabel m_LabelDef;
	[SerializeField] private UILabel m_LabelHit;
	[SerializeField] private UILabel m_LabelTotal;
	[SerializeField] private UILabel m_LabelExceed;
	[SerializeField] private UILabel m_LabelLove;
	[SerializeField] private UILabel m_LabelTribe;
	[SerializeField] private List<UISprite> m_Starts;
	[SerializeField] private UISprite m_MarkEquip;
	[SerializeField] private UISprite m_MarkFavorite;
	[SerializeField] private Collider m_Collider;

	[SerializeField] private CardModel.Param.ImageKind m_ImageKind;

	[SerializeField] private UserInfoModel m_UserInfo;

	[SerializeField] private GameObject m_RotationJoint;

	[SerializeField] private GameObject m_HPSPObj;
	[SerializeField] private UISprite m_HPGauge;
	[SerializeField] private UISprite m_SPGauge;

	[SerializeField] public UILabel m_Label;

	/// <summary>
	/// Passed to the face icon's SetElite only when the icon finishes loading, so it must be set
	/// before IconUpdate runs.
	/// </summary>
	[SerializeField] private int m_EliteRank = 0;

    public UnitModel.Param m_Unit;
    private bool m_IsPressing = false;
	private bool m_IsDragging = false;
	/// <summary>
	/// True from a press until a click, long press or release handler fires; those handlers ignore
	/// input while it is false, so one press yields at most one of the three events.
	/// </summary>
	private bool m_IsCallEvent = false;

    public System.Action<UI_UnitListItem> m_OnClick = null;
    public System.Action<UI_UnitListItem> m_OnPress = null;
	public System.Action<UI_UnitListItem> m_OnLongPress = null;
    public System.Action<bool, UI_UnitListItem> m_OnRelease = null;			// Arg1:ドラッグアウトしたかどうか、Arg2:Event発行元
    public System.Action<UI_UnitListItem> m_OnDragOut = null;

	public ItemModel.Param	m_Item;
	public int ItemStockMinusNum { get; set; }
	/// <summary>
	/// Count shown as x{n}: with num 10 and ItemStockMinusNum 3 the label reads x7; with no item it
	/// is 0.
	/// </summary>
	public int ItemStockNum { get { return m_Item == null ? 0 : m_Item.num - ItemStockMinusNum; } }

	[SerializeField] private UITexture		m_ItemTexture;
	[SerializeField] private UISprite		m_ItemSpriteBG;
	[SerializeField] private UILabel		m_LabelItemNum;
	[SerializeField] private UISprite		m_SpriteExchanged;

	[SerializeField] private List<RainbowStarIcon> m_Rainbows;
	[SerializeField] private UILabel		m_LabelLimitBreakHead;
	[SerializeField] private UILabel		m_LabelLimitBreakNone;

	/// <summary>
	/// Seconds a press must last before Update raises a long press; m_PressTimer is the running
	/// count and goes back to 0 whenever no press is held.
	/// </summary>
	public float m_PressTimeMax = 0.75f;
	public float m_PressTimer = 0;

	/// <summary>
	/// Asset paths of the current request; the load callbacks read them by index on completion and
	/// Unload releases whatever they list, so they must describe the request in flight.
	/// </summary>
	private List<string> m_Paths = new List<string>();

	/// <summary>
	/// Card whose face icon was last requested; IconUpdate skips the reload when the same card is
	/// opened again.
	/// </summary>
	private int m_iconCardId = 0;
	private int m_iconItemId = 0;

	private UnitType m_UnitType;
	public UnitType Type { get { return m_UnitType; } }

	//----------------------------------------------
	private bool IsUnloaded { get; set; }

	//----------------------------------------------
    void Update()
    {
		// Press time grows only while pressing; at 60 fps with the default 0.75 s the long press
		// fires after about 45 frames. A fired long press clears m_IsPressing, which puts the
		// timer back to 0 on the next frame.
		m_PressTimer = (m_IsPressing) ? m_PressTimer + Time.deltaTime : 0.0f;
		if (m_PressTimer > m_PressTimeMax)
		{
			OnLongPressButton();
		}
    }

	//----------------------------------------------
	void OnDestroy()
	{
		// Unload
		Unload();

		//----------------------------------------------
		m_OnClick = null;
		// Drops the callbacks and the unit so list owners are not kept reachable through a
		// destroyed entry; Unload above also flags any pending icon load to release its assets
		// when it completes.
		m_OnDragOut = null;
		m_OnLongPress = null;
		m_OnPress = null;
		m_OnRelease = null;

		//----------------------------------------------
		m_Unit = null;
	}

	//----------------------------------------------
	public void Open(CardModel.Param card, ParamShowType paramShowType, bool isShowMark, int eliteRank = 0)
	{
		// Wraps a bare card in a new unit with no weapon and never shows the limit-break bar;
		// in-deck status is checked against the current deck's hand.
		UnitModel.Param unit = new UnitModel.Param();
		unit.Card = card;
		unit.Weapon = null;
		Open(unit, paramShowType, isShowMark, false, eliteRank);
	}

	//----------------------------------------------
	public void Open(UnitModel.Param unit, ParamShowType paramShowType = ParamShowType.None, bool isShowMark = false, bool isShowLimitBreakBar = false, int eliteRank = 0)
	{
		// Reads the current deck's hand units from the global player data at call time and uses
		// them for the in-deck mark.
		Open( unit, paramShowType, isShowMark, Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits, isShowLimitBreakBar, eliteRank );
	}

	//----------------------------------------------
	public void Open(UnitModel.Param unit, ParamShowType paramShowType, bool isShowMark, UnitModel.Param[] handUnits, int eliteRank = 0)
	{
		// Copies only the non-null slots, because the in-deck check reads ueId from every hand
		// unit it is given.
		List<UnitModel.Param> units = new List<UnitModel.Param>();
		for ( int i=0; i<handUnits.Length; ++i )
		{
			if ( handUnits[i] != null )
			{
				units.Add( handUnits[i] );
			}
		}
		Open( unit, paramShowType, isShowMark, units, false, eliteRank );
	}

	/// <summary>
	/// Main unit path; every label is cleared first, so an entry reused from an earlier unit or
	/// item shows no stale values.
	/// </summary>
	public void Open(UnitModel.Param unit, ParamShowType paramShowType, bool isShowMark, List<UnitModel.Param> handUnits, bool isShowLimitBreakBar = false, int eliteRank = 0)
	{
		if(m_HPSPObj != null) m_HPSPObj.SetActive(false);
		if(m_Label != null) m_Label.text = string.Empty;

		// Unit
		m_Unit = unit;
		m_Unit.SetupPassiveSkill();

		// Elite
		m_EliteRank = eliteRank;

		// Switching to unit mode hides the item widgets; clearing m_Item makes ItemStockNum report
		// 0.
		m_UnitType = UnitType.Unit;
		m_Item = null;

		if ( m_ItemTexture != null )			m_ItemTexture.gameObject.SetActive( false );
		if ( m_LabelItemNum != null )			m_LabelItemNum.gameObject.SetActive( false );
		if ( m_ItemSpriteBG != null )			m_ItemSpriteBG.gameObject.SetActive( false );

		// ウエポンアイコン
		if(m_WeaponIcon != null)
		{
			m_WeaponIcon.spriteName = m_Unit.Card.GetWeaponIconSpriteName();
			m_WeaponIcon.gameObject.SetActive(true);
		}

		// change icon
		if (null != m_WeaponObject)
		{
			// Stops a running PlayChangUnitActing tween by its name and puts the weapon object
			// back at its origin, so a reused entry does not keep a half-finished move.
			iTween.StopByName(m_WeaponObject, "PlayChangUnitActing");
			m_WeaponObject.transform.localPosition = Vector3.zero;
		}

		// Name
		if(m_LabelName != null)                       m_LabelName.text = string.Empty;
		// Level
		if(m_LabelLevel != null)                      m_LabelLevel.text = string.Empty;
		// コスト
		if(m_LabelCost != null)                       m_LabelCost.text = string.Empty;
		// HP
		if(m_LabelHP != null)                         m_LabelHP.text = string.Empty;
		// SP
		if(m_LabelSP != null)                         m_LabelSP.text = string.Empty;
		// ATK
		if(m_LabelAtk != null)                        m_LabelAtk.text = string.Empty;
		// DEF
		if(m_LabelDef != null)                        m_LabelDef.text = string.Empty;
		// HIT
		if(m_LabelHit != null)                        m_LabelHit.text = string.Empty;
		// Total
		if(m_LabelTotal != null)                      m_LabelTotal.text = string.Empty;
		// 限界突破回数
		if(m_LabelExceed != null)                     m_LabelExceed.text = string.Empty;
		// 愛情度
		if(m_LabelLove != null)                       m_LabelLove.text = string.Empty;

		// Stat labels turn skillAddColor when the matching SkillAdd amount is positive and
		// normalColor otherwise; the name label is set back to normal on every call.
		Color normalColor = new Color(1.0f, 1.0f, 1.0f);
		Color skillAddColor = new Color(0.5019608f, 1.0f, 1.0f);

		if(m_LabelName != null)	m_LabelName.color = normalColor;

		// 名前
		if(m_LabelName != null)
		{
			if(paramShowType == ParamShowType.Name || paramShowType == ParamShowType.ALL)
			{
				m_LabelName.text = m_Unit.Name;
			}
		}

		// LV
		if(m_LabelLevel != null)
		{
			if(paramShowType == ParamShowType.Level || paramShowType == ParamShowType.ALL)
			{
				m_LabelLevel.text = m_Unit.Level.ToString();
			}
		}

		// コスト
		if(m_LabelCost != null)
		{
			if(paramShowType == ParamShowType.Cost || paramShowType == ParamShowType.ALL)
			{
				m_LabelCost.text = m_Unit.Card.cost.ToString();
			}
		}

		// HP
		if(m_LabelHP != null)
		{
			if(paramShowType == ParamShowType.HP || paramShowType == ParamShowType.ALL)
			{
				m_LabelHP.text = m_Unit.SkilledHP.ToString();
				if ( m_Unit.SkillAddHP > 0 )
				{
					m_LabelHP.color = skillAddColor;
				}
				else
				{
					m_LabelHP.color = normalColor;
				}
			}
		}

		// SP
		if(m_LabelSP != null)
		{
			if(paramShowType == ParamShowType.SP || paramShowType == ParamShowType.ALL)
			{
				m_LabelSP.text = m_Unit.SkilledSP.ToString();
				if ( m_Unit.SkillAddSP > 0 )
				{
					m_LabelSP.color = skillAddColor;
				}
				else
				{
					m_LabelSP.color = normalColor;
				}
			}
		}

		// ATK
		if(m_LabelAtk != null)
		{
			if(paramShowType == ParamShowType.ATK || paramShowType == ParamShowType.ALL)
			{
				m_LabelAtk.text = m_Unit.SkilledAtk.ToString();
				if ( m_Unit.SkillAddAtk > 0 )
				{
					m_LabelAtk.color = skillAddColor;
				}
				else
				{
					m_LabelAtk.color = normalColor;
				}
			}
		}

		// DEF
		if(m_LabelDef != null)
		{
			if(paramShowType == ParamShowType.DEF || paramShowType == ParamShowType.ALL)
			{
				m_LabelDef.text = m_Unit.SkilledDef.ToString();
				if ( m_Unit.SkillAddDef > 0 )
				{
					m_LabelDef.color = skillAddColor;
				}
				else
				{
					m_LabelDef.color = normalColor;
				}
			}
		}

		// HIT
		if(m_LabelHit != null)
		{
			if(paramShowType == ParamShowType.HIT || paramShowType == ParamShowType.ALL)
			{
				m_LabelHit.text = m_Unit.SkilledHit.ToString();
				if ( m_Unit.SkillAddHit > 0 )
				{
					m_LabelHit.color = skillAddColor;
				}
				else
				{
					m_LabelHit.color = normalColor;
				}
			}
		}

		// 合計
		if(m_LabelTotal != null)
		{
			if(paramShowType == ParamShowType.Total || paramShowType == ParamShowType.ALL)
			{
				m_LabelTotal.text = m_Unit.SkilledTotalParam.ToString();
				// Total decides its tint from its own flag rather than from a positive added
				// amount.
				if ( m_Unit.isSkilledTotalParam )
				{
					m_LabelTotal.color = skillAddColor;
				}
				else
				{
					m_LabelTotal.color = normalColor;
				}
			}
		}

		// Exceed
		if(m_LabelExceed != null)
		{
			if(paramShowType == ParamShowType.Exceed || paramShowType == ParamShowType.ALL)
			{
				m_LabelExceed.text = m_Unit.Card.exceedCnt.ToString();
			}
		}

		// Love
		if(m_LabelLove != null)
		{
			if(paramShowType == ParamShowType.Love || paramShowType == ParamShowType.ALL)
			{
				// Love is written only when excludeFlag is 0; otherwise the label keeps the empty
				// text from the reset above.
				if ( m_Unit.Card.excludeFlag == 0 )
				{
					m_LabelLove.text = m_Unit.Card.love.ToString();
				}
			}
		}

		// 種族
		if ( m_LabelTribe != null )
		{
			m_LabelTribe.text = string.Empty;
			if(paramShowType == ParamShowType.Tribe || paramShowType == ParamShowType.ALL)
			{
				// Removes every occurrence of the SORT_CHARTYPE_IGNORE message text from the first
				// tribe name. The label is then hidden whenever its text is empty, which includes
				// any show type other than Tribe or ALL.
				m_LabelTribe.text = m_Unit.Card.tribeName1.Replace(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SORT_CHARTYPE_IGNORE), string.Empty);
			}
			m_LabelTribe.gameObject.SetActive(!string.IsNullOrEmpty(m_LabelTribe.text));
		}

		// 装備中マーク
		if( m_MarkEquip != null )
		{
			if(isShowMark)
			{
				bool isCheck = false;
				// An entry counts as in the deck when any hand unit shares its ueId; an empty hand
				// never shows the mark.
				var equipUnit = handUnits.Where( u => u.ueId == m_Unit.ueId );
				if ( equipUnit.Count() > 0 )
				{
					isCheck = true;
				}
				m_MarkEquip.gameObject.SetActive(isCheck);
			}
			else
			{
				m_MarkEquip.gameObject.SetActive(false);
			}
		}

		// お気に入りマーク
		if( m_MarkFavorite != null )
		{
			m_MarkFavorite.gameObject.SetActive(false);
		}

		// Star i is shown when i is below rarity, so rarity 3 shows stars 0 to 2 and hides the
		// rest; all stars take the sprite chosen for that rarity.
		m_Starts.Select((v, i) => new { v, i }).ToList().ForEach(x =>
		{
			x.v.gameObject.SetActive(x.i < m_Unit.Card.rarity);
			x.v.spriteName = m_Unit.Card.GetRaritySpriteName();
		});

		// 交換中
		if ( m_SpriteExchanged != null )
		{
			// The exchanged badge appears only when the card's trade state is Exchanged.
			m_SpriteExchanged.gameObject.SetActive( m_Unit.Card.GetTradeState() == CardModel.Param.TradeState.Exchanged );
		}

		// アイコンロード
		if ( m_FaceIcon != null )
		{
			m_FaceIcon.gameObject.SetActive(true);
			// The face icon is turned on here, but IconUpdate hides it again when it starts a new
			// load and shows it once the images arrive.
			IconUpdate( isShowLimitBreakBar );
		}

		//限界突破アイコン基盤
		if ( m_LabelLimitBreakHead != null )
		{
			m_LabelLimitBreakHead.gameObject.SetActive( true );
		}
		//限界突破アイコンヌル
		if ( m_LabelLimitBreakNone != null )
		{
			// The none label appears only when exceedCnt is 0, so it never shows together with a
			// rainbow star.
			m_LabelLimitBreakNone.gameObject.SetActive( (int)m_Unit.Card.exceedCnt == 0 );
		}
		//RainbowStarIcon
		if ( m_Rainbows != null )
		{
			m_Rainbows.Select((v, i) => new { v, i }).ToList().ForEach(x =>
				{
					// Rainbow star i is shown and animated when exceedCnt is greater than i, so
					// exceedCnt 2 lights stars 0 and 1.
					if ( (int)m_Unit.Card.exceedCnt > x.i )
					{
						x.v.gameObject.SetActive( true );
						x.v.StartRainbow();
					}
					else
					{
						x.v.gameObject.SetActive( false );
					}
				}
			);
		}
	}

	/// <summary>
	/// Returns at once when the card id matches the last requested one, so repeated Open calls for
	/// the same card keep the existing icon and issue no new load.
	/// </summary>
	void IconUpdate( bool isShowLimitBreakBar = false )
	{
		if (m_iconCardId == m_Unit.Card.cardId )
		{
			return;
		}

		m_iconCardId = m_Unit.Card.cardId;

		if ( !IsUnloaded )
		{
			// Releases the previous request's assets before m_Paths is overwritten, since Unload
			// releases whatever m_Paths lists.
			Unload();
		}

		m_Paths.Clear();
		// Index 0 is the face image and index 1 the mask; the callback looks them up in this
		// order.
		m_Paths.Add( m_Unit.Card.GetImagePath( m_ImageKind ) );
		m_Paths.Add( m_Unit.Card.GetIconMaskPath() );

		m_FaceIcon.gameObject.SetActive( false );

        // Cleared before the request so the callback can tell whether Unload ran while it was
        // pending.
        IsUnloaded = false;
        Singleton<ResourceManager>.I.LoadAsyncRequest(m_Paths, this, (AssetsModel assets) =>
		{
			if ( assets.Error != App.Network.Error.None )
			{
				// On a load error the player chooses between calling IconUpdate again and leaving
				// for the Fatal scene; the icon is not set up.
				Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, assets.Error, ( Dialog.Result sel ) =>
				{
					if( sel == Dialog.Result.Yes )
					{
						m_iconCardId = 0;
						IconUpdate();
					}
					else
					{
						SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
					}
				
				});
				return;
			}

			// The entry was unloaded while waiting, so the fresh assets are released at once
			// instead of being shown.
			if( IsUnloaded )
			{
				Unload();
				return;
			}

			// If either path is absent from the results, the icon stays hidden.
			if ( ! assets.results.ContainsKey( m_Paths[0] ) ) return;
			AssetModel t = assets.results[ m_Paths[0] ];
			if ( ! assets.results.ContainsKey( m_Paths[1] ) ) return;
			AssetModel s = assets.results[ m_Paths[1] ];

			if( m_FaceIcon != null )
			{
				m_FaceIcon.Setup( t.asset as Texture2D, s.asset as Texture2D, m_Unit.Card.cId );
				m_FaceIcon.SetBG( m_Unit.Card.WeaponType );
				m_FaceIcon.SetEvol( (int)m_Unit.Card.evolveStep );
				m_FaceIcon.SetRare( m_Unit.Card.rarity );
				m_FaceIcon.SetElite( m_EliteRank );
				m_FaceIcon.gameObject.SetActive( true );

				// The limit-break bar follows the flag captured when this load started.
				if ( isShowLimitBreakBar )
				{
					m_FaceIcon.SetLimitBreakBar( (int)m_Unit.Card.exceedCnt );
				}
			}
		});
	}

	//----------------------------------------------
	public void Open(ItemModel.Param item, ParamShowType paramShowType)
	{
		// Item
		m_Item = item;

		// Item mode shows the texture and count widgets; the face icon, weapon icon, stars and
		// limit-break marks are all hidden below.
		if ( m_ItemTexture != null )			m_ItemTexture.gameObject.SetActive( true );
		if ( m_LabelItemNum != null )			m_LabelItemNum.gameObject.SetActive( true );

		// Unit
		m_Unit = null;
		m_iconCardId = 0;

		m_UnitType = UnitType.ItemAsUnit;

		// キャラアイコン
		if(m_FaceIcon != null)
		{
			m_FaceIcon.gameObject.SetActive(false);
		}

		// ウエポンアイコン
		if(m_WeaponIcon != null)
		{
			m_WeaponIcon.gameObject.SetActive(false);
		}

		// 交換中
		if ( m_SpriteExchanged != null )
		{
			m_SpriteExchanged.gameObject.SetActive( false );
		}

		// Name
		if(m_LabelName != null)                       m_LabelName.text = string.Empty;
		// Level
		if(m_LabelLevel != null)                      m_LabelLevel.text = string.Empty;
		// コスト
		if(m_LabelCost != null)                       m_LabelCost.text = string.Empty;
		// HP
		if(m_LabelHP != null)                         m_LabelHP.text = string.Empty;
		// SP
		if(m_LabelSP != null)                         m_LabelSP.text = string.Empty;
		// ATK
		if(m_LabelAtk != null)                        m_LabelAtk.text = string.Empty;
		// DEF
		if(m_LabelDef != null)                        m_LabelDef.text = string.Empty;
		// HIT
		if(m_LabelHit != null)                        m_LabelHit.text = string.Empty;
		// Total
		if(m_LabelTotal != null)                      m_LabelTotal.text = string.Empty;
		// 限界突破回数
		if(m_LabelExceed != null)                     m_LabelExceed.text = string.Empty;
		// 愛情度
		if(m_LabelLove != null)                       m_LabelLove.text = string.Empty;
		// 種族
		if(m_LabelTribe != null)                      m_LabelTribe.text = string.Empty;

		// 名前
		if(m_LabelName != null)
		{
			if(paramShowType == ParamShowType.Name || paramShowType == ParamShowType.ALL)
			{
				m_LabelName.text = m_Item.name;
			}
		}

		// Resetting the deduction makes the count show the full stock, so num 5 reads x5.
		ItemStockMinusNum = 0;
		UpdateItemNumLabel();

		// 装備中マーク
		if( m_MarkEquip != null )
		{
			m_MarkEquip.gameObject.SetActive(false);
		}

		// お気に入りマーク
		if( m_MarkFavorite != null )
		{
			m_MarkFavorite.gameObject.SetActive(false);
		}

		if ( m_Starts != null )
		{
			m_Starts.ForEach( x => x.gameObject.SetActive(false) );
		}

		// アイコンロード
		if ( m_FaceIcon != null )
		{
			m_FaceIcon.gameObject.SetActive(false);
		}

		//限界突破アイコン基盤
		if ( m_LabelLimitBreakHead != null )
		{
			m_LabelLimitBreakHead.gameObject.SetActive( false );
		}
		//限界突破アイコンヌル
		if ( m_LabelLimitBreakNone != null )
		{
			m_LabelLimitBreakNone.gameObject.SetActive( false );
		}
		//RainbowStarIcon
		if ( m_Rainbows != null )
		{
			m_Rainbows.ForEach( x => x.gameObject.SetActive(false) );
		}

		// 背景
		if ( m_ItemSpriteBG != null )			m_ItemSpriteBG.gameObject.SetActive( true );

		// The item image loads last, after m_UnitType is already ItemAsUnit, because
		// IconUpdateItemAsUnit returns early in any other mode.
		IconUpdateItemAsUnit();
	}

	/// <summary>
	/// Call this after changing ItemStockMinusNum to refresh the x{n} text; it does nothing in unit
	/// mode.
	/// </summary>
	public void UpdateItemNumLabel()
	{
		if ( m_UnitType != UnitType.ItemAsUnit )
		{
			return;
		}

		if ( m_LabelItemNum != null )
		{
			m_LabelItemNum.text = string.Format( "x{0}", ItemStockNum );
		}
	}

	/// <summary>
	/// Follows the same flow as IconUpdate but with one path and no same-id skip, so each call
	/// reloads the item image; the texture stays hidden until the image arrives.
	/// </summary>
	void IconUpdateItemAsUnit()
	{
		if ( m_UnitType != UnitType.ItemAsUnit )
		{
			return;
		}

		if ( m_ItemTexture == null )
		{
			return;
		}

		if ( !IsUnloaded )
		{
			Unload();
		}

		m_Paths.Clear();
		m_Paths.Add( m_Item.GetImagePath() );

		m_ItemTexture.gameObject.SetActive( false );

		IsUnloaded = false;
		Singleton<ResourceManager>.I.LoadAsyncRequest(m_Paths, this, (AssetsModel assets) =>
		{
				if ( assets.Error != App.Network.Error.None )
				{
						Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, assets.Error, ( Dialog.Result sel ) =>
						{
								if( sel == Dialog.Result.Yes )
								{
										IconUpdateItemAsUnit();
								}
								else
								{
										SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
								}
				
						});
						return;
				}

				// As in IconUpdate, a completion after Unload releases the assets and leaves the
				// texture hidden.
				if( IsUnloaded )
				{
						Unload();
						return;
				}

				if ( ! assets.results.ContainsKey( m_Paths[0] ) ) return;

				AssetModel t = assets.results[ m_Paths[0] ];

				m_ItemTexture.mainTexture = t.asset as Texture2D;
				m_ItemTexture.gameObject.SetActive( true );
		});
	}

	/// <summary>
	/// Slides the weapon object to local y -160 over the given seconds with ease-in-out. The tween
	/// name lets the unit Open stop it and reset the position. Returns false when there is no
	/// weapon object.
	/// </summary>
	public bool PlayChangUnitActing(float time)
	{
		if (null == m_WeaponObject)
			return false;

		iTween.MoveTo(m_WeaponObject, iTween.Hash("name", "PlayChangUnitActing", "y", -160f, "islocal", true, "time", time, "easetype", iTween.EaseType.easeInOutQuad)); 
		return true;
	}

	/// <summary>
	/// Turns the entry's hit detection on or off through its assigned collider.
	/// </summary>
	public void SetTouchEnable(bool enable)
	{
		m_Collider.enabled = enable;
	}

	/// <summary>
	/// Greys the face icon when disabled and restores white when enabled; touch state is left
	/// unchanged.
	/// </summary>
	public void SetColorEnable(bool enable)
	{
		m_FaceIcon.SetCharaColor(!enable ? Color.gray :  Color.white);
	}

    /// <summary>
    /// A click counts only while a press is armed and not yet consumed. Taps are ignored during the
    /// tutorial, and also when the guild tutorial has ended but its quest part has not.
    /// </summary>
    public void OnButton(GameObject buttonObj)
    {
		// チュートリアル中の場合は非アクティブ化
		if( Singleton<GlobalDataManager>.I.m_Tutorial.IsTutorial() )
		{
			return;
		}

		if( !Singleton<GlobalDataManager>.I.m_Tutorial.IsGuildQuestEnd() && Singleton<GlobalDataManager>.I.m_Tutorial.IsGuildEnd() )
		{
			return;
		}

		if(m_IsCallEvent)
		{
	        if(m_OnClick != null)
	        {
	            // クリックフィンガーを破棄する
				Singleton<OutGameManager>.I.Menu.UIFingerDestroyFinger();

	            // The flags are cleared only when a click handler exists, so with no handler the
	            // press stays armed for a later release or long press.
	            m_OnClick(this);
	            m_IsPressing = false;
				m_IsDragging = false;
				m_IsCallEvent = false;
	        }
		}
    }

    /// <summary>
    /// Arms a new touch cycle: the long-press timer starts counting in Update and any earlier drag
    /// state is forgotten.
    /// </summary>
    public void OnPressButton(GameObject buttonObj)
    {
		// チュートリアル中の場合は非アクティブ化
		if( Singleton<GlobalDataManager>.I.m_Tutorial.IsTutorial() )
		{
			return;
		}

        m_IsPressing = true;
		m_IsDragging = false;
		m_IsCallEvent = true;

        if(m_OnPress != null)
        {
            m_OnPress(this);
        }
    }

	/// <summary>
	/// Raised from Update once the timer passes m_PressTimeMax; firing clears m_IsPressing, which
	/// stops the timer and keeps a click or release from following.
	/// </summary>
	public void OnLongPressButton()
	{
		// チュートリアル中の場合は非アクティブ化
		if( Singleton<GlobalDataManager>.I.m_Tutorial.IsTutorial() )
		{
			return;
		}

		if(m_IsCallEvent)
		{
			if(m_OnLongPress != null)
			{
				m_OnLongPress(this);
				m_IsPressing = false;
				m_IsDragging = false;
				m_IsCallEvent = false;
			}
		}
	}

    public void OnReleaseButton(GameObject buttonObj)
    {
		// チュートリアル中の場合は非アクティブ化
		if( Singleton<GlobalDataManager>.I.m_Tutorial.IsTutorial() )
		{
			return;
		}

		if(m_IsCallEvent)
		{
			if(m_OnRelease != null)
			{
				// The first argument is true when OnDragOut fired during this press.
				m_OnRelease(m_IsDragging, this);
				m_IsPressing = false;
				m_IsDragging = false;
				m_IsCallEvent = false;
			}
		}
    }

    /// <summary>
    /// Fires at most once per press: it stops the long-press timer and marks the press as dragged,
    /// but leaves m_IsCallEvent set so the following release still reports the drag. Unlike the
    /// other handlers, it does not check the tutorial state.
    /// </summary>
    void OnDragOut()
    {
        if( m_IsPressing && !m_IsDragging )
        {
            if(m_OnDragOut != null)
            {
                m_OnDragOut(this);
                m_IsPressing = false;
                m_IsDragging = true;
            }
        }
    }

	static public ParamShowType SortTypeToShowType(ConfigModel.Param.SortTypeCharacter s)
	{
		switch ( s )
		{
			// Sort keys that have no matching label, Date and Rare, and any unlisted value show no
			// stat.
			default:
			case ConfigModel.Param.SortTypeCharacter.Date:		return ParamShowType.None;
			case ConfigModel.Param.SortTypeCharacter.Level:		return ParamShowType.Level;
			case ConfigModel.Param.SortTypeCharacter.HP:		return ParamShowType.HP;
			case ConfigModel.Param.SortTypeCharacter.SP:		return ParamShowType.SP;
			case ConfigModel.Param.SortTypeCharacter.ATK:		return ParamShowType.ATK;
			case ConfigModel.Param.SortTypeCharacter.DEF:		return ParamShowType.DEF;
			case ConfigModel.Param.SortTypeCharacter.HIT:		return ParamShowType.HIT;
			case ConfigModel.Param.SortTypeCharacter.Cost:		return ParamShowType.Cost;
			case ConfigModel.Param.SortTypeCharacter.Total:		return ParamShowType.Total;
			case ConfigModel.Param.SortTypeCharacter.Rare:		return ParamShowType.None;
			case ConfigModel.Param.SortTypeCharacter.Exceed:	return ParamShowType.Exceed;
			case ConfigModel.Param.SortTypeCharacter.Love:		return ParamShowType.Love;
			case ConfigModel.Param.SortTypeCharacter.Tribe:		return ParamShowType.Tribe;	
			case ConfigModel.Param.SortTypeCharacter.Style:		return ParamShowType.Style;	
		}
	}
	//----------------------------------------------
	public void setCrusadeStatus()
	{
		// Finds the campaign card whose userCardId equals this unit's ucId; with no match, the
		// entry stays as Open left it.
		CrusadeCardModel card = Singleton<GlobalDataManager>.I.m_Player.crusadeCards.Find(c => {return c.userCardId == m_Unit.ucId;});
		if (card != null)
		{
			if (card.isDead)
			{
				if(m_HPSPObj != null) m_HPSPObj.SetActive(false);
				// A defeated unit loses its gauges, stops taking taps through the GameObject's own
				// collider rather than m_Collider, is greyed, and its label reads Dead.
				collider.enabled = false;
				if (m_FaceIcon != null) m_FaceIcon.SetCharaColor(Color.gray);
				if (m_Label != null) m_Label.text = "Dead";
			}
			else
			{
				collider.enabled = true;
				if(m_HPSPObj != null) m_HPSPObj.SetActive(true);
				// A living unit shows its gauges in place of the first rarity star.
				m_Starts[0].gameObject.SetActive(false);
				setHPSPBar(card);
			}
		}
	}

	//----------------------------------------------
	public void setHPSPBar(CrusadeCardModel card)
	{
		// Each gauge is scaled by the current value over the skilled maximum, capped at 1: hp 300
		// of SkilledHP 1200 gives a width of 0.25, and hp above the maximum fills the bar.
		float hp = ((float)card.hp / (float)m_Unit.SkilledHP);
		float sp = ((float)card.sp / (float)m_Unit.SkilledSP);

		if(hp > 1.0f) hp = 1;
		if(sp > 1.0f) sp = 1;

		if (m_HPGauge != null) m_HPGauge.transform.localScale = new Vector3(hp, 1, 1);
		if (m_SPGauge != null) m_SPGauge.transform.localScale = new Vector3(sp, 1, 1);
	}

	//----------------------------------------------
	// call when not instantiate
	public void Unload()
	{
		// The release is skipped when the ResourceManager singleton is no longer valid; the flag
		// below is set either way.
		if(Singleton<ResourceManager>.IsValid())
		{
			Singleton<ResourceManager>.I.Unload( m_Paths, this );
		}

		IsUnloaded = true;	// ロード待ちでUnityEngine.Objectが破棄された状態で完了通知が来た場合、強制的にUnloadさせるためのフラグ。
	}
}
