/*
 * One row of the trade list. Open fills the texts, picks between the pressable and the greyed-out
 * button, and starts an async load of the trade image, which OnLoadImage shows on arrival. A press
 * is forwarded through m_OnButton with the row itself, and OnDestroy releases the image by its
 * path.
 */
using System;
using UnityEngine;

public class UI_TradeShopListItem : MonoBehaviour
{
	[SerializeField]
	private UILabel m_LabelName;

	[SerializeField]
	private UILabel m_LabelDetail;

	[SerializeField]
	private UITexture m_TextureImage;

	[SerializeField]
	private GameObject m_enableButton;

	[SerializeField]
	private GameObject m_disableButton;

	[SerializeField]
	private GameObject priceGrid;

	public Action<UI_TradeShopListItem> m_OnButton;

	public TradeShopListItemModel.Param m_Info;

	/// <summary>
	/// Shows the trade's title, text and image; isEnable picks the pressable button.
	/// </summary>
	public void Open(TradeShopListItemModel.Param info, bool isEnable)
	{
		this.m_Info = info;
		this.m_LabelName.text = info.itemTitle;
		this.m_LabelDetail.text = info.itemDescription;
		this.m_TextureImage.gameObject.SetActive(false);
		this.SetButtonEnable(isEnable);
		Singleton<ResourceManager>.I.LoadAsyncRequest(TradeShopListItemModel.GetImagePath(info.itemImage), this, this.OnLoadImage);
	}

	/// <summary>
	/// Exactly one of the two buttons is active at a time.
	/// </summary>
	private void SetButtonEnable(bool enable)
	{
		if (enable)
		{
			this.m_enableButton.gameObject.SetActive(true);
			this.m_disableButton.gameObject.SetActive(false);
		}
		else
		{
			this.m_disableButton.gameObject.SetActive(true);
			this.m_enableButton.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// The pressed object is ignored, so every button wired here reports the same press.
	/// </summary>
	private void OnButton(GameObject buttonObj)
	{
		if (this.m_OnButton != null)
		{
			this.m_OnButton(this);
		}
	}

	public void OnDestroy()
	{
		this.CleanAsset();
	}

	private void CleanAsset()
	{
		// The path is recomputed from m_Info, so it matches the one requested in Open.
		if (!string.IsNullOrEmpty(TradeShopListItemModel.GetImagePath(this.m_Info.itemImage)))
		{
			Singleton<ResourceManager>.I.Unload(TradeShopListItemModel.GetImagePath(this.m_Info.itemImage), this);
		}
	}

	private void OnLoadImage(AssetModel asset)
	{
		// Guards against the texture being destroyed before the load completes.
		if (this.m_TextureImage != null)
		{
			this.m_TextureImage.mainTexture = (asset.asset as Texture2D);
			this.m_TextureImage.gameObject.SetActive(true);
		}
	}
}
