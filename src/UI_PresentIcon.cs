/*
 * Turns a reward description into one displayed icon. Static factories and the ToIconInfo
 * overloads build an IconInfo from a quest reward, a model or a present. SetPresent then hides the
 * shared icon widgets and restores the small sprite's default size. It then switches on the type
 * to show a fixed sprite, request a texture asynchronously, or spawn a unit list item. The path of
 * the requested texture is kept in m_pathAsset, and CleanAsset unloads it when the component is
 * destroyed or before a present is shown through the PresentModel overload.
 */
using UnityEngine;

public class UI_PresentIcon : MonoBehaviour
{
	[SerializeField] private UISprite m_SpriteIcon;
	[SerializeField] private UISprite m_SpriteIconSmall;
	[SerializeField] private UITexture m_TextureIcon;
	[SerializeField] private UITexture m_TextureWeaponIcon;
	[SerializeField] private UITexture m_TextureAccessoryIcon;
	[SerializeField] private UISprite m_SpriteElmIcon;
	[SerializeField] private UISprite m_SpriteWeaponElmIcon;
	[SerializeField] private UISprite[] m_SpriteWeaponRarities;
	[SerializeField] private UISprite[] m_SpriteAccessoryRarities;
	[SerializeField] private GameObject m_PlaceUnitListItem;
	[SerializeField] private UILabel m_NumLabel;

	/// <summary>
	/// Path of the texture last requested from ResourceManager for this icon; CleanAsset unloads it
	/// and resets it to empty.
	/// </summary>
	private string m_pathAsset;

	/// <summary>
	/// Default size of the small sprite, captured on the first SetPresent call; a width of zero
	/// means it has not been captured yet.
	/// </summary>
	private int m_SmallIconWidth;
	private int m_SmallIconHeight;

	/// <summary>
	/// Describes one reward to draw: id for numeric ids, idString for buildings, and optional
	/// models whose rarity lets SetPresent draw a unit item or rarity stars.
	/// </summary>
	public class IconInfo
	{
		/// <summary>
		/// SetPresent has no branch for Eather, Mate, Exp or Sum, so an info of those types leaves
		/// every reset widget hidden.
		/// </summary>
		public enum Type
		{
			Card = 1,
			Gold = 2,
			Eather = 3,
			Mate = 4,
			Crystal = 5,
			Weapon = 6,
			Building = 7,
			Item = 8,
			Soul = 9,
			Exp = 10,
			Sum = 11,
			Accessory = 110,
			Elite = 100
		}

		public Type type;
		public int id;
		public string idString;
		public CardModel.Param cardModel;
		public WeaponModel.Param weaponModel;
		public AccessoryModel.Param accessoryModel;
	}

	/// <summary>
	/// Gold, crystal, building, soul and elite need no id, so only the type is set; a building made
	/// here has a null idString.
	/// </summary>
	public static IconInfo CreateGoldIconInfo()
	{
		var iconInfo = new IconInfo();
		iconInfo.type = IconInfo.Type.Gold;
		return iconInfo;
	}

	public static IconInfo CreateCrystalIconInfo()
	{
		var iconInfo = new IconInfo();
		iconInfo.type = IconInfo.Type.Crystal;
		return iconInfo;
	}

	public static IconInfo CreateBuildingIconInfo()
	{
		var iconInfo = new IconInfo();
		iconInfo.type = IconInfo.Type.Building;
		return iconInfo;
	}

	public static IconInfo CreateSoulIconInfo()
	{
		var iconInfo = new IconInfo();
		iconInfo.type = IconInfo.Type.Soul;
		return iconInfo;
	}

	public static IconInfo CreateEliteIconInfo()
	{
		var iconInfo = new IconInfo();
		iconInfo.type = IconInfo.Type.Elite;
		return iconInfo;
	}

