/*
 * Shows one requirement of a trade. IconInit stores the requirement and SetIcon draws it: only
 * item-type requirements load an image asynchronously, and the count label is always written with
 * AddString as a prefix. The loaded path is kept so OnDestroy can release it.
 */
using UnityEngine;

public class UI_TradeShopListIconItem : MonoBehaviour
{
	[SerializeField]
	public UITexture m_TextureImage;

	[SerializeField]
	public UILabel m_LabelNum;

	private TradeShopListModel.TradeItemInfo m_ItemInfo;

	private string m_pathAsset;

	/// <summary>
	/// Text placed before the number in the count label; it must be set before IconInit, because
	/// SetIcon reads it only then.
	/// </summary>
	public string addString = string.Empty;

	public string AddString
	{
		get
		{
			return this.addString;
		}
		set
		{
			this.addString = value;
		}
	}

	public void IconInit(TradeShopListModel.TradeItemInfo requirment)
	{
		this.m_ItemInfo = requirment;
		this.SetIcon();
	}

	public void SetIcon()
	{
		TradeShopListModel.TradeItemInfo.IconType iconType = this.m_ItemInfo.iconType;
		if (iconType == TradeShopListModel.TradeItemInfo.IconType.Item)
		{
			string imagePath = ItemModel.GetImagePath(this.m_ItemInfo.id);
			this.m_pathAsset = imagePath;
			// The texture stays hidden until the load callback, which checks m_TextureImage
			// because the icon may be destroyed before the asset arrives.
			this.m_TextureImage.gameObject.SetActive(false);
			Singleton<ResourceManager>.I.LoadAsyncRequest(imagePath, this, delegate(AssetModel asset)
			{
				if (this.m_TextureImage != null && asset != null && asset.asset != null)
				{
					this.m_TextureImage.gameObject.SetActive(true);
					this.m_TextureImage.mainTexture = (asset.asset as Texture2D);
				}
			}, true, false, true);
		}
		this.m_LabelNum.text = this.addString + this.m_ItemInfo.num.ToString();
		this.m_LabelNum.gameObject.SetActive(true);
	}

	public void OnDestroy()
	{
		this.CleanAsset();
	}

	private void CleanAsset()
	{
		if (!string.IsNullOrEmpty(this.m_pathAsset))
		{
			Singleton<ResourceManager>.I.Unload(this.m_pathAsset, this);
		}
		// Cleared so that a second call does not unload the same path again.
		this.m_pathAsset = string.Empty;
	}
}
