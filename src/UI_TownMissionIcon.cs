/*
 * Draws one reward icon in a Unity UI and can open a dialog listing items. Static converters turn
 * quest rewards, presents, global items and owned models into an IconInfo holding a type, an id
 * and, for some sources, a card, weapon or accessory parameter with rarity. SetTownMission and
 * setIcon hide the child widgets and then show the ones for that type: fixed sprites with a "×"
 * count, textures loaded asynchronously through ResourceManager, rarity stars, or an instantiated
 * unit list item. The requested texture path is kept so the wrappers can unload it before the next
 * draw and OnDestroy at the end, while setDialogInfo stores what OnButton shows.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/////////////////////////////////////////////////////////////
/// <summary>
/// ミッション報酬識別アイコン　タウン画面依存
/// </summary>
/////////////////////////////////////////////////////////////
public class UI_TownMissionIcon : MonoBehaviour
{
    /// <summary>
    /// These four sprites are fixed currency icons for crystal, gold, soul and exp rewards; they
    /// need no loading, unlike the texture widgets below.
    /// </summary>
    [SerializeField] private UISprite m_SpriteIconCrystal;
    [SerializeField] private UISprite m_SpriteIconGold;
    [SerializeField] private UISprite m_SpriteIconSoul;
    [SerializeField] private UISprite m_SpriteIconExp;
    /// <summary>
    /// Texture widgets stay hidden until their asynchronous load finishes; m_TextureIcon is shared
    /// by card icons without a card model and by building icons.
    /// </summary>
    [SerializeField] private UITexture m_TextureIcon;
    [SerializeField] private UITexture m_TextureItemIcon;
    [SerializeField] private UITexture m_TextureWeaponIcon;
    [SerializeField] private UITexture m_TextureAccessoryIcon;
    [SerializeField] private UISprite m_SpriteElmIcon;
    [SerializeField] private UISprite m_SpriteWeaponElmIcon;
    /// <summary>
    /// One star sprite per slot; a weapon of rarity r lights slots 0 to r-1.
    /// </summary>
    [SerializeField] private UISprite[] m_SpriteWeaponRarities;
    /// <summary>
    /// Indexed by rarity minus one: the Sum branches enable exactly one element, so rarity 1 uses
    /// element 0.
    /// </summary>
    [SerializeField] private UISprite[] m_SpriteSumRarities;
    /// <summary>
    /// Parent for the unit list item prefab created for cards that carry a card model.
    /// </summary>
    [SerializeField] private GameObject m_PlaceUnitListItem;
    [SerializeField] private UILabel m_LabelValue;
    /// <summary>
    /// Enabled only by setIcon's Sum branch in this class.
    /// </summary>
    [SerializeField] private BoxCollider m_Collider;
    [SerializeField] private UIPanel m_Panel;
    /// <summary>
    /// Path of the texture currently requested with this component as owner; CleanAsset unloads it
    /// and clears it.
    /// </summary>
    string m_pathAsset;
    /// <summary>
    /// Decides label visibility at the end of setIcon(IconInfo, int); the card, weapon, building
    /// and Sum branches set it false, and it stays false until setIcon(GlobalDataManager.Item,
    /// bool) assigns it again.
    /// </summary>
    private bool m_isShowNum = true;
    /// <summary>
    /// frameName, description and items hold dialog content written by setDialogInfo and read by
    /// OnButton; items starts as an empty, non-null list.
    /// </summary>
    private string frameName = string.Empty;
    private string description = string.Empty;
    private List<GlobalDataManager.Item> items = new List<GlobalDataManager.Item>();
    /// <summary>
    /// Set only by setSumIcon; setDialogInfo reads it to pick a chest title.
    /// </summary>
    private IconInfo m_info;
    /// <summary>
    /// View created on the card-model path, kept so the next draw can destroy it.
    /// </summary>
    private GameObject m_UnitListItemView;

    /// <summary>
    /// Describes one reward to draw: a type, a numeric id or, for buildings, a string id, and
    /// optionally a card, weapon or accessory parameter that carries rarity.
    /// </summary>
    public class IconInfo
    {
        public enum Type
        {
            /// <summary>
            /// Card starts at 1, so the default 0 of an unassigned type matches no member and no
            /// switch case; a converter meeting an unmapped source type returns such an info, and
            /// the set methods then leave the widgets hidden.
            /// </summary>
            Card = 1,
            Gold,
            /// <summary>
            /// No switch in this class handles Eather, Mate or Elite, so icons of those types show
            /// nothing.
            /// </summary>
            Eather,
            Mate,
            Crystal,
            Weapon,
            Building,
            Item,
            Soul,
            Exp,
            Sum,
            Accessory,

            Elite = 100,
        }

        public Type type;
        public int id;
        public string idString;
        /// <summary>
        /// Left null by most converters; when it is set, the card is drawn as a full unit list item
        /// instead of an element sprite plus texture.
        /// </summary>
        public CardModel.Param cardModel;
        public WeaponModel.Param weaponModel;
        public AccessoryModel.Param accessoryModel;
    }

    /// <summary>
    /// Currency, building and accessory factories set only the type; id stays 0 and idString null.
    /// </summary>
    public static IconInfo CreateGoldIconInfo()
    {
        IconInfo info = new IconInfo();
        info.type = IconInfo.Type.Gold;
        return info; 
    }

    public static IconInfo CreateCrystalIconInfo()
    {
        IconInfo info = new IconInfo();
        info.type = IconInfo.Type.Crystal;
        return info;
    }
    
    public static IconInfo CreateBuildingIconInfo()
    {
        IconInfo info = new IconInfo();
        info.type = IconInfo.Type.Building;
        return info;
    }

    public static IconInfo CreateAccessoryIconInfo()
    {
        IconInfo info = new IconInfo();
        info.type = IconInfo.Type.Accessory;
        return info;
    }

    /// <summary>
    /// Only card, item, weapon and accessory copy rewardId, and no model is attached, so a card
    /// made here takes the sprite-and-texture path and a weapon shows no stars. Reward types
    /// without a case leave type at 0.
    /// </summary>
    public static IconInfo ToIconInfo(QuestCompleteModel.SubMissionReward.ClearIds.Info rewardInfo)
    {
        IconInfo info = new IconInfo();
        switch (rewardInfo.RewardType)
        {
            case QuestCompleteModel.RewardTypeIndex.Card:
                info.type = IconInfo.Type.Card;
                info.id = rewardInfo.rewardId;
                break;
            case QuestCompleteModel.RewardTypeIndex.Item:
                info.type = IconInfo.Type.Item;
                info.id = rewardInfo.rewardId;
                break;
            case QuestCompleteModel.RewardTypeIndex.Weapon:
                info.type = IconInfo.Type.Weapon;
                info.id = rewardInfo.rewardId;
                break;
            case QuestCompleteModel.RewardTypeIndex.Crystal:
                info.type = IconInfo.Type.Crystal;
                break;
            case QuestCompleteModel.RewardTypeIndex.Soul:
                info.type = IconInfo.Type.Soul;
                break;
            case QuestCompleteModel.RewardTypeIndex.Gold:
                info.type = IconInfo.Type.Gold;
                break;
            case QuestCompleteModel.RewardTypeIndex.Exp:
                info.type = IconInfo.Type.Exp;
                break;
            case QuestCompleteModel.RewardTypeIndex.Sum:
                info.type = IconInfo.Type.Sum;
                break;
            case QuestCompleteModel.RewardTypeIndex.Accessory:
                info.type = IconInfo.Type.Accessory;
                info.id = rewardInfo.rewardId;
                break;
        }
        return info;
    }

    /// <summary>
    /// Built from the id alone with no weapon model attached, so the drawn weapon shows neither
    /// element icon nor rarity stars.
    /// </summary>
    public static IconInfo ToIconInfo(WeaponModel.Param weapon)
    {
        IconInfo info = new IconInfo(); 
        info.type = IconInfo.Type.Weapon;
        info.id = weapon.wId;
        return info;
    }

    /// <summary>
    /// No card model is attached, so the card is drawn as an element sprite plus loaded texture
    /// rather than a unit list item.
    /// </summary>
    public static IconInfo ToIconInfo(CardModel.Param card)
    {
        IconInfo info = new IconInfo();
        info.type = IconInfo.Type.Card;
        info.id = card.cId;
        return info;
    }

    public static IconInfo ToIconInfo(ItemModel.Param item)
    {
        IconInfo info = new IconInfo();
        info.type = IconInfo.Type.Item;
        info.id = item.iId;
        return info;
    }

    public static IconInfo ToIconInfo(AccessoryModel.Param item)
    {
        IconInfo info = new IconInfo();
        info.type = IconInfo.Type.Accessory;
        info.id = item.aId;
        return info;
    }

    /// <summary>
    /// タウンミッション入手情報の識別情報生成
    /// </summary>
    public static IconInfo ToIconInfo(IPresentItemInfo town_mission)
    {
        // Card, weapon and accessory get minimal params holding only id and rarity, enough for the
        // unit list item and the rarity stars; buildings use the string buildingModelId, and item
        // and currency types carry no rarity.
        IconInfo info = new IconInfo();
        switch (town_mission.PresentType)
        {
            case PresentModel.Param.TypeIndex.Card:
                info.type = IconInfo.Type.Card;
                info.id = town_mission.cId;
                info.cardModel = new CardModel.Param();
                info.cardModel.cId = town_mission.cId;
                info.cardModel.rarity = town_mission.Rarity;
                break;
            case PresentModel.Param.TypeIndex.Item:
                info.type = IconInfo.Type.Item;
                info.id = town_mission.iId;
                break;
            case PresentModel.Param.TypeIndex.Weapon:
                info.type = IconInfo.Type.Weapon;
                info.id = town_mission.wId;
                info.weaponModel = new WeaponModel.Param();
                info.weaponModel.wId = town_mission.wId;
                info.weaponModel.rarity = town_mission.Rarity;
                break;
            case PresentModel.Param.TypeIndex.Building:
                info.type = IconInfo.Type.Building;
                info.idString = town_mission.buildingModelId;
                break;
            case PresentModel.Param.TypeIndex.Crystal:
                info.type = IconInfo.Type.Crystal;
                break;
            case PresentModel.Param.TypeIndex.Soul:
                info.type = IconInfo.Type.Soul;
                break;
            case PresentModel.Param.TypeIndex.Gold:
                info.type = IconInfo.Type.Gold;
                break;
            case PresentModel.Param.TypeIndex.Exp:
                info.type = IconInfo.Type.Exp;
                break;
            case PresentModel.Param.TypeIndex.Sum:
                info.type = IconInfo.Type.Sum;
                break;
            case PresentModel.Param.TypeIndex.Accessory:
                info.type = IconInfo.Type.Accessory;
                info.id = town_mission.aId;
                info.accessoryModel = new AccessoryModel.Param();
                info.accessoryModel.aId = town_mission.aId;
                info.accessoryModel.rarity = town_mission.Rarity;
                break;
        }
        return info;
    }

    /// <summary>
    /// JEWEL becomes Crystal and ORNAMENT becomes Building with the numeric id as text, so id 305
    /// gives idString "305". No case here produces Sum or Accessory, and unlisted item types leave
    /// type at 0.
    /// </summary>
    public static IconInfo ToIconInfo(GlobalDataManager.Item item)
    {
        IconInfo info = new IconInfo();
        switch (item.eType)
        {
            case GlobalDataManager.Item.Type.CHARA:
                info.type = IconInfo.Type.Card;
                info.id = item.id;
                info.cardModel = new CardModel.Param();
                info.cardModel.cId = item.id;
                info.cardModel.rarity = item.rarity;
                break;
            case GlobalDataManager.Item.Type.GOLD:
                info.type = IconInfo.Type.Gold;
                break;
            case GlobalDataManager.Item.Type.JEWEL:
                info.type = IconInfo.Type.Crystal;
                break;
            case GlobalDataManager.Item.Type.WEAPON:
                info.type = IconInfo.Type.Weapon;
                info.id = item.id;
                info.weaponModel = new WeaponModel.Param();
                info.weaponModel.wId = item.id;
                info.weaponModel.rarity = item.rarity;
                break;
            case GlobalDataManager.Item.Type.ORNAMENT:
                info.type = IconInfo.Type.Building;
                info.idString = item.id.ToString();
                break;
            case GlobalDataManager.Item.Type.ITEM:
                info.type = IconInfo.Type.Item;
                info.id = item.id;
                break;
            case GlobalDataManager.Item.Type.SOUL:
                info.type = IconInfo.Type.Soul;
                break;
            case GlobalDataManager.Item.Type.EXP:
                info.type = IconInfo.Type.Exp;
                break;
        }
        return info;
    }

    /// <summary>
    /// Releases the last requested texture when the component is destroyed.
    /// </summary>
    public void OnDestroy()
    {
        CleanAsset();
    }

    /// <summary>
    /// Unloads the path registered under this component as owner, then clears it so a second call
    /// does nothing. The wrappers run it before drawing; running it after a draw would unload the
    /// texture just requested.
    /// </summary>
    void CleanAsset()
    {
        if (!string.IsNullOrEmpty(m_pathAsset))
        {
            Singleton<ResourceManager>.I.Unload(m_pathAsset, this);
        }
        m_pathAsset = string.Empty;
    }

    /// <summary>
    /// Destroy takes effect at the end of the frame; nulling the reference keeps the next call from
    /// destroying the same object again and marks that no view exists.
    /// </summary>
    private void DestroyUnitListItemView()
    {
        if (m_UnitListItemView != null)
        {
            Destroy(m_UnitListItemView);
            m_UnitListItemView = null;
        }
    }

    /// <summary>
    /// 指定したタウンミッションのアイコン表示。
    /// </summary>
    public void SetTownMission(IPresentItemInfo town_mission)
    {
        // Converts first, unloads the previous texture, then draws; the two-argument overload does
        // not unload on its own.
        IconInfo info = ToIconInfo(town_mission);
        CleanAsset();
        SetTownMission(info, town_mission);
    }
    
    /// <summary>
    /// Only colours the count label; its visibility is set by the draw methods.
    /// </summary>
    public void SetLabelColor(Color color)
    {
        m_LabelValue.color = color;
    }

    /// <summary>
    /// 指定したタウンミッションのアイコン表示。
    /// </summary>
    public void SetTownMission(IconInfo info, IPresentItemInfo town_mission)
    {
        // Every widget is hidden first so only the branch for the new type shows anything, which
        // lets one component be reused for a different reward type.
        m_SpriteIconCrystal.gameObject.SetActive(false);
        m_SpriteIconGold.gameObject.SetActive(false);
        m_SpriteIconSoul.gameObject.SetActive(false);
        m_TextureIcon.gameObject.SetActive(false);
        m_TextureItemIcon.gameObject.SetActive(false);
        m_TextureWeaponIcon.gameObject.SetActive(false);
        m_SpriteElmIcon.gameObject.SetActive(false);
        m_SpriteIconExp.gameObject.SetActive(false);
        m_LabelValue.gameObject.SetActive(false);
        m_TextureAccessoryIcon.gameObject.SetActive(false);
        m_SpriteWeaponElmIcon.gameObject.SetActive(false);
        foreach (var rarity in m_SpriteWeaponRarities)
        {
            rarity.gameObject.SetActive(false);
        }
        DestroyUnitListItemView();
        foreach (var rarity in m_SpriteSumRarities)
        {
            rarity.gameObject.SetActive(false);
        }

        switch (info.type)
        {
            case IconInfo.Type.Card:
                if (info.cardModel != null)
                {
                    // Assigning transform.parent keeps world position and scale, so local scale
                    // and position are reset to place the view at the placeholder's origin at
                    // scale 1.
                    GameObject item_view = Instantiate(Resources.Load("UI/Prefabs/UI_UnitListItem")) as GameObject;
                    m_UnitListItemView = item_view;
                    item_view.transform.parent = m_PlaceUnitListItem.transform;
                    item_view.transform.localScale = Vector3.one;
                    item_view.transform.localPosition = Vector3.zero;
                    UI_UnitListItem item = item_view.GetComponent<UI_UnitListItem>();
                    // Opened with no extra parameter display and touch disabled, so the view
                    // serves as a static picture.
                    item.Open(info.cardModel, UI_UnitListItem.ParamShowType.None, false);
                    item.SetTouchEnable(false);
                }
                else
                {
                    m_SpriteElmIcon.gameObject.SetActive(true);
                    // Without a card model the card shows an element sprite chosen by id and a
                    // texture loaded asynchronously.
                    m_SpriteElmIcon.spriteName = CardModel.Param.GetWeaponIconSpriteName(info.id);
                    string img_path = CardModel.Param.GetImagePath(CardModel.Param.ImageKind.Icon, info.id);
                    m_TextureIcon.gameObject.SetActive(false);
                    m_pathAsset = img_path;
                    // The callback shows the texture only if the widget still exists, since
                    // Unity's null check is true for destroyed objects, and the load produced an
                    // asset; otherwise the texture stays hidden.
                    Singleton<ResourceManager>.I.LoadAsyncRequest(
                        img_path,
                        this,
                        (asset) =>{
                            if (m_TextureIcon != null && asset != null && asset.asset!=null)
                            {
                                m_TextureIcon.gameObject.SetActive(true);
                                m_TextureIcon.mainTexture = asset.asset as Texture2D;
                            }
                        },
                        true,
                        false,
                        false
                    );
                }
                break;
            case IconInfo.Type.Item:
                {
                    string img_path = ItemModel.GetImagePath(info.id);
                    m_TextureItemIcon.gameObject.SetActive(false);
                    m_pathAsset = img_path;
                    Singleton<ResourceManager>.I.LoadAsyncRequest(
                        img_path,
                        this,
                        (asset) =>{
                            if (m_TextureItemIcon != null && asset != null && asset.asset!=null)
                            {
                                m_TextureItemIcon.gameObject.SetActive(true);
                                m_TextureItemIcon.mainTexture = asset.asset as Texture2D;
                            }
                        },
                        true,
                        false,
                        true
                    );
                    // The item count label appears only for Num above 0; the currency branches
                    // below write "×" plus Num without a check, so a count of 0 shows "×0".
                    if (town_mission.Num > 0)
                    {
                        m_LabelValue.gameObject.SetActive(true);
                        m_LabelValue.text = "×" + (town_mission.Num);
                    }
                }
                break;
            case IconInfo.Type.Weapon:
                {
                    string img_path = WeaponModel.GetImagePath(info.id);
                    m_TextureWeaponIcon.gameObject.SetActive(false);
                    m_pathAsset = img_path;
                    Singleton<ResourceManager>.I.LoadAsyncRequest(
                        img_path,
                        this,
                        (asset) =>{
                            if (m_TextureWeaponIcon != null && asset != null && asset.asset!=null)
                            {
                                m_TextureWeaponIcon.gameObject.SetActive(true);
                                m_TextureWeaponIcon.mainTexture = asset.asset as Texture2D;
                            }
                        },
                        true,
                        false,
                        true
                    );

                    if (info.weaponModel != null)
                    {
                        m_SpriteWeaponElmIcon.gameObject.SetActive(true);
                        m_SpriteWeaponElmIcon.spriteName = info.weaponModel.GetSpriteElmName();

                        // For rarity 3 and five slots, i = 0 to 2 are lit with the star sprite and
                        // slots 3 and 4 are hidden; a rarity above the array length lights every
                        // slot, and 0 or less lights none.
                        for (int i = 0; i < m_SpriteWeaponRarities.Length; i++)
                        {
                            if (i < info.weaponModel.rarity)
                            {
                                m_SpriteWeaponRarities[i].gameObject.SetActive(true);
                                m_SpriteWeaponRarities[i].spriteName = info.weaponModel.GetRarityStarSpriteName();
                            }
                            else
                            {
                                m_SpriteWeaponRarities[i].gameObject.SetActive(false);
                            }
                        }
                    }
                    else
                    {
                        // A weapon without a model, as made by ToIconInfo(WeaponModel.Param),
                        // shows neither element nor stars.
                        m_SpriteWeaponElmIcon.gameObject.SetActive(false);
                        foreach(var rarity in m_SpriteWeaponRarities)
                        {
                            rarity.gameObject.SetActive(false);
                        }
                    }
                }
                break;
            case IconInfo.Type.Building:
                {
                    string img_path = BuildingModel.BuildingInfo.GetImagePath(info.idString);
                    m_TextureIcon.gameObject.SetActive(false);
                    m_pathAsset = img_path;
                    Singleton<ResourceManager>.I.LoadAsyncRequest(
                        img_path,
                        this,
                        (asset) =>
                        {
                            if (m_TextureIcon != null && asset != null && asset.asset != null)
                            {
                                m_TextureIcon.gameObject.SetActive(true);
                                m_TextureIcon.mainTexture = asset.asset as Texture2D;
                            }
                        },
                        true,
                        false,
                        true
                    );
                }
                break;
            case IconInfo.Type.Crystal:
                m_SpriteIconCrystal.gameObject.SetActive(true);
                m_LabelValue.gameObject.SetActive(true);
                m_LabelValue.text = "×" + town_mission.Num;
                break;
            case IconInfo.Type.Soul:
                m_SpriteIconSoul.gameObject.SetActive(true);
                m_LabelValue.gameObject.SetActive(true);
                m_LabelValue.text = "×" + town_mission.Num;
                break;
            case IconInfo.Type.Gold:
                m_SpriteIconGold.gameObject.SetActive(true);
                m_LabelValue.gameObject.SetActive(true);
                m_LabelValue.text = "×" + town_mission.Num;
                break;
            case IconInfo.Type.Exp:
                m_SpriteIconExp.gameObject.SetActive(true);
                m_LabelValue.gameObject.SetActive(true);
                m_LabelValue.text = "×" + town_mission.Num;
                break;
            case IconInfo.Type.Sum:
                // Num is a 1-based rarity, so Num 2 enables element 1; Num of 0 or beyond the
                // array length throws IndexOutOfRangeException. This branch leaves the collider
                // untouched.
                if (m_SpriteSumRarities[town_mission.Num - 1].gameObject != null)
                {
                    m_SpriteSumRarities[town_mission.Num - 1].gameObject.SetActive(true);
                }
                break;
            case IconInfo.Type.Accessory:
                {
                    // Accessories load a thumbnail path rather than the full image path used by
                    // other types.
                    string img_path = AccessoryModel.GetThumbnailImagePath(info.id);
                    m_TextureAccessoryIcon.gameObject.SetActive(false);
                    m_pathAsset = img_path;
                    Singleton<ResourceManager>.I.LoadAsyncRequest(
                        img_path,
                        this,
                        (asset) =>{
                            if (m_TextureAccessoryIcon != null && asset != null && asset.asset!=null)
                            {
                                m_TextureAccessoryIcon.gameObject.SetActive(true);
                                m_TextureAccessoryIcon.mainTexture = asset.asset as Texture2D;
                            }
                        },
                        true,
                        false,
                        true
                    );
                }
                break;
        }
    }

    public void setIcon(GlobalDataManager.Item item, bool isShowNum = true)
    {
        // Stored before drawing; the card, weapon, building and Sum branches override it to false.
        m_isShowNum = isShowNum;
        IconInfo info = ToIconInfo(item);
        CleanAsset();
        setIcon(info, item.num);
    }

    public void setSumIcon(int rarity)
    {
        // Rarity serves as both id and num: the id feeds the chest title in setDialogInfo and num
        // selects m_SpriteSumRarities[rarity - 1]. Rarity 3 shows element 2 and later gives the
        // gold chest title.
        IconInfo info = new IconInfo();
        info.type = IconInfo.Type.Sum;
        info.id = rarity;
        m_info = info;
        m_isShowNum = false;
        CleanAsset();
        setIcon(info, rarity);
    }

    /// <summary>
    /// The wrappers above unload the previous texture before calling this; the count label's final
    /// visibility is decided after the switch.
    /// </summary>
    public void setIcon(IconInfo info, int num)
    {
        m_SpriteIconCrystal.gameObject.SetActive(false);
        m_SpriteIconGold.gameObject.SetActive(false);
        m_SpriteIconSoul.gameObject.SetActive(false);
        m_TextureIcon.gameObject.SetActive(false);
        m_TextureItemIcon.gameObject.SetActive(false);
        m_TextureWeaponIcon.gameObject.SetActive(false);
        m_SpriteElmIcon.gameObject.SetActive(false);
        m_SpriteIconExp.gameObject.SetActive(false);
        m_LabelValue.gameObject.SetActive(false);
        m_SpriteWeaponElmIcon.gameObject.SetActive(false);
        foreach (var rarity in m_SpriteWeaponRarities)
        {
            rarity.gameObject.SetActive(false);
        }
        DestroyUnitListItemView();
        foreach (var rarity in m_SpriteSumRarities)
        {
            rarity.gameObject.SetActive(false);
        }

        switch (info.type)
        {
            case IconInfo.Type.Card:
                if (info.cardModel != null)
                {
                    GameObject item_view = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("UI/Prefabs/UI_UnitListItem")) as GameObject;
                    m_UnitListItemView = item_view;
                    item_view.transform.parent = m_PlaceUnitListItem.transform;
                    item_view.transform.localScale = Vector3.one;
                    item_view.transform.localPosition = Vector3.zero;
                    UI_UnitListItem item = item_view.GetComponent<UI_UnitListItem>();
                    item.Open(info.cardModel, UI_UnitListItem.ParamShowType.None, false);
                    item.SetTouchEnable(false);
                }
                else
                {
                    m_SpriteElmIcon.gameObject.SetActive(true);
                    m_SpriteElmIcon.spriteName = CardModel.Param.GetWeaponIconSpriteName(info.id);
                    string img_path = CardModel.Param.GetImagePath(CardModel.Param.ImageKind.Icon, info.id);
                    m_TextureIcon.gameObject.SetActive(false);
                    m_pathAsset = img_path;
                    Singleton<ResourceManager>.I.LoadAsyncRequest(
                        img_path,
                        this,
                        (asset) =>
                        {
                            if (m_TextureIcon != null && asset != null && asset.asset != null)
                            {
                                m_TextureIcon.gameObject.SetActive(true);
                                m_TextureIcon.mainTexture = asset.asset as Texture2D;
                            }
                        },
                        true,
                        false,
                        false
                    );
                }
                // Clearing the flag makes the last line hide the label for cards.
                m_isShowNum = false;
                break;
            case IconInfo.Type.Item:
                {
                    string img_path = ItemModel.GetImagePath(info.id);
                    m_TextureItemIcon.gameObject.SetActive(false);
                    m_pathAsset = img_path;
                    Singleton<ResourceManager>.I.LoadAsyncRequest(
                        img_path,
                        this,
                        (asset) =>
                        {
                            if (m_TextureItemIcon != null && asset != null && asset.asset != null)
                            {
                                m_TextureItemIcon.gameObject.SetActive(true);
                                m_TextureItemIcon.mainTexture = asset.asset as Texture2D;
                            }
                        },
                        true,
                        false,
                        true
                    );
                    // Text is filled only for positive counts; whether the label shows is still
                    // decided by m_isShowNum at the end.
                    if (num > 0)
                    {
                        m_LabelValue.gameObject.SetActive(true);
                        m_LabelValue.text = "×" + (num);
                    }
                }
                break;
            case IconInfo.Type.Weapon:
                {
                    string img_path = WeaponModel.GetImagePath(info.id);
                    m_TextureWeaponIcon.gameObject.SetActive(false);
                    m_pathAsset = img_path;
                    Singleton<ResourceManager>.I.LoadAsyncRequest(
                        img_path,
                        this,
                        (asset) =>
                        {
                            if (m_TextureWeaponIcon != null && asset != null && asset.asset != null)
                            {
                                m_TextureWeaponIcon.gameObject.SetActive(true);
                                m_TextureWeaponIcon.mainTexture = asset.asset as Texture2D;
                            }
                        },
                        true,
                        false,
                        true
                    );

                    if (info.weaponModel != null)
                    {
                        m_SpriteWeaponElmIcon.gameObject.SetActive(true);
                        m_SpriteWeaponElmIcon.spriteName = info.weaponModel.GetSpriteElmName();

                        for (int i = 0; i < m_SpriteWeaponRarities.Length; i++)
                        {
                            if (i < info.weaponModel.rarity)
                            {
                                m_SpriteWeaponRarities[i].gameObject.SetActive(true);
                                m_SpriteWeaponRarities[i].spriteName = info.weaponModel.GetRarityStarSpriteName();
                            }
                            else
                            {
                                m_SpriteWeaponRarities[i].gameObject.SetActive(false);
                            }
                        }
                    }
                    else
                    {
                        m_SpriteWeaponElmIcon.gameObject.SetActive(false);
                        foreach (var rarity in m_SpriteWeaponRarities)
                        {
                            rarity.gameObject.SetActive(false);
                        }
                    }
                    m_isShowNum = false;
                }
                break;
            case IconInfo.Type.Building:
                {
                    string img_path = BuildingModel.BuildingInfo.GetImagePath(info.idString);
                    m_TextureIcon.gameObject.SetActive(false);
                    m_pathAsset = img_path;
                    Singleton<ResourceManager>.I.LoadAsyncRequest(
                        img_path,
                        this,
                        (asset) =>
                        {
                            if (m_TextureIcon != null && asset != null && asset.asset != null)
                            {
                                m_TextureIcon.gameObject.SetActive(true);
                                m_TextureIcon.mainTexture = asset.asset as Texture2D;
                            }
                        },
                        true,
                        false,
                        true
                    );
                    m_isShowNum = false;
                }
                break;
            case IconInfo.Type.Crystal:
                m_SpriteIconCrystal.gameObject.SetActive(true);
                if(num > 0)
                {
                    m_LabelValue.gameObject.SetActive(true);
                    m_LabelValue.text = "×" + num;
                }
                break;
            case IconInfo.Type.Soul:
                m_SpriteIconSoul.gameObject.SetActive(true);
                if(num > 0)
                {
                    m_LabelValue.gameObject.SetActive(true);
                    m_LabelValue.text = "×" + num;
                }
                break;
            case IconInfo.Type.Gold:
                m_SpriteIconGold.gameObject.SetActive(true);
                if(num > 0)
                {
                    m_LabelValue.gameObject.SetActive(true);
                    m_LabelValue.text = "×" + num;
                }
                break;
            case IconInfo.Type.Exp:
                m_SpriteIconExp.gameObject.SetActive(true);
                if(num > 0)
                {
                    m_LabelValue.gameObject.SetActive(true);
                    m_LabelValue.text = "×" + num;
                }
                break;
            case IconInfo.Type.Sum:
                // Unlike the other branches, this one also turns on the collider so the icon can
                // receive input.
                if(m_SpriteSumRarities[num - 1].gameObject != null)
                {
                    m_SpriteSumRarities[num - 1].gameObject.SetActive(true);
                    m_Collider.enabled = true;
                }
                m_isShowNum = false;
                break;
            case IconInfo.Type.Accessory:
                {
                    string img_path = AccessoryModel.GetThumbnailImagePath(info.id);
                    m_TextureAccessoryIcon.gameObject.SetActive(false);
                    m_pathAsset = img_path;
                    Singleton<ResourceManager>.I.LoadAsyncRequest(
                        img_path,
                        this,
                        (asset) =>
                        {
                            if (m_TextureAccessoryIcon != null && asset != null && asset.asset != null)
                            {
                                m_TextureAccessoryIcon.gameObject.SetActive(true);
                                m_TextureAccessoryIcon.mainTexture = asset.asset as Texture2D;
                            }
                        },
                        true,
                        false,
                        true
                    );
                }
                break;
        }

        // Overrides every branch: with the flag true, gold with num 500 shows "×500"; with the
        // flag false, the same text is set but hidden.
        m_LabelValue.gameObject.SetActive(m_isShowNum);
    }

    public void setDialogInfo(string name, string desc, List<GlobalDataManager.Item> items, Action<Dialog.Result> callback = null)
    {
        // Only a Sum icon set through setSumIcon with an empty name gets a fallback; a null name
        // does not equal string.Empty. Ids 1, 2 and 3 pick the bronze, silver and gold chest
        // messages, and any other id keeps the empty name.
        if ((name == string.Empty) && (m_info != null) && (m_info.type == IconInfo.Type.Sum) && (m_info.id != 0))
        {
            switch (m_info.id)
            {
                case 1:
                    name = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ACHIEVEMENT_CHEST_BRONZE);
                    break;
                case 2:
                    name = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ACHIEVEMENT_CHEST_SILVER);
                    break;
                case 3:
                    name = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ACHIEVEMENT_CHEST_GOLD);
                    break;
            }
        }

        this.frameName = name;
        this.description = desc;
        // The list is stored by reference, so later changes made by the caller appear in the
        // dialog.
        this.items = items;
        this.callback = callback;
    }

    /// <summary>
    /// Completion callback passed to the items dialog; null when setDialogInfo was not given one.
    /// </summary>
    private Action<Dialog.Result> callback;

    /// <summary>
    /// Opens an OK items dialog with the stored title, description, items and callback. Because
    /// items starts as an empty list, a dialog with empty texts opens even before setDialogInfo;
    /// only a null list passed to setDialogInfo suppresses it.
    /// </summary>
    void OnButton()
    {
        if(this.items != null)
        {
            Singleton<UIManager>.I.CommonUI.OpenItemsDialog(Dialog.Type.OK, this.frameName, this.description, this.items, this.callback);
        }
    }
}