	/// <summary>
	/// Card, item, weapon and accessory rewards carry rewardId; the rest are type only. A
	/// RewardType not listed leaves type at 0, which no Type member or SetPresent case matches.
	/// </summary>
	public static IconInfo ToIconInfo(QuestCompleteModel.SubMissionReward.ClearIds.Info rewardInfo)
	{
		var iconInfo = new IconInfo();

		switch (rewardInfo.RewardType)
		{
			case QuestCompleteModel.RewardTypeIndex.Card:
				iconInfo.type = IconInfo.Type.Card;
				iconInfo.id = rewardInfo.rewardId;
				break;
			case QuestCompleteModel.RewardTypeIndex.Item:
				iconInfo.type = IconInfo.Type.Item;
				iconInfo.id = rewardInfo.rewardId;
				break;
			case QuestCompleteModel.RewardTypeIndex.Weapon:
				iconInfo.type = IconInfo.Type.Weapon;
				iconInfo.id = rewardInfo.rewardId;
				break;
			case QuestCompleteModel.RewardTypeIndex.Accessory:
				iconInfo.type = IconInfo.Type.Accessory;
				iconInfo.id = rewardInfo.rewardId;
				break;
			case QuestCompleteModel.RewardTypeIndex.Crystal:
				iconInfo.type = IconInfo.Type.Crystal;
				break;
			case QuestCompleteModel.RewardTypeIndex.Soul:
				iconInfo.type = IconInfo.Type.Soul;
				break;
			case QuestCompleteModel.RewardTypeIndex.Gold:
				iconInfo.type = IconInfo.Type.Gold;
				break;
			case QuestCompleteModel.RewardTypeIndex.Elite:
				iconInfo.type = IconInfo.Type.Elite;
				break;
		}

		return iconInfo;
	}

	/// <summary>
	/// These overloads copy only the id, not the model, so SetPresent shows no element or stars for
	/// a weapon and takes the plain texture path for a card.
	/// </summary>
	public static IconInfo ToIconInfo(WeaponModel.Param weapon)
	{
		var iconInfo = new IconInfo();
		iconInfo.type = IconInfo.Type.Weapon;
		iconInfo.id = weapon.wId;

		return iconInfo;
	}

	public static IconInfo ToIconInfo(AccessoryModel.Param accessory)
	{
		var iconInfo = new IconInfo();
		iconInfo.type = IconInfo.Type.Accessory;
		iconInfo.id = accessory.aId;

		return iconInfo;
	}

	public static IconInfo ToIconInfo(CardModel.Param card)
	{
		var iconInfo = new IconInfo();
		iconInfo.type = IconInfo.Type.Card;
		iconInfo.id = card.cId;

		return iconInfo;
	}

	public static IconInfo ToIconInfo(ItemModel.Param item)
	{
		var iconInfo = new IconInfo();
		iconInfo.type = IconInfo.Type.Item;
		iconInfo.id = item.iId;

		return iconInfo;
	}

	/// <summary>
	/// Card, weapon and accessory get a fresh model holding the id and the present's rarity, so
	/// SetPresent can draw the unit item or the star row; an unlisted PresentType leaves type at 0.
	/// </summary>
	public static IconInfo ToIconInfo(PresentModel.Param present)
	{
		var iconInfo = new IconInfo();

		switch (present.PresentType)
		{
			case PresentModel.Param.TypeIndex.Card:
				iconInfo.type = IconInfo.Type.Card;
				iconInfo.id = present.cId;
				iconInfo.cardModel = new CardModel.Param();
				iconInfo.cardModel.cId = present.cId;
				iconInfo.cardModel.rarity = present.Rarity;
				break;
			case PresentModel.Param.TypeIndex.Item:
				iconInfo.type = IconInfo.Type.Item;
				iconInfo.id = present.iId;
				break;
			case PresentModel.Param.TypeIndex.Weapon:
				iconInfo.type = IconInfo.Type.Weapon;
				iconInfo.id = present.wId;
				iconInfo.weaponModel = new WeaponModel.Param();
				iconInfo.weaponModel.wId = present.wId;
				iconInfo.weaponModel.rarity = present.Rarity;
				break;
			case PresentModel.Param.TypeIndex.Accessory:
				iconInfo.type = IconInfo.Type.Accessory;
				iconInfo.id = present.aId;
				iconInfo.accessoryModel = new AccessoryModel.Param();
				iconInfo.accessoryModel.aId = present.aId;
				iconInfo.accessoryModel.rarity = present.Rarity;
				break;
			case PresentModel.Param.TypeIndex.Building:
				iconInfo.type = IconInfo.Type.Building;
				iconInfo.idString = present.buildingModelId;
				break;
			case PresentModel.Param.TypeIndex.Crystal:
				iconInfo.type = IconInfo.Type.Crystal;
				break;
			case PresentModel.Param.TypeIndex.Soul:
				iconInfo.type = IconInfo.Type.Soul;
				break;
			case PresentModel.Param.TypeIndex.Gold:
				iconInfo.type = IconInfo.Type.Gold;
				break;
		}

		return iconInfo;
	}

