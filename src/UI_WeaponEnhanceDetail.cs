/*
 * Shows a detail panel for levelling up one weapon: a spinning 3D model of it, its current stats
 * beside the stats at a chosen target level, and the gold needed to get there. Assigning m_Weapon
 * starts an asynchronous model load, with a second model for DoubleSword. Open resets the level-up
 * count and fills every label through UpdateWeaponParam; the plus and minus buttons change the
 * count and refill the labels the same way. UpdateWeaponParam reads target stats and gold costs
 * from mNextLevelDataList, and the OK and back buttons report to m_OnButton. Both models are
 * destroyed on disable and on destroy, so the next assignment loads them afresh.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class UI_WeaponEnhanceDetail : UIController
{

    [SerializeField] private GameObject m_WeaponObjectParent;
    [SerializeField] private GameObject m_PlaceInfo;
    [SerializeField] private GameObject m_PlaceMaterial;
    [SerializeField] private GameObject m_PlaceCompoCounter;

    [SerializeField] private UIButton m_ButtonOK;
    [SerializeField] private UIButton m_ButtonOKDisable;
    [SerializeField] private UIButton m_ButtonBack;
    [SerializeField] private UIButton m_ButtonBackArrow;
    
    [SerializeField] private UILabel m_LabelQuestion;
    [SerializeField] private UILabel m_LabelName;
    [SerializeField] private UILabel m_LabelLevel;
    [SerializeField] private UILabel m_LabelLevelAfter;
    [SerializeField] private UILabel m_LabelAtk;
    [SerializeField] private UILabel m_LabelDef;
    [SerializeField] private UILabel m_LabelHit;
    [SerializeField] private UILabel m_LabelAgi;
    [SerializeField] private UILabel m_LabelElmName;
    [SerializeField] private UILabel m_LabelElm;
    [SerializeField] private UILabel m_LabelBad;
    [SerializeField] private UILabel m_LabelAtkAfter;
    [SerializeField] private UILabel m_LabelDefAfter;
    [SerializeField] private UILabel m_LabelHitAfter;
    [SerializeField] private UILabel m_LabelAgiAfter;
    [SerializeField] private UILabel m_LabelElmAfter;
    [SerializeField] private UILabel m_LabelBadAfter;
    [SerializeField] private UISprite m_SpriteElm;
    [SerializeField] private UISprite m_SpriteBad;
    [SerializeField] private UISprite m_SpriteElmName;
    [SerializeField] private UISprite m_SpriteBadName;
    [SerializeField] private UILabel m_LabelBadName;
    [SerializeField] private UILabel m_LabelCostGold;
    [SerializeField] private UILabel m_LabelOwnsGold;
    [SerializeField] private UILabel m_LabelCostItemNothing;
    [SerializeField] private Color m_ColorDefault;
    [SerializeField] private Color m_ColorImprove;
    [SerializeField] private TweenColor m_TweenWarnCost;
    [SerializeField] private TweenColor m_TweenWarnLevel;
    
    [SerializeField] private List<UISprite> m_SpriteRarity = null;
    [SerializeField] private UIButton m_ButtonLevelP = null;
    [SerializeField] private UIButton m_ButtonLevelM = null;
    [SerializeField] private UILabel m_LabelTargetLevel = null;
    [SerializeField] private UILabel m_LabelCompoDisable = null;
    /// <summary>
    /// Number of levels to add on top of the current level. The m_LevelUpCount setter keeps it
    /// between 0 or 1 and levelMax minus level.
    /// </summary>
    private int _m_LevelUpCount = 1;
    /// <summary>
    /// Per-level data supplied from outside. mTargetLevelData looks entries up by level for the
    /// target stats, and UpdateWeaponParam sums their cMoney for the cost.
    /// </summary>
    public List<DeckGetCompoWeaponDataModel.NextLevelParam> mNextLevelDataList = new List<DeckGetCompoWeaponDataModel.NextLevelParam>();

    /// <summary>
    /// Invoked with this panel and true for either OK button (including the disabled one), or false
    /// for either back button.
    /// </summary>
    public System.Action<UI_WeaponEnhanceDetail, bool> m_OnButton = null;
    /// <summary>
    /// Written at the end of every UpdateWeaponParam, so mEnoughGold reflects the last count shown.
    /// </summary>
    private bool _m_EnoughGold = false;
    private WeaponModel.Param _m_Weapon;
    private GameObject m_WeaponObject = null;
    private GameObject m_WeaponObjectSub = null;
    /// <summary>
    /// Path of the main model currently shown. LoadWeaponObject skips the load when the new path
    /// equals it, and it is cleared on disable and destroy.
    /// </summary>
    private string m_LastPathMain = string.Empty;
    private string m_LastPathSub = string.Empty;
    
    /// <summary>
    /// All six placement tables are indexed by (int)WeaponType - 1, so the weapon type's integer
    /// value must lie from 1 to 8 to map onto entries 0 to 7.
    /// </summary>
    private static Vector3[] WeaponPositionTable = 
    {
        new Vector3( -80.0f, -40.0f, 0.0f ),
        new Vector3( 0.0f, 0.0f, 0.0f ),
        new Vector3( -30.0f, 20.0f, 0.0f ),
        new Vector3( -110.0f, -20.0f, 0.0f ),
        new Vector3( 0.0f, 0.0f, 0.0f ),
        new Vector3( 0.0f, 0.0f, 0.0f ),
        new Vector3( -70.0f, 120.0f, -20.0f ),
        new Vector3( -110.0f, -50.0f, 0.0f ),
    };
    private static Vector3[] WeaponScaleTable = 
    {
        new Vector3( 400.0f, 400.0f, 400.0f ),
        new Vector3( 800.0f, 800.0f, 800.0f ),
        new Vector3( 250.0f, 250.0f, 250.0f ),
        new Vector3( 250.0f, 250.0f, 250.0f ),
        new Vector3( 440.0f, 440.0f, 440.0f ),
        new Vector3( 400.0f, 400.0f, 400.0f ),
        new Vector3( 500.0f, 500.0f, 500.0f ),
        new Vector3( 250.0f, 250.0f, 250.0f ),
    };
    /// <summary>
    /// Each entry multiplies a rotation about X by one about Y. Applied to a vector, the Y rotation
    /// acts first; the first entry turns 60 degrees about Y, then -90 about X.
    /// </summary>
    private static Quaternion[] WeaponRotationTable = 
    {
        Quaternion.AngleAxis( 90.0f - 180.0f, Vector3.right ) * Quaternion.AngleAxis( 90.0f - 30.0f, Vector3.up ),
        Quaternion.AngleAxis( 90.0f - 180.0f, Vector3.right ) * Quaternion.AngleAxis( 90.0f - 180.0f, Vector3.up ),
        Quaternion.AngleAxis( 90.0f - 180.0f, Vector3.right ) * Quaternion.AngleAxis( 90.0f - 30.0f, Vector3.up ),
        Quaternion.AngleAxis( 90.0f - 180.0f, Vector3.right ) * Quaternion.AngleAxis( 90.0f - 40.0f, Vector3.up ),
        Quaternion.AngleAxis( 90.0f, Vector3.right ) * Quaternion.AngleAxis( 90.0f + 30.0f, Vector3.up ),
        Quaternion.AngleAxis( 90.0f - 180.0f, Vector3.right ) * Quaternion.AngleAxis( 90.0f - 50.0f, Vector3.up ),
        Quaternion.AngleAxis( 90.0f - 180.0f, Vector3.right ) * Quaternion.AngleAxis( 90.0f - 132.0f, Vector3.up ),
        Quaternion.AngleAxis( 90.0f - 180.0f, Vector3.right ) * Quaternion.AngleAxis( 90.0f - 40.0f, Vector3.up )
    };
    /// <summary>
    /// The Sub tables place only the second model of a DoubleSword. Only entry 6 differs from an
    /// unrotated, unit-scale placement at the origin.
    /// </summary>
    private static Vector3[] SubWeaponPositionTable = 
    {
        new Vector3( 0.0f, 0.0f, 0.0f ),
        new Vector3( 0.0f, 0.0f, 0.0f ),
        new Vector3( 0.0f, 0.0f, 0.0f ),
        new Vector3( 0.0f, 0.0f, 0.0f ),
        new Vector3( 0.0f, 0.0f, 0.0f ),
        new Vector3( 0.0f, 0.0f, 0.0f ),
        new Vector3( 70.0f, 120.0f, 20.0f ),
        new Vector3( 0.0f, 0.0f, 0.0f ),
    };
    private static Vector3[] SubWeaponScaleTable = 
    {
        new Vector3( 1.0f, 1.0f, 1.0f ),
        new Vector3( 1.0f, 1.0f, 1.0f ),
        new Vector3( 1.0f, 1.0f, 1.0f ),
        new Vector3( 1.0f, 1.0f, 1.0f ),
        new Vector3( 1.0f, 1.0f, 1.0f ),
        new Vector3( 1.0f, 1.0f, 1.0f ),
        new Vector3( 500.0f, 500.0f, 500.0f ),
        new Vector3( 1.0f, 1.0f, 1.0f ),
    };
    private static Quaternion[] SubWeaponRotationTable = 
    {
        Quaternion.AngleAxis( 90.0f - 90.0f, Vector3.right ) * Quaternion.AngleAxis( 90.0f - 90.0f, Vector3.up ),
        Quaternion.AngleAxis( 90.0f - 90.0f, Vector3.right ) * Quaternion.AngleAxis( 90.0f - 90.0f, Vector3.up ),
        Quaternion.AngleAxis( 90.0f - 90.0f, Vector3.right ) * Quaternion.AngleAxis( 90.0f - 90.0f, Vector3.up ),
        Quaternion.AngleAxis( 90.0f - 90.0f, Vector3.right ) * Quaternion.AngleAxis( 90.0f - 90.0f, Vector3.up ),
        Quaternion.AngleAxis( 90.0f - 90.0f, Vector3.right ) * Quaternion.AngleAxis( 90.0f - 90.0f, Vector3.up ),
        Quaternion.AngleAxis( 90.0f - 90.0f, Vector3.right ) * Quaternion.AngleAxis( 90.0f - 90.0f, Vector3.up ),
        Quaternion.AngleAxis( 90.0f - 180.0f, Vector3.right ) * Quaternion.AngleAxis( 90.0f - 48.0f, Vector3.up ),
        Quaternion.AngleAxis( 90.0f - 90.0f, Vector3.right ) * Quaternion.AngleAxis( 90.0f - 90.0f, Vector3.up ),
    };

    public bool mEnoughGold { get { return _m_EnoughGold; } }

    /// <summary>
    /// True while the weapon is below its level cap. It reads _m_Weapon directly, so it needs a
    /// weapon assigned.
    /// </summary>
    public bool mEnoughLevel
    {
        get
        {
            return _m_Weapon.level < _m_Weapon.levelMax;
        }
    }

    /// <summary>
    /// OK is allowed only when both hold: the gold covers the cost and the weapon can still level.
    /// </summary>
    public bool mEnoughCost { get { return _m_EnoughGold && mEnoughLevel; } }

    public int m_LevelUpCount
    {
        get
        {
            return _m_LevelUpCount;
        }
        // The lower bound is 1 below the cap and 0 at it; the upper bound is levelMax - level.
        // With level 5 and max 10, setting 7 gives 5 and setting 0 gives 1; at 10 of 10 every
        // value becomes 0.
        set
        {
            var current = m_Weapon == null ? 1 : m_Weapon.level;
            var max = m_Weapon == null ? 1 : m_Weapon.levelMax;

            _m_LevelUpCount = Mathf.Clamp(value, mEnoughLevel ? 1 : 0, max - current);
        }
    }

    /// <summary>
    /// The level the enhancement would reach, e.g. level 5 with a count of 3 gives 8; at the cap
    /// the count is 0, so this equals the current level.
    /// </summary>
    public int m_TargetLevel
    {
        get
        {
            var current = m_Weapon == null ? 1 : m_Weapon.level;
            return current + m_LevelUpCount;
        }
    }

    /// <summary>
    /// First list entry whose level equals m_TargetLevel, or null when none matches, since
    /// List.Find returns the default for reference types.
    /// </summary>
    public DeckGetCompoWeaponDataModel.NextLevelParam mTargetLevelData
    {
        get
        {
            var targetLevel = m_TargetLevel;
            return mNextLevelDataList.Find(
                delegate(DeckGetCompoWeaponDataModel.NextLevelParam levelData)
                {
                    return levelData.level == targetLevel;
                }
            );
        }
    }

    /// <summary>
    /// Each assignment calls LoadWeaponObject, which reloads the model only when its path differs
    /// from the one shown.
    /// </summary>
    public WeaponModel.Param m_Weapon
    {
        get { return _m_Weapon; }
        set
        {
            _m_Weapon = value;
            LoadWeaponObject();
        }
    }

    /// <summary>
    /// Clearing the remembered paths as well as the objects means that re-enabling and assigning
    /// the same weapon loads the model again. Without that, the path check would skip the load and
    /// leave nothing shown.
    /// </summary>
    void OnDisable()
    {
        // 武器オブジェクトが多重に読み込まれないよう、明示的に開放する
        if( m_WeaponObject != null )
        {
            Destroy( m_WeaponObject );
            m_WeaponObject = null;
        }

        if( m_WeaponObjectSub != null )
        {
            Destroy( m_WeaponObjectSub );
            m_WeaponObjectSub = null;
        }
        m_LastPathMain = string.Empty;
        m_LastPathSub = string.Empty;
    }

    /// <summary>
    /// Same teardown as OnDisable, for when the panel itself is destroyed.
    /// </summary>
    void OnDestroy()
    {
        // 武器オブジェクトが多重に読み込まれないよう、明示的に開放する
        if( m_WeaponObject != null )
        {
            Destroy( m_WeaponObject );
            m_WeaponObject = null;
        }

        if( m_WeaponObjectSub != null )
        {
            Destroy( m_WeaponObjectSub );
            m_WeaponObjectSub = null;
        }
        m_LastPathMain = string.Empty;
        m_LastPathSub = string.Empty;
    }

    /// <summary>
    /// Nothing happens without a weapon or a main model path. For DoubleSword, both paths go into
    /// one request, and a missing second path cancels the whole load.
    /// </summary>
    private void LoadWeaponObject()
    {
        if (m_Weapon == null) return;
        string pathMain = WeaponModel.GetModelPath(m_Weapon.weaponId, false);
        if (pathMain == null) return;

        if( m_LastPathMain != pathMain )
        {
            List<string> pathTable = new List<string>();
            pathTable.Add(pathMain);
            string pathSub = null;

            switch (m_Weapon.WeaponType)
            {
                case Refer.WeaponType.DoubleSword:
                    pathSub = WeaponModel.GetModelPath(m_Weapon.weaponId, true);
                    if (pathSub == null) return;
                    pathTable.Add(pathSub);
                    break;
                default:
                    break;
            }
            // The old models are removed before the request, so the previous weapon is not shown
            // while the new one loads.
            if( m_WeaponObject != null )
            {
                Destroy( m_WeaponObject );
                m_WeaponObject = null;
            }
            if( m_WeaponObjectSub != null )
            {
                Destroy( m_WeaponObjectSub );
                m_WeaponObjectSub = null;
            }

            // The result arrives later. The callback destroys any models again, because another
            // request's callback may have built some in the meantime; doing so keeps exactly one
            // set on screen.
            Singleton<ResourceManager>.I.LoadAsyncRequest(pathTable, this, delegate(AssetsModel assets)
                {
                    // Unity's overloaded == reports a destroyed component as null, so a callback
                    // that arrives after the panel is gone stops here.
                    if (this == null) return;

                    if (assets.Error != App.Network.Error.None) return;

                    // 表示前にモデルを削除しておく
                    if( m_WeaponObject != null )
                    {
                        Destroy( m_WeaponObject );
                        m_WeaponObject = null;
                    }

                    if( m_WeaponObjectSub != null )
                    {
                        Destroy( m_WeaponObjectSub );
                        m_WeaponObjectSub = null;
                    }

                    if (m_WeaponObjectParent == null) return;   // 描画前にclose

                    // The loaded asset is looked up by the same path string that was put into
                    // pathTable.
                    Object ResourceMain = assets.results[ pathMain ].asset;
                    if (ResourceMain == null) return;

                    // 武器モデルを生成
                    m_WeaponObject = Instantiate(ResourceMain) as GameObject;
                    m_WeaponObject.transform.parent = m_WeaponObjectParent.transform;
                    Util.SetLayerInChildren(m_WeaponObject.transform, "SystemGUI");
                    // Position, scale and rotation all come from the tables at the weapon type's
                    // index, relative to m_WeaponObjectParent, which Update spins.
                    m_WeaponObject.transform.localPosition = WeaponPositionTable[(int)m_Weapon.WeaponType - 1];
                    m_WeaponObject.transform.localScale = WeaponScaleTable[(int)m_Weapon.WeaponType - 1];
                    m_WeaponObject.transform.localRotation = WeaponRotationTable[(int)m_Weapon.WeaponType - 1];

                    // Set only after the main model exists, so a load error or a null asset leaves
                    // the previous value in place.
                    m_LastPathMain = pathMain;

                    switch (m_Weapon.WeaponType)
                    {
                        case Refer.WeaponType.DoubleSword:
                            // If the second asset is null, the main model stays shown without its
                            // partner and m_LastPathSub keeps its old value.
                            Object ResourceSub = assets.results[pathSub].asset;
                            if (ResourceSub == null) return;

                            m_WeaponObjectSub = Instantiate(ResourceSub) as GameObject;
                            m_WeaponObjectSub.transform.parent = m_WeaponObjectParent.transform;
                            Util.SetLayerInChildren(m_WeaponObjectSub.transform, "SystemGUI");
                            m_WeaponObjectSub.transform.localPosition = SubWeaponPositionTable[(int)m_Weapon.WeaponType - 1];
                            m_WeaponObjectSub.transform.localScale = SubWeaponScaleTable[(int)m_Weapon.WeaponType - 1];
                            m_WeaponObjectSub.transform.localRotation = SubWeaponRotationTable[(int)m_Weapon.WeaponType - 1];
                            break;
                        default:
                            break;
                    }
                    // pathSub is null for any type other than DoubleSword. In the code shown, this
                    // value is only stored and cleared, never compared.
                    m_LastPathSub = pathSub;
                },
                true
                , false
                );
        }
    }

    /// <summary>
    /// At the cap the count starts at 0 rather than 1, matching the setter's lower bound, before
    /// the labels are filled.
    /// </summary>
    public void Open()
    {
        m_LevelUpCount = mEnoughLevel ? 1 : 0;

        UpdateWeaponParam();
    
        // チュートリアルの場合 OKボタンにフィンガー表示
        if(Singleton<GlobalDataManager>.I.m_Tutorial.IsWeaponEnhanceTutorial()) {
            CreateFinger(((Component)m_ButtonOK).gameObject, true, true, false);
        }
    }

    /// <summary>
    /// Fills every label from the weapon and the current count. The current values go into both the
    /// before and after columns first, then target-level data overwrites the after column where it
    /// exists. Next it sets gold cost and sufficiency, and finally which buttons and sections are
    /// visible.
    /// </summary>
    private void UpdateWeaponParam()
    {
        m_LabelName.text = _m_Weapon.name;
        m_LabelLevel.text = string.Format("{0} {1}", Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_LV), _m_Weapon.level);

        // The level warning tween is only switched on here, never off.
        if( !mEnoughLevel )
        {
            m_TweenWarnLevel.enabled = true;
        }

        // レアリティ星情報を差し替え.
        foreach( var item in m_SpriteRarity.Select((v, i) => new { v, i }))
        {
            // Every star sprite gets the same sprite name, and only the first 'rarity' of them
            // stay visible; rarity 3 with five sprites shows indices 0 to 2.
            item.v.spriteName = _m_Weapon.GetRarityStarSpriteName( false );
            item.v.gameObject.SetActive( item.i < _m_Weapon.rarity );
        }

        // BEFORE.
        var cost = string.Format("");
        // Eight spaces placed before the no-element text and the bad-status name when the weapon
        // lacks that property.
        string empty       = "        ";
      
        m_LabelLevelAfter.text = _m_Weapon.level.ToString();
        m_LabelLevelAfter.color = m_ColorDefault;

        // afterStat, stat and param are parallel arrays in the order attack, defence, hit,
        // agility, element, bad status, so one index pairs each label with its value.
        UILabel[] afterStat = new UILabel[]
        {
            m_LabelAtkAfter, 
            m_LabelDefAfter, 
            m_LabelHitAfter, 
            m_LabelAgiAfter, 
            m_LabelElmAfter, 
            m_LabelBadAfter 
        };

        UILabel[] stat = new UILabel[]
        {
            m_LabelAtk,
            m_LabelDef,
            m_LabelHit,
            m_LabelAgi,
            m_LabelElm,
            m_LabelBad,

        };
        string[] param = new string[]
        {
           _m_Weapon.atk.ToString("#,0"),        
           _m_Weapon.def.ToString("#,0"),
           _m_Weapon.hit.ToString("#,0"),
           _m_Weapon.agi.ToString("#,0"),
           _m_Weapon.elemAtk.ToString("#,0"),
           string.Format("{0}{1}", Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_LV), _m_Weapon.statLv)
        };

        // Seeds both columns with the current values, so the after column stays valid when no
        // target-level entry exists.
        for (int i = 0; i < stat.Count(); ++i)
        {
            stat[i].text = param[i];
            afterStat[i].text = param[i];
        }

        // AFTER.
        // 次レベルのパラメータを取得.
        if (mTargetLevelData != null)
        {
            // 補助情報.
            m_LabelLevelAfter.text = mTargetLevelData.level.ToString();

            // ステータス.
            afterStat[0].text = mTargetLevelData.atk.ToString("#,0");
            // The improve colour is used only when the target value is higher; with attack 120 to
            // 135 it turns to m_ColorImprove, while an equal or lower value stays default.
            afterStat[0].color = _m_Weapon.atk >= mTargetLevelData.atk ? m_ColorDefault : m_ColorImprove;

            afterStat[1].text = mTargetLevelData.def.ToString("#,0");
            afterStat[1].color = _m_Weapon.def >= mTargetLevelData.def ? m_ColorDefault : m_ColorImprove;

            afterStat[2].text = mTargetLevelData.hit.ToString("#,0");
            afterStat[2].color = _m_Weapon.hit >= mTargetLevelData.hit ? m_ColorDefault : m_ColorImprove;

            afterStat[3].text = mTargetLevelData.agi.ToString("#,0");
            afterStat[3].color = _m_Weapon.agi >= mTargetLevelData.agi ? m_ColorDefault : m_ColorImprove;

            // The element and bad-status after labels copy the before text, because the level data
            // supplies only the four base stats.
            afterStat[4].text = stat[4].text;
            afterStat[4].color = m_ColorDefault;
            afterStat[5].text = stat[5].text;
            afterStat[5].color = m_ColorDefault;
        }
        else
        {
            // Without a target entry the after column keeps the copied current values, all in the
            // default colour.
            afterStat[0].color = m_ColorDefault;
            afterStat[1].color = m_ColorDefault;
            afterStat[2].color = m_ColorDefault;
            afterStat[3].color = m_ColorDefault;
            afterStat[4].color = m_ColorDefault;
            afterStat[5].color = m_ColorDefault;
        }

        // 属性バッドステータス.        
        if( m_Weapon.HasElementDamage() )
        {
            // cost is an empty string here, so this label shows just the formatted element value.
            m_LabelElm.text = cost + _m_Weapon.elemAtk.ToString( "#,0" );
            m_LabelElmName.text = _m_Weapon.GetElementName();
        }
        else
        {
            // The after label and sprite for the element are hidden here; the two code paths shown
            // never set them active again.
            m_LabelElm.text = empty + Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_ATTRIBUTE_EFFECT_NONE);
            m_LabelElmAfter.gameObject.SetActive( false );
            m_SpriteElm.gameObject.SetActive( false );
        }
        if( m_Weapon.HasBadStatus() )
        {
            m_LabelBad.text = string.Format("{0}{1}", Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_LV), _m_Weapon.statLv);
            m_LabelBadName.text = _m_Weapon.GetBadStatusName();
        }
        else
        {
            m_LabelBad.text = empty + _m_Weapon.GetBadStatusName();
            m_LabelBadAfter.gameObject.SetActive( false );
            m_SpriteBad.gameObject.SetActive( false );
        }
        
        // 必要ゴールド.
        int currentGold = Singleton<GlobalDataManager>.I.m_Player.status.gold;
        // Adds cMoney of the entries from the current level up to, but not including, the target.
        // With level 5 and target 8, those are levels 5, 6 and 7; at the cap the target equals the
        // level, so nothing matches and the sum is 0.
        int needGold = mNextLevelDataList
            .Where( levelData => ( _m_Weapon.level <= levelData.level && levelData.level < m_TargetLevel ) )
            .Sum( levelData => levelData.cMoney );

        // チュートリアル時は無料.
        if( Singleton<GlobalDataManager>.I.m_Tutorial.IsWeaponEnhanceTutorial() ) 
        {
            needGold = 0;
        }

        // Computed even at the cap, where the cost is 0, so it is true then.
        bool isEnoughGold = currentGold >= needGold;

        if( mEnoughLevel )
        {
            // The colour turns to m_ColorImprove only when the gold is enough; the short branch
            // starts the warning tween without changing the colour.
            m_LabelCostGold.text = string.Format( "{0:#,0}", needGold );
            m_LabelOwnsGold.text = string.Format( "{0:#,0}", currentGold );

            if( isEnoughGold )
            {
                m_LabelCostGold.color = m_ColorImprove;
                m_TweenWarnCost.enabled = false;
            }
            else
            {
                m_TweenWarnCost.enabled = true;
            }
        }
        else
        {
            // At the cap no cost applies, so a dash replaces the number while the owned gold is
            // still shown.
            m_LabelCostGold.text = string.Format( "-" );
            m_LabelOwnsGold.text = string.Format( "{0:#,0}", currentGold );
        }

        _m_EnoughGold = isEnoughGold;
        
        // 表示.
        m_LabelQuestion.gameObject.SetActive( mEnoughLevel );
        // Below the cap, the real OK button shows when the gold suffices and the disabled one when
        // it does not; at the cap neither shows and the back arrow replaces the back button.
        m_ButtonOK.gameObject.SetActive( mEnoughLevel ? isEnoughGold : false );
        m_ButtonOKDisable.gameObject.SetActive( mEnoughLevel && !isEnoughGold );
        m_ButtonBackArrow.gameObject.SetActive( !mEnoughLevel );
        m_ButtonBack.gameObject.SetActive( mEnoughLevel );

        m_PlaceMaterial.SetActive( mEnoughLevel );
        m_PlaceCompoCounter.SetActive( mEnoughLevel );
        m_LabelCompoDisable.gameObject.SetActive( !mEnoughLevel );
        
        if( mEnoughLevel )
        {
            m_LabelTargetLevel.text = m_TargetLevel.ToString();

            // At levelMax the plus button is off; at a count of 1 or less the minus button is off.
            // Each is turned off through both its collider and isEnabled.
            bool upperLimit = m_TargetLevel >= m_Weapon.levelMax;

            m_ButtonLevelP.collider.enabled = !upperLimit;
            m_ButtonLevelP.isEnabled = !upperLimit;

            bool lowerLimit = m_LevelUpCount <= 1;

            m_ButtonLevelM.collider.enabled = !lowerLimit;
            m_ButtonLevelM.isEnabled = !lowerLimit;
        }

        // In the tutorial both count buttons are locked after the limits above, so the count stays
        // at its Open value.
        if( Singleton<GlobalDataManager>.I.m_Tutorial.IsWeaponEnhanceTutorial() )
        {
            m_ButtonLevelP.collider.enabled = false;
            m_ButtonLevelP.isEnabled = false;
            m_ButtonLevelM.collider.enabled = false;
            m_ButtonLevelM.isEnabled = false;
        }
    }

    /// <summary>
    /// Spins the parent, so the main and sub models turn together, 40 degrees per unit of
    /// DeltaTime3D about local Y. Nothing turns until the main model has loaded.
    /// </summary>
    void Update()
    {
        if( m_Weapon == null || m_WeaponObject == null ) {
            return;
        }

        var rotateDeg = 40.0f;
        m_WeaponObjectParent.transform.Rotate(0.0f, rotateDeg * Singleton<TimeManager>.I.DeltaTime3D, 0.0f);
    }

    /// <summary>
    /// Dispatches on the GameObject's name, so these strings must match the button objects exactly.
    /// The count buttons go through the setter's clamp, so extra presses cannot leave the allowed
    /// range. The disabled OK button reports true like OK, leaving the receiver to check
    /// mEnoughCost.
    /// </summary>
    private void OnButton( GameObject buttonObj )
    {
        switch( buttonObj.name )
        {
        case "Button OK Disable":
        case "Button OK":
            if( m_OnButton != null )
            {
                m_OnButton( this, true );
            }
            break;

        case "Button Count +":
            m_LevelUpCount++;
            UpdateWeaponParam();
            break;

        case "Button Count -":
            m_LevelUpCount--;
            UpdateWeaponParam();
            break;

        case "Button Back":
        case "Button Back Arrow":
            if( m_OnButton != null )
            {
                m_OnButton( this, false );
            }
            break;
        }
    }
}