	public void OnDestroy()
	{
		this.CleanAsset();
	}

	/// <summary>
	/// Unloads with this as owner, matching the owner passed to LoadAsyncRequest; an empty path
	/// means nothing is held.
	/// </summary>
	private void CleanAsset()
	{
		if (!string.IsNullOrEmpty(this.m_pathAsset))
			Singleton<ResourceManager>.I.Unload(m_pathAsset, this);

		this.m_pathAsset = string.Empty;
	}

	/// <summary>
	/// Unloads the previous texture before SetPresent overwrites m_pathAsset with the new path;
	/// calling the IconInfo overload directly skips this unload.
	/// </summary>
	public void SetPresent(PresentModel.Param present)
	{
		var iconInfo = ToIconInfo(present);

		this.CleanAsset();

		this.SetPresent(iconInfo);
	}

	/// <summary>
	/// num is shown as "x" followed by the number only for item, crystal, soul, gold and elite, and
	/// only when above zero; e.g. num 5 gives "x5".
	/// </summary>
	public void SetPresent(IconInfo info, int num = 0)
	{
		m_SpriteIcon.gameObject.SetActive(false);
		m_SpriteIconSmall.gameObject.SetActive(false);
		m_TextureIcon.gameObject.SetActive(false);
		m_TextureWeaponIcon.gameObject.SetActive(false);
		m_TextureAccessoryIcon.gameObject.SetActive(false);
		m_SpriteElmIcon.gameObject.SetActive(false);
		// The first call stores the prefab's size, and every later call restores it, undoing the
		// Soul resize; e.g. a 60x60 sprite becomes 42x51 for Soul and is back to 60x60 on the next
		// call.
		if (m_SmallIconWidth == 0) { m_SmallIconWidth = m_SpriteIconSmall.width; m_SmallIconHeight = m_SpriteIconSmall.height; }
		m_SpriteIconSmall.width = m_SmallIconWidth;
		m_SpriteIconSmall.height = m_SmallIconHeight;
		m_NumLabel.text = string.Empty;

		switch (info.type)
		{
			case IconInfo.Type.Card:
				{
					// With a model (from a present), a unit list item is spawned under
					// m_PlaceUnitListItem; scale and position are reset after parenting so it sits
					// at the anchor, and touch is disabled so taps don't reach it.
					if(info.cardModel!=null){
						GameObject word = Instantiate(Resources.Load("UI/Prefabs/UI_UnitListItem")) as GameObject;
						word.transform.parent = this.m_PlaceUnitListItem.transform;
						word.transform.localScale = Vector3.one;
						word.transform.localPosition = Vector3.zero;
						UI_UnitListItem scriptFixedWord = word.GetComponent<UI_UnitListItem>();
						scriptFixedWord.Open(info.cardModel, UI_UnitListItem.ParamShowType.None, false);
						scriptFixedWord.SetTouchEnable (false);
					}else{
						m_SpriteElmIcon.gameObject.SetActive(true);
						m_SpriteElmIcon.spriteName = CardModel.Param.GetWeaponIconSpriteName(info.id);

						var pathRound = CardModel.Param.GetImagePath(CardModel.Param.ImageKind.Icon, info.id);
						m_TextureIcon.gameObject.SetActive(false);

						m_pathAsset = pathRound;
						// The callback re-checks m_TextureIcon because this object can be
						// destroyed before the load finishes, and Unity compares destroyed objects
						// equal to null.
						Singleton<ResourceManager>.I.LoadAsyncRequest(pathRound, this, (asset) =>
						{
							if (m_TextureIcon != null && asset != null && asset.asset != null)
							{
								m_TextureIcon.gameObject.SetActive(true);
								m_TextureIcon.mainTexture = asset.asset as Texture2D;
							}
						});
					}
				}
				break;
			case IconInfo.Type.Item:
				{
					
					var path = ItemModel.GetImagePath(info.id);
					m_TextureIcon.gameObject.SetActive(false);

					m_pathAsset = path;
					Singleton<ResourceManager>.I.LoadAsyncRequest(path, this, (asset) =>
						{
							if (m_TextureIcon != null && asset != null && asset.asset != null)
							{
								m_TextureIcon.gameObject.SetActive(true);
								m_TextureIcon.mainTexture = asset.asset as Texture2D;
							}
						}, true, false, true);

					// Items are the only textured reward that shows a count.
					if(num>0){
						m_NumLabel.text = "x"+num;
					}
				}
				break;
			case IconInfo.Type.Weapon:
				{
					// Weapon art uses its own texture widget, so its framing differs from item or
					// card art.
					var path = WeaponModel.GetImagePath(info.id);
					m_TextureWeaponIcon.gameObject.SetActive(false);

					m_pathAsset = path;
					Singleton<ResourceManager>.I.LoadAsyncRequest(path, this, (asset) =>
						{
							if (m_TextureWeaponIcon != null && asset != null && asset.asset != null)
							{
								m_TextureWeaponIcon.gameObject.SetActive(true);
								m_TextureWeaponIcon.mainTexture = asset.asset as Texture2D;
							}
						}, true, false, true);
				}

				// Rarity n lights the first n star sprites; e.g. rarity 3 with 5 sprites shows
				// indices 0 to 2 and hides 3 and 4, and a rarity above the array length lights
				// them all.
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
				break;
			case IconInfo.Type.Accessory:
				{
					// Accessories load a thumbnail path into their own texture widget.
					var path = AccessoryModel.GetThumbnailImagePath(info.id);
					m_TextureAccessoryIcon.gameObject.SetActive(false);

					m_pathAsset = path;
					Singleton<ResourceManager>.I.LoadAsyncRequest(path, this, (asset) =>
						{
							if (m_TextureAccessoryIcon != null && asset != null && asset.asset != null)
							{
								m_TextureAccessoryIcon.gameObject.SetActive(true);
								m_TextureAccessoryIcon.mainTexture = asset.asset as Texture2D;
							}
						}, true, false, true);

					// Same star rule as weapons: a rarity of 2 lights the first two accessory
					// stars.
					if (info.accessoryModel != null)
					{
						for (int i = 0; i < m_SpriteAccessoryRarities.Length; i++)
						{
							if (i < info.accessoryModel.rarity)
							{
								m_SpriteAccessoryRarities[i].gameObject.SetActive(true);
								m_SpriteAccessoryRarities[i].spriteName = info.accessoryModel.GetRarityStarSpriteName();
							}
							else
							{
								m_SpriteAccessoryRarities[i].gameObject.SetActive(false);
							}
						}
					}
					else
					{
						foreach (var rarity in m_SpriteAccessoryRarities)
						{
							rarity.gameObject.SetActive(false);
						}
					}
				}
				break;
			case IconInfo.Type.Building:
				{
					// Buildings are looked up by the string id, not by the numeric id.
					var path = BuildingModel.BuildingInfo.GetImagePath(info.idString);
					m_TextureIcon.gameObject.SetActive(false);

					m_pathAsset = path;
					Singleton<ResourceManager>.I.LoadAsyncRequest(path, this, (asset) =>
						{
							if (m_TextureIcon != null && asset != null && asset.asset != null)
							{
								m_TextureIcon.gameObject.SetActive(true);
								m_TextureIcon.mainTexture = asset.asset as Texture2D;
							}
						}, true, false, true);
				}
				break;
			// Crystal uses the full-size sprite, while soul, gold and elite use the small sprite.
			case IconInfo.Type.Crystal:
				m_SpriteIcon.gameObject.SetActive(true);
				m_SpriteIcon.spriteName = "icn_crystal_reward";
				if(num>0){
					m_NumLabel.text = "x"+num;
				}
				break;
			case IconInfo.Type.Soul:
				m_SpriteIconSmall.gameObject.SetActive(true);
				m_SpriteIconSmall.spriteName = "icn_soul";
				// This size is replaced by the default size at the start of the next call.
				m_SpriteIconSmall.width = 42;
				m_SpriteIconSmall.height = 51;
				if(num>0){
					m_NumLabel.text = "x"+num;
				}
				break;
			case IconInfo.Type.Gold:
				m_SpriteIconSmall.gameObject.SetActive(true);
				m_SpriteIconSmall.spriteName = "icn_money";
				if(num>0){
					m_NumLabel.text = "x"+num;
				}
				break;
			case IconInfo.Type.Elite:
				m_SpriteIconSmall.gameObject.SetActive(true);
				m_SpriteIconSmall.spriteName = "icn_common_elite";
				if(num>0){
					m_NumLabel.text = "x"+num;
				}
				break;
		}
	}
}
